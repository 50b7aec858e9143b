/*
 * Names the game's screens and opens them: each ScreenID loads its prefab from
 * Resources ("Prefabs/Screens/<class name>") and hands it to the ScreenManager.
 */
using UnityEngine;

public static class GameScreenManager
{
    /// <summary>
    /// Must match the prefix GameScene.ScreenPrefab registers screens under.
    /// </summary>
    private const string SCREENS_PATH = "Prefabs/Screens/";

    public enum ScreenID
    {
        START_SCREEN,
        GAMEPLAY_SCREEN,
        GAME_OVER_SCREEN,
        LEVEL_COMPLETE_SCREEN,
        LEVEL_SELECT_SCREEN
    }

    public static void PushScreen(ScreenID id, bool animate)
    {
        // Push stacks the screen, while Replace swaps it in and animates by default.
        UI.ScreenManager.Instance.PushScreen(LoadScreen(id), animate);
    }

    public static void ReplaceScreen(ScreenID id, bool animate = true)
    {
        UI.ScreenManager.Instance.ReplaceScreen(LoadScreen(id), animate);
    }

    private static UI.Screen LoadScreen(ScreenID id)
    {
        // A screen loads only if its name from GetPrefabName was registered at this path.
        return Resources.Load<UI.Screen>(SCREENS_PATH + GetPrefabName(id));
    }

    private static string GetPrefabName(ScreenID id)
    {
        switch (id)
        {
            case ScreenID.START_SCREEN:
                return "StartScreen";
            case ScreenID.GAMEPLAY_SCREEN:
                return "GameScreen";
            case ScreenID.GAME_OVER_SCREEN:
                return "GameOverScreen";
            case ScreenID.LEVEL_COMPLETE_SCREEN:
                return "LevelCompleteScreen";
            case ScreenID.LEVEL_SELECT_SCREEN:
                return "LevelSelectScreen";
        }
        // An id outside the listed cases gives an empty name, so the load path is just the folder.
        return string.Empty;
    }
}
