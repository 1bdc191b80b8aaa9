/*
 * Starts a game without pressing Play, then checks three things: that Play loads the Arena at wave
 * 1 with a block a click can damage, that an unknown command is reported, and that Run returns
 * true to go on and false on quit.
 */
using System.Linq;
using Xunit;

public class HostTests
{
	[Fact]
	public void PlayLoadsTheArenaWhoseBlockAClickDamages()
	{
		using (var game = new Game(play: false))
		{
			// Before Play the wave HP text is not found at all.
			Assert.Null(game.Text("textWaveHP"));
			game.Run("press playButton", "wait 3");
			Assert.Equal("Arena", UnityEngine.Application.loadedLevelName);
			Assert.Equal(1, Arena.GetCurArenaIndex());
			Assert.Equal("HIRE", game.Text("heroTemplate(Clone)/textBuyCaption"));
			var block = game.Blocks().First();
			double before = Arena.RemainingArenaHP();
			game.Click(block);
			Assert.True(Arena.RemainingArenaHP() < before);
		}
	}

	[Fact]
	public void UnknownCommandSaysSoAndTheLoopGoesOn()
	{
		using (var game = new Game(play: false))
		{
			Assert.StartsWith("unknown command: jump", game.Run("jump"));
			Assert.True(new Commands(System.IO.TextWriter.Null).Run("show"));
			Assert.False(new Commands(System.IO.TextWriter.Null).Run("quit"));
		}
	}
}
