/*
 * Game-over screen showing the run distance as dollar earnings, such as "$120", with a restart
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using KWCore.Utils;
using UI;
using KWGameplay;

public class GameOverScreen : UI.Screen
{
    [SerializeField]
    private Text m_earnings;

    private void Start()
    {
        DistanceMarker distance = DistanceManager.Instance.GetDistanceMarker();
        m_earnings.text = "$" + distance.GetDistance();
    }

    public void ResetGame()
    {
        // The event goes out first, so listeners such as RoundCleaner react before the start
        // screen replaces this one.
        GameplayEvents.SendRestartGameEvent();
        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.START_SCREEN);
    }

    public void OnDoublePressed()
    {
    }
}
