/*
 * Grades a jump against this line and slows time if the rider runs past it. Once the player is
 * past the line's z in a moving or boost state, Update lowers Time.timeScale along m_slowdownCurve
 * and zooms the camera in. If the rider reaches the overshoot distance without a grade, Update
 * ends the game. Boost, called from outside, grades the bike's front against the perfect and good
 * windows from BasicGameSettings, restores normal time and raises the jump event. A restart
 * returns the line to ungraded.
 */
using UnityEngine;

public class BoostLine : MonoBehaviour
{
    public enum Quality
    {
        NONE,
        OKAY,
        GOOD,
        PERFECT
    }

    [SerializeField]
    private float m_maxSlowdown;
    [SerializeField]
    private float m_startOvershootDistance;
    [SerializeField]
    private AnimationCurve m_slowdownCurve;
    [SerializeField]
    private Transform m_perfect;
    [SerializeField]
    private Transform m_good;

    private PlayerCharacter m_player;
    private bool m_slowedDown;
    private bool m_failed = false;

    private Quality m_quality = Quality.NONE;

    private CameraTracker m_camera;

    private bool m_passed = false;

    private float m_overshootDistance;

    public Quality GetBoostQuality()
    {
        return m_quality;
    }

    public bool DidFail()
    {
        return m_failed;
    }

    /// <summary>
    /// SetCamera also computes the overshoot distance, so it must run before Update reaches the
    /// slowdown branch, which uses m_camera.
    /// </summary>
    public void SetCamera(CameraTracker camera)
    {
        m_camera = camera;
        m_overshootDistance = m_startOvershootDistance + DradaVia.Utils.MonoSingleton<UpgradeManager>.Instance.GetUpgradeLevel(UpgradeManager.UpgradeType.SPEED) / 2f;
    }

    private float GetPerfectDistance()
    {
        return DradaVia.Utils.MonoSingleton<BasicGameSettings>.Instance.m_perfectBoostDistance;
    }

    private float GetGoodDistance()
    {
        return DradaVia.Utils.MonoSingleton<BasicGameSettings>.Instance.m_goodBoostDistance;
    }

    public void Boost()
    {
        float targetZ = transform.position.z;
        float perfectSizeSecond = GetPerfectDistance();
        float goodSizeSecond = GetGoodDistance();

        Vector3 playerPos = m_player.transform.position;
        // Measure from the bike's front edge, which is half the bike's length ahead of its
        // position.
        playerPos.z += m_player.GetBikeLength() / 2f;

        bool isPerfect = IsInRangeInclusive(playerPos.z, targetZ - perfectSizeSecond, targetZ + perfectSizeSecond);
        bool isGood = IsInRangeInclusive(playerPos.z, targetZ - goodSizeSecond, targetZ + goodSizeSecond);

        // Example: with perfect 2, good 5 and the line at z 100, a front at z 103.5 fails the
        // perfect range 98..102 but fits 95..105, so the grade is GOOD.
        if (isPerfect)
        {
            m_quality = Quality.PERFECT;
        }
        else if (isGood)
        {
            m_quality = Quality.GOOD;
        }
        else
        {
            m_quality = Quality.OKAY;
        }

        //revert the timescale back
        Time.timeScale = 1f;

        //stop the camera zooming
        m_camera.StopZoomIn();

        GameplayEvents.SendPlayerJumped(m_quality);
    }

    private bool IsInRangeInclusive(float value, float bottom, float top)
    {
        return (value >= bottom && value <= top);
    }


    private void Awake()
    {
        m_player = FindObjectOfType<PlayerCharacter>();
        GameplayEvents.UpgradePurchased += GameplayEvents_UpgradePurchased;
        GameplayEvents.RestartedGame += HandleRestartedGame;
    }

    private void OnDestroy()
    {
        GameplayEvents.UpgradePurchased -= GameplayEvents_UpgradePurchased;
        GameplayEvents.RestartedGame -= HandleRestartedGame;
    }

    private void HandleRestartedGame()
    {
        m_quality = Quality.NONE;
        m_failed = false;
        m_passed = false;
    }

    private void Update()
    {
        // Once a quality is set, this line stops slowing time, and the else branch restores normal
        // time if this line had slowed it.
        if (IsPlayerInCorrectState() && m_quality == Quality.NONE && !m_passed)
        {
            // Example: with the line at z 100 and an overshoot of 10, a player at z 95 gives 15
            // and no slowdown; at z 103 it gives 7 and time slows; at z 110 it reaches 0 and the
            // game ends.
            float distanceLeft = (transform.position.z + m_overshootDistance) - m_player.transform.position.z;

            if (distanceLeft < m_overshootDistance)
            {
                if (!m_slowedDown)
                {
                    m_slowedDown = true;
                }
                
                // The curve is sampled from 1 down toward 0 as the rider runs on, and
                // m_maxSlowdown is the lowest time scale allowed.
                Time.timeScale = Mathf.Max(m_maxSlowdown, m_slowdownCurve.Evaluate(distanceLeft / m_overshootDistance));

                //start the camera zoom
                m_camera.ZoomIn();
            }

            if (distanceLeft <= 0f)
            {
                //dead reset
                m_failed = true;
                GameplayEvents.SendGameOverEvent();
            }
        }
        else if (m_slowedDown)
        {
            m_slowedDown = false;
            Time.timeScale = 1f;

            //stop the camera zooming
            m_camera.StopZoomIn();
        }
    }

    private bool IsPlayerInCorrectState()
    {
        switch (m_player.GetCharacterState())
        {
            case PlayerCharacter.State.MOVE:
                return true;
            case PlayerCharacter.State.BOOST_1:
                return true;
            case PlayerCharacter.State.BOOST_2:
                return true;
        }
        return false;
    }

    /// <summary>
    /// A speed upgrade adds half the speed upgrade level to the starting overshoot distance.
    /// </summary>
    private void GameplayEvents_UpgradePurchased(UpgradeManager.UpgradeType type)
    {
        if (type == UpgradeManager.UpgradeType.SPEED)
        {
            m_overshootDistance = m_startOvershootDistance + DradaVia.Utils.MonoSingleton<UpgradeManager>.Instance.GetUpgradeLevel(UpgradeManager.UpgradeType.SPEED) / 2f;
        }
    }
}
