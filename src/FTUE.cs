/*
 * Tutorial popup: the caller picks a FtueType through Initialise, which plays the matching intro
 * animation; an animation event later reveals the continue button, and pressing it closes the
 * popup.
 */
using KWCore.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FTUE : PopUpBase
{
    public const string PREFAB_NAME = "Prefabs/PopUps/FTUE";
    private const string ANIM_FTUE01 = "FTUE01";
    private const string ANIM_FTUE03 = "FTUE03";
    private const string ANIM_DEFAULT = "Default";
    public enum FtueType
    {
        RUN,
        BOOST
    }
    [SerializeField]
    private GameObject m_continueButton;
    public void Initialise(FtueType ftueType)
    {
        // RUN plays FTUE01; any other type, including BOOST, plays FTUE03.
        if(ftueType == FtueType.RUN)
        {
            m_uiAnimator.PlayAnimation(ANIM_FTUE01, null, 0f, false);
        }
        else
        {
            m_uiAnimator.PlayAnimation(ANIM_FTUE03, null, 0f, false);
        }
    }
    public void AnimEventShowContinueButton()
    {
        m_continueButton.SetActive(true);
    }
    public void OnContinuePressed()
    {
        Close();
    }
}
