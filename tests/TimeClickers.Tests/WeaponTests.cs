/*
 * Checks weapon cubes and the augments they buy: the click launcher and its rockets, the cannon's
 * flak, the refusal of locked or unaffordable augments, and how the cube count is rebuilt when a
 * save loads. A game either starts fresh with cubes added to WeaponCubeBank, or comes from Loaded,
 * which imports an encrypted save at a chosen wave, with a Total Weapon Cubes stat and a fixed
 * seed. Purchases go through the weapon cubes pop-up, whose buttons are named after the augment
 * types. Damage is measured by comparing a block's HP before and after clicks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WeaponTests
{
	// A game loaded from a save code (imported as the game imports one) at WAVE, with CUBES weapon cubes collected.
	static Game Loaded(int wave, ulong cubes)
	{
		var game = new Game();
		// A fixed seed makes the game's random draws repeat from run to run.
		Random.seed = 7;
		// The WeaponCubeBank section is left empty; the last test shows the available cubes are
		// taken from the stats total.
		string save = "{\"Arena\":{\"arenaIndex\":" + wave + "},\"Stats\":{\"Total Weapon Cubes\":\"" + cubes + "\"},\"WeaponCubeBank\":{}}";
		// Import returns true for an accepted code, and the three-second wait lets the wave come
		// up.
		Assert.True(Object.FindObjectOfType<SaveLoad>().Import(Encryption.EncryptString(save)));
		game.Run("wait 3");
		return game;
	}

	static Commands.Block FrontBlock(Game game)
	{
		// Picks the enemy block nearest the camera, by squared distance.
		return game.Blocks().Where(b => b.enemy != null)
			.OrderBy(b => (b.enemy.transform.position - Camera.main.transform.position).sqrMagnitude).First();
	}

	static double HP(Game game, Commands.Block block)
	{
		// The blocks are listed afresh and matched by their enemy object, so the HP read is
		// current.
		return game.Blocks().First(b => b.enemy == block.enemy).hp;
	}

	static void Buy(Game game, WeaponAugment.WeaponAugmentType type)
	{
		// An augment type's name is also its button's name in the pop-up.
		game.Run("press UIButtonWeaponCubes", "press " + type, "press buttonClose");
	}

	[Fact]
	public void BuyingTheLauncherSpendsACubeShowsItAndFillsTheProgressBar()
	{
		using (var game = new Game())
		{
			WeaponCubeBank.AddWeaponCubes(100);
			Assert.Equal("100", game.Text("textWeaponCubesAvailable"));
			var launcher = Object.FindObjectOfType<ClickLauncher>();
			Assert.False(launcher.isUnlocked);

			// Unlocking the launcher costs one cube, 100 → 99, and fills its only level.
			game.Run("press UIButtonWeaponCubes", "press ClickLauncherUnlock", "wait 1.5");
			Assert.Equal("99", game.Text("textWeaponCubesAvailable"));
			Assert.Equal("1 of 1", game.Text("ClickLauncherUnlock/textLevel"));
			Assert.Equal("FULL", game.Text("ClickLauncherUnlock/textUpgradeCost"));
			Assert.True(launcher.isUnlocked && launcher.animator.gameObject.activeSelf);
			uint total = 0;
			// Sums the maximum levels of every augment type from ClickLauncherUnlock up to Total;
			// one level bought fills 1/total of the bar.
			for (var type = WeaponAugment.WeaponAugmentType.ClickLauncherUnlock; type < WeaponAugment.WeaponAugmentType.Total; ++type)
				total += WeaponAugments.GetWeaponAugment(type).GetMaxLevel();
			Assert.Equal(1f / total, Object.FindObjectOfType<UIAugmentsProgress>().GetComponent<Scrollbar>().size, 5);
		}
	}

	[Fact]
	public void TheLauncherFiresARocketEveryTenClicksThatDamagesTheAimedBlock()
	{
		using (var game = Loaded(17, 10))
		{
			var block = FrontBlock(game);
			double hp = HP(game, block);
			game.Click(block);
			double pistol = hp - HP(game, block);

			Buy(game, WeaponAugment.WeaponAugmentType.ClickLauncherUnlock);
			game.Run("wait 1.5");
			// Nine clicks at a fixed screen spot count toward the ten without firing; the tenth,
			// on the block, fires the rocket.
			for (int i = 0; i < 9; ++i)
				game.Run("click 640 700");
			Assert.Null(Object.FindObjectOfType<Rocket>());
			hp = HP(game, block);
			game.Click(block);
			Assert.NotNull(Object.FindObjectOfType<Rocket>());
			game.Run("wait 1");
			// The tenth click's own shot plus the rocket take 11 pistol shots off the block, so
			// the rocket hits for 10.
			Assert.Equal(11 * pistol, hp - HP(game, block), 6);
		}
	}

	[Fact]
	public void TheCannonShootsFlakThatDamagesBlocksAndIsGoneAfter()
	{
		using (var game = Loaded(17, 50000))
		{
			var block = FrontBlock(game);
			Buy(game, WeaponAugment.WeaponAugmentType.ClickCannonUnlock);
			// Unlocking the cannon leaves the bank showing 0 of the 50000 cubes.
			Assert.Equal("0", game.Text("textWeaponCubesAvailable"));
			game.Run("wait 2");
			double hp = Arena.RemainingArenaHP();
			for (int i = 0; i < 5; ++i)
				game.Click(block);
			Assert.NotNull(Object.FindObjectOfType<ProjectileDamager>());
			game.Run("wait 5");
			// Five seconds later, the flak objects are gone.
			Assert.Null(Object.FindObjectOfType<ProjectileDamager>());
			// Five pistol shots of 1, and the flak's quarter shots on top.
			Assert.True(hp - Arena.RemainingArenaHP() > 5.5, (hp - Arena.RemainingArenaHP()).ToString());
		}
	}

	[Fact]
	public void LockedAndUnaffordableAugmentsDoNotBuy()
	{
		using (var game = new Game())
		{
			WeaponCubeBank.AddWeaponCubes(10);
			game.Run("press UIButtonWeaponCubes");
			// With 10 cubes both buttons show as disabled, and neither the presses nor direct
			// BuyUpgrade calls change a level or the count.
			Assert.Contains("ClickLauncherClicks [button, disabled]", game.Run("show ClickLauncherClicks"));
			Assert.Contains("ClickCannonUnlock [button, disabled]", game.Run("show ClickCannonUnlock"));
			game.Run("press ClickLauncherClicks", "press ClickCannonUnlock");
			WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickLauncherClicks).BuyUpgrade();
			WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickCannonUnlock).BuyUpgrade();
			Assert.Equal("10", game.Text("textWeaponCubesAvailable"));
			Assert.Equal("0 of 5", game.Text("ClickLauncherClicks/textLevel"));
			Assert.Equal("0 of 1", game.Text("ClickCannonUnlock/textLevel"));
		}
	}

	[Fact]
	public void TheWeaponCubeCountIsRebuiltFromTheStatsOnLoad()
	{
		using (var game = new Game())
		{
			WeaponCubeBank.AddWeaponCubes(10);
			// The unlock and one Clicks level spend 10 → 4, 1 + 5 cubes, and the save keeps them
			// for the next run.
			game.Run("press UIButtonWeaponCubes", "press ClickLauncherUnlock", "press ClickLauncherClicks", "press buttonClose", "press UIButtonSave");
			game.Start();
			Assert.Equal("4", game.Text("textWeaponCubesAvailable"));
			Assert.Equal(1u, WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickLauncherClicks).GetLevel());

			// A save whose stats hold fewer cubes than its augments cost loses the dearest augment, not the cubes' count.
			string save = "{\"Arena\":{\"arenaIndex\":1},\"Stats\":{\"Total Weapon Cubes\":\"3\"},\"WeaponCubeBank\":{\"totalWeaponCubes\":\"999\"},"
				+ "\"WeaponAugments\":{\"WeaponAugments\":[{\"weaponAugmentType\":0,\"level\":0},{\"weaponAugmentType\":1,\"level\":1},{\"weaponAugmentType\":2,\"level\":1}]}}";
			Object.FindObjectOfType<SaveLoad>().Import(Encryption.EncryptString(save));
			game.Run("wait 3");
			// With 3 cubes, the 1-cube launcher unlock stays and the 5-cube Clicks level goes,
			// leaving 3 − 1 = 2; the bank's 999 is not used.
			Assert.Equal("2", game.Text("textWeaponCubesAvailable"));
			Assert.Equal(1u, WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickLauncherUnlock).GetLevel());
			Assert.Equal(0u, WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickLauncherClicks).GetLevel());
		}
	}
}
