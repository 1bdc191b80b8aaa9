/*
 * Builds a hero's upgrade list without end from one set of base upgrades. The given array is the
 * first Spec Ops cycle, and each later cycle is built on demand as copies whose level requirements
 * are 1000 higher per cycle. Every built upgrade gets a running id and a cost from the supplied
 * function. That function is fed the upgrade's level requirement and the rank the hero holds just
 * before buying it. Ranks start at 1 and count the rank-raising upgrades bought across all cycles.
 */
using System;
using System.Collections.Generic;

// A hero's endless upgrade list: the given upgrades (one Spec Ops cycle), then the same pattern
// again 1000 levels higher for every further Spec Ops level.
public class InfiniteUpgrades
{
	private const int LevelsPerSpecOps = 1000;
	private const int RanksPerSpecOps = 10;

	private Upgrade[] baseUpgrades;
	private Func<int, int, double> costOfLevel;
	private List<Upgrade[]> specOpsUpgrades = new List<Upgrade[]>();
	private List<Upgrade> rankUpgrades = new List<Upgrade>();

	public InfiniteUpgrades(Upgrade[] upgrades, Func<int, int, double> costOfLevel)
	{
		baseUpgrades = upgrades;
		this.costOfLevel = costOfLevel;

		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.IncreasesRank())
			{
				rankUpgrades.Add(upgrade);
			}
		}

		AddSpecOpsUpgrades(upgrades);
	}

	private void AddSpecOpsUpgrades(Upgrade[] upgrades)
	{
		// This is the cycle's first index over all cycles, and its rank counts every earlier
		// purchase. GetRank reads rankUpgrades here, so the constructor fills that list before the
		// first call.
		int firstIndex = specOpsUpgrades.Count * baseUpgrades.Length;
		int rank = GetRank(firstIndex);
		for (int i = 0; i < upgrades.Length; i++)
		{
			// Ids are 1-based running indexes: with 20 base upgrades, the third upgrade of cycle 1
			// gets 20 + 2 + 1 = 23.
			upgrades[i].upgradeId = firstIndex + i + 1;
			upgrades[i].cost = costOfLevel(upgrades[i].levelRequired, rank);
			if (upgrades[i].IncreasesRank())
			{
				rank++;
			}
		}

		specOpsUpgrades.Add(upgrades);
	}

	public Upgrade[] GetUpgradesForSpecOps(int specOps)
	{
		// Cycles are built in order up to the one asked for, so each new cycle's firstIndex
		// matches its place in the list.
		while (specOpsUpgrades.Count <= specOps)
		{
			int levelOffset = specOpsUpgrades.Count * LevelsPerSpecOps;
			Upgrade[] upgrades = new Upgrade[baseUpgrades.Length];
			for (int i = 0; i < upgrades.Length; i++)
			{
				Upgrade b = baseUpgrades[i];
				// The copies share the base upgrade's Mods dictionary, because the constructor
				// stores the reference it is given.
				upgrades[i] = new Upgrade(b.levelRequired + levelOffset, b.shortName, b.description, b.sprite, b.mods);
			}

			AddSpecOpsUpgrades(upgrades);
		}

		return specOpsUpgrades[specOps];
	}

	public Upgrade GetUpgrade(int upgradeIndex)
	{
		// The index is flat over all cycles: with 20 base upgrades, index 45 is cycle 2, position
		// 5.
		return GetUpgradesForSpecOps(upgradeIndex / baseUpgrades.Length)[upgradeIndex % baseUpgrades.Length];
	}

	public int GetRank(int purchasedUpgrades)
	{
		// Each full cycle adds all of its rank upgrades. The partial cycle counts the rank-raising
		// base upgrades among its first purchases. Example: with 3 rank upgrades among 20, 45
		// purchases give 1 + 2 * 3, plus any among the first 5.
		int rank = 1 + (purchasedUpgrades / baseUpgrades.Length) * rankUpgrades.Count;
		for (int i = 0; i < purchasedUpgrades % baseUpgrades.Length; i++)
		{
			if (baseUpgrades[i].IncreasesRank())
			{
				rank++;
			}
		}

		return rank;
	}

	public static int GetSpecOpsLevelFromRank(int rank)
	{
		// Ranks 1 to 10 give 0, and ranks 11 to 20 give 1.
		return (rank - 1) / RanksPerSpecOps;
	}

	// Each rank multiplies the base DPS: a promotion by 1000, a training by 400, Spec Ops by 100000.
	public double GetBaseRankDPSMultiplier(int rank)
	{
		double multiplier = 1;
		// Rank 1 gives 1. Each further rank multiplies by its rank upgrade, cycling through
		// rankUpgrades in order.
		for (int i = 0; i < rank - 1; i++)
		{
			Upgrade upgrade = rankUpgrades[i % rankUpgrades.Count];
			if (upgrade.mods.ContainsKey(Upgrade.Mod.SpecOps))
			{
				multiplier *= 100000;
			}
			else if (upgrade.mods.ContainsKey(Upgrade.Mod.Training))
			{
				multiplier *= 400;
			}
			else
			{
				multiplier *= 1000;
			}
		}

		return multiplier;
	}
}
