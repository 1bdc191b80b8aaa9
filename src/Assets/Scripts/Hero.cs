/*
 * Tracks one hero's level and purchased upgrades, turns them into cached combat numbers (DPS, next
 * DPS, level-up cost, rate of fire, projectile count, click damage, collider and splash), and
 * spends that DPS on arena enemies in timed shots. SetUpgrades must run first because it builds
 * infiniteUpgrades, which nearly every method reads, and registers the listeners whose callbacks
 * recompute the caches and raise onHeroChanged. Gold changes drive RecalculateMaxPurchaseCount,
 * which fixes how many levels and upgrades the next BuyUpgrade takes under the current buy mode;
 * that pending purchase feeds the level-up cost and the next DPS. SetStats must run before
 * BuyUpgrade, which increments those stats. Only curLevel and curPurchasedUpgrades are saved;
 * everything else is rebuilt from them.
 */
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Hero
{
	public class HeroChangedEvent : UnityEvent { }
	public class TargetChangedEvent : UnityEvent<HeroWeapons.WeaponType, BoxEnemy> { }

	public string name;
	public HeroWeapons.Weapon weapon;

	private int baseCost = 45;
	public double baseDamage;
	/// <summary>
	/// Start of this hero's cost curve in GetCostLevelMultiplier; each rank above 1 moves it 5
	/// steps further along.
	/// </summary>
	public int baseCostLevel;
	public float baseRateOfFire = 1f;
	/// <summary>
	/// Projectile count restored whenever a Promotion, Training or SpecOps upgrade is replayed in
	/// RecalculateProjectileCount.
	/// </summary>
	public ObscuredInt baseProjectileCount = 1;
	public double baseCollider = 5;
	/// <summary>
	/// Fraction of a rocket hit dealt to each splash enemy; only the rocket launcher replaces it
	/// through upgrades.
	/// </summary>
	public double baseSpash = 0.15;

	public KeyCode quickBuyKey = KeyCode.A;

	/// <summary>
	/// At level 0, ApplyDamage does nothing and GetRateOfFireProgress returns 0.
	/// </summary>
	public ObscuredInt curLevel;

	/// <summary>
	/// Time.time at which ApplyDamage may fire again.
	/// </summary>
	private float nextFireTime;

	/// <summary>
	/// Set to 0 when an upgrade is already reachable, so the purchase takes only that upgrade and
	/// no levels.
	/// </summary>
	private int maxPurchaseLevelCount = 1; // total amount of levels we'll tap level by level
	/// <summary>
	/// Count of upgrades bought, which is also the index of the next upgrade to buy.
	/// </summary>
	private int curPurchasedUpgrades;
	/// <summary>
	/// Upgrades bundled into the pending purchase; BuyUpgrade buys this many, starting at
	/// curPurchasedUpgrades.
	/// </summary>
	private int maxPurchaseUpgradeCount;
	/// <summary>
	/// Last result of GoldOverpowered; onGoldOverpoweredChanged fires only when a new result
	/// differs from it.
	/// </summary>
	private int goldOverpoweredLevel;

	private InfiniteUpgrades infiniteUpgrades;
	private BoxEnemy targetBoxEnemy;
	private List<BoxEnemy> targetEnemies = new List<BoxEnemy>();
	private List<BoxEnemy> splashEnemies = new List<BoxEnemy>();
	/// <summary>
	/// Ten slots filled from the front on each flak shot; the damage loop stops at the first null
	/// slot.
	/// </summary>
	private BoxEnemy[] flakTargetedEnemies = new BoxEnemy[10];

	private double calculatedDPS;
	private double calculatedNextDPS;
	private double calculatedLevelUpCost;
	private float calculatedRateOfFire;
	private int calculatedProjectileCount;
	private double calculatedExtraClickDamagePercent;
	/// <summary>
	/// Shot counter; the particle ball resets it on every fifth shot, when the collider bonus
	/// applies.
	/// </summary>
	private int numTimesFired;
	private double calculatedColliderMod;
	private double calculatedSplash;

	public HeroChangedEvent onHeroChanged = new HeroChangedEvent();
	public HeroChangedEvent onUnitedFrontAdded = new HeroChangedEvent();
	public HeroChangedEvent onHeroPromoted = new HeroChangedEvent();
	public HeroChangedEvent onHeroUpgraded = new HeroChangedEvent();
	public HeroChangedEvent onHeroTrained = new HeroChangedEvent();
	public HeroChangedEvent onHeroSpecOps = new HeroChangedEvent();
	public HeroChangedEvent onGoldOverpoweredChanged = new HeroChangedEvent();
	public TargetChangedEvent onTargetChanged = new TargetChangedEvent();

	/// <summary>
	/// Says what the pending purchase ends on; set only when it reaches exactly the next upgrade's
	/// level.
	/// </summary>
	private bool upgradeNext;
	private bool promotionNext;
	private bool trainingNext;
	private bool specOpsNext;

	private Stats.Stat statTotalPromotions;
	private Stats.Stat statTotalUpgrades;
	private Stats.Stat statMaxSpecOps;

	public Upgrade GetUpgrade(int upgradeIndex)
	{
		return infiniteUpgrades.GetUpgrade(upgradeIndex);
	}

	public Upgrade[] GetBaseUpgrades()
	{
		return infiniteUpgrades.GetUpgradesForSpecOps(0);
	}

	/// <summary>
	/// The spec ops level comes from the current rank, so the upgrade set switches when a purchase
	/// raises the rank.
	/// </summary>
	public Upgrade[] GetCurrentUpgrades()
	{
		return infiniteUpgrades.GetUpgradesForSpecOps(GetSpecOpsLevel(GetRank()));
	}

	/// <summary>
	/// The three stats are dereferenced in BuyUpgrade, so this must run before any purchase.
	/// </summary>
	public void SetStats(Stats stats)
	{
		statTotalPromotions = stats.GetStat("Total Promotions");
		statTotalUpgrades = stats.GetStat("Total Upgrades");
		statMaxSpecOps = stats.GetStat("Max Spec Ops");
	}

	public void SetUpgrades(Upgrade[] upgrades)
	{
		// GetUpgradeCostForLevel is handed over as the cost callback, so upgrade prices follow the
		// same rank and level curve as level-ups.
		infiniteUpgrades = new InfiniteUpgrades(upgrades, GetUpgradeCostForLevel);

		ActiveAbilities.GetAbility(ActiveAbilities.AbilityType.TeamWork).onActivated.AddListener(OnDoubleDPSActivated);
		ActiveAbilities.GetAbility(ActiveAbilities.AbilityType.TeamWork).onRecharging.AddListener(OnDoubleDPSDeactivated);
		ActiveAbilities.GetAbility(ActiveAbilities.AbilityType.DimensionShift).onActivated.AddListener(OnDimensionShift);

		Heroes.onUnitedFrontChanged.AddListener(OnUnitedFrontChanged);

		Achievements.onAchievementUnlocked.AddListener(OnAchievementUnlocked);

		UIButtonBuyMultiple.onBuyMultipleChanged.AddListener(OnBuyMultipleChanged);

		GoldBank.onGoldChanged.AddListener(OnGoldChanged);

		Artifacts.onArtifactChanged.AddListener(OnArtifactChanged);
		NewGamePlus.onTimeCubesChanged.AddListener(OnTimeCubesChanged);

		// Level counts start at 1 and upgrade counts at 0, so the next DPS shows one level ahead
		// until the first gold change recomputes them.
		RecalculateDPS();
		RecalculateRateOfFire();
		RecalculateProjectileCount();
		RecalculateLevelUpCost();
		RecalculateExtraClickDamagePercent();
		RecalculateColliderMod();
		RecalculateSplash();
	}

	/// <summary>
	/// Skips the cost and DPS work and the change event when the affordable purchase did not
	/// change, but always recomputes the overpowered count.
	/// </summary>
	private void OnGoldChanged()
	{
		int oldMaxPurchaseLevelCount = maxPurchaseLevelCount;
		int oldMaxPurchaseUpgradeCount = maxPurchaseUpgradeCount;

		RecalculateMaxPurchaseCount();

		if (oldMaxPurchaseLevelCount != maxPurchaseLevelCount || oldMaxPurchaseUpgradeCount != maxPurchaseUpgradeCount)
		{
			// need to recalculate the cost and dps of the next upgrade
			RecalculateLevelUpCost();
			RecalculateDPS();
			onHeroChanged.Invoke();
		}

		RecalculateGoldOverpowered();
	}

	private void RecalculateGoldOverpowered()
	{
		int goldOverpowered = GoldOverpowered();
		if (goldOverpowered != goldOverpoweredLevel)
		{
			goldOverpoweredLevel = goldOverpowered;
			onGoldOverpoweredChanged.Invoke();
		}
	}

	/// <summary>
	/// Counts how many of the six upgrades after the next one can be bought in a row with current
	/// gold, paying for each upgrade and the levels needed to reach it. It counts only when the
	/// next upgrade has negative effects and is already reachable. The running total starts with
	/// the next upgrade's price, and rank starts one above the current rank. Example: if the next
	/// upgrade costs 100, the following one needs 2 more levels at 50 and 60 and costs 200, and
	/// gold is 500, the total of 410 fits, so the count is at least 1.
	/// </summary>
	private int GoldOverpowered()
	{
		Upgrade nextUpgrade = GetNextUpgrade();
		if (!nextUpgrade.UpgradeHasNegativeEffects())
		{
			return 0;
		}

		if ((int)curLevel < nextUpgrade.levelRequired)
		{
			return 0;
		}

		int upgradesThatFit = 0;
		double upgradeCost = nextUpgrade.cost;
		int rank = GetRank() + 1;
		int level = (int)curLevel;
		for (int i = 0; i < 6; i++)
		{
			Upgrade upgrade = GetUpgrade(curPurchasedUpgrades + 1 + i);
			while (level < upgrade.levelRequired)
			{
				upgradeCost += GetLevelUpCostForLevel(level, rank);
				// This break leaves only the while loop; the check after it then ends the for
				// loop.
				if (!GoldBank.CanAfford(upgradeCost))
				{
					break;
				}

				level++;
			}

			if (!GoldBank.CanAfford(upgradeCost))
			{
				break;
			}

			upgradeCost += upgrade.cost;

			if (upgrade.IncreasesRank())
			{
				rank++;
			}

			if (!GoldBank.CanAfford(upgradeCost))
			{
				break;
			}

			upgradesThatFit++;
		}

		return upgradesThatFit;
	}

	public int GetMaxPurchaseCount()
	{
		return maxPurchaseLevelCount;
	}

	private void RecalculateMaxPurchaseCount()
	{
		// A reachable upgrade must be bought on its own before any more levels.
		if (UpgradeAvailable())
		{
			upgradeNext = false;
			promotionNext = false;
			trainingNext = false;
			specOpsNext = false;

			maxPurchaseLevelCount = 0;
			maxPurchaseUpgradeCount = 1;
			return;
		}

		maxPurchaseLevelCount = 1; // at least 1
		maxPurchaseUpgradeCount = 0;

		// The buy mode sets how many level-ups to try and the level count that marks arriving at
		// an upgrade; Max tries up to 1000 levels and uses 90000 so the flags below stay false.
		int levelUpsUntilUpgrade = GetLevelUpsUntilUpgrade();
		int levelCounter = 1; // start at 1 because we've already adding level 1
		switch (UIButtonBuyMultiple.GetBuyMode())
		{
			case UIButtonBuyMultiple.BuyMode.Single:
				levelCounter = 1;
				break;
			case UIButtonBuyMultiple.BuyMode.Upgrade:
				levelCounter = levelUpsUntilUpgrade;
				break;
			case UIButtonBuyMultiple.BuyMode.Promotion:
				levelCounter = GetLevelUpsUntilPromotion();
				levelUpsUntilUpgrade = levelCounter;
				break;
			case UIButtonBuyMultiple.BuyMode.Max:
				levelCounter = 1000;
				levelUpsUntilUpgrade = 90000;
				break;
		}

		// The first level is always counted whether affordable or not; BuyUpgrade checks the full
		// price before spending. Example: curLevel 7, next upgrade at 10, Upgrade mode gives
		// levelCounter 3; costs for levels 7, 8 and 9 are summed, and if all fit the count becomes
		// 3.
		if (levelCounter > 1)
		{
			int rank = GetRank();
			double cost = GetLevelUpCostForLevel((int)curLevel, rank);

			for (int i = 1; i < levelCounter; i++)
			{
				// Any upgrade that becomes reachable on the way must be affordable and bundled in,
				// and it can raise the rank used to price the later levels.
				Upgrade nextUpgrade = GetUpgrade(curPurchasedUpgrades + maxPurchaseUpgradeCount);
				if (nextUpgrade.levelRequired <= ((int)curLevel + i))
				{
					cost += nextUpgrade.cost;
					if (GoldBank.CanAfford(cost))
					{
						maxPurchaseUpgradeCount++;

						if (nextUpgrade.IncreasesRank())
						{
							rank++;
						}
					}
					else
					{
						// This break stops the level scan too; an unaffordable upgrade blocks any
						// levels past it.
						break;
					}
				}

				cost += GetLevelUpCostForLevel((int)curLevel + i, rank);

				if (GoldBank.CanAfford(cost))
				{
					maxPurchaseLevelCount++;
				}
				else
				{
					break;
				}
			}
		}

		upgradeNext = false;
		promotionNext = false;
		trainingNext = false;
		specOpsNext = false;
		// Levels stopping exactly at the next upgrade mark what kind of upgrade comes next, using
		// its mods.
		if (maxPurchaseLevelCount == levelUpsUntilUpgrade)
		{
			Upgrade upgrade = GetUpgrade(curPurchasedUpgrades + maxPurchaseUpgradeCount);

			promotionNext = upgrade.mods.ContainsKey(Upgrade.Mod.Promotion);
			trainingNext = upgrade.mods.ContainsKey(Upgrade.Mod.Training);
			specOpsNext = upgrade.mods.ContainsKey(Upgrade.Mod.SpecOps);
			upgradeNext = !promotionNext && !trainingNext && !specOpsNext;
		}
	}

	private int GetLevelUpsUntilUpgrade()
	{
		return GetUpgrade(curPurchasedUpgrades).levelRequired - (int)curLevel;
	}

	/// <summary>
	/// Checks at most ten upcoming upgrades for one that raises rank and returns 100 when none
	/// does.
	/// </summary>
	private int GetLevelUpsUntilPromotion()
	{
		for (int i = 0; i < 10; i++) // need to arbitrarily break the loop somewhere
		{
			Upgrade upgrade = GetUpgrade(curPurchasedUpgrades + i);
			if (upgrade.IncreasesRank())
			{
				return upgrade.levelRequired - (int)curLevel;
			}
		}

		return 100;
	}

	private void OnBuyMultipleChanged()
	{
		RecalculateMaxPurchaseCount();
		RecalculateLevelUpCost();
		RecalculateDPS();
		onHeroChanged.Invoke();
	}

	private void OnDoubleDPSActivated()
	{
		RecalculateDPS();
		onHeroChanged.Invoke();
	}

	private void OnDoubleDPSDeactivated()
	{
		RecalculateDPS();
		onHeroChanged.Invoke();
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			RecalculateDPS();
			onHeroChanged.Invoke();
		}
	}

	private void OnDimensionShift()
	{
		RecalculateDPS();
		onHeroChanged.Invoke();
	}

	private void OnUnitedFrontChanged()
	{
		RecalculateDPS();
		onHeroChanged.Invoke();
	}

	private void OnAchievementUnlocked(Achievements.Achievement achievement)
	{
		RecalculateDPS();
		onHeroChanged.Invoke();
	}

	/// <summary>
	/// Unlike the other handlers, this one raises onHeroChanged only when the DPS value actually
	/// changed.
	/// </summary>
	private void OnArtifactChanged()
	{
		double dpsBeforeUpdate = GetDPS();
		RecalculateDPS();
		if (dpsBeforeUpdate != GetDPS())
		{
			onHeroChanged.Invoke();
		}
	}

	private void OnTimeCubesChanged()
	{
		RecalculateDPS();
		onHeroChanged.Invoke();
	}

	/// <summary>
	/// Costs 45 and 90 for the first two steps; after that, 720 times 9.5 to the power 0.77 per
	/// step, so step 2 gives 720 and step 3 about 4075.
	/// </summary>
	private double GetCostLevelMultiplier(int costLevel, int specOpsLevel)
	{
		if (costLevel == 0)
		{
			return 45.0;
		}
		else if (costLevel == 1)
		{
			return 90.0;
		}
		else
		{
			return Math.Pow(9.5, (costLevel - 2) * 0.77) * 720;
		}
	}

	public double LevelUpCost()
	{
		return calculatedLevelUpCost;
	}

	/// <summary>
	/// Adds the prices of all bundled upgrades, then walks the pending levels. The rank goes up on
	/// passing a rank-raising upgrade, matching the walk in RecalculateMaxPurchaseCount so the
	/// price shown is the price charged.
	/// </summary>
	private void RecalculateLevelUpCost()
	{
		calculatedLevelUpCost = 0;
		for (int i = 0; i < maxPurchaseUpgradeCount; i++)
		{
			Upgrade upgrade = GetUpgrade(curPurchasedUpgrades + i);
			calculatedLevelUpCost += upgrade.cost;
		}

		Upgrade nextUpgrade = GetUpgrade(curPurchasedUpgrades);
		int rank = GetRank();
		int upgradeCount = 0;

		for (int i = 0; i < maxPurchaseLevelCount; i++)
		{
			int nextLevel = ((int)curLevel + i);

			if (nextUpgrade.levelRequired <= nextLevel)
			{
				if (nextUpgrade.IncreasesRank())
				{
					rank++;
				}

				upgradeCount++;
				nextUpgrade = GetUpgrade(curPurchasedUpgrades + upgradeCount);
			}

			calculatedLevelUpCost += GetLevelUpCostForLevel(nextLevel, rank);
		}
	}

	/// <summary>
	/// Same curve as a level-up but two steps further along and 1.08 to the power ten lower; with
	/// baseCostLevel 0 at rank 1 and level 10 this gives 720.
	/// </summary>
	public double GetUpgradeCostForLevel(int level, int rank)
	{
		int baseLevel = baseCostLevel + (rank - 1) * 5;

		int levelsSincePromotion = GetLevelsSincePromotion(level, rank);

		double baseCost = GetCostLevelMultiplier(baseLevel + 2, GetSpecOpsLevel(rank));
		double cost = baseCost * Math.Pow(1.08, levelsSincePromotion - 10);
		cost = Math.Floor(cost);
		return cost;
	}

	/// <summary>
	/// Base price times 1.08 per level since the last promotion, rounded down; with baseCostLevel 0
	/// at rank 1, level 0 costs 45 and level 1 costs 48.
	/// </summary>
	public double GetLevelUpCostForLevel(int level, int rank)
	{
		int baseLevel = baseCostLevel + (rank - 1) * 5;

		int levelsSincePromotion = GetLevelsSincePromotion(level, rank);

		double baseCost = GetCostLevelMultiplier(baseLevel, GetSpecOpsLevel(rank));
		double cost = baseCost * Math.Pow(1.08, levelsSincePromotion);
		cost = Math.Floor(cost);
		return cost;
	}

	public double GetDPS()
	{
		return calculatedDPS;
	}

	public double GetNextDPS()
	{
		return calculatedNextDPS;
	}

	/// <summary>
	/// The next DPS uses the pending purchase's levels and upgrades, so it changes whenever those
	/// counts do.
	/// </summary>
	private void RecalculateDPS()
	{
		calculatedDPS = GetDPSForLevel((int)curLevel, curPurchasedUpgrades);
		calculatedNextDPS = GetDPSForLevel((int)curLevel + maxPurchaseLevelCount, curPurchasedUpgrades + maxPurchaseUpgradeCount);
	}

	/// <summary>
	/// Level damage is base damage times the rank multiplier times levels since promotion, plus a
	/// flat ten times that scaled base above rank 1. Example: with a rank multiplier of 1 and one
	/// HeroDPS 2 upgrade bought, level 5 with base 10 gives 10 × 5 × 2 = 100 before the global
	/// multipliers.
	/// </summary>
	private double GetDPSForLevel(int level, int purchasedUpgrades)
	{
		double dps = baseDamage;

		double promotionBonus = 0;
		int rank = GetRank(purchasedUpgrades);
		dps *= infiniteUpgrades.GetBaseRankDPSMultiplier(rank);
		if (rank > 1)
		{
			level = GetLevelsSincePromotion(level, rank);
			promotionBonus = dps * 10;
		}

		double dpsFromLevels = dps * level;

		double dpsMod = 1;
		int specOps = GetSpecOpsLevel(rank);
		Upgrade[] upgrades = infiniteUpgrades.GetUpgradesForSpecOps(specOps);
		// The early break expects upgrades in ascending upgradeId; rank-changing upgrades reset
		// the product, so only multipliers bought since the last one count.
		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.upgradeId > purchasedUpgrades)
			{
				break;
			}

			if (upgrade.mods.ContainsKey(Upgrade.Mod.HeroDPS))
			{
				dpsMod *= upgrade.mods[Upgrade.Mod.HeroDPS];
			}
			else if (upgrade.mods.ContainsKey(Upgrade.Mod.Promotion))
			{
				dpsMod = 1; // new rank, dont keep multipliers!
			}
			else if (upgrade.mods.ContainsKey(Upgrade.Mod.Training))
			{
				dpsMod = 1; // new SpecOps, dont keep multipliers!
			}
			else if (upgrade.mods.ContainsKey(Upgrade.Mod.SpecOps))
			{
				dpsMod = 1; // new USIT level, dont keep multipliers!
			}
		}

		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.TeamWork))
		{
			dpsMod *= Artifacts.GetTeamWorkDPSMultiplier();
		}
		dpsFromLevels += promotionBonus;

		dpsFromLevels =
			((dpsFromLevels)
			* dpsMod
			* ActiveAbilities.GetDimensionShiftMultiplier()
			* Heroes.GetUnitedFrontMultiplier()
			* Achievements.GetDPSMultiplier()
			* NewGamePlus.GetTimeCubeDPSMultiplier()
			* Artifacts.GetTeamDPSMultiplier());

		switch (weapon.weaponType)
		{
			case HeroWeapons.WeaponType.Pistol:
				dpsFromLevels *= Artifacts.GetPistolMultiplier();
				break;
			case HeroWeapons.WeaponType.FlakCannon:
				dpsFromLevels *= Artifacts.GetFlakMultiplier();
				break;
			case HeroWeapons.WeaponType.SpreadRifle:
				dpsFromLevels *= Artifacts.GetSpreadMultiplier();
				break;
			case HeroWeapons.WeaponType.RocketLauncher:
				dpsFromLevels *= Artifacts.GetRocketMultiplier();
				break;
			case HeroWeapons.WeaponType.ParticleBall:
				dpsFromLevels *= Artifacts.GetParticleMultiplier();
				break;
			default:
				break;
		}

		// The result is rounded down, so the shown DPS is a whole number.
		dpsFromLevels = Math.Floor(dpsFromLevels);
		return dpsFromLevels;
	}

	/// <summary>
	/// Every rank is taken to span 100 levels; level 250 at rank 3 gives 50, and results below zero
	/// are clamped to 0.
	/// </summary>
	private int GetLevelsSincePromotion(int level, int rank)
	{
		return Mathf.Max(level - ((rank - 1) * 100), 0);
	}

	public float GetRateOfFire()
	{
		return calculatedRateOfFire;
	}

	/// <summary>
	/// Replays purchased upgrades in order: rank-changing upgrades restore the base and FireRate
	/// mods multiply, so only fire-rate upgrades since the last reset count.
	/// </summary>
	private void RecalculateRateOfFire()
	{
		calculatedRateOfFire = baseRateOfFire;

		for (int i = 0; i < curPurchasedUpgrades; i++)
		{
			if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Promotion))
			{
				calculatedRateOfFire = baseRateOfFire;
			}
			else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Training))
			{
				calculatedRateOfFire = baseRateOfFire;
			}
			else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.SpecOps))
			{
				calculatedRateOfFire = baseRateOfFire;
			}

			if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.FireRate))
			{
				calculatedRateOfFire *= (float)GetUpgrade(i).mods[Upgrade.Mod.FireRate];
			}
		}
	}

	public int GetProjectileCount()
	{
		return calculatedProjectileCount;
	}

	/// <summary>
	/// Like the rate of fire, but a Projectiles mod replaces the count instead of scaling it.
	/// </summary>
	private void RecalculateProjectileCount()
	{
		calculatedProjectileCount = baseProjectileCount;

		for (int i = 0; i < curPurchasedUpgrades; i++)
		{
			if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Promotion))
			{
				calculatedProjectileCount = baseProjectileCount;
			}
			else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Training))
			{
				calculatedProjectileCount = baseProjectileCount;
			}
			else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.SpecOps))
			{
				calculatedProjectileCount = baseProjectileCount;
			}

			if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Projectiles))
			{
				calculatedProjectileCount = (int)GetUpgrade(i).mods[Upgrade.Mod.Projectiles];
			}
		}
	}

	private double GetColliderMod()
	{
		return calculatedColliderMod * Artifacts.GetParticleColliderMultiplier();
	}

	/// <summary>
	/// A Collider mod replaces the value after an int cast, so fractional mod values are truncated.
	/// </summary>
	private void RecalculateColliderMod()
	{
		calculatedColliderMod = baseCollider;

		for (int i = 0; i < curPurchasedUpgrades; i++)
		{
			if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Promotion))
			{
				calculatedColliderMod = baseCollider;
			}
			else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Training))
			{
				calculatedColliderMod = baseCollider;
			}
			else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.SpecOps))
			{
				calculatedColliderMod = baseCollider;
			}

			if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Collider))
			{
				calculatedColliderMod = (int)GetUpgrade(i).mods[Upgrade.Mod.Collider];
			}
		}
	}

	private double GetSplash()
	{
		return calculatedSplash;
	}

	/// <summary>
	/// Other weapons keep the base splash; for rockets each rank increase restores it and the
	/// latest Splash mod replaces it.
	/// </summary>
	private void RecalculateSplash()
	{
		calculatedSplash = baseSpash;

		if (weapon.weaponType != HeroWeapons.WeaponType.RocketLauncher)
		{
			return;
		}

		for (int i = 0; i < curPurchasedUpgrades; i++)
		{
			Upgrade upgrade = GetUpgrade(i);

			if (upgrade.IncreasesRank())
			{
				calculatedSplash = baseSpash;
			}

			if (upgrade.mods.ContainsKey(Upgrade.Mod.Splash))
			{
				calculatedSplash = upgrade.mods[Upgrade.Mod.Splash];
			}
		}
	}

	/// <summary>
	/// Fires at most once per cooldown, and each shot deals DPS times the seconds between shots, so
	/// the average matches DPS. Example: a rate of 2 gives 0.5 s, so 100 DPS deals 50 per shot.
	/// </summary>
	public void ApplyDamage()
	{
		if ((int)curLevel == 0)
		{
			return;
		}

		// Rocket targeting runs on every call, even between shots, so a new target is picked as
		// soon as the old one dies.
		AcquireTarget();

		if (Time.time < nextFireTime)
		{
			return;
		}

		float timeToFire = 1 / GetRateOfFire();
		nextFireTime = Time.time + timeToFire;

		numTimesFired++;
		double damage = GetDPS() * timeToFire;
		if (weapon.weaponType == HeroWeapons.WeaponType.ParticleBall)
		{
			// The counter rises for every weapon, but only the particle ball uses it: its fifth
			// shot is multiplied by the collider value.
			if (numTimesFired >= 5)
			{
				damage *= GetColliderMod();
				numTimesFired = 0;
			}
		}

		if (weapon.weaponType == HeroWeapons.WeaponType.FlakCannon)
		{
			// Damage is split evenly per projectile, so if fewer enemies are hit than there are
			// projectiles, the rest of the shot does nothing.
			double dmgPerProjectile = damage / GetProjectileCount();

			// Clears the previous volley's target marks before new targets are picked.
			for (int i = 0; i < flakTargetedEnemies.Length; i++)
			{
				if (flakTargetedEnemies[i] != null)
				{
					flakTargetedEnemies[i].RemoveTargedted(HeroWeapons.WeaponType.FlakCannon);
					flakTargetedEnemies[i] = null;
				}
			}

			List<int> newTargetIds = new List<int>();
			for (int i = 0; i < Arena.GetBoxEnemies().Count; i++)
			{
				newTargetIds.Add(i);
			}

			// Random removals leave a random set of distinct enemies no larger than the projectile
			// count.
			while (newTargetIds.Count > GetProjectileCount())
			{
				newTargetIds.RemoveAt(UnityEngine.Random.Range(0, newTargetIds.Count));
			}

			// With this artifact, leftover projectiles go to random enemies, which may repeat, so
			// every projectile lands.
			if (Artifacts.FlakNeverMisses())
			{
				if (Arena.GetBoxEnemies().Count > 0)
				{
					while (newTargetIds.Count < GetProjectileCount())
					{
						newTargetIds.Add(UnityEngine.Random.Range(0, Arena.GetBoxEnemies().Count));
					}
				}
			}

			for (int i = 0; i < newTargetIds.Count; i++)
			{
				flakTargetedEnemies[i] = Arena.GetBoxEnemies()[newTargetIds[i]];
				flakTargetedEnemies[i].AddTargedted(HeroWeapons.WeaponType.FlakCannon);
			}

			for (int i = 0; i < flakTargetedEnemies.Length; i++)
			{
				if (flakTargetedEnemies[i] == null)
				{
					break;
				}

				flakTargetedEnemies[i].ApplyDamage(dmgPerProjectile, weapon.weaponType);
				flakTargetedEnemies[i].FlashOutline(weapon.color);
			}
		}
		else if (weapon.weaponType == HeroWeapons.WeaponType.SpreadRifle)
		{
			double dmgPerProjectile = damage / GetProjectileCount();

			// Drops dead or null targets; i is stepped back so the element moved into the freed
			// slot is checked too.
			for (int i = 0; i < targetEnemies.Count; i++)
			{
				if (targetEnemies[i] == null || !targetEnemies[i].IsAlive())
				{
					targetEnemies.RemoveAt(i);
					i--;
				}
			}

			// Picks enemies with the fewest heroes aiming at them first: the first pass takes
			// targetCount 0, the next up to 1, and so on, which spreads heroes across enemies.
			int counter = 0;
			int targetCount = Mathf.Min(GetProjectileCount(), Arena.GetBoxEnemies().Count);
			while (targetEnemies.Count < targetCount)
			{
				for (int i = 0; i < Arena.GetBoxEnemies().Count; i++)
				{
					BoxEnemy box = Arena.GetBoxEnemies()[i];
					if (targetEnemies.Contains(box))
					{
						continue;
					}

					if (box.targetCount <= counter)
					{
						targetEnemies.Add(box);
						box.AddTargedted(HeroWeapons.WeaponType.SpreadRifle);
						box.targetCount++;

						if (targetEnemies.Count >= targetCount)
						{
							break;
						}
					}
				}

				counter++;
			}

			if (Artifacts.SpreadNeverMisses())
			{
				if (Arena.GetBoxEnemies().Count > 0)
				{
					while (targetEnemies.Count < GetProjectileCount())
					{
						BoxEnemy box = Arena.GetBoxEnemies()[UnityEngine.Random.Range(0, Arena.GetBoxEnemies().Count)];
						targetEnemies.Add(box);
					}
				}
			}

			for (int i = 0; i < targetEnemies.Count; i++)
			{
				targetEnemies[i].ApplyDamage(dmgPerProjectile, weapon.weaponType);
				targetEnemies[i].Outline(weapon.color);
			}
		}
		else if (weapon.weaponType == HeroWeapons.WeaponType.RocketLauncher)
		{
			if (targetBoxEnemy != null)
			{
				targetBoxEnemy.ApplyDamage(damage, weapon.weaponType);
				targetBoxEnemy.Outline(weapon.color);

				// The splash list was built when the target was picked, so it covers enemies that
				// were near the target then.
				foreach (BoxEnemy enemy in splashEnemies)
				{
					enemy.ApplyDamage(damage * GetSplash(), weapon.weaponType);
					enemy.FlashOutline(weapon.color);
				}
			}
		}
		else
		{
			if (targetBoxEnemy != null)
			{
				if (!targetBoxEnemy.IsAlive())
				{
					targetBoxEnemy = null;
				}
			}

			// Same fewest-targeted search as the spread rifle, but one target is kept until it
			// dies, and listeners are told of each new target.
			if (targetBoxEnemy == null)
			{
				if (Arena.GetBoxEnemies().Count > 0)
				{
					int counter = 0;
					while (targetBoxEnemy == null)
					{
						for (int i = 0; i < Arena.GetBoxEnemies().Count; i++)
						{
							BoxEnemy box = Arena.GetBoxEnemies()[i];
							if (box.targetCount <= counter)
							{
								targetBoxEnemy = box;
								targetBoxEnemy.AddTargedted(weapon.weaponType);
								targetBoxEnemy.targetCount++;
								onTargetChanged.Invoke(weapon.weaponType, targetBoxEnemy);
								break;
							}
						}

						counter++;
					}
				}
			}

			if (targetBoxEnemy != null)
			{
				targetBoxEnemy.ApplyDamage(damage, weapon.weaponType);
				targetBoxEnemy.Outline(weapon.color);
			}
		}
	}

	private void AcquireTarget()
	{
		// Only the rocket launcher is pre-targeted here, since its splash list depends on the
		// target's position.
		if (weapon.weaponType == HeroWeapons.WeaponType.RocketLauncher)
		{
			if (targetBoxEnemy != null)
			{
				if (!targetBoxEnemy.IsAlive())
				{
					targetBoxEnemy = null;
					splashEnemies.Clear();
				}
			}

			if (targetBoxEnemy == null)
			{
				if (Arena.GetBoxEnemies().Count > 0)
				{
					int counter = 0;
					splashEnemies.Clear();
					while (targetBoxEnemy == null)
					{
						for (int i = 0; i < Arena.GetBoxEnemies().Count; i++)
						{
							BoxEnemy box = Arena.GetBoxEnemies()[i];
							if (box.targetCount <= counter)
							{
								targetBoxEnemy = box;
								targetBoxEnemy.AddTargedted(HeroWeapons.WeaponType.RocketLauncher);
								targetBoxEnemy.targetCount++;
								onTargetChanged.Invoke(weapon.weaponType, targetBoxEnemy);

								for (int j = 0; j < Arena.GetBoxEnemies().Count; j++)
								{
									BoxEnemy box2 = Arena.GetBoxEnemies()[j];
									if (box == box2)
									{
										continue;
									}

									// Compares squared local distance directly with the artifact
									// value, so that value acts as a squared distance.
									if ((box.transform.localPosition - box2.transform.localPosition).sqrMagnitude < Artifacts.GetRocketSpashDistance())
									{
										splashEnemies.Add(box2);
									}
								}

								break;
							}
						}

						counter++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Charges the cached LevelUpCost, so the caches must reflect the current purchase counts.
	/// Nothing changes if gold falls short.
	/// </summary>
	public void BuyUpgrade()
	{
		double cost = LevelUpCost();

		if (!GoldBank.CanAfford(cost))
		{
			return;
		}

		curLevel = (int)curLevel + maxPurchaseLevelCount;

		if (maxPurchaseUpgradeCount > 0)
		{
			for (int i = 0; i < maxPurchaseUpgradeCount; i++)
			{
				Upgrade upgrade = GetUpgrade(curPurchasedUpgrades + i);
				upgrade.Purchase();

				if (upgrade.IncreasesRank())
				{
					statTotalPromotions.value++;
				}
				else
				{
					statTotalUpgrades.value++;
				}
			}

			// The counter moves before the events below fire, so listeners and GetRank in the
			// SpecOps branch see the new rank.
			curPurchasedUpgrades += maxPurchaseUpgradeCount;

			for (int i = curPurchasedUpgrades - maxPurchaseUpgradeCount; i < curPurchasedUpgrades; i++)
			{
				Upgrade upgrade = GetUpgrade(i);

				if (upgrade.mods.ContainsKey(Upgrade.Mod.Promotion))
				{
					onHeroPromoted.Invoke();
				}
				else if (upgrade.mods.ContainsKey(Upgrade.Mod.Training))
				{
					onHeroTrained.Invoke();
				}
				else if (upgrade.mods.ContainsKey(Upgrade.Mod.SpecOps))
				{
					int specOps = GetSpecOpsLevel(GetRank());
					// Keeps the stat at the highest spec ops level ever reached.
					if (specOps > statMaxSpecOps.value)
					{
						statMaxSpecOps.value = specOps;
					}

					onHeroSpecOps.Invoke();
				}
				else
				{
					if (upgrade.mods.ContainsKey(Upgrade.Mod.UnitedFront))
					{
						onUnitedFrontAdded.Invoke();
					}

					onHeroUpgraded.Invoke();
				}
			}
		}

		// Marks the next upgrade purchasable when the new level already meets its requirement.
		if (UpgradeAvailable())
		{
			GetUpgrade(curPurchasedUpgrades).MakeAvailableForPurchase();
		}

		GoldBank.RemoveGold(cost);

		RecalculateDPS();
		RecalculateLevelUpCost();
		RecalculateRateOfFire();
		RecalculateProjectileCount();
		RecalculateExtraClickDamagePercent();
		RecalculateColliderMod();
		RecalculateSplash();
		onHeroChanged.Invoke();
	}

	/// <summary>
	/// Fraction of the cooldown that has passed, from 0 right after a shot to 1 when ready; at rate
	/// 2, 0.25 s after a shot it gives 0.5.
	/// </summary>
	public float GetRateOfFireProgress()
	{
		if ((int)curLevel == 0)
		{
			return 0;
		}

		float timeToFire = 1 / GetRateOfFire();
		return 1 - Mathf.Clamp01((nextFireTime - Time.time) / timeToFire);
	}

	public bool UpgradeAvailable()
	{
		if ((int)curLevel >= GetUpgrade(curPurchasedUpgrades).levelRequired)
		{
			return true;
		}

		return false;
	}

	public bool UpgradeNext()
	{
		return upgradeNext;
	}

	/// <summary>
	/// The Training and SpecOps checks below follow the same pattern: the upgrade must be reachable
	/// and carry that mod.
	/// </summary>
	public bool PromotionAvailable()
	{
		if ((int)curLevel >= GetUpgrade(curPurchasedUpgrades).levelRequired)
		{
			return GetUpgrade(curPurchasedUpgrades).mods.ContainsKey(Upgrade.Mod.Promotion);
		}

		return false;
	}

	public bool PromotionNext()
	{
		return promotionNext;
	}

	public bool TrainingAvailable()
	{
		if ((int)curLevel >= GetUpgrade(curPurchasedUpgrades).levelRequired)
		{
			return GetUpgrade(curPurchasedUpgrades).mods.ContainsKey(Upgrade.Mod.Training);
		}

		return false;
	}

	public bool TrainingNext()
	{
		return trainingNext;
	}

	public bool SpecOpsAvailable()
	{
		if ((int)curLevel >= GetUpgrade(curPurchasedUpgrades).levelRequired)
		{
			return GetUpgrade(curPurchasedUpgrades).mods.ContainsKey(Upgrade.Mod.SpecOps);
		}

		return false;
	}

	public bool SpecOpsNext()
	{
		return specOpsNext;
	}

	public Upgrade GetNextUpgrade()
	{
		return GetUpgrade(curPurchasedUpgrades);
	}

	public int GetRank()
	{
		return GetRank(curPurchasedUpgrades);
	}

	private int GetRank(int purchasedUpgrades)
	{
		return infiniteUpgrades.GetRank(purchasedUpgrades);
	}

	public double GetExtraClickDamagePercent()
	{
		return calculatedExtraClickDamagePercent;
	}

	/// <summary>
	/// Unlike the other stats, click damage percentages add up over all purchased upgrades and are
	/// never reset by rank changes.
	/// </summary>
	private void RecalculateExtraClickDamagePercent()
	{
		calculatedExtraClickDamagePercent = 0;

		for (int i = 0; i < curPurchasedUpgrades; i++)
		{
			if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.ClickDamage))
			{
				calculatedExtraClickDamagePercent += GetUpgrade(i).mods[Upgrade.Mod.ClickDamage];
			}
		}
	}

	public int GetSpecOpsLevel(int rank)
	{
		return InfiniteUpgrades.GetSpecOpsLevelFromRank(rank);
	}

	public int GetGoldOverpoweredLevel()
	{
		return goldOverpoweredLevel;
	}

	/// <summary>
	/// Resets only the two saved counters; the cached values stay as they were until something
	/// recomputes them.
	/// </summary>
	public void DoTimeWarp()
	{
		curLevel = 0;
		curPurchasedUpgrades = 0;
	}

	public JSONObject ToJson()
	{
		JSONObject json = new JSONObject();
		json.AddField("curLevel", (int)curLevel);
		json.AddField("curPurchasedUpgrades", curPurchasedUpgrades);
		return json;
	}

	/// <summary>
	/// Needs infiniteUpgrades from SetUpgrades. It marks every saved upgrade as purchased again,
	/// then rebuilds all caches from the two restored counters.
	/// </summary>
	public void FromJson(JSONObject json)
	{
		curLevel = (int)json["curLevel"].n;
		curPurchasedUpgrades = (int)json["curPurchasedUpgrades"].n;
		for (int i = 0; i < curPurchasedUpgrades; i++)
		{
			GetUpgrade(i).Purchase();
		}

		if (UpgradeAvailable())
		{
			GetUpgrade(curPurchasedUpgrades).MakeAvailableForPurchase();
		}

		RecalculateDPS();
		RecalculateLevelUpCost();
		RecalculateRateOfFire();
		RecalculateProjectileCount();
		RecalculateExtraClickDamagePercent();
		RecalculateColliderMod();
		RecalculateSplash();
		onHeroChanged.Invoke();
	}
}
