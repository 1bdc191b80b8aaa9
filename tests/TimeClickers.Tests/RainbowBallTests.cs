/*
 * Sets the ball's private next-appearance time by reflection so it shows within seconds. A click
 * is then expected to pay gold, or, with an ability bought and seed 3, to run that ability
 * instead; either way it counts one kill and removes the ball.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RainbowBallTests
{
	// The ball's wait is 5 to 10 minutes of game time; the test brings its time forward to one second from now.
	static void BringTheBallForward()
	{
		// Setting the field to Time.time + 1 makes the ball due a second later, which is why the
		// tests wait 1.5 s.
		typeof(RainbowBall).GetField("nextRainbowBallTime", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(Object.FindObjectOfType<RainbowBall>(), Time.time + 1);
	}

	static Commands.Block? Ball(Game game)
	{
		// Nullable, so a missing ball gives null rather than a default Block, which Assert.Null
		// can check.
		return game.Blocks().Where(b => b.name == "RainbowBall").Cast<Commands.Block?>().FirstOrDefault();
	}

	static double Kills(Game game)
	{
		return Object.FindObjectOfType<Stats>().GetStat("Total Rainbow Ball Kills").value;
	}

	[Fact]
	public void TheBallAppearsAfterItsWaitAndAClickGivesGoldThenItIsGone()
	{
		using (var game = new Game())
		{
			game.Run("wait 10");
			Assert.DoesNotContain("RainbowBall", game.Run("show RainbowBall"));
			BringTheBallForward();
			game.Run("wait 1.5");
			Assert.Contains("block RainbowBall at", game.Run("show RainbowBall"));

			// Gold is 0 before the click, so the total afterwards is the bonus alone.
			Assert.Equal("0", game.Text("textGold"));
			game.Click(Ball(game).Value);
			game.Run("wait 1");
			// No abilities bought yet: the bonus is the gold of 5 minutes (RainbowBallGoldMinutes) at this wave.
			Assert.Equal(Arena.GetRainbowBallGold() * 5, GoldBank.TotalGold(), 6);
			Assert.Equal("33.3", game.Text("textGold"));
			Assert.Equal(1, Kills(game));
			game.Run("wait 10");
			Assert.Null(Ball(game));
			Assert.Contains("Total Rainbow Balls Destroyed: <color=#fff>1<", game.Text("textStatsList"));
		}
	}

	[Fact]
	public void WithAbilitiesBoughtTheBonusCanBeMaximumDamage()
	{
		using (var game = new Game())
		{
			GoldBank.AddGold(ActiveAbilities.LevelUpCost());
			ActiveAbilities.BuyAbility();
			BringTheBallForward();
			game.Run("wait 1.5");
			double gold = GoldBank.TotalGold();
			// Seed 3, set just before the click, is expected to pick the ability bonus: the first
			// ability turns Active and total gold stays unchanged.
			Random.seed = 3;
			game.Click(Ball(game).Value);
			game.Run("wait 0.5");
			Assert.Contains("Rainbow Bonus", game.Run("show Rainbow Bonus"));
			Assert.Equal(ActiveAbilities.Ability.State.Active, ActiveAbilities.GetAbilities()[0].GetState());
			Assert.Equal(gold, GoldBank.TotalGold());
			Assert.Equal(1, Kills(game));
			Assert.Null(Ball(game));
		}
	}
}
