/*
 * Checks upgrade pricing and purchases, and how they change the ramp, the rider's path spline and
 * the boost lines. The tests drive the game both through UI commands and through direct
 * UpgradeManager calls. Every test starts from a new launch, and levels are seeded by writing
 * PlayerPrefs keys named after the upgrade type. The helpers read the spline's last control point
 * and the transform that holds the current ramp tier.
 */
using System.Linq;
using KWCore.Utils;
using KWGameplay;
using UnityEngine;
using Xunit;

public class UpgradeTests
{
    public UpgradeTests()
    {
        Program.Launch(null);
    }

    private static UpgradeManager Upgrades
    {
        get { return MonoSingleton<UpgradeManager>.Instance; }
    }

    private static float SplineEndZ()
    {
        return Object.FindObjectOfType<Spline>().GetControlPoint(3).z;
    }

    private static Transform Ramps()
    {
        return Object.FindObjectsOfType<Transform>().First(t => t.name == "RampTransform");
    }

    [Fact]
    public void BuyingFromTheStartScreenPaysRefreshesAndShowsInTheNextRun()
    {
        // Trace: speed at level 0 costs 1000, and ramps at levels 0 to 4 cost
        // 2000+4000+6000+8000+10000. The offline cell then costs 1000, which leaves
        // 33500-1000-30000-1000 = 1500 in the bank.
        MonoSingleton<SimpleBank>.Instance.OverrideMoney(33500);
        Play.Run("press UpgradeUICellSpeed.OnPress");
        Assert.Equal(306f, SplineEndZ(), 1);
        for (int i = 0; i < 5; i++)
        {
            Play.Run("press UpgradeUICellRamp.OnPress");
        }
        Play.Run("press UpgradeUICell.OnPress", "wait 1");

        string screen = Program.Execute("show");
        Assert.Contains("text StartScreen/Bank: 1500", screen);
        Assert.Contains("text SpeedCell/Cost: 1500", screen);
        // Level labels show the stored level plus one, since speed is at 1 and ramp is at 5.
        Assert.Contains("text SpeedCell/Level: Level 2", screen);
        Assert.Contains("text RampCell/Cost: 12000", screen);
        Assert.Contains("text RampCell/Level: Level 6", screen);
        Assert.Contains("text OfflineCell/Level: Level 2", screen);
        // With 1500 left, speed's next cost of 1500 is affordable but ramp's 12000 is not.
        Assert.Contains("button SpeedCell/Button: enabled", screen);
        Assert.Contains("button RampCell/Button: disabled", screen);
        Assert.DoesNotContain("FirstUpgradeHint", screen);

        Assert.Equal(1, Ramps().childCount);
        Assert.Equal("Ramp1(Clone)", Ramps().GetChild(0).name);
        Assert.Equal(336f, SplineEndZ(), 2);
        Assert.All(Object.FindObjectsOfType<BoostLine>(), b => Assert.Equal(10.5f, Host.GetField<float>(b, "m_overshootDistance")));

        Play.StartRun();
        float z = Play.Rider.transform.position.z;
        Play.Run("wait 0.5");
        Assert.Equal(16.15f, (Play.Rider.transform.position.z - z) / 0.5f, 1);
        foreach (float line in Play.Lines())
        {
            Play.TapAt(line);
        }
        Play.Land();
        Play.Run("press PopUpResults.OnCollectPressed");
        Assert.Equal(-161.5f, Play.Rider.transform.position.z, 2);
    }

    [Theory]
    [InlineData("SPEED", 3, 3, 2500)]
    [InlineData("SPEED", 60, 50, 26000)]
    [InlineData("RAMP", 2, 2, 6000)]
    [InlineData("RAMP", 60, 45, 92000)]
    [InlineData("OFFLINE", 3, 3, 2500)]
    public void NextLevelCostsStartPlusLevelTimesMultiplierWithTheLevelClampedAndNeedsThatMuch(string type, int saved, int level, int cost)
    {
        // Costs fit start + level × multiplier. SPEED is 1000 + 500 per level, so 3 gives 2500 and
        // the clamped 50 gives 26000. RAMP is 2000 + 2000 per level, so 2 gives 6000 and the
        // clamped 45 gives 92000.
        var upgrade = (UpgradeManager.UpgradeType)System.Enum.Parse(typeof(UpgradeManager.UpgradeType), type);
        PlayerPrefs.SetInt(type, saved);
        // One short of the cost must fail and the exact cost must pass, so affording means having
        // money at least equal to the cost.
        MonoSingleton<SimpleBank>.Instance.OverrideMoney(cost - 1);

        Assert.Equal(level, Upgrades.GetUpgradeLevel(upgrade));
        Assert.Equal(cost, Upgrades.GetCostForNextUpgrade(upgrade));
        Assert.False(Upgrades.CanAffordNextLevel(upgrade));
        MonoSingleton<SimpleBank>.Instance.OverrideMoney(cost);
        Assert.True(Upgrades.CanAffordNextLevel(upgrade));
    }

    [Fact]
    public void AFreeUpgradeRaisesTheLevelWithoutCharging()
    {
        Upgrades.HandlePurchaseUpgrade(UpgradeManager.UpgradeType.SPEED, true);
        Assert.Equal(1, Upgrades.GetUpgradeLevel(UpgradeManager.UpgradeType.SPEED));
        // No money is set here, so the bank still holds the 1000 it has after launch.
        Assert.Equal(1000, MonoSingleton<SimpleBank>.Instance.Money);
    }

    [Fact]
    public void APurchaseRefreshesEveryCellAndCellsAtTheirCapLock()
    {
        PlayerPrefs.SetInt("SPEED", 49);
        PlayerPrefs.SetInt("RAMP", 44);
        MonoSingleton<SimpleBank>.Instance.OverrideMoney(1000000);
        // Buying the offline upgrade refreshes the other cells too. Speed at 49 and ramp at 44
        // then show the max label and lock, even with a large bank.
        Play.Run("press UpgradeUICell.OnPress");

        string screen = Program.Execute("show");
        Assert.Contains("text SpeedCell/Level: Upgrades.Max", screen);
        Assert.Contains("button SpeedCell/Button: disabled", screen);
        Assert.Contains("text RampCell/Level: Upgrades.Max", screen);
        Assert.Contains("button RampCell/Button: disabled", screen);
        Assert.Contains("button OfflineCell/Button: enabled", screen);
    }

    [Theory]
    [InlineData(0, 0, "Ramp0", 5f, 303f, 121.2f, 80.8f)]
    [InlineData(4, 9, "Ramp0", 8f, 450f, 180f, 120f)]
    [InlineData(5, 0, "Ramp1", 8.526f, 318f, 127.2f, 84.8f)]
    [InlineData(25, 49, "Ramp2", 12.632f, 4200f, 300f, 160f)]
    public void RampPurchasesSetTierScaleAndArc(int purchases, int speedLevel, string tier, float scale, float endZ, float apexY, float apexZ)
    {
        PlayerPrefs.SetInt("SPEED", speedLevel);
        MonoSingleton<SimpleBank>.Instance.OverrideMoney(10000000);
        for (int i = 0; i < purchases; i++)
        {
            Upgrades.HandlePurchaseUpgrade(UpgradeManager.UpgradeType.RAMP);
        }
        // A frame is run before reading the scene so the checks see the state after an update.
        Host.Frame();

        Transform ramp = Ramps().GetChild(0);
        Assert.Equal(tier + "(Clone)", ramp.name);
        Assert.Equal(scale, ramp.GetChild(0).localScale.x, 2);
        Spline spline = Object.FindObjectOfType<Spline>();
        Assert.Equal(endZ, SplineEndZ(), 1);
        Assert.Equal(apexY, spline.GetControlPoint(1).y, 1);
        Assert.Equal(apexZ, spline.GetControlPoint(1).z, 1);
    }
}
