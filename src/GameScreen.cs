/*
 * In-game screen holding the tutorial overlay and a trick counter. Each PlayerHitTrick event shows
 * the counter at a random tilt, adds the configured coin reward to a running stack, writes the
 * trick count and coin total into every paired text, and restarts the counter animation.
 */
using UnityEngine;
using UnityEngine.UI;
using KWCore.Utils;
using TMPro;
using System;
using UI;

public class GameScreen : UI.Screen
{
    private const float MAX_ROT_ANGLE_TRICK = 30f;
    [SerializeField]
    private GameObject m_ftue;
    private PlayerCharacter m_playerCharacter;
    private bool m_hasSubsciption;
    private GameObject m_activeFuelGaugeParent;

    [Header("Trick Counter")]
    [SerializeField]
    private GameObject m_trickCounter;
    [SerializeField]
    private TextMeshProUGUI[] m_trickAmounts;
    [SerializeField]
    private TextMeshProUGUI[] m_trickCoinAmounts;
    [SerializeField]
    private Animator m_trickAnimator;

    private int m_trickCoinStack;
    private void Awake()
    {
        GameplayEvents.PlayerHitTrick += GameplayEvents_PlayerHitTrick;
    }

    void Start()
    {
        m_trickCoinStack = 0;
        m_playerCharacter = FindObjectOfType<PlayerCharacter>();
        int playerTutorialComplete = PlayerPrefs.GetInt(BucketFTUE.COMPLETED_FTUE, 0);
        // The overlay turns on until COMPLETED_FTUE is saved as 1; a missing key reads as 0
        // and turns it on.
        if (m_ftue && playerTutorialComplete == 0)
        {
            m_ftue.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        GameplayEvents.PlayerHitTrick -= GameplayEvents_PlayerHitTrick;
    }

    void Update()
    {

    }

    private void GameplayEvents_PlayerHitTrick()
    {
        if (!m_trickCounter.activeInHierarchy)
        {
            m_trickCounter.SetActive(true);
        }
        m_trickCounter.transform.rotation = GetCounterRandomRot();

        // The stack only grows while the screen lives: with a reward of 10, three hits show "+30".
        m_trickCoinStack += MonoSingleton<BasicGameSettings>.Instance.m_trickCoinReward;
        // Both arrays are walked by the same index, so m_trickCoinAmounts must be at least as long
        // as m_trickAmounts.
        for(int i = 0; i < m_trickAmounts.Length; i++)
        {
            m_trickAmounts[i].text = "TRICK x" + TrickManager.Instance.GetTricksDone().ToString();
            m_trickCoinAmounts[i].text = "+" + m_trickCoinStack.ToString();
        }

        // Normalized time 0 restarts the clip from its first frame even while it is still playing.
        m_trickAnimator.Play("Trickmultiplier", 0, 0);
        m_trickAnimator.Play("Trickmultiplier");
    }

    private Quaternion GetCounterRandomRot()
    {
        // The tilt is a random z rotation between -30 and 30 degrees.
        float euler = UnityEngine.Random.Range(-MAX_ROT_ANGLE_TRICK, MAX_ROT_ANGLE_TRICK);
        return Quaternion.Euler(0, 0, euler);
    }
}
