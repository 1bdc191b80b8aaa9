// Stand-in for Code Stage's Anti-Cheat Toolkit (ObscuredTypes): the per-instance random keys.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	internal static class ObscuredKey
	{
		public static int NextInt()
		{
			return Random.Shared.Next(1, int.MaxValue);
		}

		public static long NextLong()
		{
			return Random.Shared.NextInt64(1, long.MaxValue);
		}
	}
}
