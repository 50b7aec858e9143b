/*
 * On Init, hands its canvas to ScreenManager as the root canvas and then pushes the start screen.
 */
using DradaVia.Utils;
using UI;
using UnityEngine;

public class GameManager : MonoSingleton<GameManager>
{
    [SerializeField]
    private Canvas m_canvas;

    protected override void Init()
    {
        ScreenManager.Instance.SetRootCanvas(m_canvas);
        GameScreenManager.PushScreen(GameScreenManager.ScreenID.START_SCREEN, false);
    }

    public Canvas GetCanvas()
    {
        return m_canvas;
    }
}
