/*
 * Each test builds a Game, which starts the Splash and presses Play. It then plays through host
 * command lines (key, press, click, slide, wait) and reads the results from the text that show
 * prints, from the game's static accessors and from components found in the scene. The helpers set
 * up shared starting points: Unlock for pistol levels and abilities, StartAtWave for a saved wave,
 * and AlertComes to wait for an alert header.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = ActiveAbilities.Ability.State;
using Type = ActiveAbilities.AbilityType;

// Active abilities, idle mode, achievements and stats, settings, tutorials, open-URL buttons and the page messages,
// played through the host's scenes.
public class PlayTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from seed 10 and meets the
	/// same blocks and random rolls from run to run.
	/// </summary>
	public PlayTests()
	{
		Random.seed = 10;
	}

	/// <summary>
	/// Turns one command into COUNT copies for Game.Run, which runs them in order: Times("key H",
	/// 3) is three separate key H lines.
	/// </summary>
	static string[] Times(string command, int count)
	{
		return Enumerable.Repeat(command, count).ToArray();
	}

	static State StateOf(Type type)
	{
		return ActiveAbilities.GetAbility(type).GetState();
	}

	// Gold, then as a player: H to level the Click Pistol to its first upgrade (which shows the unlocks), C per ability.
	static void Unlock(Game game, int abilities, double gold = 1e22)
	{
		// The gold comes first so the key presses below have it to buy with; callers can pass
		// less, as the boss test's 1e5 does.
		GoldBank.AddGold(gold);
		game.Run(Times("key H", 11));
		game.Run(Times("key C", abilities));
		// Fails here, during setup, unless exactly ABILITIES purchases went through, rather than
		// at a later state check.
		Assert.Equal(abilities, ActiveAbilities.GetPurchasedAbilityTotal());
	}

	// The game saved at WAVE and started again on that save.
	static void StartAtWave(Game game, int wave)
	{
		// Both the current and the highest wave become WAVE; for 5 the JSON is
		// {"arenaIndex":5,"maxArenaIndex":5}.
		Object.FindObjectOfType<Arena>().FromJson(new JSONObject("{\"arenaIndex\":" + wave + ",\"maxArenaIndex\":" + wave + "}"));
		// Save has to run before Start, which reloads the program from this game's prefs; without
		// it the restart would not begin at WAVE.
		Object.FindObjectOfType<SaveLoad>().Save();
		game.Start();
	}

	static bool AlertComes(Game game, string header)
	{
		// Allows up to 40 half-second waits, so 20 seconds of game time at most. The check after
		// the loop still counts a header that shows up on the last wait.
		for (int i = 0; i < 40 && game.Text("UIAlerts/textHeader") != header; i++)
			game.Run("wait 0.5");
		return game.Text("UIAlerts/textHeader") == header;
	}

	[Fact]
	public void AbilitiesUnlockByButtonOrCAndRunByButtonKeysSpaceOrActivateAllThenCoolDown()
	{
		using (var game = new Game())
		{
			GoldBank.AddGold(1e22);
			Assert.Null(Commands.Find("unlockButton"));
			// Eleven pistol levels bring the first upgrade. unlockButton, absent just before, can
			// then be pressed, and C unlocks a second ability.
			game.Run(Times("key H", 11));
			game.Run("press unlockButton", "key C");
			Assert.Equal(2, ActiveAbilities.GetPurchasedAbilityTotal());
			// The cost text is read with two abilities unlocked.
			Assert.Equal("2.02M", game.Text("textUnlockCost"));

			// abilityButton starts Automatic Fire and key 2 starts Spread Shots; after one second
			// the first button counts down from 28s.
			game.Run("press abilityButton", "key 2", "wait 1");
			Assert.Equal(State.Active, StateOf(Type.AutomaticFire));
			Assert.Equal(State.Active, StateOf(Type.SpreadShots));
			Assert.Equal("28s", game.Text("abilityButtonTemplate(Clone)/textCooldown"));
			// Two more unlocks make four; after Space, Augmented Aim is expected to be Active.
			game.Run("key C", "key C", "key Space");
			Assert.Equal(State.Active, StateOf(Type.AugmentedAim));
			// A fifth unlock, then the Activate All button, is expected to start Overcharged too.
			game.Run("key C", "press UIButtonActivateAll");
			Assert.Equal(State.Active, StateOf(Type.Overcharged));

			// Then Automatic Fire recharges for a minute; the Cooldown ability (key 0) takes an hour off the others'.
			game.Run(Times("key C", 5));
			// The 2 + 2 + 1 + 5 unlocks make ten, which brings in Cooldown on key 0. After 1 +
			// 29.5 seconds Automatic Fire is recharging, and its button shows 59s.
			game.Run("wait 29.5");
			Assert.Equal(State.Recharging, StateOf(Type.AutomaticFire));
			Assert.Equal("59s", game.Text("abilityButtonTemplate(Clone)/textCooldown"));
			// The 0.2 s wait lets frames run after key 0 before the states are read.
			game.Run("key 0", "wait 0.2");
			Assert.Equal(State.Ready, StateOf(Type.AutomaticFire));
			Assert.Equal(State.Ready, StateOf(Type.SpreadShots));
			// The first abilityButton that show lists is expected to be the first row's, tagged
			// [button].
			Assert.StartsWith("UIAbilityButtonList/rows0/abilityButtonTemplate(Clone)/abilityButton [button]\n", game.Run("show abilityButton ["));
			// Cooldown's own effect does not reset Cooldown, which goes on recharging.
			Assert.Equal(State.Recharging, StateOf(Type.Cooldown));
		}
	}

	// The gold that the block drops, shot now.
	static double Drop(Game game, Commands.Block block)
	{
		// The spot is read before the click, which may remove the block. Gold is then matched to
		// that spot through the approximate Vector3 ==, and the values of all coins there are
		// summed.
		Vector3 at = block.enemy.transform.position;
		game.Click(block);
		return Object.FindObjectsOfType<Gold>().Where(g => g.transform.position == at).Sum(g => g.goldValue);
	}

	[Fact]
	public void AbilitiesFireTeamWorkGoldRushAndDimensionShiftRaiseTheirValues()
	{
		using (var game = new Game())
		{
			Unlock(game, 10);
			// Clicks the first listed block, 0.1 s apart, until two Yellow blocks are on screen at
			// once, so both drops below come from blocks of the same kind.
			while (game.Blocks().Count(b => b.name == "Yellow") < 2)
				game.Run("wait 0.1", "click " + game.Blocks().Select(b => b.screen.x + " " + b.screen.y).FirstOrDefault());
			var yellow = game.Blocks().Where(b => b.name == "Yellow").ToList();
			double gold = Drop(game, yellow[0]);
			// Pressing key 6 between the two drops is expected to make the second Yellow block
			// drop more gold.
			game.Run("key 6");
			Assert.True(Drop(game, yellow[1]) > gold);

			// Thirty A presses buy team members, which gives DPS for the checks below.
			game.Run(Times("key A", 30));
			var shots = Object.FindObjectOfType<Stats>().GetStat("Total Clicks");
			double dps = Heroes.GetDPS(), before = shots.value;
			// During one second with keys 1 and 3 active, Total Clicks is expected to grow by 10
			// to 12, and team DPS to be exactly twice dps.
			game.Run("key 1", "key 3", "wait 1");
			Assert.InRange(shots.value - before, 10, 12);
			Assert.Equal(dps * 2, Heroes.GetDPS());

			// key 7 and five seconds give one Dimension Shift, worth 1.05x on top of that. With
			// dps 100 the result is 210; the check rounds to 0 decimals because 1.05 has no exact
			// double.
			game.Run("key 7", "wait 5");
			Assert.Equal(1, ActiveAbilities.GetDimensionShifts());
			Assert.Equal(dps * 2 * 1.05, Heroes.GetDPS(), 0);
			Assert.Contains("Current Dimension Shifts: <color=#fff>1 (1.05x DPS)", game.Text("textStatsList"));
		}
	}

	[Fact]
	public void AfterABossTheAbilitiesRunForFreeWithTheBossDefeatedRewardAlert()
	{
		using (var game = new Game())
		{
			// One ability is bought, then 20 H presses buy pistol levels before the restart at
			// wave 5.
			Unlock(game, 1, 1e5);
			game.Run(Times("key H", 20));
			StartAtWave(game, 5);
			// Automatic Fire is Ready after the restart. Once the wave is cleared by clicking, it
			// is expected to turn Active within a second with no key pressed, and the Boss
			// Defeated Reward alert should name Maximum Damage.
			Assert.Equal(State.Ready, StateOf(Type.AutomaticFire));
			game.ClickUntilWaveChanges();
			game.Run("wait 1");
			Assert.Equal(State.Active, StateOf(Type.AutomaticFire));
			Assert.True(AlertComes(game, "Boss Defeated Reward"));
			Assert.Equal("Maximum Damage", game.Text("UIAlerts/textAlert"));
		}
	}

	[Fact]
	public void IdleButtonCyclesManualAimAutoAimAtTheTeamMembersTargetAndOff()
	{
		using (var game = new Game())
		{
			// There is no idle button before anyone is hired; after 100 gold and A, the button is
			// there to press.
			Assert.Null(Commands.Find("ClickerPistol/UIButtonIdleMode"));
			GoldBank.AddGold(100);
			game.Run("key A");
			var aim = Vector3.zero;
			// Keeps the screen point of the team member's latest Pistol target, so the idle
			// crosshair can be compared with it.
			Object.FindObjectOfType<Heroes>().onTargetChanged.AddListener((weapon, block) =>
			{
				if (weapon == HeroWeapons.WeaponType.Pistol)
					aim = Camera.main.WorldToScreenPoint(block.transform.position);
			});
			var pistol = Object.FindObjectOfType<ClickerPistol>();

			// First press: idle, with a cursor object. After two seconds the crosshair must be
			// within 10 pixels of that target; z is left out because WorldToScreenPoint puts depth
			// there.
			game.Run("press ClickerPistol/UIButtonIdleMode", "wait 2");
			Assert.True(pistol.isIdle);
			Assert.NotNull(Commands.Find("ClickerPistol/UICursor"));
			Assert.True(Vector3.Distance(pistol.GetCrosshairPosition(), new Vector3(aim.x, aim.y, 0)) < 10);
			// The choice is kept for the next run.
			game.Run("press UIButtonSave");
			game.Start();
			// Start builds the scene again, so the pistol is looked up anew.
			pistol = Object.FindObjectOfType<ClickerPistol>();
			Assert.True(pistol.isIdle);

			// Second press: neither idle nor firing, and the cursor is gone.
			game.Run("press ClickerPistol/UIButtonIdleMode");
			Assert.False(pistol.isIdle || pistol.weaponIsActive);
			Assert.Null(Commands.Find("ClickerPistol/UICursor"));

			// Third press: manual aim. After a 0.1 s frame, a click at (100, 200) puts the
			// crosshair exactly there.
			game.Run("press ClickerPistol/UIButtonIdleMode", "wait 0.1", "click 100 200");
			Assert.True(!pistol.isIdle && pistol.weaponIsActive);
			Assert.Equal(new Vector3(100, 200, 0), pistol.GetCrosshairPosition());
		}
	}

	[Fact]
	public void GoalsUnlockAchievementsWithAlertsBonusesAndListShareAndStatsListTheCounts()
	{
		using (var game = new Game())
		{
			// A hundred clicks at one point, counted as 100 pistol shots, reach Sharp Shooter 1,
			// whose alert gives +1 Bullet Damage.
			game.Run(Times("click 10 10", 100));
			Assert.Equal("Achieved Sharp Shooter 1", game.Text("UIAlerts/textHeader"));
			Assert.Equal("+1 Bullet Damage", game.Text("UIAlerts/textAlert"));
			Assert.Equal("1%", game.Text("UIAchievementsList/textProgress"));
			// show prints one textProgress line per achievement template, in list order; only the
			// first two are checked.
			string[] progress = game.Run("press achievementTemplate(Clone) 2", "show achievementTemplate(Clone)/textProgress").Split('\n');
			Assert.EndsWith(": 0 / 0", progress[0]);
			Assert.EndsWith(": 0 / 5.00T", progress[1]);
			// The stats are read after five seconds of waiting.
			game.Run("wait 5");
			Assert.Contains("Achievements Bullet Damage: <color=#fff>+1</color>", game.Text("textStatsList"));
			Assert.Contains("Total Click Pistol Shots: <color=#fff>100</color>", game.Text("textStatsList"));

			// Gold and 60 pistol levels, then a restart at wave 10. The progress text is kept so
			// the test can see Defender 1 change it once wave 10 falls.
			GoldBank.AddGold(1e9);
			game.Run(Times("key H", 60));
			StartAtWave(game, 10);
			string share = game.Text("UIAchievementsList/textProgress");
			game.ClickUntilWaveChanges();
			Assert.Equal(11, Arena.GetCurArenaIndex());
			Assert.True(AlertComes(game, "Achieved Defender 1"));
			Assert.NotEqual(share, game.Text("UIAchievementsList/textProgress"));
		}
	}

	// The scene's T (on the object NAME), hidden or not.
	static T Find<T>(string name = null) where T : Component
	{
		// Goes through EngineHost.AllGameObjects, so inactive objects are found too, such as
		// controls of the closed settings popup. First throws when no object has a T.
		return EngineHost.AllGameObjects.Where(g => name == null || g.name == name).Select(g => g.GetComponent<T>()).First(c => c != null);
	}

	// A critical hit of the Click Pistol; true if the screen shook.
	static bool Shakes(Game game)
	{
		// Fires the critical-hit event directly instead of waiting for a random one.
		ClickerPistol.onCriticalHit.Invoke();
		game.Run("wait 0.1");
		// Read 0.1 s after the hit, while a shake would be running. The 0.5 s wait afterwards
		// gives it time to end before the next call.
		bool shook = Object.FindObjectOfType<ArenaBackground>().shakeTransform.localPosition != Vector3.zero;
		game.Run("wait 0.5");
		return shook;
	}

	[Fact]
	public void SettingsStoreTheirValuesTheirReadersFollowAndVolumeMuteAndFullscreenHold()
	{
		using (var game = new Game())
		{
			// Screen shake is on by default, and the settings popup is not open.
			Assert.True(Shakes(game));
			Assert.Null(Commands.Find("UIPopUpSettings"));
			game.Run("press buttonOpenSettings");
			// By default the frame limit reads 30, and Application.targetFrameRate is 30.
			Assert.Equal("30 Frames Per Second", game.Text("LimitFramerate/textCaption"));
			Assert.Equal(30, Application.targetFrameRate);
			Assert.Contains("UIButtonMute [button]", game.Run("show UIButtonMute"));
			// Each press flips one default, as the checks after the restart show: shake off,
			// post-processing and night mode on, frame limit off, muted, fullscreen.
			game.Run("press ScreenShake", "press PostProcessing", "press NightMode", "press LimitFramerate", "press UIButtonMute", "press UIButtonFullscreen");
			game.Run("slide SFXVolume 0.1");
			game.Run("press buttonClose");
			// Shake is already off before any restart.
			Assert.False(Shakes(game));
			Assert.True(Screen.fullScreen);
			Assert.Equal("Windowed", game.Text("UIButtonFullscreen/textHint"));

			// The restart reads every value back from the stored prefs.
			game.Start();
			Assert.False(Find<Toggle>("ScreenShake").isOn);
			Assert.True(Find<CameraPostEffects>().bloomAndFlares.enabled && Find<UINightMode>().screenOverlay.enabled);
			// With the limit off, the rate is -1, Unity's default target frame rate value.
			Assert.Equal(-1, Application.targetFrameRate);
			Assert.Equal(0.1f, Find<Slider>("SFXVolume").value);
			float volume;
			Find<UIVolumeSlider>("SFXVolume").audioMixer.GetFloat("SFXVolume", out volume);
			// A slider value of 0.1 is expected as -20 on the mixer, which equals 20·log10(0.1);
			// it is compared to 3 decimals.
			Assert.Equal(-20, volume, 3);
			Assert.False(Find<UIButtonMute>().musicAudioSource.isPlaying);
			Find<UIButtonMute>().audioMixer.GetFloat("MasterVolume", out volume);
			// Mute stops the music and sets MasterVolume to -80.
			Assert.Equal(-80, volume);
		}
	}

	[Fact]
	public void TutorialHintsComeWithTheirConditionGoWhenDoneAndNoneAfterATimeWarp()
	{
		using (var game = new Game())
		{
			// hint gives hidden when Commands.Find finds nothing; otherwise it gives the
			// Animator's last trigger, or shown if none has fired. Disappear is the trigger
			// expected once the hint's task is done.
			System.Func<string, string> hint = name => Commands.Find(name) == null ? "hidden" : Commands.Find(name).GetComponent<Animator>().lastTrigger ?? "shown";
			Assert.Equal("shown", hint("tutorialDestroyBlockGO"));
			// At the start, only the destroy-block hint is tagged [hint].
			Assert.Equal("Tutorials/tutorialDestroyBlockGO [hint]", game.Run("show [hint]").Trim());
			Assert.Equal("hidden", hint("tutorialHireHeroGO"));
			game.Click(game.Blocks().First());
			Assert.Equal("Disappear", hint("tutorialDestroyBlockGO"));

			// 1000 gold brings the click-upgrade and hire hints within a 0.1 s wait; H and A then
			// dismiss them and bring up the idle hint.
			GoldBank.AddGold(1000);
			game.Run("wait 0.1");
			Assert.Equal("shown", hint("tutorialUpgradeClickDamageGO"));
			Assert.Equal("shown", hint("tutorialHireHeroGO"));
			game.Run("key H", "key A");
			Assert.Equal("Disappear", hint("tutorialUpgradeClickDamageGO"));
			Assert.Equal("Disappear", hint("tutorialHireHeroGO"));
			Assert.Equal("shown", hint("tutorialIdleModeGO"));
			game.Run("press ClickerPistol/UIButtonIdleMode");
			Assert.Equal("Disappear", hint("tutorialIdleModeGO"));
			// key S shows the buy-multiple hint, and key Z dismisses it.
			game.Run("key S");
			Assert.Equal("shown", hint("tutorialBuyMultipleGO"));
			game.Run("key Z");
			Assert.Equal("Disappear", hint("tutorialBuyMultipleGO"));
			// With zero abilities, Unlock only levels the pistol to its upgrade, which brings up
			// the unlock-ability hint.
			Unlock(game, 0);
			Assert.Equal("shown", hint("tutorialUnlockActiveAbilityGO"));
			game.Run("key C");
			Assert.Equal("Disappear", hint("tutorialUnlockActiveAbilityGO"));
			Assert.Equal("shown", hint("tutorialUseActiveAbilityGO"));
			game.Run("key 1");
			Assert.Equal("Disappear", hint("tutorialUseActiveAbilityGO"));

			// The time warp is called on the component. After it, even 1e9 gold, which brought
			// hints before, must leave every tutorial object inactive.
			Object.FindObjectOfType<NewGamePlus>().DoTimeWarp();
			game.Run("wait 3");
			GoldBank.AddGold(1e9);
			game.Run("wait 1");
			Assert.DoesNotContain(EngineHost.AllGameObjects, g => g.name.StartsWith("tutorial") && g.activeInHierarchy);
		}
	}

	[Fact]
	public void OpenUrlAndSteamStoreButtonsAskSaveThenOpenThePage()
	{
		using (var game = new Game())
		{
			// The save text is read first, to see that answering Yes saves before opening the
			// page.
			string save = PlayerPrefs.GetString("SaveFile");
			game.Run("press UIButtonOpenURL");
			Assert.StartsWith("Want to visit the Time Clickers subreddit?", game.Text("UIPopUpYesNo/textMessage"));
			Assert.Empty(EngineHost.OpenedURLs);
			// No opens nothing; the second ask, answered Yes, prints only the opened URL.
			Assert.Equal("opened URL: https://www.reddit.com/r/TimeClickers/", game.Run("press buttonNo", "press UIButtonOpenURL", "press buttonYes").Trim());
			Assert.NotEqual(save, PlayerPrefs.GetString("SaveFile"));

			// Pressed from settings, the Steam button closes the settings popup for the yes/no
			// one, and settings is open again after Yes.
			game.Run("press buttonOpenSettings", "press UIButtonOpenSteamStorePage");
			Assert.Null(Commands.Find("UIPopUpSettings"));
			Assert.StartsWith("Want to visit Time Clickers on Steam?", game.Text("UIPopUpYesNo/textMessage"));
			game.Run("press buttonYes");
			Assert.Equal("https://store.steampowered.com/app/385770/", EngineHost.OpenedURLs.Last());
			Assert.NotNull(Commands.Find("UIPopUpSettings"));
		}
	}

	[Fact]
	public void PageMessagesReachTheListenersAndPostMessageHandsTheEscapedScriptToTheEngine()
	{
		using (var game = new Game())
		{
			string[] got = null;
			Object.FindObjectOfType<BrowserManager>().OnBrowserMessage.AddListener(parts => got = parts);
			// OnMessage is sent by name to the BrandManager object, and its string save|abc|1
			// reaches the listener split at each |.
			GameObject.Find("BrandManager").SendMessage("OnMessage", "save|abc|1");
			Assert.Equal(new[] { "save", "abc", "1" }, got);
			// Apostrophe, newline and backslash come out as \', \n and \\ inside the single-quoted
			// script. The script posts only from inside a frame (parent!=window), to any origin
			// ('*').
			Object.FindObjectOfType<BrowserManager>().PostMessage("it's\n\\");
			Assert.Equal("if(parent!=window)parent.postMessage('it\\'s\\n\\\\','*');", EngineHost.EvaluatedScripts.Last());
		}
	}

	[Fact]
	public void DomainHelperGivesTheDomainAndMakesUrlsUnique()
	{
		// A file URL gives localhost, and an ftp one gives unknown.
		Assert.Equal("localhost", DomainHelper.GetDomain("file:///C:/game/index.html"));
		Assert.Equal("unknown", DomainHelper.GetDomain("ftp://a.com"));
		Assert.Equal("example.com", DomainHelper.GetDomain("https://www.games.Example.com:8080/play"));
		// The pattern expects the URL followed by ?, digits, a and more digits.
		Assert.Matches(@"^http://a\.com/s\?\d+a\d+$", DomainHelper.MakeUrlUnique("http://a.com/s"));
	}
}
