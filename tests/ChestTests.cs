/*
 * Drives whole runs through Play and Program commands and checks when ChestManager spawns a chest,
 * which type it is and which trick it holds. xUnit builds a new ChestTests instance for every
 * test, so Program.Launch(null) in the constructor runs before each one. The first test plays two
 * runs and checks the results popup, the opened chest's children and icon, and the saved unlock
 * string. It then starts a new round to see both trick icons on rings. The theory and the last
 * test call TrySpawnChest directly after restarts and read back the chest type and trick id.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ChestTests
{
    public ChestTests()
    {
        Program.Launch(null);
    }

    /// <summary>
    /// Gives the sprite name for a SpriteRenderer and the object name for any other component, so
    /// the icon checks compare sprite asset names.
    /// </summary>
    private static string[] Names<T>(Component root) where T : Component
    {
        return root.GetComponentsInChildren<T>().Select(c => c is SpriteRenderer r ? r.sprite.name : c.name).ToArray();
    }

    [Fact]
    public void TheSecondRunDropsAndOpensAChestThatUnlocksATrick()
    {
        Play.PlayRun();
        Play.Run("press PopUpResults.OnCollectPressed");
        Play.PlayRun();
        string screen = Program.Execute("show");

        Assert.Contains("popups: PopupResults\n", screen);
        Assert.Contains("text PopupResults/Description: Trick Unlocked", screen);
        Assert.Contains("animator ChestNormal: Chest_Open", screen);
        Chest chest = Object.FindObjectOfType<Chest>();
        Assert.Equal(0f, chest.transform.position.y);
        Assert.Contains("LandVFX", Names<Transform>(chest));
        Assert.Contains("GlowVFX", Names<Transform>(chest));
        Assert.Equal(new[] { "bmx_trick_02_icon" }, Names<SpriteRenderer>(chest));
        Assert.Equal(new[] { "bmx_trick_02_icon" }, Names<SpriteRenderer>(Object.FindObjectOfType<PopUpResults>()));
        // The saved value is the two unlocked trick ids, each followed by an underscore, joined in
        // unlock order.
        Assert.Equal("bmx_trick_01_bmx_trick_02_", PlayerPrefs.GetString("unlocked_tricks"));

        Play.Run("press PopUpResults.OnCollectPressed", "press GameplayEvents.SendLeftRamp", "press GameplayEvents.SendLeftRamp");
        string[] rings = Object.FindObjectsOfType<TrickRing>().SelectMany(r => Names<SpriteRenderer>(r)).OrderBy(n => n).ToArray();
        Assert.Equal(new[] { "bmx_trick_01_icon", "bmx_trick_02_icon" }, rings);
    }

    [Theory]
    [InlineData(0, null, 300f, Chest.ChestType.NONE, null)]
    [InlineData(1, null, 90f, Chest.ChestType.NONE, null)]
    [InlineData(1, null, 300f, Chest.ChestType.NORMAL, "bmx_trick_02")]
    [InlineData(1, "bmx_trick_02", 200f, Chest.ChestType.NONE, null)]
    [InlineData(1, "bmx_trick_02", 300f, Chest.ChestType.RARE, "bmx_trick_03")]
    public void AChestHoldsTheNearestLockedTrickPassedOnceARoundHasGone(int restarts, string unlocked, float landingZ, Chest.ChestType type, string trick)
    {
        for (int i = 0; i < restarts; i++)
        {
            Play.Run("press GameplayEvents.SendRestartGameEvent");
        }
        if (unlocked != null)
        {
            Play.Run("press TrickManager.UnlockTrick " + unlocked);
        }

        ChestManager.Instance.TrySpawnChest(new Vector3(0f, 0f, landingZ));

        Assert.Equal(type, ChestManager.Instance.GetCurrentChestType());
        // Null and an empty id both count as no trick, so rows that expect no chest pass whether
        // the manager returns null or "".
        Assert.Equal(trick ?? "", ChestManager.Instance.GetClientIDOfTrick() ?? "");
    }

    [Fact]
    public void AfterAChestOneWholeRoundPassesBeforeTheNext()
    {
        var results = new Chest.ChestType[3];
        for (int i = 0; i < results.Length; i++)
        {
            Play.Run("press GameplayEvents.SendRestartGameEvent");
            ChestManager.Instance.TrySpawnChest(new Vector3(0f, 0f, 300f));
            results[i] = ChestManager.Instance.GetCurrentChestType();
        }

        // Across three rounds landing at 300, the test expects a chest, then none, then a chest
        // again.
        Assert.Equal(new[] { Chest.ChestType.NORMAL, Chest.ChestType.NONE, Chest.ChestType.NORMAL }, results);
    }
}
