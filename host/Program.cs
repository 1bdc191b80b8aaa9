// The start: does the engine's part. Registers the scenes, loads the first one, steps frames and reads typed commands.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Scenes.Start(args.Length > 0 ? args[0] : "Splash");
		var commands = new Commands(Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!commands.Run(line))
				break;
		}
		return 0;
	}
}
