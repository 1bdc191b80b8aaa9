/*
 * Builds a fixed list of achievements, each tied to a named stat and a threshold, and turns the
 * unlocked ones into three global bonuses. Each Achievement subscribes to its stat's change event,
 * unlocks itself once the stat reaches its max, unsubscribes, and raises its own event. The
 * MonoBehaviour builds the list lazily on first access, which Awake forces, and listens to every
 * achievement. On each unlock it recomputes the DPS multiplier, extra click damage and extra
 * critical chance from scratch, then forwards the achievement to the static event and to
 * ProfileManager. Start runs that same path once with null, so the bonuses include achievements
 * already met while the list was built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class Achievements : MonoBehaviour
{
	/// <summary>
	/// Event type for the static broadcast; Achievement declares its own nested type with the same
	/// name, so the two are distinct types even though both carry an Achievement.
	/// </summary>
	public class AchievementEvent : UnityEvent<Achievement> { }

	[System.Serializable]
	public class Achievement
	{
		public class AchievementEvent : UnityEvent<Achievement> { }

		/// <summary>
		/// Raised when this achievement unlocks, either through UnlockAchievement or when its stat
		/// reaches the max; the owning Achievements component adds its listener only after the
		/// whole list is built.
		/// </summary>
		public AchievementEvent onAchievementUnlocked = new AchievementEvent();

		public string name;
		public string description;
		public Sprite sprite;
		/// <summary>
		/// Bonuses granted while unlocked, keyed by Upgrade.Mod; Recalculate reads only
		/// UnitedFront, ClickDamage and CriticalChance from it.
		/// </summary>
		public Upgrade.Mods mods;
		private bool hasAchievement;

		/// <summary>
		/// Stat whose value drives unlocking; stays null when the four-argument constructor is
		/// used.
		/// </summary>
		private Stats.Stat progressStat;
		private double progressMinValue;
		private double progressMaxValue;

		public Achievement(string name, string description, Sprite sprite, Upgrade.Mods mods)
		{
			this.name = name;
			this.description = description;
			this.sprite = sprite;
			this.mods = mods;
		}

		/// <summary>
		/// Subscribes to the stat first and then checks it once, so a stat already at or above max
		/// unlocks the achievement during construction, before any outer listener exists.
		/// </summary>
		public Achievement(string name, string description, Sprite sprite, Upgrade.Mods mods, Stats.Stat stat, double min, double max)
		{
			this.name = name;
			this.description = description;
			this.sprite = sprite;
			this.mods = mods;

			SetProgressStat(stat, min, max);
			OnStatChanged(stat);
		}

		public bool HasAchievement()
		{
			return hasAchievement;
		}

		/// <summary>
		/// Unlocks without checking the stat and without removing the stat listener; the next stat
		/// change drops that listener through the early return in OnStatChanged. A second call
		/// raises the event again.
		/// </summary>
		public void UnlockAchievement()
		{
			hasAchievement = true;
			onAchievementUnlocked.Invoke(this);
		}

		private void SetProgressStat(Stats.Stat stat, double min, double max)
		{
			progressStat = stat;
			progressMinValue = min;
			progressMaxValue = max;

			progressStat.onStatChanged.AddListener(OnStatChanged);
		}

		/// <summary>
		/// The check is inclusive: with max 1e2, a value of 100 unlocks and 99 does not. The min
		/// value plays no part in it.
		/// </summary>
		void OnStatChanged(Stats.Stat stat)
		{
			// Reached when the achievement was unlocked by UnlockAchievement while still
			// subscribed, so the first later change unsubscribes here.
			if (hasAchievement)
			{
				//Leftover statsChanged event calls
				progressStat.onStatChanged.RemoveListener(OnStatChanged);
				return;
			}
			
			if (progressStat.value >= progressMaxValue)
			{
				// Set before invoking, so any listener that calls HasAchievement or Recalculate
				// already sees this achievement as unlocked.
				hasAchievement = true;
				//Clean up
				progressStat.onStatChanged.RemoveListener(OnStatChanged);

				onAchievementUnlocked.Invoke(this);
			}
		}

		/// <summary>
		/// Returns the raw stat value, not a fraction of the range; callers compare it with
		/// GetStatMax themselves. Needs the stat constructor, since progressStat is otherwise null.
		/// </summary>
		public double GetStatProgress()
		{
			return progressStat.value;
		}

		public double GetStatMax()
		{
			return progressMaxValue;
		}
	}


	/// <summary>
	/// Source of every tracked stat; must be assigned before the achievements property is first
	/// read, which happens in Awake.
	/// </summary>
	public Stats stats;

	public Sprite spriteTycoon;
	public Sprite spriteCollector;
	public Sprite spriteDefender;
	public Sprite spriteMajorGeneral;
	public Sprite spriteCommander; //Unused
	public Sprite spriteSquad;
	public Sprite spriteSharpShooter;
	public Sprite spriteAce;
	public Sprite spriteTimeTraveller;
	public Sprite spriteFatCat;
	public Sprite spriteOpportunist;
	public Sprite spriteCorporal;
	public Sprite spriteDestroyer;
	public Sprite spriteAnnihilator;
	public Sprite spriteDemolisher;
	public Sprite spriteExterminator;
	public Sprite spriteSpecOps;
	public Sprite spriteHoarder;
	public Sprite spriteArmsRace;

	/// <summary>
	/// Cache filled by the achievements getter; while null, the list has not been built and no stat
	/// subscriptions exist yet.
	/// </summary>
	private Achievement[] _achievements;
	private Achievement[] achievements {
		get {
			// The null check makes the build run once, so each achievement adds exactly one
			// listener to its stat.
			if (_achievements == null) {
				List<Achievement> _achievementsList = new List<Achievement>();

				// - Milestone Gold Achievements
				double[] gold = new double[] { 5e5, 5e12, 2.5e20, 5e31 };
				// Each tier's min is the previous tier's threshold, and percent becomes a
				// fraction: tier 2 tracks Hoard Gold from 5e5 to 5e12 and adds 2 / 100 = 0.02 to
				// the DPS multiplier.
				double[] percent = new double[] { 1, 2, 3, 5 };

				for (int i = 0; i < gold.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Tycoon " + (i + 1),
						string.Format("Earn {0} Gold\n+{1}% DPS", ClickerUtils.FormatValue(gold[i]), percent[i]),
						spriteTycoon,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Hoard Gold"),
						i == 0 ? 0 : gold[i - 1],
						gold[i]
					));
				}

				// - Lifetime Total Gold Achievements
				gold = new double[] { 1e6, 1e9, 1e15, 1e27, 1e33, 1e39, 1e45, 1e51, 1e57, 1e63, 1e69, 1e75 };
				// Same pattern on lifetime Total Gold; from tier 4 onward each tier adds 5%.
				percent = new double[] { 1, 2, 3, 5, 5, 5, 5, 5, 5, 5, 5, 5 };
				for (int i = 0; i < gold.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Collector " + (i + 1),
						string.Format("Collect {0} Gold (Total)\n+{1}% DPS", ClickerUtils.FormatValue(gold[i]), percent[i]),
						spriteCollector,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Total Gold"),
						i == 0 ? 0 : gold[i - 1],
						gold[i]
					));
				}

				// - Win arena wave Achivements
				double[] wave = new double[] { 10, 25, 50, 100, 200, 350, 550, 750, 950, 1150, 1350, 1550, 1850, 2150, 2450, 2750, 3000, 3500 };
				// Thresholds are wave + 1, so Beat Wave 10 unlocks once Max Arena reaches 11, and
				// the next tier's min is 11.
				percent = new double[] { 1, 2, 3, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 };

				for (int i = 0; i < wave.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Defender " + (i + 1),
						string.Format("Beat Wave {0}\n+{1}% DPS", wave[i].ToString("#,##0"), percent[i]),
						spriteDefender,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Max Arena"),
						i == 0 ? 0 : wave[i - 1] + 1,
						wave[i] + 1
					));
				}

				// - Win arena wave %100 Achivements
				wave = new double[] { 100, 250, 500, 1000, 2000, 3000, 4000 };
				// Uses the same Max Arena stat and +1 offset as the Defender tiers, so Defeat Wave
				// 100 Boss unlocks at 101.
				percent = new double[] { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 };

				for (int i = 0; i < wave.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Major General " + (i + 1),
						string.Format("Defeat Wave {0} Boss\n+{1}% DPS", wave[i].ToString("#,##0"), percent[i]),
						spriteMajorGeneral,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Max Arena"),
						i == 0 ? 0 : wave[i - 1] + 1,
						wave[i] + 1
					));
				}

				// - Team Total DPS Achivements
				gold = new double[] { 1e7, 1e10, 1e13, 1e16, 1e19, 1e22, 1e25, 1e28, 1e31, 1e34 };
				// Tracks Max Team DPS; each threshold is 1000 times the previous one.
				percent = new double[] { 1, 2, 3, 5, 5, 5, 5, 5, 5, 5 };

				for (int i = 0; i < gold.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Squad " + (i + 1),
						string.Format("Get Team DPS to {0}\n+{1}% DPS", ClickerUtils.FormatValue(gold[i]), percent[i]),
						spriteSquad,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Max Team DPS"),
						i == 0 ? 0 : gold[i - 1],
						gold[i]
					));
				}
				
				// - Total Clicks Achievements
				// + 1 Click Damage after 100 clicks
				_achievementsList.Add(new Achievement(
					"Sharp Shooter 1",
					"Shoot Click Pistol 100 times\n+1 Bullet Damage",
					spriteSharpShooter,
					new Upgrade.Mods { { Upgrade.Mod.ClickDamage, 1 } },
					stats.GetStat("Total Clicks"),
					0,
					1e2
				));

				// + 1 Click Damage after 500 clicks
				_achievementsList.Add(new Achievement(
					"Sharp Shooter 2",
					"Shoot Click Pistol 500 times\n+1 Bullet Damage",
					spriteSharpShooter,
					new Upgrade.Mods { { Upgrade.Mod.ClickDamage, 1 } },
					stats.GetStat("Total Clicks"),
					1e2,
					5e2
				));

				// The names start at Sharp Shooter 3 through i + 3, following the two fixed tiers
				// above.
				double[] clicks = new double[] { 1e3, 1e4, 5e4, 1e5, 2.5e5 };
				percent = new double[] { 1, 2, 3, 5, 5 };

				for (int i = 0; i < clicks.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Sharp Shooter " + (i + 3),
						string.Format("Shoot Click Pistol {0} Times\n+{1}% DPS", ClickerUtils.FormatValue(clicks[i]), percent[i]),
						spriteSharpShooter,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Total Clicks"),
						i == 0 ? 0 : clicks[i - 1],
						clicks[i]
					));
				}

				// - Critical Strike Achievements
				double[] criticals = new double[] { 1e2, 1e3, 1e4 };
				// The critical bonus is stored as a fraction: each Ace tier adds 1 / 100 = 0.01 to
				// addCriticalChance.
				percent = new double[] { 1, 1, 1 };

				for (int i = 0; i < criticals.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Ace " + (i + 1),
						string.Format("Get {0} Critical Strikes\n+{1}% Critical Strike Chance", ClickerUtils.FormatValue(criticals[i]), percent[i]),
						spriteAce,
						new Upgrade.Mods { { Upgrade.Mod.CriticalChance, percent[i] / 100 } },
						stats.GetStat("Total Critical Strikes"),
						i == 0 ? 0 : criticals[i - 1],
						criticals[i]
					));
				}

				// - Time Warp Achievements
				double[] warps = new double[] { 1, 3, 5, 10, 25, 50, 100, 250 };
				// Click damage is a flat amount, not divided by 100. The plural suffix is empty
				// only for the first tier, giving "Time Warp 1 Time" and then "Time Warp 3 Times".
				double[] damage = new double[] { 10, 50, 250, 1000, 2500, 5000, 10000, 25000 };

				for (int i = 0; i < warps.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Time Traveller " + (i + 1),
						string.Format("Time Warp {0} Time{1}\n+{2} Bullet Damage", ClickerUtils.FormatValue(warps[i]), i == 0 ? string.Empty : "s", damage[i]),
						spriteTimeTraveller,
						new Upgrade.Mods { { Upgrade.Mod.ClickDamage, damage[i] } },
						stats.GetStat("Total Time Warps"),
						i == 0 ? 0 : warps[i - 1],
						warps[i]
					));
				}

				// - Rainbow Cube Achievements
				_achievementsList.Add(new Achievement(
					"Fat Cat",
					"Destroy 5,000 Rainbow Cubes\n+5% DPS",
					spriteFatCat,
					new Upgrade.Mods { { Upgrade.Mod.UnitedFront, .05 } },
					stats.GetStat("Total Rainbow Kills"),
					0,
					5e3
				));

				_achievementsList.Add(new Achievement(
					"Opportunist",
					"Shoot 1,000 Rainbow Balls\n+5% DPS",
					spriteOpportunist,
					new Upgrade.Mods { { Upgrade.Mod.UnitedFront, .05 } },
					stats.GetStat("Total Rainbow Ball Kills"),
					0,
					1e3
				));

				// - Total Upgrade Achievements
				double[] upgrades = new double[] { 5, 25, 50, 125, 500, 2000, 5000, 12500, 25000 };
				// The bonus grows in steps: tiers 1 and 2 add 1%, tiers 3 and 4 add 2%, tier 5
				// adds 3%, and the rest add 5%.
				percent = new double[] { 1, 1, 2, 2, 3, 5, 5, 5, 5 };

				for (int i = 0; i < upgrades.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Corporal " + (i + 1),
						string.Format("Upgrade A Team Member {0} Times\n+{1}% DPS", ClickerUtils.FormatValue(upgrades[i]), percent[i]),
						spriteCorporal,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Total Upgrades"),
						i == 0 ? 0 : upgrades[i - 1],
						upgrades[i]
					));
				}
				
				// - Color Cube Achievements
				gold = new double[] { 5e4, 5e5 };
				// Each color cube group tracks its own kill stat and grants 3% for its first tier
				// and 5% for its second.
				percent = new double[] { 3, 5 };

				for (int i = 0; i < gold.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Destroyer " + (i + 1),
						string.Format("Destroy {0} Red Cubes\n+{1}% DPS", ClickerUtils.FormatValue(gold[i]), percent[i]),
						spriteDestroyer,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Total Red Kills"),
						i == 0 ? 0 : gold[i - 1],
						gold[i]
					));
				}

				gold = new double[] { 1e5, 1e6 };
				percent = new double[] { 3, 5 };

				for (int i = 0; i < gold.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Annihilator " + (i + 1),
						string.Format("Destroy {0} White Cubes\n+{1}% DPS", ClickerUtils.FormatValue(gold[i]), percent[i]),
						spriteAnnihilator,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Total White Kills"),
						i == 0 ? 0 : gold[i - 1],
						gold[i]
					));
				}

				// The yellow cube tiers read the Total Gold Kills stat.
				gold = new double[] { 1.5e5, 1.5e6 };
				percent = new double[] { 3, 5 };

				for (int i = 0; i < gold.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Demolisher " + (i + 1),
						string.Format("Destroy {0} Yellow Cubes\n+{1}% DPS", ClickerUtils.FormatValue(gold[i]), percent[i]),
						spriteDemolisher,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Total Gold Kills"),
						i == 0 ? 0 : gold[i - 1],
						gold[i]
					));
				}

				// - Total Cube Collected Achievements
				gold = new double[] { 5e3, 5e4, 5e5, 5e6, 5e7, 7.5e7 };
				percent = new double[] { 1, 2, 3, 5, 5, 5 };

				for (int i = 0; i < gold.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Exterminator " + (i + 1),
						string.Format("Destroy {0} Cubes\n+{1}% DPS", ClickerUtils.FormatValue(gold[i]), percent[i]),
						spriteExterminator,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Total Kills"),
						i == 0 ? 0 : gold[i - 1],
						gold[i]
					));
				}
				
				double[] levels = new double[] { 1, 2, 3, 4, 5 };
				// The {0} placeholder appears twice, so level 3 reads "Spec Ops 3 (LVL 3,000)";
				// the Max Spec Ops stat must reach the level number itself.
				percent = new double[] { 5, 5, 5, 5, 5, 5 };

				for (int i = 0; i < levels.Length; i++)
				{
					_achievementsList.Add(new Achievement(
						"Spec Ops " + (i + 1),
						string.Format("Get a Team Member to\nSpec Ops {0} (LVL {0},000)\n+{1}% DPS", ClickerUtils.FormatValue(levels[i]), percent[i]),
						spriteSpecOps,
						new Upgrade.Mods { { Upgrade.Mod.UnitedFront, percent[i] / 100 } },
						stats.GetStat("Max Spec Ops"),
						i == 0 ? 0 : levels[i - 1],
						levels[i]
					));
				}

				// - Total Cube Collected Achievements
				_achievementsList.Add(new Achievement(
					"Hoarder",
					string.Format("Collect {0} Time Cubes\n+5% DPS", ClickerUtils.FormatValue(5e6)),
					spriteHoarder,
					new Upgrade.Mods { { Upgrade.Mod.UnitedFront, 5 / 100.0 } },
					stats.GetStat("Total Time Cubes"),
					0,
					5e6
				));

				// 5 / 100.0 forces floating division; integer 5 / 100 would yield a bonus of 0.
				_achievementsList.Add(new Achievement(
					"Arms Race",
					string.Format("Collect {0} Weapon Cubes\n+5% DPS", ClickerUtils.FormatValue(3e6)),
					spriteArmsRace,
					new Upgrade.Mods { { Upgrade.Mod.UnitedFront, 5 / 100.0 } },
					stats.GetStat("Total Weapon Cubes"),
					0,
					3e6
				));

				// Listeners are attached only after every achievement exists, so unlocks that
				// happened inside the constructors reached nobody; Start covers those by
				// recalculating once.
				_achievements = _achievementsList.ToArray();
				foreach (var achievement in _achievements)
				{
					achievement.onAchievementUnlocked.AddListener(OnAchievementUnlocked);
				}
			}
			
			return _achievements;
		}
	}
	
	/// <summary>
	/// Reading this builds and subscribes the list if it does not exist yet.
	/// </summary>
	public Achievements.Achievement[] GetAchievements()
	{
		return achievements;
	}

	/// <summary>
	/// Static broadcast of unlocks; Awake replaces it with a new event, so listeners added before
	/// Awake runs are lost with the old one.
	/// </summary>
	public static AchievementEvent onAchievementUnlocked;
	
	private static Achievements instance;

	private void Awake()
	{
		instance = this;

		// Created before the list is built, so OnAchievementUnlocked finds a non-null event once
		// Awake has run.
		onAchievementUnlocked = new AchievementEvent();
		GetAchievements();
	}

	void Start()
	{
		//Run everything once on Achievements init - refreshes DPS and saved achievements
		OnAchievementUnlocked(null);
	}

	/// <summary>
	/// Base 1 plus the sum of every unlocked UnitedFront fraction; static, so it holds whatever the
	/// last Recalculate produced.
	/// </summary>
	private static double dpsMultiplier = 1;
	public static double GetDPSMultiplier()
	{
		return dpsMultiplier;
	}

	private static double addClickDamage;
	public static double GetAdditionalClickDamage()
	{
		return addClickDamage;
	}

	private static double addCriticalChance;
	public static double GetAdditionalCriticalChance()
	{
		return addCriticalChance;
	}

	/// <summary>
	/// Rebuilds all three totals from zero on each call instead of adding only the new unlock, so
	/// repeated unlock events cannot double count. Example: with Tycoon 1 and Ace 1 unlocked,
	/// dpsMultiplier is 1.01 and addCriticalChance is 0.01.
	/// </summary>
	private void Recalculate()
	{
		dpsMultiplier = 1;
		addClickDamage = 0;
		addCriticalChance = 0;

		foreach (var achievement in achievements)
		{
			if (achievement.HasAchievement())
			{
				if (achievement.mods.ContainsKey(Upgrade.Mod.UnitedFront))
				{
					dpsMultiplier += achievement.mods[Upgrade.Mod.UnitedFront];
				}
				if (achievement.mods.ContainsKey(Upgrade.Mod.ClickDamage))
				{
					addClickDamage += achievement.mods[Upgrade.Mod.ClickDamage];
				}
				if (achievement.mods.ContainsKey(Upgrade.Mod.CriticalChance))
				{
					addCriticalChance += achievement.mods[Upgrade.Mod.CriticalChance];
				}
			}
		}
	}

	/// <summary>
	/// Called by each achievement's event and once from Start with null; the argument is only
	/// passed on, so static listeners and ProfileManager receive null on that first call.
	/// </summary>
	private void OnAchievementUnlocked(Achievement achievement)
	{
		Recalculate();

		//Broadcast achievement changes to anything tied to the event
		onAchievementUnlocked.Invoke(achievement);
		ProfileManager.OnAchievementUnlocked(achievement);
	}
}
