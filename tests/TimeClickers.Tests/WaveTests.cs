// Waves of blocks, gold pickups reaching the bank, and what the HUD shows, played through the host's scenes.
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

public class WaveTests
{
	// Sets the reached wave through the save (a player's hours of play), then starts the program again on it.
	static void StartAtWave(Game game, int wave)
	{
		var json = new JSONObject();
		json.AddField("arenaIndex", wave);
		json.AddField("maxArenaIndex", wave);
		UnityEngine.Object.FindObjectOfType<Arena>().FromJson(json);
		UnityEngine.Object.FindObjectOfType<SaveLoad>().Save();
		game.Start(play: false);
		// Seeding with the wave number after the restart makes each wave's layout repeat from run
		// to run.
		UnityEngine.Random.seed = wave;
		game.Run("press playButton", "wait 3.1");
	}

	static string[] PreviewNumbers()
	{
		return UnityEngine.Object.FindObjectsOfType<UIArenaPreview>().Select(p => p.textArenaNumber.text).OrderBy(int.Parse).ToArray();
	}

	static void AssertBlocksHoldTheWaveHP(Game game, int minBlocks, int maxBlocks)
	{
		var blocks = game.Blocks();
		// This needs at least one Red block, since White blocks hold 10 times and Yellow 100 times
		// a Red's HP.
		double red = blocks.Where(b => b.name == "Red").Select(b => b.hp).First();
		Assert.All(blocks.Where(b => b.name == "White"), b => Assert.Equal(red * 10, b.hp, 9));
		Assert.All(blocks.Where(b => b.name == "Yellow"), b => Assert.Equal(red * 100, b.hp, 9));
		Assert.InRange(blocks.Count, minBlocks, maxBlocks);
		Assert.Equal(Arena.GetArenaHP(), blocks.Sum(b => b.hp), 6);
		Assert.Equal(Arena.GetArenaHP(), Arena.TotalArenaHP(), 6);
	}

	[Fact]
	public void WaveOneShowsItsHPAndABlockWhoseKillPaysGoldIntoTheBank()
	{
		using (var game = new Game())
		{
			game.Run("wait 0.1");
			var block = game.Blocks().Single();
			Assert.Equal(ClickerUtils.FormatValue(block.hp) + " HP", game.Text("textWaveHP"));
			Assert.Equal("0", game.Text("WidgetGold/textGold"));
			ParticleSystem explosion = UnityEngine.Object.FindObjectOfType<VirtualPS>().smallExplosion;

			game.Click(block);
			Assert.True(explosion.emitted > 0);
			Gold gold = UnityEngine.Object.FindObjectOfType<Gold>();
			// Gold dropped is the block's HP / 15, rounded up.
			Assert.Equal(Math.Ceiling(block.hp / 15), gold.goldValue);
			// The crosshair stays on the spot: the pickup is collected once it can be, and flies to the widget.
			game.Run("wait 0.4");
			Assert.Equal(WidgetGold.GetPosition(), gold.GetComponent<TweenPosition>().end);
			// Flying to the widget is not banking yet; the bank moves only when the pickup
			// arrives.
			Assert.Equal(0, GoldBank.TotalGold());
			game.Run("wait 0.6");
			// Unity's == treats a destroyed object as null, so this checks the pickup is gone.
			Assert.True(gold == null);
			Assert.Equal(1, GoldBank.TotalGold());
			Assert.Equal("1", game.Text("WidgetGold/textGold"));
			Assert.Contains(UnityEngine.Object.FindObjectOfType<OneShotAudio>().GetComponentsInChildren<AudioSource>(), s => s.playCount == 1);
		}
	}

	[Fact]
	public void AWavesBlocksTogetherHoldTheWavesHP()
	{
		using (var game = new Game())
		{
			UnityEngine.Random.seed = 1;
			game.Click(game.Blocks().Single());
			game.Run("wait 1");
			AssertBlocksHoldTheWaveHP(game, 40, 60);
			StartAtWave(game, 10);
			AssertBlocksHoldTheWaveHP(game, 100, 120);
		}
	}

	[Fact]
	public void AfterTheKillsAWaveNeedsTheWaveNumberRisesAndThePreviewsMoveBetweenReachedWaves()
	{
		using (var game = new Game())
		{
			StartAtWave(game, 4);
			// The gold of waves 1 to 3 levels the Click Pistol up so that a click kills any block of wave 4.
			GoldBank.AddGold(500);
			for (int i = 0; i < 15; i++)
				game.Run("press skillTemplate(Clone)/buyButton");
			game.ClickUntilWaveChanges(1000);
			game.Run("wait 0.1");
			Assert.Equal(5, Arena.GetCurArenaIndex());
			// The previews show two waves on each side of the current one.
			Assert.Equal(new[] { "3", "4", "5", "6", "7" }, PreviewNumbers());

			game.Run("press arenaPreviewTemplate(Clone)/button", "wait 1");
			Assert.Equal(4, Arena.GetCurArenaIndex());
			Assert.Equal(new[] { "2", "3", "4", "5", "6" }, PreviewNumbers());
			// Wave 4 has no boss, while wave 5 (see the boss test) does.
			Assert.Null(game.Text("TextBossValue"));
			game.Run("press arenaPreviewTemplate(Clone)/button", "wait 1");
			Assert.Equal(5, Arena.GetCurArenaIndex());
			Assert.Equal(new[] { "3", "4", "5", "6", "7" }, PreviewNumbers());
		}
	}

	[Fact]
	public void ABossWaveHasATimerAndRestartsWhenItRunsOut()
	{
		using (var game = new Game())
		{
			StartAtWave(game, 5);
			Assert.Equal("30s", game.Text("textBossTime"));
			game.Click(game.Blocks().First());
			Assert.True(Arena.RemainingArenaHP() < Arena.GetArenaHP());
			float start = Time.time;
			while (Arena.GetBossTimeRemaining() > 0)
				EngineHost.Step();
			// The timer was already running before start was read, hence the lower bound of 28;
			// 30.05 allows a frame's overshoot.
			Assert.InRange(Time.time - start, 28f, 30.05f);
			Assert.Equal("0s", game.Text("textBossTime"));
			Assert.Empty(game.Blocks());
			game.Run("wait 1");
			Assert.Equal(5, Arena.GetCurArenaIndex());
			Assert.Equal("30s", game.Text("textBossTime"));
			Assert.Equal(Arena.GetArenaHP(), Arena.RemainingArenaHP(), 6);
		}
	}

	// The notation is read once per run, so the restart is a second run of the program, on the same save.
	[Fact]
	public void TheNotationSettingChangesWhatTheHUDShowsAfterARestart()
	{
		using (var game = new Game())
		{
			GoldBank.AddGold(1.5e26);
			Assert.Equal("150c", game.Text("WidgetGold/textGold"));
			// The HUD's settings button opens the pop-up (a listener set in the Unity scene).
			EngineHost.AllGameObjects.Select(go => go.GetComponent<UIPopUpSettings>()).Single(s => s != null).Show();
			game.Run("press NumberNotation");
			Assert.Equal("Scientific Engineering", game.Text("NumberNotation/textCaption"));
			UnityEngine.Object.FindObjectOfType<SaveLoad>().Save();
			// Still 150c, because the notation read at start holds for this run.
			Assert.Equal("150c", game.Text("WidgetGold/textGold"));

			// 1.5e26 is 150 × 10²⁴, with the exponent kept to a multiple of 3.
			Assert.Contains("WidgetGold/textGold: 150e²⁴", RunProgram("press playButton", "wait 3", "show textGold"));
		}
	}

	static string RunProgram(params string[] commands)
	{
		// UTF-8 output so the superscript digits come through intact.
		var start = new ProcessStartInfo("dotnet", typeof(Commands).Assembly.Location)
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8,
		};
		using (Process program = Process.Start(start))
		{
			program.StandardInput.WriteLine(string.Join("\n", commands) + "\nquit");
			// The output is read to its end before waiting, so a full pipe cannot stall the
			// program.
			string output = program.StandardOutput.ReadToEnd();
			program.WaitForExit();
			return output;
		}
	}
}
