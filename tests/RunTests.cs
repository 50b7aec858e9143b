/*
 * These tests play whole runs of the launched game to check the start screen, the tutorials, boost
 * grading, jumps, tricks, results and the best distance. Play holds the shared helpers: they look
 * up live objects on each call, advance frames with Host.Frame and send command strings through
 * Program.Execute. Until fails the test if its condition is not met in time. A typical run is
 * StartRun, then TapAt for each boost line in Lines order, then Land, and each test starts from a
 * fresh Program.Launch.
 */
using System.Linq;
using KWCore.UI;
using UnityEngine;
using Xunit;
using static Play;

public static class Play
{
    /// <summary>
    /// The rider is looked up on every read, so callers always see whichever PlayerCharacter
    /// currently exists.
    /// </summary>
    public static PlayerCharacter Rider
    {
        get { return Object.FindObjectOfType<PlayerCharacter>(); }
    }

    public static float[] Lines()
    {
        // Lines are sorted ascending by z so that taps follow the order in which the rider reaches
        // them.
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
        // The condition is checked before each frame, for up to seconds × 60 frames (1800 for the
        // default 30 s). The final assertion turns a timeout into a failure instead of letting the
        // test carry on.
        for (int i = 0; i < seconds * 60 && !done(); i++)
        {
            Host.Frame();
        }
        Assert.True(done());
    }

    public static void StartRun()
    {
        Run("press StartScreen.StartGame");
        // A run may open with the tutorial instead of the rider moving, and either case ends the
        // wait.
        Until(() => Rider.GetCharacterState() == PlayerCharacter.State.MOVE || Showing<FTUE>());
        if (Showing<FTUE>())
        {
            Run("wait 1", "press FTUE.OnContinuePressed");
        }
    }

    public static void TapAt(float lineZ, float offset = 0f)
    {
        // The tap fires when the bike's front (its centre z plus half its length) reaches the line
        // plus the offset. A negative offset taps early: -1.5 taps with the front 1.5 short of the
        // line.
        Until(() => Rider.transform.position.z + Rider.GetBikeLength() / 2f >= lineZ + offset);
        Run("tap");
    }

    public static void Land()
    {
        // A landing may first show the tutorial, which must be continued before the results
        // appear.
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

    public static float Speed()
    {
        float z = Rider.transform.position.z;
        // Measuring advances the game by 0.2 s. For example, 2 units covered in that time gives a
        // speed of 10 a second.
        Host.RunSeconds(0.2f);
        return (Rider.transform.position.z - z) / 0.2f;
    }
}

public class RunTests
{
    public RunTests()
    {
        Program.Launch(null);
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
        // The button states match a bank of 1000 against upgrade costs of 1000 and 2000.
        Assert.Contains("button RampCell/Button: disabled", screen);
        Assert.Contains("text SpeedCell/FirstUpgradeHint", screen);
        Assert.DoesNotContain("text RampCell/FirstUpgradeHint", screen);
        Assert.DoesNotContain("PopupEarnings", screen);
    }

    [Fact]
    public void StartGameTurnsTheRiderAndTheRunFtueSetsItPedalling()
    {
        float startZ = Rider.transform.position.z;
        Run("press StartScreen.StartGame");
        Assert.Contains("screen: GameScreen", Program.Execute("show"));
        Assert.Equal(PlayerCharacter.State.TURN, Rider.GetCharacterState());
        Assert.True(FtueOverlay().activeSelf);

        Until(() => Showing<FTUE>());
        Assert.DoesNotContain("ContinueText", Program.Execute("show"));
        Run("wait 0.6");
        string ftue = Program.Execute("show");
        Assert.Contains("animator FTUE: FTUE01", ftue);
        Assert.Contains("text ContinueButton/ContinueText: Continue", ftue);
        // The rider stays still while the tutorial waits.
        Assert.Equal(startZ, Rider.transform.position.z);

        Run("press FTUE.OnContinuePressed", "wait 1");
        Assert.Equal(PlayerCharacter.State.MOVE, Rider.GetCharacterState());
        // One second of pedalling after Continue moves the rider 13 to 16 units.
        Assert.InRange(Rider.transform.position.z - startZ, 13f, 16f);
        Assert.Equal(6, Object.FindObjectsOfType<EnvironmentChunk>().Count(c => c.m_name.StartsWith("Environment")));
    }

    [Fact]
    public void WithTheFtueCompleteARunShowsNoTutorial()
    {
        PlayerPrefs.SetInt("COMPLETED_FTUE", 1);
        Run("press StartScreen.StartGame");
        bool shown = false;
        // Using shown |= records a tutorial seen on any checked frame, even if it hides again
        // before the loop ends.
        Until(() => (shown |= Showing<FTUE>()) || Rider.GetCharacterState() == PlayerCharacter.State.MOVE);
        foreach (float z in Lines())
        {
            TapAt(z);
        }
        Until(() => (shown |= Showing<FTUE>()) || Showing<PopUpResults>());
        Assert.False(shown);
        Assert.False(FtueOverlay().activeSelf);
    }

    private static GameObject FtueOverlay()
    {
        // Reads the game screen's m_ftue overlay object by its field name.
        return Host.GetField<GameObject>(Object.FindObjectOfType<GameScreen>(), "m_ftue");
    }

    [Fact]
    public void BoostTapsAreGradedRaiseTheSpeedAndANonPerfectOneShortensTheArc()
    {
        StartRun();
        float[] lines = Lines();
        // The base speed is measured before the first tap, and every Speed call lets 0.2 s of game
        // time pass.
        float baseSpeed = Speed();
        TapAt(lines[0]);
        Assert.Contains("animator GameScreen/Feedback: FeedbackPerfect", Program.Execute("show"));
        float boosted = Speed();
        Assert.True(boosted > baseSpeed + 5f);

        KWGameplay.Spline spline = Object.FindObjectOfType<KWGameplay.Spline>();
        // Control point 3's z is read before the second tap so the arc's end can be compared
        // afterwards.
        float arcEnd = spline.GetControlPoint(3).z;
        // Tapping 3.5 past the line grades GOOD, which still raises the speed but pulls the arc's
        // end point back.
        TapAt(lines[1], 3.5f);
        Assert.Contains("animator GameScreen/Feedback: FeedbackGood", Program.Execute("show"));
        Assert.True(Speed() > boosted);
        Assert.True(spline.GetControlPoint(3).z < arcEnd);
    }

    /// <summary>
    /// A front within 1.5 of the line on either side is PERFECT. 3.5 past or 4.5 short is GOOD, and
    /// 6 short is OKAY.
    /// </summary>
    [Theory]
    [InlineData(1.5f, BoostLine.Quality.PERFECT)]
    [InlineData(-1.5f, BoostLine.Quality.PERFECT)]
    [InlineData(3.5f, BoostLine.Quality.GOOD)]
    [InlineData(-4.5f, BoostLine.Quality.GOOD)]
    [InlineData(-6f, BoostLine.Quality.OKAY)]
    public void BoostGradeFollowsTheBikeFrontsDistanceToTheLine(float offset, BoostLine.Quality expected)
    {
        StartRun();
        TapAt(Lines()[0], offset);
        BoostLine first = Object.FindObjectsOfType<BoostLine>().OrderBy(b => b.transform.position.z).First();
        Assert.Equal(expected, first.GetBoostQuality());
    }

    [Fact]
    public void AMissedLineSlowsTimeThenEndsInARagdollAndTheMinimumResult()
    {
        StartRun();
        // With no taps, the first line is missed. Time first slows only slightly, staying above
        // 0.8, then reaches exactly 0.2 before the rider dies into a ragdoll.
        Until(() => Time.timeScale < 1f);
        Assert.True(Time.timeScale > 0.8f);
        Until(() => Time.timeScale == 0.2f);
        Until(() => Rider.GetCharacterState() == PlayerCharacter.State.DEATH);
        Assert.NotNull(Object.FindObjectOfType<PlayerRagdoll>());
        Land();
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("text PopupResults/Amount: 10", Program.Execute("show"));
    }

    [Fact]
    public void TheFirstJumpShowsTheBoostFtueThenFliesThroughATrickRingAndSteers()
    {
        StartRun();
        foreach (float z in Lines())
        {
            TapAt(z);
        }
        Until(() => Showing<FTUE>());
        Run("wait 1");
        string ftue = Program.Execute("show");
        Assert.Contains("animator FTUE: FTUE03", ftue);
        Assert.Contains("text ContinueButton/ContinueText: Continue", ftue);
        Assert.Contains("time scale: 0", ftue);
        // COMPLETED_FTUE is written only when Continue is pressed, not when the tutorial first
        // shows.
        Assert.Equal(0, PlayerPrefs.GetInt("COMPLETED_FTUE"));

        Run("press FTUE.OnContinuePressed");
        Assert.Equal(1, PlayerPrefs.GetInt("COMPLETED_FTUE"));
        Assert.Equal(PlayerCharacter.State.FREE_FALL, Rider.GetCharacterState());
        Until(() => Object.FindObjectOfType<TrickManager>().GetTricksDone() == 1);
        string flight = Program.Execute("show");
        Assert.Contains("text TrickCounter/TrickAmount: TRICK x1", flight);
        Assert.Contains("text TrickCounter/TrickCoins: +50", flight);
        Assert.Contains("animator BMXPlayer/Character: bmx_idle, bmx_trick_01", flight);
        Assert.Matches("text Visuals/DistanceText: [0-9]+m", flight);

        // Holding for 0.3 s steers the rider sideways, past x 1.
        Run("hold 1080", "wait 0.3", "release");
        Assert.True(Rider.transform.position.x > 1f);
    }

    [Fact]
    public void TheNewBestBannerPlaysOncePastTheSavedBest()
    {
        PlayerPrefs.SetInt("COMPLETED_FTUE", 1);
        PlayerPrefs.SetFloat("best_distance", 150f);
        StartRun();
        foreach (float z in Lines())
        {
            TapAt(z);
        }
        DistanceMarker marker = Object.FindObjectOfType<DistanceMarker>();
        // The saved best is 150: no banner shows at 140, and it plays once the rider passes 152.
        Until(() => marker.GetDistance() > 140);
        Assert.DoesNotContain("NewBestIn", Program.Execute("show"));
        Until(() => marker.GetDistance() > 152);
        Assert.Contains("animator GameScreen/NewBest: NewBestIn", Program.Execute("show"));
    }

    [Fact]
    public void ALandingShowsTheResultsAndCollectAddsThemAndRestarts()
    {
        PlayRun();
        Rigidbody ragdoll = Object.FindObjectOfType<PlayerRagdoll>().GetComponent<Rigidbody>();
        Assert.True(ragdoll.velocity.magnitude < 0.1f);
        Assert.True(Object.FindObjectsOfType<EnvironmentChunk>().Max(c => c.transform.position.z) > 300f);
        int distance = Object.FindObjectOfType<DistanceMarker>().GetDistance();
        TrickManager tricks = Object.FindObjectOfType<TrickManager>();
        // For example, 180 m with 2 tricks and 15 coins gives 180 + 100 + 15 = 295.
        int amount = distance + tricks.GetTricksDone() * 50 + tricks.GetCoinsCollected();
        string results = Program.Execute("show");
        Assert.Contains("text PopupResults/Amount: " + amount, results);
        Assert.Contains("text PopupResults/Description: Coins Gained", results);
        Assert.Equal(distance, PlayerPrefs.GetFloat("best_distance"), 0);

        Run("press PopUpResults.OnCollectPressed");
        string start = Program.Execute("show");
        Assert.Contains("screen: StartScreen", start);
        // Collecting adds the amount to the starting 1000, resets the rider to IDLE at z -150,
        // clears the run's objects and zeroes the trick count.
        Assert.Contains("text StartScreen/Bank: " + (1000 + amount), start);
        Assert.Contains("rider: IDLE at (0.00, 0.00, -150.00)", start);
        Assert.False(Showing<TrickRing>() || Showing<Coin>() || Showing<DistanceMarker>() || Showing<PlayerRagdoll>());
        Assert.Equal(0, tricks.GetTricksDone());

        Run("press StartScreen.StartGame");
        // A new run places the best-distance line at the saved best.
        Assert.Equal(PlayerPrefs.GetFloat("best_distance"), Object.FindObjectOfType<BestDistanceLine>().transform.position.z, 1);
    }

    /// <summary>
    /// In the rows, 100 + 2 × 50 + 15 = 215, while -40 counts as 0, so 0 + 50 + 5 = 55.
    /// </summary>
    [Theory]
    [InlineData(100, 2, 15, 215)]
    [InlineData(-40, 1, 5, 55)]
    public void ResultsAddTricksAndCoinsToTheClampedRunAmount(int raw, int tricks, int coins, int expected)
    {
        TrickManager manager = TrickManager.Instance;
        // The trick and coin counts are set directly on the manager instead of playing a run.
        Host.SetField(manager, "m_tricksDoneInRound", tricks);
        Host.SetField(manager, "m_coinsGained", coins);
        PopUpBase.ShowPopup<PopUpResults>(PopUpResults.PREFAB_NAME).Configure(raw);
        Assert.Contains("text PopupResults/Amount: " + expected, Program.Execute("show"));
    }

    [Fact]
    public void TheBestDistanceIsSavedOnlyWhenBeaten()
    {
        DistanceManager distances = Object.FindObjectOfType<DistanceManager>();
        // 120.04 beats the starting best of 0 and is stored as exactly 120. After that, 120.01
        // does not count as beaten, and neither does 80.
        Assert.True(distances.TrySetNewBestDistance(120.04f));
        Assert.False(distances.TrySetNewBestDistance(120.01f));
        Assert.False(distances.TrySetNewBestDistance(80f));
        Assert.Equal(120f, PlayerPrefs.GetFloat("best_distance"));
    }
}
