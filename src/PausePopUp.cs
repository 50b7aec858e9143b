/*
 * Pause popup that freezes game time on Start and records in a static flag that it is showing.
 */
using KWCore.UI;
using UnityEngine;

public class PausePopUp : PopUpBase
{
    public const string PREFAB_NAME = "Prefabs/Popups/PopupPausedAfterSoftReset";
    private static bool s_showing = false;

    public static bool Showing()
    {
        return s_showing;
    }

    private void Start()
    {
        s_showing = true;
        Time.timeScale = 0;
    }

    public void OnClosePressed()
    {
        s_showing = false;
        Destroy(gameObject);
        // Time stays frozen while the earnings popup is still open.
        if (!PopUpEarnings.Showing())
        {
            Time.timeScale = 1;
        }
    }
}
