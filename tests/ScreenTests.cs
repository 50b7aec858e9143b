/*
 * Drives the game's screen stack through text commands and checks which screen is on top after
 * each step. Each test starts from a fresh launch in the constructor. Screens runs its commands
 * and then reads the first line of the show output, which names the top screen.
 */
using UnityEngine;
using Xunit;

public class ScreenTests
{
    public ScreenTests()
    {
        Program.Launch(null);
    }

    private static string Screens(params string[] commands)
    {
        Play.Run(commands);
        // Only the first line is kept, with trailing whitespace trimmed, so the result compares
        // directly with "screen: Name".
        return Program.Execute("show").Split('\n')[0].TrimEnd();
    }

    [Fact]
    public void GameOverAfterARunShowsItsDistanceAndResetGameRestarts()
    {
        Play.PlayRun();
        string screen = Program.Execute("press GameScreenManager.PushScreen GAME_OVER_SCREEN") + Program.Execute("show");
        int distance = DistanceManager.Instance.GetDistanceMarker().GetDistance();

        Assert.StartsWith("screen: GameOverScreen\n", screen);
        Assert.True(distance > 0);
        // The earnings shown must equal the run's distance, and the check above makes sure that
        // distance is not zero.
        Assert.Contains("text GameOverScreen/Earnings: $" + distance + "\n", screen);

        Assert.Equal("screen: StartScreen", Screens("press GameOverScreen.ResetGame"));
        Assert.True(DistanceManager.Instance.GetDistanceMarker() == null);
        Assert.Equal(PlayerCharacter.State.IDLE, Play.Rider.GetCharacterState());
    }

    [Fact]
    public void PushHidesTheScreenBeneathAndBackOrBlackPopsToItButNeverPastTheLast()
    {
        Assert.Equal("screen: LevelCompleteScreen", Screens("press GameScreenManager.PushScreen LEVEL_COMPLETE_SCREEN"));
        Assert.Equal("screen: LevelSelectScreen", Screens("press GameScreenManager.PushScreen LEVEL_SELECT_SCREEN"));
        Assert.Equal("screen: LevelCompleteScreen", Screens("press LevelSelectScreen.OnBackPressed"));
        Assert.Equal("screen: StartScreen", Screens("press LevelCompleteScreen.OnBlackClicked"));
        Assert.Equal("screen: StartScreen", Screens("press StartScreen.OnBackPressed"));
    }

    [Fact]
    public void ReplaceSwapsOnlyTheTopScreen()
    {
        Screens("press GameScreenManager.PushScreen LEVEL_SELECT_SCREEN", "press GameScreenManager.PushScreen LEVEL_COMPLETE_SCREEN");

        Assert.Equal("screen: StartScreen", Screens("press LevelCompleteScreen.ResetGame"));
        // ResetGame replaced LevelComplete with a new StartScreen, so LevelSelect is still beneath
        // it and back reveals it.
        Assert.Equal("screen: LevelSelectScreen", Screens("press StartScreen.OnBackPressed"));
    }
}
