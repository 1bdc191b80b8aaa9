/*
 * Drives the game through the headless host to check saving and loading: the autosave, the save
 * button, idle gold after time away, export and import codes, resetting, device pairing with the
 * cloud save, sign-in, and the loader scene. Each test runs its own Game in a using block and acts
 * through Run command strings. Most tests first play until the wave changes, so there is progress
 * to keep. Each then asserts on the prefs file, PlayerPrefs, the static game classes or the HUD
 * texts. game.Start begins a second run on the same stored state, so anything asserted after it
 * must have come back from the save.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveTests
{
	/// <summary>
	/// Tests read this file raw to see whether the SaveFile key has reached disk, not just the
	/// in-memory prefs.
	/// </summary>
	static string PrefsFile(Game game) => Path.Combine(game.folder, "playerprefs.json");

	// Moves the saved game's time back, as if the player had been away that long.
	static void BeAway(TimeSpan away)
	{
		// The stored save is encrypted, so it is decrypted, edited as text and encrypted again
		// before it is written back.
		string save = Encryption.DecryptString(PlayerPrefs.GetString("SaveFile"));
		// SaveTicks is held as a quoted number, and subtracting the away ticks makes the save look
		// older; one hour is 36,000,000,000 ticks. If the pattern does not match, the save stays
		// unchanged.
		save = Regex.Replace(save, "\"SaveTicks\":\"(\\d+)\"", m => "\"SaveTicks\":\"" + (long.Parse(m.Groups[1].Value) - away.Ticks) + "\"");
		// Only PlayerPrefs changes here; the next game.Start is what reads the older time.
		PlayerPrefs.SetString("SaveFile", Encryption.EncryptString(save));
	}

	/// <summary>
	/// Reset needs its confirmation, and the one-second wait lets it finish before the caller
	/// asserts.
	/// </summary>
	static void ResetAllProgress(Game game) => game.Run("press UIButtonResetAllProgress", "press UIPopUpYesNo/buttonYes", "wait 1");

	/// <summary>
	/// The pairing test asserts Connected right after this same four-second wait, so the wait is
	/// what lets the pairing complete.
	/// </summary>
	static void PairDevice(Game game) => game.Run("press buttonOpenSettings", "press UIButtonPairDevice", "press UIPopUpPairDevice/buttonOK", "wait 4");

	[Fact]
	public void AutosaveAndSaveButtonKeepTheGameForTheNextRunWithTheGoldEarnedWhileAway()
	{
		using (var game = new Game())
		{
			game.ClickUntilWaveChanges();
			// The test expects the autosave between 59 and 61 seconds of game time: before the
			// wait ends the prefs file has no SaveFile, and two seconds later it has one.
			game.Run("wait " + (59 - Time.time));
			Assert.DoesNotContain("SaveFile", File.ReadAllText(PrefsFile(game)));
			game.Run("wait 2");
			Assert.Contains("SaveFile", File.ReadAllText(PrefsFile(game)));

			game.Run("press UIButtonSave");
			Assert.StartsWith("Last saved | 0 seconds ago", game.Text("textLastSaved"));
			// The gold at save time; after an hour away, the idle gold must exceed it and be added
			// on top of it.
			double gold = GoldBank.TotalGold();
			BeAway(TimeSpan.FromHours(1));

			// The new run loads the edited save, so wave 2 and the idle gold both come from disk.
			game.Start();
			Assert.Equal(2, Arena.GetCurArenaIndex());
			double idleGold = SaveLoad.GetIdleGoldEarned();
			Assert.True(idleGold > gold);
			Assert.True(GoldBank.TotalGold() >= gold + idleGold);
			// The spaces around the value make it match as a whole number in the message, not as
			// part of a longer one.
			Assert.Contains(" " + ClickerUtils.FormatValue(idleGold) + " ", game.Text("textIdleGold"));
		}
	}

	[Fact]
	public void ExportedCodeBringsTheGameBackAfterResetAndABrokenCodeIsRefused()
	{
		using (var game = new Game())
		{
			game.ClickUntilWaveChanges();
			// After confirmation, the export puts the code on the host clipboard, and that code is
			// the encrypted save string itself.
			game.Run("press UIButtonExport", "press UIPopUpYesNo/buttonYes");
			string code = EngineHost.Clipboard;
			Assert.Equal(PlayerPrefs.GetString("SaveFile"), code);

			ResetAllProgress(game);
			Assert.Equal(1, Arena.GetCurArenaIndex());
			game.Run("paste " + code, "press UIButtonImport", "press UIPopUpYesNo/buttonYes", "wait 1");
			Assert.Equal(2, Arena.GetCurArenaIndex());

			double gold = GoldBank.TotalGold();
			char[] broken = code.ToCharArray();
			// A middle character becomes B if it was A and A otherwise, so the code differs from
			// the real one in exactly one place; a 100-character code changes at index 50.
			broken[code.Length / 2] = broken[code.Length / 2] == 'A' ? 'B' : 'A';
			// Both the corrupted code and plain text must be refused and leave the stored save,
			// the wave and the gold as they were.
			foreach (string bad in new[] { new string(broken), "not a code" })
				game.Run("paste " + bad, "press UIButtonImport", "press UIPopUpYesNo/buttonYes", "wait 1");
			Assert.Equal(code, PlayerPrefs.GetString("SaveFile"));
			Assert.Equal(2, Arena.GetCurArenaIndex());
			Assert.True(GoldBank.TotalGold() >= gold);
			// A click that still lowers the wave's HP shows the game plays on after the refused
			// imports.
			double hp = Arena.RemainingArenaHP();
			game.Click(game.Blocks().First());
			Assert.True(Arena.RemainingArenaHP() < hp);
		}
	}

	[Fact]
	public void ResetAllProgressStartsAgainAtWaveOneWithNoGoldButKeepsMuteAndVolume()
	{
		using (var game = new Game())
		{
			game.ClickUntilWaveChanges();
			game.Run("press UIButtonMute");
			// The volume is set on the slider component directly, and the save button stores it
			// with the mute flag.
			EngineHost.AllGameObjects.First(go => go.name == "SFXVolume").GetComponent<Slider>().value = 0.2f;
			game.Run("press UIButtonSave");

			ResetAllProgress(game);
			// The new run must start from the wiped progress, yet still find MUTE and SFXVolume in
			// PlayerPrefs.
			game.Start();
			Assert.Equal(1, Arena.GetCurArenaIndex());
			Assert.Equal(0, GoldBank.TotalGold());
			Assert.Equal("0", game.Text("textGold"));
			Assert.Equal(1, PlayerPrefs.GetInt("MUTE"));
			Assert.Equal(0.2f, PlayerPrefs.GetFloat("SFXVolume"));
		}
	}

	[Fact]
	public void PairingShowsACodeConnectsTheCloudAndAFreshDeviceLoadsTheCloudSave()
	{
		using (var game = new Game())
		{
			game.ClickUntilWaveChanges();
			game.Run("press buttonOpenSettings", "press UIButtonPairDevice");
			// The pair code must be exactly six upper-case letters or digits.
			Assert.Matches("^[A-Z0-9]{6}$", game.Text("textPairCode"));
			game.Run("press UIPopUpPairDevice/buttonOK", "wait 4");
			Assert.EndsWith("Cloud Save:</color> Connected", game.Text("textLastSaved"));
			// Once the device is paired, the pair button is no longer among the pressable objects.
			Assert.Null(Commands.Find("UIButtonPairDevice"));
			game.Run("press buttonOpenSettings");
			Assert.Equal("Device Paired | Cloud Save Active", game.Text("textDeviceSummary"));

			// With the prefs file gone, the next start is a fresh device at wave 1, so wave 2
			// after pairing can only come from the cloud.
			File.Delete(PrefsFile(game));
			game.Start();
			Assert.Equal(1, Arena.GetCurArenaIndex());
			PairDevice(game);
			Assert.Equal(2, Arena.GetCurArenaIndex());
		}
	}

	[Fact]
	public void AFailedCloudSaveMarksTheIconAndAnOlderCloudSaveIsNotTaken()
	{
		using (var game = new Game())
		{
			PairDevice(game);
			Assert.NotNull(Commands.Find("iconCloudGO"));
			// Makes the services unreachable, so the next save's cloud upload fails and the floppy
			// icon replaces the cloud one.
			BelbeRia.TG_Services.Reachable = false;
			game.ClickUntilWaveChanges();
			game.Run("press UIButtonSave", "wait 0.1");
			Assert.Null(Commands.Find("iconCloudGO"));
			Assert.NotNull(Commands.Find("iconFloppyGO"));
			Assert.EndsWith("Cloud Save:</color> Not Connected", game.Text("textLastSaved"));

			// The new run reconnects and stays at wave 2 rather than taking the older cloud copy,
			// which the failed upload left behind.
			game.Start();
			Assert.True(BelbeRia.TG_Services.IsConnected);
			Assert.Equal(2, Arena.GetCurArenaIndex());

			// A portal that can't store the save fails it too.
			string cloudSave = Path.Combine(game.folder, "portal", "accounts", "Player", "save.json");
			File.Delete(cloudSave);
			// A directory at the save file's path makes storing the cloud save fail even while the
			// services are reachable.
			Directory.CreateDirectory(cloudSave);
			game.Run("press UIButtonSave", "wait 0.1");
			Assert.EndsWith("Cloud Save:</color> Not Connected", game.Text("textLastSaved"));
		}
	}

	[Fact]
	public void GooglePlayButtonSignsInAndOut()
	{
		using (var game = new Game())
		{
			// The same button signs in and out; the leaderboards button exists only while signed
			// in.
			game.Run("press UIButtonGooglePlay");
			Assert.NotNull(Commands.Find("buttonLeaderboards"));
			game.Run("press UIButtonGooglePlay");
			Assert.Null(Commands.Find("buttonLeaderboards"));
		}
	}

	[Fact]
	public void StartedAtTheLoaderTheArenaLoadsByItself()
	{
		// With play: false, the test clears the host and starts the Loader scene itself; one
		// second later the Arena scene must be loaded.
		using (var game = new Game(play: false))
		{
			EngineHost.Reset();
			Scenes.Start("Loader");
			game.Run("wait 1");
			Assert.Equal("Arena", Application.loadedLevelName);
		}
	}
}
