/*
 * Plays a "new best" banner when a new high score is announced, as long as COMPLETED_FTUE is 1 and
 * the banner is still active; the in clip chains into the out clip. Opening the results hides the
 * banner, which also blocks later plays.
 */
using UnityEngine;
using KWCore.UI;
using KWCore.Utils;

public class NewBest : MonoBehaviour
{
    private const string ANIM_NEWBESTIN = "NewBestIn";
    private const string ANIM_NEWBESTLOOP = "NewBestLoop";
    private const string ANIM_NEWBESTOUT = "NewBestOut";
    [SerializeField]
    private UIAnimator m_anim;

    private void Awake()
    {
        GameplayEvents.NewHighscore += HandleNewHighscore;
        GameplayEvents.ResultsOpened += HandleResultsOpened;
    }

    private void HandleResultsOpened()
    {
        gameObject.SetActive(false);
    }

    private void HandleNewHighscore()
    {
        // With no default given, a missing key reads as 0, so the banner stays off.
        int playerTutorialComplete = PlayerPrefs.GetInt(BucketFTUE.COMPLETED_FTUE);
        if (playerTutorialComplete == 1 && gameObject.activeInHierarchy)
        {
            m_anim.PlayAnimation(ANIM_NEWBESTIN, HandleAnimFinished);
        }
    }

    private void HandleAnimFinished()
    {
        m_anim.PlayAnimation(ANIM_NEWBESTOUT);
    }

    private void OnDestroy()
    {
        GameplayEvents.NewHighscore -= HandleNewHighscore;
        GameplayEvents.ResultsOpened -= HandleResultsOpened;
    }
}
