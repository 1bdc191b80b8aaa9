/*
 * Models one purchasable click skill whose level and bought upgrades set its damage and next cost.
 * Results are cached in the calculated fields and maxPurchaseCount. The Recalculate methods
 * refresh them after SetUpgrades, a purchase, a load, or a hero, buy-mode, gold or artifact event,
 * and onSkillChanged tells listeners to reread them. SetUpgrades must run before any other call,
 * since it prices the upgrades and subscribes to those events.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;

public class Skill
{
	public string name;
	public double baseDamage;
	public int baseCost;
	public ObscuredInt curLevel;
	public ObscuredInt curPurchasedUpgrades = 0;
	public Upgrade[] upgrades;
	/// <summary>
	/// Number of levels one press buys; it stays 1 in single buy mode or when a second level cannot
	/// be afforded.
	/// </summary>
	int maxPurchaseCount = 1;
	public SkillChangedEvent onSkillChanged = new SkillChangedEvent();

	private double calculatedDamage;
	private double calculatedNextDamage;
	private double calculatedLevelUpCost;
	/// <summary>
	/// Set when the levels that maxPurchaseCount would buy exactly reach the next upgrade's
	/// required level.
	/// </summary>
	private bool upgradeNext;

	public void SetUpgrades(Upgrade[] upgrades)
	{
		this.upgrades = upgrades;

		for (int i = 0; i < upgrades.Length; i++)
		{
			upgrades[i].cost = GetUpgradeCostForLevel(upgrades[i].levelRequired);
		}

		RecalculateDamage();
		RecalculateUpgradeCost();

		Heroes.onHeroesChanged.AddListener(OnHeroesChanged);
		UIButtonBuyMultiple.onBuyMultipleChanged.AddListener(OnBuyMultipleChanged);
		GoldBank.onGoldChanged.AddListener(OnGoldChanged);
		Artifacts.onArtifactChanged.AddListener(OnArtifactChanged);
	}

	void OnBuyMultipleChanged()
	{
		RecalculateMaxPurchaseCount();
		RecalculateUpgradeCost();
		RecalculateDamage();
		onSkillChanged.Invoke();
	}

	public int GetMaxPurchaseCount()
	{
		return maxPurchaseCount;
	}

	void RecalculateMaxPurchaseCount()
	{
		maxPurchaseCount = 1;

		int levelUpsUntilUpgrade = GetLevelUpsUntilUpgrade();

		if (UIButtonBuyMultiple.GetBuyMode() != UIButtonBuyMultiple.BuyMode.Single)
		{
			double cost = GetLevelUpCostForLevel(curLevel);
			// The first level is counted without an affordability check, and each further level is
			// added only while the running total stays affordable. E.g. baseCost 5 at level 0
			// gives level costs 5, 6 and 8, so with 12 gold the count ends at 2.
			for (int i = 1; i < levelUpsUntilUpgrade; i++)
			{
				cost += GetLevelUpCostForLevel(curLevel + i);

				if (GoldBank.CanAfford(cost))
				{
					maxPurchaseCount++;
				}
				else
				{
					break;
				}
			}
		}

		upgradeNext = false;
		if (maxPurchaseCount == levelUpsUntilUpgrade)
		{
			upgradeNext = true;
		}
	}

	int GetLevelUpsUntilUpgrade()
	{
		if (curPurchasedUpgrades >= upgrades.Length)
		{
			// After the last upgrade, multi-buy steps are capped at 25 levels and never go past
			// level 125; at level 125 this returns 0.
			return Mathf.Min(25, 125 - curLevel);
		}

		return upgrades[curPurchasedUpgrades].levelRequired - curLevel;
	}

	public double UpgradeCost()
	{
		return calculatedLevelUpCost;
	}

	/// <summary>
	/// A pending upgrade's price replaces the level price. An upgrade is pending only once curLevel
	/// reaches levelRequired, so levelUpsUntilUpgrade is then 0 or less and maxPurchaseCount is 1.
	/// </summary>
	void RecalculateUpgradeCost()
	{
		if (UpgradeAvailable())
		{
			calculatedLevelUpCost = GetUpgradeCostForLevel(curLevel);
		}
		else
		{
			calculatedLevelUpCost = 0;

			for (int i = 0; i < maxPurchaseCount; i++)
			{
				calculatedLevelUpCost += GetLevelUpCostForLevel(curLevel + i);
			}
		}
	}


	double GetLevelUpCostForLevel(int level)
	{
		// E.g. baseCost 5 at level 10 gives floor(15 × 1.07^10) = floor(29.5) = 29; the upgrade
		// price at that level is 3 × 29 = 87.
		return Math.Floor((baseCost + level) * Math.Pow(1.07, level));
	}

	double GetUpgradeCostForLevel(int level)
	{
		return Math.Floor((baseCost + level) * Math.Pow(1.07, level)) * 3;
	}

	public double GetDamage()
	{
		return calculatedDamage;
	}

	public double GetNextDamage()
	{
		return calculatedNextDamage;
	}

	void RecalculateDamage()
	{
		calculatedDamage = GetDamageForLevel(curLevel, curPurchasedUpgrades);

		if (UpgradeAvailable())
		{
			calculatedNextDamage = GetDamageForLevel(curLevel, curPurchasedUpgrades + 1);
		}
		else
		{
			calculatedNextDamage = GetDamageForLevel(curLevel + maxPurchaseCount, curPurchasedUpgrades);
		}
	}

	/// <summary>
	/// The base (baseDamage × level + 1) is multiplied by the ClickDamage mods of the first
	/// purchasedUpgrades upgrades. Hero extra damage is then added and the artifact multiplier
	/// applied before flooring. E.g. baseDamage 1 at level 30 with two ×2 upgrades gives 31 × 4 =
	/// 124 before heroes and artifacts.
	/// </summary>
	double GetDamageForLevel(int level, int purchasedUpgrades)
	{
		double dmg = (baseDamage * level);
		dmg += 1;

		double upgradeModifier = 1.0;
		for (int i = 0; i < purchasedUpgrades; i++)
		{
			if (upgrades[i].mods.ContainsKey(Upgrade.Mod.ClickDamage))
			{
				upgradeModifier *= upgrades[i].mods[Upgrade.Mod.ClickDamage];
			}
		}
		dmg *= upgradeModifier;

		dmg += Heroes.GetExtraClickDamage();

		dmg *= Artifacts.GetClickDamageMultiplier();

		return Math.Floor(dmg);
	}

	public void BuyUpgrade()
	{
		double cost = UpgradeCost();
		if (!GoldBank.CanAfford(cost))
		{
			return;
		}

		// Multi-buy only adds levels, because a pending upgrade forces maxPurchaseCount to 1 and
		// is therefore bought in the single branch.
		if (maxPurchaseCount > 1)
		{
			curLevel += maxPurchaseCount;
		}
		else
		{
			if (UpgradeAvailable())
			{
				upgrades[curPurchasedUpgrades].Purchase();
				curPurchasedUpgrades++;
			}
			else
			{
				curLevel++;
			}
		}

		// A purchase can bring curLevel to the next upgrade's required level, which then opens
		// that upgrade for purchase.
		if (UpgradeAvailable())
		{
			upgrades[curPurchasedUpgrades].MakeAvailableForPurchase();
		}

		GoldBank.RemoveGold(cost);

		// The max purchase count is refreshed first because both damage and cost read it.
		RecalculateMaxPurchaseCount();
		RecalculateDamage();
		RecalculateUpgradeCost();

		onSkillChanged.Invoke();
	}

	public bool UpgradeAvailable()
	{
		if (curPurchasedUpgrades >= upgrades.Length)
		{
			return false;
		}

		if (curLevel >= upgrades[curPurchasedUpgrades].levelRequired)
		{
			return true;
		}

		return false;
	}

	public bool UpgradeNext()
	{
		return upgradeNext;
	}

	public Upgrade GetNextUpgrade()
	{
		if (curPurchasedUpgrades >= upgrades.Length)
		{
			return null;
		}

		return upgrades[curPurchasedUpgrades];
	}

	void OnHeroesChanged()
	{
		RecalculateDamage();
		onSkillChanged.Invoke();
	}

	void OnArtifactChanged()
	{
		double origDamage = calculatedDamage;

		RecalculateDamage();

		if (origDamage != calculatedDamage)
		{
			onSkillChanged.Invoke();
		}
	}

	/// <summary>
	/// Cost and damage depend on gold only through maxPurchaseCount, so they are refreshed only
	/// when that count changes.
	/// </summary>
	void OnGoldChanged()
	{
		int origMaxPurchaseCount = maxPurchaseCount;

		RecalculateMaxPurchaseCount();

		if (origMaxPurchaseCount != maxPurchaseCount)
		{
			RecalculateUpgradeCost();
			RecalculateDamage();

			onSkillChanged.Invoke();
		}
	}

	public void DoTimeWarp()
	{
		curLevel = 0;
		curPurchasedUpgrades = 0;
	}

	public JSONObject ToJson()
	{
		JSONObject json = new JSONObject();
		json.AddField("curLevel", (int)curLevel);
		json.AddField("curPurchasedUpgrades", (int)curPurchasedUpgrades);
		return json;
	}

	public void FromJson(JSONObject json)
	{
		curLevel = (int)json["curLevel"].n;
		curPurchasedUpgrades = (int)json["curPurchasedUpgrades"].n;

		// Reapplies the purchased state to the loaded number of upgrades, then opens the next one
		// if the loaded level allows it.
		for (int i = 0; i < curPurchasedUpgrades; i++)
		{
			upgrades[i].Purchase();
		}

		if (UpgradeAvailable())
		{
			upgrades[curPurchasedUpgrades].MakeAvailableForPurchase();
		}

		RecalculateDamage();
		RecalculateUpgradeCost();
		onSkillChanged.Invoke();
	}

	public class SkillChangedEvent : UnityEvent { }
}
