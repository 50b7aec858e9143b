/*
 * Start screen. It starts the game by raising the start event and then swapping to gameplay, and
 * it opens settings.
 */
using UI;
using UnityEngine;
using KWCore.UI;

public class StartScreen : UI.Screen
{
	static private bool s_firstInstance = true;

    [SerializeField]
    private Transform m_ambientContainer = null;

    void Start()
	{
        // The flag is static, so it stays false for every later instance.
        s_firstInstance = false;
	}

    public void StartGame()
	{
        GameplayEvents.SendGameStartedEvent();

        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.GAMEPLAY_SCREEN);
    }

    public void OnSettingsPressed()
    {
        PopUpBase.ShowPopup<PopUpSettings>("Prefabs/Popups/PopUpSettings");
    }
}
