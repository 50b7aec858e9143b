/*
 * These tests launch the game and drive it with command strings to check its popups: offline
 * earnings paid from time away and the time bank, settings, and pause. Results are read from the
 * text of Program.Execute("show"), including the time scale, since the pause and earnings popups
 * freeze time until closed. Saved values are set through PlayerPrefs before a launch or resume so
 * the game reads them.
 */
using System.IO;
using KWCore.UI;
using KWCore.Utils;
using UnityEngine;
using Xunit;

public class PopupTests
{
    private const string STAMP = "stats_session_finished_time_stamp";
    /// <summary>
    /// One minute in milliseconds, the unit used by TimeUtils.GetEpochTimeMills.
    /// </summary>
    private const float MINUTE = 60000f;

    public PopupTests()
    {
        // xUnit runs this before each test, so every test starts from a fresh launch.
        Program.Launch(null);
    }

    [Fact]
    public void OfflineEarningsShowOnLaunchAfterTimeAwayAndCollectIntoTheBank()
    {
        string file = Path.GetTempFileName();
        Program.Launch(file);
        Play.Run("pause");
        Assert.InRange(PlayerPrefs.GetFloat(STAMP), TimeUtils.GetEpochTimeMills() - 2 * MINUTE, TimeUtils.GetEpochTimeMills() + 2 * MINUTE);
        // Backdating the stamp by 200 minutes makes the next launch see 200 minutes away, which is
        // capped at 120. At Offline level 0 that pays 120 × 3 = 360.
        PlayerPrefs.SetFloat(STAMP, PlayerPrefs.GetFloat(STAMP) - 200 * MINUTE);
        PlayerPrefs.Save();
        Program.Launch(file);
        string popup = Program.Execute("show");
        Assert.Contains("text PopupEarnings/Description: Offline Earnings", popup);
        Assert.Contains("text PopupEarnings/Amount: $360", popup);
        Assert.Contains("time scale: 0", popup);

        Play.Run("press PopUpEarnings.OnCollectPressed");
        string screen = Program.Execute("show");
        // Collecting adds the 360 to the starting 1000.
        Assert.Contains("text StartScreen/Bank: 1360", screen);
        Assert.Contains("time scale: 1", screen);
        Assert.False(Play.Showing<PopUpEarnings>());
        File.Delete(file);
    }

    [Fact]
    public void SettingsOpenFromTheStartScreenAndClose()
    {
        Play.Run("press StartScreen.OnSettingsPressed");
        Assert.Contains("popups: PopUpSettings", Program.Execute("show"));
        Play.Run("press PopUpSettings.Close");
        Assert.False(Play.Showing<PopUpSettings>());
    }

    [Fact]
    public void PausePopupFreezesTimeUntilClosed()
    {
        PopUpBase.ShowPopup<PausePopUp>(PausePopUp.PREFAB_NAME);
        Play.Run("wait 0.1");
        Assert.Contains("time scale: 0", Program.Execute("show"));
        Play.Run("press PausePopUp.OnClosePressed");
        Assert.Contains("time scale: 1", Program.Execute("show"));
        Assert.False(Play.Showing<PausePopUp>());
    }

    // Banked minutes plus minutes since the saved stamp, over the 5-minute minimum, capped at
    // 120, rounded, times 1 + 2 x (Offline level + 1) a minute.
    [Theory]
    [InlineData(5f, 0f, 0, null)]
    [InlineData(30.6f, 0f, 0, "$93")]
    [InlineData(30f, 0f, 2, "$210")]
    [InlineData(100f, 100f, 0, "$360")]
    public void TimeAwayPaysRoundedMinutesAtTheOfflineRate(float bankedMinutes, float awayMinutes, int offlineLevel, string amount)
    {
        // In the rows, 5 banked minutes is not over the minimum, so no popup shows. 30.6 rounds to
        // 31, and × 3 gives 93. 30 at level 2 gives 30 × 7 = 210. 100 + 100 = 200 caps at 120, and
        // × 3 gives 360.
        PlayerPrefs.SetFloat("time_bank", bankedMinutes * MINUTE);
        if (awayMinutes > 0f)
        {
            PlayerPrefs.SetFloat(STAMP, TimeUtils.GetEpochTimeMills() - awayMinutes * MINUTE);
        }
        PlayerPrefs.SetInt("OFFLINE", offlineLevel);
        Play.Run("resume");
        if (amount == null)
        {
            Assert.False(Play.Showing<PopUpEarnings>());
            return;
        }
        Assert.Contains("text PopupEarnings/Amount: " + amount, Program.Execute("show"));
        // Collecting closes the popup.
        Play.Run("press PopUpEarnings.OnCollectPressed");
    }

    [Fact]
    public void ClosingThePausePopupKeepsTimeFrozenWhileEarningsShow()
    {
        PopUpBase.ShowPopup<PausePopUp>(PausePopUp.PREFAB_NAME);
        PlayerPrefs.SetFloat("time_bank", 60 * MINUTE);
        // Resuming brings up the earnings popup while pause is open, so closing pause leaves time
        // at 0 until earnings is collected.
        Play.Run("resume", "press PausePopUp.OnClosePressed");
        Assert.Contains("time scale: 0", Program.Execute("show"));
        Play.Run("press PopUpEarnings.OnCollectPressed");
        Assert.Contains("time scale: 1", Program.Execute("show"));
    }
}
