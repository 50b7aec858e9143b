/*
 * Plays a jump-rating animation each time the player jumps, chosen from the jump's BoostLine
 * quality, and returns the display to its idle animation once that clip finishes. The PlayerJumped
 * handler is added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using TMPro;
using KWCore.UI;

public class FeedbackManager : MonoBehaviour
{
    private const string ANIM_FEEDBACKOK = "FeedbackOK";
    private const string ANIM_FEEDBACKGOOD = "FeedbackGood";
    private const string ANIM_FEEDBACKPERFECT = "FeedbackPerfect";
    private const string ANIM_FEEDBACKIDLE = "FeedbackIdle";
    [SerializeField]
    private UIAnimator m_anim;

    private void Awake()
    {
        GameplayEvents.PlayerJumped += GameplayEvents_PlayerJumped;
    }

    private void GameplayEvents_PlayerJumped(BoostLine.Quality type)
    {
        string anim = string.Empty;
        switch (type)
        {
            case BoostLine.Quality.OKAY:
                anim = ANIM_FEEDBACKOK;
                break;
            case BoostLine.Quality.GOOD:
                anim = ANIM_FEEDBACKGOOD;
                break;
            case BoostLine.Quality.PERFECT:
                anim = ANIM_FEEDBACKPERFECT;
                break;
            // Any other quality value falls back to the OK feedback.
            default:
                anim = ANIM_FEEDBACKOK;
                break;
        }

        // HandleAnimFinished is passed as the completion callback, which is what brings the idle
        // state back.
        m_anim.PlayAnimation(anim, HandleAnimFinished);
    }

    private void HandleAnimFinished()
    {
        m_anim.PlayAnimation(ANIM_FEEDBACKIDLE);
    }

    private void OnDestroy()
    {
        GameplayEvents.PlayerJumped -= GameplayEvents_PlayerJumped;
    }
}
