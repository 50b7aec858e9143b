/*
 * Floats a label over the player showing the rounded distance in metres past the ramp. The label
 * stays hidden until the LeftRamp event. After that, each frame it follows the player at a fixed
 * height and refreshes its text. When the distance first reaches the best distance fetched at ramp
 * exit, it fades the text to yellow and raises the new-highscore event once. The marker destroys
 * itself on restart, and SetPlayer must be called before its first Update.
 */
using DradaVia.Utils;
using System.Collections;
using TMPro;
using UnityEngine;

public class DistanceMarker : MonoBehaviour
{
    private const float COLOUR_LERP_TIME = 1f;

    [SerializeField] private TMP_Text m_distanceText;
    [SerializeField] private Vector3 m_offset;
    [SerializeField] private GameObject m_visuals;
    [SerializeField] private float m_yMax;

    private Transform m_player;
    private float m_bestDistance;
    private bool m_bestScoreBeat;
    private bool m_canShow;
    private bool m_followPlayer = true;
    private Vector3 m_rampPos;

    private void Awake()
    {
        GameplayEvents.LeftRamp += HandleLeftRamp;
        GameplayEvents.RestartedGame += HandleRestartedGame;

        // The ramp position is read once here, and every distance is measured from its z.
        m_rampPos = PreRampGenerationManager.Instance.GetRampPostion();
        m_visuals.SetActive(false);
    }

    private void OnDestroy()
    {
        GameplayEvents.LeftRamp -= HandleLeftRamp;
        GameplayEvents.RestartedGame -= HandleRestartedGame;
    }

    private void HandleLeftRamp()
    {
        m_canShow = true;
        m_followPlayer = true;
        m_visuals.SetActive(m_canShow);
        // The best distance is fetched at ramp exit, so it is the best from before this run.
        m_bestDistance = DistanceManager.Instance.GetBestDistance();
    }

    private void HandleRestartedGame()
    {
        Destroy(this.gameObject);
    }

    public void SetPlayer(Transform player)
    {
        m_player = player;
    }

    private string GetFormattedZPos(float zPos)
    {
        // With z 135.6 and the ramp at z 10, the text becomes "126m".
        string formattedString = string.Format("{0}m", Mathf.RoundToInt(zPos - m_rampPos.z));
        return formattedString;
    }

    private void Update()
    {
        Vector3 newPos = m_player.position + m_offset;

        if (m_followPlayer)
        {
            newPos.y = m_yMax;
            transform.position = newPos;
            m_distanceText.text = GetFormattedZPos(newPos.z);
        }

        // newPos is computed even when following has stopped, so this check keeps running. The
        // flag limits it to one trigger per marker, which is one per run.
        if (newPos.z - m_rampPos.z >= m_bestDistance && !m_bestScoreBeat && m_canShow)
        {
            m_bestScoreBeat = true;
            StartCoroutine(LerpTextColour(m_distanceText, Color.white, Color.yellow, COLOUR_LERP_TIME));
            GameplayEvents.SendNewHighscore();
        }

        // This compares world z, not distance from the ramp.
        if (newPos.z < 0)
        {
            m_visuals.SetActive(false);
        }
    }

    private IEnumerator LerpTextColour(TMP_Text target, Color fromColor, Color toColor, float duration)
    {
        float counter = 0f;
        while (counter < duration)
        {
            counter += Time.deltaTime;
            target.color = Color.Lerp(fromColor, toColor, counter / duration);
            yield return null;
        }

        target.color = toColor;
    }

    public int GetDistance()
    {

        // Adding m_offset.z matches the number shown while the label follows, since both equal
        // player z plus offset z minus ramp z.
        return Mathf.RoundToInt((m_player.position.z - m_rampPos.z) + m_offset.z);
    }

    public int GetBestDistance()
    {
        return Mathf.RoundToInt(m_bestDistance);
    }

    /// <summary>
    /// Freezes the label's position and text; the best-distance check continues.
    /// </summary>
    public void StopMarkerFollowing()
    {
        m_followPlayer = false;
    }
}
