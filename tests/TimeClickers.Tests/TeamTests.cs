/*
 * Checks the team members, the Click Pistol, the buy-multiple modes, ranks and Spec Ops, and the
 * gold-overpowered dots. Four tests play a seeded game, press keys and buttons, then read the
 * level, caption, rank and DPS texts. The two others build InfiniteUpgrades from the hand-made
 * Cycle with no game running and check ranks, ids, levels and costs. The helpers find members by
 * index in the Heroes list and their UI rows by displayed name, so a member and its row are tied
 * by name rather than by scene order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TeamTests
{
	/// <summary>
	/// Member i is the i-th entry of the Heroes component's list; index 0 is the one key A levels.
	/// </summary>
	static Hero Member(int i) => UnityEngine.Object.FindObjectOfType<Heroes>().heroes[i];
	/// <summary>
	/// A row is matched to its member by the displayed name, not by its order in the scene.
	/// </summary>
	static UIHero Row(int i) => UnityEngine.Object.FindObjectsOfType<UIHero>().First(r => r.textName.text == Member(i).name);
	static double Kills() => UnityEngine.Object.FindObjectOfType<Stats>().GetStat("Total Kills").value;
	/// <summary>
	/// Passing false leaves inactive icons out, so only the icons on show can match.
	/// </summary>
	static UIUpgradeIcon Icon(Component list, string name) => list.GetComponentsInChildren<UIUpgradeIcon>(false).First(i => i.textUpgradeName.text == name);

	static Game Play()
	{
		var game = new Game();
		// A fixed seed makes the game's random draws repeat from run to run.
		UnityEngine.Random.seed = 4;
		return game;
	}

	static void SetGold(double gold)
	{
		// Removing the whole balance and then adding the target leaves the bank at exactly gold;
		// the last call removes nothing.
		GoldBank.RemoveGold(GoldBank.TotalGold());
		GoldBank.AddGold(gold);
		GoldBank.RemoveGold(0);
	}

	[Fact]
	public void HireAMemberWhoFiresAloneAndLevelItWithItsKeys()
	{
		using (var game = Play())
		{
			// Plays one wave at a time until there are at least 45 gold, the amount the
			// buy-multiple test gives for the first hire.
			while (GoldBank.TotalGold() < 45)
				game.ClickUntilWaveChanges(1);
			game.Run("wait 2");
			double gold = double.Parse(game.Text("textGold"));
			Assert.Equal("HIRE", game.Text("heroTemplate(Clone)/textBuyCaption"));
			double cost = double.Parse(game.Text("heroTemplate(Clone)/textBuyValue"));
			game.Run("press heroTemplate(Clone)/buyButton");
			Assert.Equal("LVL UP", game.Text("heroTemplate(Clone)/textBuyCaption"));
			Assert.Equal("LVL 1", game.Text("heroTemplate(Clone)/textLevel"));
			// The gold must fall by exactly the hire cost that was displayed.
			Assert.Equal(gold - cost, double.Parse(game.Text("textGold")));

			double kills = Kills();
			// With no clicks, the member's own fire must raise the kill count within five seconds.
			game.Run("wait 5");
			Assert.True(Kills() > kills);

			GoldBank.AddGold(2000);
			// Nine presses of A take the member from level 1 to level 10.
			for (int i = 1; i < 10; i++)
				game.Run("key A");
			Assert.Equal("LVL 10", game.Text("heroTemplate(Clone)/textLevel"));
			float rate = Member(0).GetRateOfFire();
			// At level 10, the press buys the Rapid upgrade instead of a level: the next upgrade
			// then needs more than level 10, Rapid's icon gets Enabled, and the rate of fire
			// doubles.
			game.Run("key A");
			Assert.True(Member(0).GetNextUpgrade().levelRequired > 10);
			Assert.Equal("Enabled", Icon(Row(0).upgradeIconList, "Rapid").GetComponent<Animator>().lastTrigger);
			Assert.Equal(2 * rate, Member(0).GetRateOfFire());

			GoldBank.AddGold(1e6);
			// Each of these keys hires the next member, from row 1 to row 4, at level 1.
			string[] keys = { "S", "D", "F", "G" };
			for (int i = 0; i < keys.Length; i++)
			{
				game.Run("key " + keys[i]);
				Assert.Equal("LVL 1", Row(i + 1).textLevel.text);
			}
		}
	}

	[Fact]
	public void ClickPistolLevelsAndItsUpgradeDoublesDamageAndOpensTheAbilityList()
	{
		using (var game = Play())
		{
			while (GoldBank.TotalGold() < 5)
				game.ClickUntilWaveChanges(1);
			game.Run("wait 1");
			Assert.Equal("DMG 1", game.Text("skillTemplate(Clone)/textDPS"));
			game.Run("press skillTemplate(Clone)/buyButton");
			Assert.Equal("LVL 1", game.Text("skillTemplate(Clone)/textLevel"));
			Assert.Equal("DMG 2", game.Text("skillTemplate(Clone)/textDPS"));
			Assert.Null(game.Text("UIAbilityUnlocks/textUnlockCost"));

			GoldBank.AddGold(1000);
			// Nine presses take level 1 to level 10, adding one damage each: 2 + 9 = 11.
			for (int i = 1; i < 10; i++)
				game.Run("key H");
			Assert.Equal("DMG 11", game.Text("skillTemplate(Clone)/textDPS"));
			// At level 10 the press buys the pistol's upgrade instead: the level stays 10 and
			// damage doubles, 11 × 2 = 22.
			game.Run("key H");
			Assert.Equal("LVL 10", game.Text("skillTemplate(Clone)/textLevel"));
			Assert.Equal("DMG 22", game.Text("skillTemplate(Clone)/textDPS"));

			// The upgrade opens the ability list, where the unlock cost and the first ability's
			// icon both show the formatted level-up cost.
			string cost = ClickerUtils.FormatValue(ActiveAbilities.LevelUpCost());
			Assert.Equal(cost, game.Text("UIAbilityUnlocks/textUnlockCost"));
			Assert.Equal(ActiveAbilities.GetAbilities()[0].shortName, game.Text("abilityIconTemplate(Clone)/textUpgradeName"));
			Assert.Equal(cost, game.Text("abilityIconTemplate(Clone)/textUpgradeCost"));
		}
	}

	[Fact]
	public void BuyMultipleBuysUpToThePromotionAndMaxLevels()
	{
		using (var game = Play())
		{
			GoldBank.AddGold(45);
			// Hires the first member, then the button and the Z key step the buy-multiple mode
			// until its label reads xP.
			game.Run("press heroTemplate(Clone)/buyButton", "press UIButtonBuyMultiple", "key Z");
			Assert.Equal("xP", game.Text("UIButtonBuyMultiple/textLabel"));
			GoldBank.AddGold(1e9);
			game.Run("wait 1");
			// In xP mode, the count runs up to the next promotion, so from level 1 it buys 99
			// levels.
			Assert.Equal("x99", game.Text("heroTemplate(Clone)/textBuyCaption"));
			game.Run("key A");
			Assert.Equal("LVL 100", game.Text("heroTemplate(Clone)/textLevel"));
			Assert.Equal("Rookie", game.Text("heroTemplate(Clone)/textRank"));
			double dps = Member(0).GetDPS();
			// At level 100, the next purchase is the promotion from Rookie to Advanced, which
			// raises DPS.
			game.Run("key A");
			Assert.Equal("Advanced", game.Text("heroTemplate(Clone)/textRank"));
			Assert.True(Member(0).GetDPS() > dps);

			game.Run("key Z");
			Assert.Equal("Max", game.Text("UIButtonBuyMultiple/textLabel"));
			// In Max mode the caption is x followed by the count, and Substring(1) drops the x.
			int count = int.Parse(game.Text("heroTemplate(Clone)/textBuyCaption").Substring(1));
			Assert.True(count > 1);
			game.Run("key A");
			Assert.Equal("LVL " + (100 + count), game.Text("heroTemplate(Clone)/textLevel"));
		}
	}

	// One Spec Ops cycle shaped like a member's: 25 upgrades, 4 promotions, 5 trainings, Spec Ops at 1000.
	static Upgrade[] Cycle()
	{
		// Each of five blocks adds Rapid upgrades at b*100 + 10, 25, 50, 75 and 85, then a Rank
		// upgrade at b*100 + 100. For b = 2 that is 210, 225, 250, 275, 285 and 300. Block b = 4's
		// Rank upgrade is a training, so there are 4 promotions. Trainings with values 2 to 5
		// follow at 600 to 900, and Spec Ops at 1000, for 30 + 4 + 1 = 35 upgrades.
		var list = new List<Upgrade>();
		for (int b = 0; b < 5; b++)
		{
			foreach (int level in new[] { 10, 25, 50, 75, 85 })
				list.Add(new Upgrade(b * 100 + level, "Rapid", "", null, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 } }));
			list.Add(new Upgrade(b * 100 + 100, "Rank", "", null, new Upgrade.Mods { { b < 4 ? Upgrade.Mod.Promotion : Upgrade.Mod.Training, 1 } }));
		}
		for (int t = 6; t <= 9; t++)
			list.Add(new Upgrade(t * 100, "Training", "", null, new Upgrade.Mods { { Upgrade.Mod.Training, t - 4 } }));
		list.Add(new Upgrade(1000, "Spec Ops", "", null, new Upgrade.Mods { { Upgrade.Mod.SpecOps, 1 } }));
		return list.ToArray();
	}

	[Fact]
	public void RankAndSpecOpsLevelFollowThePurchases()
	{
		// The cost function returns 0, because only ranks and multipliers are checked here.
		var upgrades = new InfiniteUpgrades(Cycle(), (level, rank) => 0);
		// Ranks by purchase count: 5 Rapid purchases keep rank 1, and the sixth, a promotion,
		// makes rank 2. 30 purchases give 6 and 34 give 10. The 35th, Spec Ops, gives 11. Six more
		// in the next cycle give 12, and a second full cycle, 70 purchases, gives 21.
		var ranks = new[] { 0, 5, 6, 30, 34, 35, 41, 70 }.Select(upgrades.GetRank);
		Assert.Equal(new[] { 1, 1, 2, 6, 10, 11, 12, 21 }, ranks);
		// Every ten ranks past rank 1 add one Spec Ops level: ranks 1 and 10 give 0, 11 and 20
		// give 1, and 21 gives 2.
		var specOps = new[] { 1, 10, 11, 20, 21 }.Select(InfiniteUpgrades.GetSpecOpsLevelFromRank);
		Assert.Equal(new[] { 0, 0, 1, 1, 2 }, specOps);
		Assert.Equal(1e3, upgrades.GetBaseRankDPSMultiplier(2));
		Assert.Equal(1e12 * 400, upgrades.GetBaseRankDPSMultiplier(6));
		Assert.Equal(1e12 * Math.Pow(400, 5) * 1e5, upgrades.GetBaseRankDPSMultiplier(11));
	}

	[Fact]
	public void IdsAndCostsGoOnPastTheFirstCycle()
	{
		Upgrade[] cycle = Cycle();
		// Costs are level × 100 + rank, so each cost shows the level and rank it came from; 100 ×
		// 100 + 1 is level 100 at rank 1.
		var upgrades = new InfiniteUpgrades(cycle, (level, rank) => level * 100 + rank);
		Assert.Same(cycle[5], upgrades.GetUpgrade(5));
		Assert.Equal(6, cycle[5].upgradeId);
		Assert.Equal(100 * 100 + 1, cycle[5].cost);
		// Index 75 is the sixth upgrade of the third cycle (2 × 35 + 5). It sits two cycles of
		// 1000 levels past 100, at 2100, with rank 21 and id 76.
		Upgrade late = upgrades.GetUpgrade(2 * 35 + 5);
		Assert.Same(late, upgrades.GetUpgradesForSpecOps(2)[5]);
		Assert.Equal((76, 2100, 2100 * 100 + 21), (late.upgradeId, late.levelRequired, late.cost));
		// Index 69 is the second cycle's Spec Ops: level 1000 + 1000 = 2000, rank 20 and id 70.
		Upgrade specOps = upgrades.GetUpgrade(69);
		Assert.Equal((70, 2000, 2000 * 100 + 20), (specOps.upgradeId, specOps.levelRequired, specOps.cost));
		// The purchase must be seen through a new lookup of index 69.
		specOps.Purchase();
		Assert.True(upgrades.GetUpgrade(69).IsPurchased());
		Assert.True(specOps.IncreasesRank() && specOps.UpgradeHasNegativeEffects());
		// Index 36 is the second cycle's second Rapid upgrade, which raises no rank.
		Assert.False(upgrades.GetUpgrade(36).IncreasesRank());
	}

	[Fact]
	public void PromotionMultipliesDpsAndGoldOverpoweredCountsTheUpgradesThatFitAfterIt()
	{
		using (var game = Play())
		{
			Hero hero = Member(0);
			// Loads a level and a purchase count into the member through FromJson, then divides
			// out the achievements multiplier, so only level and upgrades count.
			double Dps(int level, int purchased)
			{
				hero.FromJson(new JSONObject("{\"curLevel\":" + level + ",\"curPurchasedUpgrades\":" + purchased + "}"));
				return hero.GetDPS() / Achievements.GetDPSMultiplier();
			}
			double rookie = Dps(100, 5);
			// At level 100, the sixth purchase is the first promotion, which multiplies DPS by 4
			// to six places.
			Assert.Equal(4, Dps(100, 6) / rookie, 6);
			double training = Dps(1000, 34);
			// At level 1000, the 35th purchase is Spec Ops, which multiplies DPS by 1e6 / 110.
			Assert.Equal(1e6 / 110, Dps(1000, 35) / training, 3);
			Assert.Equal("Spec Ops 1.0", Row(0).textRank.text);

			// Puts the member back at level 100 with five purchases, so the promotion is the next
			// upgrade.
			Dps(100, 5);
			// oneFits is the gold for the next upgrade, plus upgrade 6, plus the levels 100 to 109
			// priced with 2. One gold less must give level 0, and exactly this amount level 1.
			double oneFits = hero.GetNextUpgrade().cost + hero.GetUpgrade(6).cost
				+ Enumerable.Range(100, 10).Sum(level => hero.GetLevelUpCostForLevel(level, 2));
			var dots = Row(0).uiGoldOverpowered.progressGOs;
			// With practically unlimited gold the level is 6; the row lights as many dots as the
			// level, up to the number of dots it has.
			foreach (var (gold, count) in new[] { (oneFits - 1, 0), (oneFits, 1), (1e300, 6) })
			{
				SetGold(gold);
				Assert.Equal(count, hero.GetGoldOverpoweredLevel());
				Assert.Equal(Math.Min(count, dots.Length), dots.Count(d => d.activeSelf));
			}
		}
	}
}
