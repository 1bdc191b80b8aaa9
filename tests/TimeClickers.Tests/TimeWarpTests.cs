// Time Cubes, Time Warp, the Artifacts they buy, and respec, played through the host.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test runs its own Game and sets up cubes either through the save AtWave100 imports or
/// through NewGamePlus calls. It then acts through Run and reads the result from texts, stats and
/// artifact levels.
/// </summary>
public class TimeWarpTests
{
	/// <summary>
	/// No cubes are held and no reward is waiting; this is AtWave100's default NewGamePlus section.
	/// </summary>
	const string NoCubes = "{\"timeCubes\":\"0\",\"timeCubesReward\":\"0\"}";

	// A game at wave 100 with all ten abilities bought, as a player who got there would export it, brought in through
	// the game's own import button. heroLevel 0: no team; 600 (with 35 upgrades): a team that clears wave 100 in seconds.
	static Game AtWave100(string newGamePlus = NoCubes, string totalTimeCubes = "0", int startWaveLevel = 0, int heroLevel = 0)
	{
		var game = new Game();
		// With heroLevel 0, the purchase count is 0 as well, so all five members are left unhired.
		string hero = "{\"curLevel\":" + heroLevel + ",\"curPurchasedUpgrades\":" + (heroLevel > 0 ? 35 : 0) + "}";
		// Six artifact entries, types 0 to 5. Only type 5 carries startWaveLevel, which the respec
		// test reads back as the StartWave level.
		string artifacts = string.Join(",", Enumerable.Range(0, 6).Select(i => "{\"artifactType\":" + i + ",\"level\":" + (i == 5 ? startWaveLevel : 0) + "}"));
		// The save is built as plain JSON text and encrypted below, as an exported code would be.
		string save = "{\"saveFileCreationDate\":\"638000000000000000\",\"Arena\":{\"arenaIndex\":100,\"maxArenaIndex\":100},"
			+ "\"ActiveAbilities\":{\"curPurchasedAbilities\":10},\"Skills\":{\"Skills\":[{\"curLevel\":100,\"curPurchasedUpgrades\":6}]},"
			+ "\"Heroes\":{\"Heroes\":[" + string.Join(",", Enumerable.Repeat(hero, 5)) + "]},\"Artifacts\":{\"Artifacts\":[" + artifacts + "]},"
			+ "\"Stats\":{\"Total Time Cubes\":\"" + totalTimeCubes + "\"},\"NewGamePlus\":" + newGamePlus + "}";
		// The import needs its confirmation and half a second before the arena reports wave 100.
		game.Run("paste " + Encryption.EncryptString(save), "press UIButtonImport", "press buttonYes", "wait 0.5");
		Assert.Equal(100, Arena.GetCurArenaIndex());
		return game;
	}

	static NewGamePlus NewGamePlus { get { return Object.FindObjectOfType<NewGamePlus>(); } }

	static double Stat(string key)
	{
		return Object.FindObjectOfType<Stats>().GetStat(key).value;
	}

	static Artifact StartWave { get { return Artifacts.GetArtifact(Artifact.ArtifactType.StartWave); } }

	// Steps frames until DONE holds or SECONDS of game time have passed.
	static void StepUntil(System.Func<bool> done, float seconds)
	{
		// Each step counts as 1/30 of a second, so 5 seconds allows at most 150 steps. The final
		// assert fails the test if done still does not hold.
		for (float t = 0; !done() && t < seconds; t += 1 / 30f)
			EngineHost.Step();
		Assert.True(done());
	}

	[Fact]
	public void WaveHundredBossDropsTimeCubesThatAWarpPaysOutFromWaveOne()
	{
		using (var game = AtWave100(heroLevel: 600))
		{
			// The seed is set after the load so the boss's drops repeat.
			UnityEngine.Random.seed = 1;
			Assert.Equal("Unlocks when you collect some Time Cubes", game.Text("textDimensionWarpReward"));
			// Waits first for the Time Cube block to appear, then for it to be gone.
			StepUntil(() => game.Blocks().Any(b => b.name == "TimeCube"), 5);
			StepUntil(() => !game.Blocks().Any(b => b.name == "TimeCube"), 15);
			// The boss's Time Cube block breaks into cubes that float, then fly to the HUD together: the timeline's reward.
			Assert.Equal(Arena.GetTimeCubeBossWave(100), Object.FindObjectsOfType<TimeCube>().Length);
			// The reward is credited only once the cubes have reached the HUD.
			StepUntil(() => NewGamePlus.GetTimeCubesReward() > 0, 6);
			Assert.Equal(10ul, NewGamePlus.GetTimeCubesReward());
			Assert.Equal("Start a new timeline to receive 10 Time Cubes", game.Text("textDimensionWarpReward"));

			game.Run("press warpButton");
			Assert.StartsWith("Want to Time Warp and receive 10 Time Cubes?", game.Text("UIPopUpYesNo/textMessage"));
			// The warp restarts at wave 1 with no gold and pays the 10 cubes. At 10% each, they
			// give 1 + 10 × 0.1 = 2.0x DPS.
			game.Run("press buttonYes", "wait 0.5");
			Assert.Equal(1, Arena.GetCurArenaIndex());
			Assert.Equal("0", game.Text("WidgetGold/textGold"));
			Assert.Equal("10", game.Text("textTimeCubeCount"));
			Assert.Equal("Time Cubes | 2.0x DPS", game.Text("UITimeCubes/textHint"));
			Assert.Equal(1, Stat("Total Time Warps"));
		}
	}

	[Fact]
	public void AnUnlockedArtifactsBuyButtonSpendsCubesAndStartWaveMovesWhereAWarpStarts()
	{
		using (var game = AtWave100("{\"timeCubes\":\"5\",\"timeCubesReward\":\"3\"}", "5"))
		{
			game.Run("press UITimeCubes/buttonArtifacts");
			Assert.Equal("0 of 200", game.Text("StartWave/textLevel"));
			// One level costs one cube (5 → 4) and makes a warp start at wave 11; the next level
			// would move it to 21.
			game.Run("press StartWave/mobileBuyButton");
			Assert.Equal("1 of 200", game.Text("StartWave/textLevel"));
			Assert.Equal("Next: | 21", game.Text("StartWave/textEffect"));
			Assert.Equal("4", game.Text("textTimeCubeCount"));

			game.Run("press buttonClose", "press warpButton", "press buttonYes", "wait 0.5");
			// The warp starts at wave 11 and adds the 3 reward cubes: 4 + 3 = 7.
			Assert.Equal(11, Arena.GetCurArenaIndex());
			Assert.Equal("7", game.Text("textTimeCubeCount"));
		}
	}

	[Fact]
	public void RespecGivesBackEveryCubeAndRestartsAtWaveOneWithoutCountingAWarp()
	{
		// 4 held cubes and 1 spent on the StartWave level make the total of 5.
		using (var game = AtWave100("{\"timeCubes\":\"4\",\"timeCubesReward\":\"3\"}", "5", startWaveLevel: 1))
		{
			Assert.Equal(1u, StartWave.GetLevel());
			game.Run("press UITimeCubes", "press UIButtonRespec");
			Assert.StartsWith("Want to redo your Artifact purchases?", game.Text("UIPopUpYesNo/textMessage"));
			game.Run("press buttonYes", "wait 0.5");
			Assert.Equal(1, Arena.GetCurArenaIndex());
			Assert.Equal(0u, StartWave.GetLevel());
			// The spent cube back, and this timeline's three made available.
			Assert.Equal("8", game.Text("textTimeCubeCount"));
			// The total goes from 5 to 8 as the reward is added, and the respec counts no warp.
			Assert.Equal(8, Stat("Total Time Cubes"));
			Assert.Equal(0, Stat("Total Time Warps"));
			// Counted as a redo, kept by the respec's save.
			game.Start();
			Assert.Contains("Total Redos: <color=#fff>1</color>", game.Text("textStatsList"));
		}
	}

	[Fact]
	public void TheRewardIsPaidOnce()
	{
		using (var game = new Game())
		{
			// Rewards within one timeline add up, 2 + 2 = 4.
			NewGamePlus.AddTimeCubesReward(2);
			NewGamePlus.AddTimeCubesReward(2);
			Assert.Equal(4, Stat("Timeline Time Cubes"));
			NewGamePlus.DoTimeWarp();
			game.Run("wait 0.5");
			// A second warp straight after pays nothing more, because the first one cleared the
			// reward.
			NewGamePlus.DoTimeWarp();
			game.Run("wait 0.5");
			Assert.Equal(4ul, NewGamePlus.GetTotalTimeCubes());
			Assert.Equal(0ul, NewGamePlus.GetTimeCubesReward());
			Assert.Equal(4, Stat("Total Time Cubes"));
			Assert.Equal(0, Stat("Timeline Time Cubes"));
			// The timeline count is reset, while the timeline maximum keeps 4.
			Assert.Equal(4, Stat("Timeline Max Time Cubes"));
		}
	}

	[Fact]
	public void EachUnspentCubeAddsTenPercentTeamDps()
	{
		using (var game = new Game())
		{
			// 1000 gold hires the first member with key A, so there is DPS to compare before any
			// cubes.
			GoldBank.AddGold(1000);
			game.Run("key A");
			double dps = Heroes.GetDPS();
			NewGamePlus.AddTimeCubesReward(10);
			NewGamePlus.DoTimeWarp();
			game.Run("wait 0.5");
			Assert.Equal(2.0, NewGamePlus.GetTimeCubeDPSMultiplier(), 6);
			GoldBank.AddGold(1000);
			game.Run("key A");
			// Hiring again after the warp, with 10 unspent cubes, gives twice the first DPS.
			Assert.Equal(2 * dps, Heroes.GetDPS(), 6);

			// Spending one cube leaves 9, so the multiplier drops to 1 + 9 × 0.1 = 1.9.
			StartWave.BuyUpgrade();
			Assert.Equal(1.9, NewGamePlus.GetTimeCubeDPSMultiplier(), 6);
			Assert.Equal("Time Cubes | 1.9x DPS", game.Text("UITimeCubes/textHint"));
		}
	}

	[Fact]
	public void LockedAndUnaffordableArtifactsAreRefused()
	{
		using (var game = new Game())
		{
			game.Run("press UITimeCubes");
			// With no cubes the buy button is absent, and a direct BuyUpgrade call leaves the
			// level at 0.
			Assert.Null(game.Text("StartWave/mobileBuyButton"));
			Assert.Equal("nothing to press at: StartWave/mobileBuyButton", game.Run("press StartWave/mobileBuyButton").Trim());
			StartWave.BuyUpgrade();
			Assert.Equal(0u, StartWave.GetLevel());

			NewGamePlus.AddTimeCubesReward(5);
			NewGamePlus.DoTimeWarp();
			game.Run("wait 0.5", "press UITimeCubes");
			// GoldFindRed stays locked even with 5 cubes, so neither its button nor BuyUpgrade
			// spends any.
			Artifact goldFindRed = Artifacts.GetArtifact(Artifact.ArtifactType.GoldFindRed);
			Assert.True(goldFindRed.IsLocked());
			Assert.Equal("nothing to press at: GoldFindRed/mobileBuyButton", game.Run("press GoldFindRed/mobileBuyButton").Trim());
			goldFindRed.BuyUpgrade();
			Assert.Equal(0u, goldFindRed.GetLevel());
			Assert.Equal("5", game.Text("textTimeCubeCount"));
		}
	}

	[Fact]
	public void ASaveKeepsCubesTheRewardAndArtifacts()
	{
		using (var game = new Game())
		{
			NewGamePlus.AddTimeCubesReward(5);
			NewGamePlus.DoTimeWarp();
			game.Run("wait 0.5");
			// One of the 5 cubes goes on StartWave, leaving 4, and a new reward of 2 waits; the
			// save must keep these and the warp count.
			StartWave.BuyUpgrade();
			NewGamePlus.AddTimeCubesReward(2);
			game.Run("press UIButtonSave");

			game.Start();
			Assert.Equal(4ul, NewGamePlus.GetTotalTimeCubes());
			Assert.Equal(2ul, NewGamePlus.GetTimeCubesReward());
			Assert.Equal(1u, StartWave.GetLevel());
			Assert.Equal(1, Stat("Total Time Warps"));
			Assert.Equal("4", game.Text("textTimeCubeCount"));
		}
	}
}
