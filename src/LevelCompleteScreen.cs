/*
 * Level-complete screen whose reset goes straight back to the start screen.
 */
using UnityEngine;

public class LevelCompleteScreen : UI.Screen
{
    public void ResetGame()
    {
        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.START_SCREEN);
    }
}
