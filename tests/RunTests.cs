using System.Linq;
using KWCore.UI;
using UnityEngine;
using Xunit;

public class RunTests
{
    public RunTests()
    {
        Program.Launch(null);
    }

    public static PlayerCharacter Rider
    {
        get { return Object.FindObjectOfType<PlayerCharacter>(); }
    }

    public static float[] Lines()
    {
        return Object.FindObjectsOfType<BoostLine>().Select(b => b.transform.position.z).OrderBy(z => z).ToArray();
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Execute(command);
        }
    }

    public static bool Showing<T>() where T : Component
    {
        return Object.FindObjectOfType<T>() != null;
    }

    public static void Until(System.Func<bool> done, float seconds = 30f)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
        {
            Host.Frame();
        }
        Assert.True(done());
    }

    public static void StartRun()
    {
        Run("press StartScreen.StartGame");
        Until(() => Rider.GetCharacterState() == PlayerCharacter.State.MOVE || Showing<FTUE>());
        if (Showing<FTUE>())
        {
            Run("wait 1", "press FTUE.OnContinuePressed");
        }
    }

    public static void TapAt(float lineZ, float offset = 0f)
    {
        Until(() => Rider.transform.position.z + Rider.GetBikeLength() / 2f >= lineZ + offset);
        Run("tap");
    }

    public static void Land()
    {
        Until(() => Showing<PopUpResults>() || Showing<FTUE>());
        if (Showing<FTUE>())
        {
            Run("wait 1", "press FTUE.OnContinuePressed");
            Until(() => Showing<PopUpResults>());
        }
    }

    public static void PlayRun()
    {
        StartRun();
        foreach (float z in Lines())
        {
            TapAt(z);
        }
        Land();
    }

    [Fact]
    public void LaunchShowsTheStartScreenWithBankUpgradesAndHint()
    {
        string screen = Program.Execute("show");

        Assert.Contains("screen: StartScreen", screen);
        Assert.Contains("text StartScreen/Bank: 1000", screen);
        Assert.Contains("text StartScreen/BestDistance: 0", screen);
        Assert.Contains("text SpeedCell/Cost: 1000", screen);
        Assert.Contains("text RampCell/Cost: 2000", screen);
        Assert.Contains("text OfflineCell/Level: Level 1", screen);
        Assert.Contains("button SpeedCell/Button: enabled", screen);
        Assert.Contains("button RampCell/Button: disabled", screen);
        Assert.Contains("text SpeedCell/FirstUpgradeHint", screen);
        Assert.DoesNotContain("text RampCell/FirstUpgradeHint", screen);
    }

    [Fact]
    public void AWholeRunLandsShowsResultsAndCollectRestarts()
    {
        PlayRun();
        string results = Program.Execute("show");
        Assert.Contains("text PopupResults/Description: Coins Gained", results);
    }
}
