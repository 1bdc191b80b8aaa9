// The game's scenes, Splash, Arena and Loader, built from the real classes as the Unity scenes hold them.
// Art is blank placeholders; no game rule lives here.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		// The mobile build's sign-in platform, as its start activates it.
		GooglePlayGames.PlayGamesPlatform.Activate();
		EngineHost.RegisterScene("Splash", BuildSplash);
		EngineHost.RegisterScene("Arena", BuildArena);
		EngineHost.RegisterScene("Loader", BuildLoader);
	}

	// Loads the first scene and runs its first frame.
	public static void Start(string scene)
	{
		EngineHost.LoadScene(scene);
		EngineHost.Step();
	}

	static void AddCamera()
	{
		var go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.transform.position = new Vector3(0, 0, -15);
	}

	static void BuildLoader()
	{
		AddCamera();
		var kit = new SceneKit();
		AddBrand(kit);
		kit.Add<SplashLoader>();
		kit.Wake();
	}

	static void BuildSplash()
	{
		AddCamera();
		var kit = new SceneKit();
		AddBrand(kit);
		kit.Add<UIProfile>();
		kit.Add<Splash>();
		kit.Wake();
	}

	// The first scene's object that BrandManager keeps across loads.
	static void AddBrand(SceneKit kit)
	{
		if (UnityEngine.Object.FindObjectOfType<BrandManager>() == null)
		{
			BrandManager brand = kit.Add<BrandManager>();
			kit.AddTo(brand.gameObject, typeof(BrowserManager));
			var profiles = (ProfileManager)kit.AddTo(brand.gameObject, typeof(ProfileManager));
			profiles.webServices = new BaseWebService[] { (BaseWebService)kit.AddTo(brand.gameObject, typeof(TGWS)) };
		}
	}

	// Awake order as the game's script execution order gives it: who makes statics before who reads them,
	// then the screens, and SaveLoad, which loads the save in its Awake, last but for the click weapons, whose
	// idle choice holds only with the team loaded, and the alerts, which announce only what is unlocked after the load.
	static readonly Type[] arenaOrder =
	{
		typeof(Stats), typeof(Settings), typeof(Achievements), typeof(Arena), typeof(Artifacts), typeof(WeaponAugments),
		typeof(ActiveAbilities), typeof(Heroes), typeof(UIButtonBuyMultiple), typeof(GoldBank), typeof(WeaponCubeBank),
		typeof(NewGamePlus), typeof(HeroWeapons), typeof(Skills), typeof(VirtualPS), typeof(OneShotAudio), typeof(UIPopUpYesNo),
	};

	static readonly Type[] arenaScreens =
	{
		typeof(Tutorials), typeof(AwardFireworks), typeof(WidgetGold), typeof(RainbowBall),
		typeof(UIHeroList), typeof(UISkillList), typeof(UIAbilityButtonList), typeof(UIAbilityUnlocks), typeof(UIButtonActivateAll),
		typeof(UITimeCubes), typeof(UIPopUpArtifacts), typeof(UIButtonRespec), typeof(UIButtonWeaponCubes), typeof(UIPopUpWeaponAugments),
		typeof(UIAugmentsProgress), typeof(UIAchievementsList), typeof(UIStats), typeof(UIGoldAverage),
		typeof(UIOverpowered), typeof(UIIdleSummary), typeof(UIWaveHP), typeof(ArenaDisplay),
		typeof(ArenaBackground), typeof(UIArenaPreviewList), typeof(UIPopUpImportExport), typeof(UIPopUpSettings),
		typeof(UIButtonMute), typeof(UIButtonFullscreen), typeof(UINightMode), typeof(CameraPostEffects), typeof(FramerateLimit),
		typeof(UIButtonSave), typeof(UIButtonExport), typeof(UIButtonImport), typeof(UIButtonResetAllProgress),
		typeof(UIButtonPairDevice), typeof(UIPopUpPairDevice), typeof(UIButtonGooglePlay), typeof(UIButtonOpenURL),
		typeof(UIButtonOpenSteamStorePage), typeof(UIMobileLinks), typeof(UIButtonLiveLeaderboard), typeof(ShowHideSiteLocked),
		typeof(SaveLoad), typeof(ClickerPistol), typeof(ClickLauncher), typeof(ClickCannon), typeof(ClickCursor), typeof(UIAlerts),
	};

	static void BuildArena()
	{
		AddCamera();
		var kit = new SceneKit();
		kit.prefabs["boxEnemyPrefab"] = new[] { typeof(BoxEnemy), typeof(GeometryHealth), typeof(MeshFilter), typeof(TweenColor), typeof(MeshRenderer), typeof(BoxCollider) };
		kit.prefabs["goldPrefab"] = new[] { typeof(Gold), typeof(TweenPosition) };
		kit.prefabs["timeCubePrefab"] = new[] { typeof(TimeCube), typeof(TweenPosition) };
		kit.prefabs["weaponCubePrefab"] = new[] { typeof(WeaponCube), typeof(TweenPosition) };
		kit.prefabs["tracerPrafab"] = new[] { typeof(Tracer), typeof(LineRenderer) };
		kit.prefabs["flakProjectilePrefab"] = new[] { typeof(ProjectileDamager) };
		kit.prefabs["rocketPrefab"] = new[] { typeof(Rocket), typeof(ProjectileDamager) };
		kit.onPrefab = (name, go) =>
		{
			switch (name)
			{
				case "boxEnemyPrefab":
					go.layer = 11;
					go.GetComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[24] };
					break;
				case "goldPrefab": go.tag = "Gold"; go.layer = 10; break;
				case "timeCubePrefab": go.tag = "TimeCube"; go.layer = 10; break;
				case "weaponCubePrefab": go.tag = "WeaponCube"; go.layer = 10; break;
			}
		};
		kit.templates["heroTemplate"] = typeof(UIHero);
		kit.templates["skillTemplate"] = typeof(UISkill);
		kit.templates["upgradeIconTemplate"] = typeof(UIUpgradeIcon);
		kit.templates["achievementTemplate"] = typeof(UIAchievement);
		kit.templates["arenaPreviewTemplate"] = typeof(UIArenaPreview);
		kit.hidden.UnionWith(new[] { "heroTemplate", "upgradeIconTemplate", "achievementTemplate", "arenaPreviewTemplate" });
		// The tutorials' hints: hidden until their time comes, each with the animator that fades it out.
		foreach (var field in typeof(Tutorials).GetFields())
			if (field.FieldType == typeof(GameObject))
			{
				kit.templates[field.Name] = typeof(Animator);
				kit.hidden.Add(field.Name);
			}
		kit.arrays["enemyColors"] = Enum.GetValues(typeof(BoxEnemy.EnemyType)).Length;
		kit.arrays["tracerColors"] = 2;
		kit.arrays["criticalColors"] = 2;
		kit.arrays["rankIcons"] = 5;
		kit.arrays["progressGOs"] = 5;
		kit.arrays["rows"] = 2;
		kit.arrays["iconRows"] = 2;
		kit.arrays["screenshots"] = 3;
		kit.arrays["abilitySprites"] = 10;

		foreach (Type type in arenaOrder)
			kit.Add(type);
		foreach (Type type in arenaScreens)
			kit.Add(type);

		kit.Get<Arena>().transform.position = new Vector3(0, -3.5f, 0);
		// The click weapons are held in front of the camera; their rockets and flak leave from there.
		kit.Get<ClickLauncher>().transform.position = new Vector3(2, -1.5f, -12);
		kit.Get<ClickCannon>().transform.position = new Vector3(-2, -1.5f, -12);
		RainbowBall rainbowBall = kit.Get<RainbowBall>();
		rainbowBall.rainbowBall = new GameObject("RainbowBall");
		rainbowBall.rainbowBall.transform.SetParent(rainbowBall.transform, false);
		rainbowBall.rainbowBall.AddComponent<BoxCollider>();
		rainbowBall.rainbowBall.layer = 11;
		var weapons = new HeroWeapons.Weapon[5];
		for (int i = 0; i < weapons.Length; ++i)
			weapons[i] = new HeroWeapons.Weapon { weaponType = (HeroWeapons.WeaponType)i, color = Color.white, sprite = new Sprite(), weaponSprite = new Sprite(), description = "" };
		kit.Get<HeroWeapons>().weapons = weapons;
		kit.Get<ArenaBackground>().arenaInfos = new[] { new ArenaBackground.ArenaInfo { triggerName = "Arena", name = "Arena", cubemap = new Cubemap(), thumbnail = new Sprite() } };

		// Per weapon: its cursor and its idle-mode button.
		foreach (ClickerWeapon weapon in new ClickerWeapon[] { kit.Get<ClickerPistol>(), kit.Get<ClickLauncher>(), kit.Get<ClickCannon>(), kit.Get<ClickCursor>() })
		{
			kit.Child<UICursor>(weapon, "UICursor").clickerWeapon = weapon;
			kit.Child<UIButtonIdleMode>(weapon, "UIButtonIdleMode").clickWeapon = weapon;
		}
		foreach (Artifact.ArtifactType type in Enum.GetValues(typeof(Artifact.ArtifactType)))
			if (type != Artifact.ArtifactType.Unknown && type != Artifact.ArtifactType.Total)
				kit.Child<UIArtifact>(kit.Get<UIPopUpArtifacts>(), type.ToString()).artifactType = type;
		foreach (WeaponAugment.WeaponAugmentType type in Enum.GetValues(typeof(WeaponAugment.WeaponAugmentType)))
			if (type != WeaponAugment.WeaponAugmentType.Unknown && type != WeaponAugment.WeaponAugmentType.Total)
				kit.Child<UIWeaponAugment>(kit.Get<UIPopUpWeaponAugments>(), type.ToString()).weaponAugmentType = type;
		// The augments' progress bar sits in their pop-up, over the augments.
		kit.Get<UIAugmentsProgress>().transform.SetParent(kit.Get<UIPopUpWeaponAugments>().transform, false);
		kit.Get<UIAugmentsProgress>().augmentsRoot = kit.Get<UIPopUpWeaponAugments>().gameObject;
		foreach (string volume in new[] { "SFXVolume", "MusicVolume" })
		{
			UIVolumeSlider slider = kit.Child<UIVolumeSlider>(kit.Get<UIPopUpSettings>(), volume);
			slider.volumeName = volume;
			slider.GetComponent<Slider>().onValueChanged.AddListener(slider.SetVolume);
		}
		// The settings gear, whose onClick the editor joins to the pop-up's Show(); the store link sits in the pop-up.
		new GameObject("buttonOpenSettings").AddComponent<Button>().onClick.AddListener(kit.Get<UIPopUpSettings>().Show);
		UIButtonOpenSteamStorePage steam = kit.Get<UIButtonOpenSteamStorePage>();
		steam.transform.SetParent(kit.Get<UIPopUpSettings>().transform, false);
		steam.appId = 385770;
		steam.url = "https://store.steampowered.com/app/385770/";
		steam.description = "Time Clickers on Steam";
		kit.Get<UIButtonOpenURL>().url = "https://www.reddit.com/r/TimeClickers/";
		kit.Get<UIButtonOpenURL>().description = "the Time Clickers subreddit";
		// The pair button sits in the settings pop-up, which it hides, with the device summary beside it.
		kit.Get<UIButtonPairDevice>().transform.SetParent(kit.Get<UIPopUpSettings>().transform, false);
		kit.Get<UIButtonPairDevice>().textDeviceSummary = kit.Child<Text>(kit.Get<UIPopUpSettings>(), "textDeviceSummary");

		kit.Wake();
		// The wave's texts sit in the objects that ArenaDisplay shows and hides.
		ArenaDisplay display = kit.Get<ArenaDisplay>();
		display.TextBossValue.transform.SetParent(display.bossGO.transform, false);
		display.textRemainingValue.transform.SetParent(display.remainingGO.transform, false);
		kit.Get<UITimeCubes>().buttonArtifacts.onClick.AddListener(UIPopUpArtifacts.ShowPopUp);
		// The pop-ups that their Show() opens wait hidden in the scene.
		kit.Get<UIPopUpImportExport>().gameObject.SetActive(false);
		kit.Get<UIPopUpPairDevice>().gameObject.SetActive(false);
		// The Time Warp button waits hidden until every ability is unlocked.
		kit.Get<UIAbilityUnlocks>().warpButton.gameObject.SetActive(false);
	}
}
