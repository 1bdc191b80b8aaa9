// Plays the host's scenes in this process, as a player at the host's prompt would: each game has its own
// prefs file and portal folder, and the engine stand-in is one per process, so tests run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Game : IDisposable
{
	/// <summary>
	/// Static, so Scenes.Register runs once per process while Start runs again on every Game and
	/// every restart.
	/// </summary>
	static bool registered;

	public readonly string folder = Path.Combine(Path.GetTempPath(), "timeclickers-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter output = new StringWriter();
	readonly Commands commands;

	public Game(bool play = true)
	{
		Directory.CreateDirectory(folder);
		// Set before the Commands and the first Start, so the scenes read and write this game's
		// own prefs file and portal folder.
		Environment.SetEnvironmentVariable("TIMECLICKERS_PREFS", Path.Combine(folder, "playerprefs.json"));
		Environment.SetEnvironmentVariable("TIMECLICKERS_PORTAL", Path.Combine(folder, "portal"));
		commands = new Commands(output);
		Start(play);
	}

	// Starts the program (again) on this game's prefs and portal: the Splash, then Play unless told not to.
	public void Start(bool play = true)
	{
		// Engine, services and the failed-cloud flag are cleared first, so a restart never carries
		// state over from the last run or the last test.
		EngineHost.Reset();
		BelbeRia.TG_Services.Reset();
		TGWS.cloudSaveFailed = false;
		if (!registered)
			Scenes.Register();
		registered = true;
		Scenes.Start("Splash");
		if (play)
			Run("press playButton", "wait 3");
	}

	// Runs host commands; returns what they printed.
	public string Run(params string[] lines)
	{
		// Cleared per call, so the returned text holds only what these lines printed.
		output.GetStringBuilder().Clear();
		foreach (string line in lines)
			commands.Run(line);
		return output.ToString();
	}

	// The text that `show` prints on the line whose path ends with PATH.
	public string Text(string path)
	{
		// Only the part before the first ": " is matched; the first matching line wins, and null
		// comes back when no line matches.
		string line = Run("show").Split('\n').FirstOrDefault(l => l.Split(": ")[0].EndsWith(path));
		return line == null ? null : line.Substring(line.IndexOf(": ") + 2).TrimEnd('\r');
	}

	public List<Commands.Block> Blocks()
	{
		return Commands.Blocks();
	}

	public void Click(Commands.Block block)
	{
		Commands.Click(block.screen.x, block.screen.y);
	}

	// Clicks the nearest live block until the wave moves on (or the clicks run out); returns the clicks made.
	public int ClickUntilWaveChanges(int maxClicks = 2000)
	{
		int wave = Arena.GetCurArenaIndex();
		int clicks = 0;
		while (Arena.GetCurArenaIndex() == wave && clicks < maxClicks)
		{
			var blocks = Blocks().Where(b => b.enemy != null).ToList();
			if (blocks.Count == 0)
				EngineHost.Step();
			else
				Click(blocks.OrderBy(b => (b.enemy.transform.position - Camera.main.transform.position).sqrMagnitude).First());
			clicks++;
		}
		return clicks;
	}

	public void Dispose()
	{
		// Checked before Reset, which would clear the errors the engine logged during the test.
		Assert.Empty(EngineHost.Errors);
		EngineHost.Reset();
		// A folder still in use stays behind rather than failing the test.
		try { Directory.Delete(folder, true); } catch (IOException) { }
	}
}
