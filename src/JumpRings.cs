/*
 * Handles the landing jump. While the player is in a boost state, it pins this object just above
 * the floor and scales a ring with the player's height above the floor. Once the player is falling
 * within 1 unit of the floor, it slows time along a curve and zooms the camera in. If
 * m_slowDownTime passes without a jump, it marks a failure and sends game over. Jump grades the
 * timing, restores time and the camera, and sends the quality. SetCamera must be called before any
 * slowdown, because m_camera is used without a check.
 */
using DradaVia.Utils;
using UnityEngine;

public class JumpRings : MonoBehaviour
{
    /// <summary>
    /// CanJump's window requires the player to be less than 2 units above the floor and falling.
    /// </summary>
    private const float DISTANCE_FOR_JUMP = 2f;
    private const float MAX_RING_HEIGHT = 0.5f;
    private const float RING_RAY_DISTANCE = 1f;
    private const float RING_DAMPEN_AMOUNT = 0.5f;

    [SerializeField] private PlayerCharacter m_player;
    [SerializeField] private float m_floorPos = -15f;
    [SerializeField] private Transform m_heightRing;

    [SerializeField] private float m_maxSlowdown;
    [SerializeField] private float m_slowDownTime;
    [SerializeField] private float m_slowDownPerfectTime;
    [SerializeField] private AnimationCurve m_slowdownCurve;

    private Vector3 m_startOffset;
    private Vector3 m_ringStartScale;
    private float m_diff;
    private float m_timer;
    private bool m_falling;
    private bool m_slowedDown;
    private bool m_failed;
    /// <summary>
    /// Reads NONE after a restart until Jump sets it.
    /// </summary>
    private BoostLine.Quality m_quality;
    private CameraTracker m_camera;

    private void Awake()
    {
        GameplayEvents.RestartedGame += HandleRestartedGame;
    }

    private void OnDestroy()
    {
        GameplayEvents.RestartedGame -= HandleRestartedGame;
    }

    public void SetCamera(CameraTracker camera)
    {
        m_camera = camera;
    }

    private void HandleRestartedGame()
    {
        m_quality = BoostLine.Quality.NONE;
        m_falling = false;
        m_timer = 0f;
        m_diff = 0f;
        ResetRingTransforms();
        m_failed = false;
    }

    private void Start()
    {
        m_startOffset = transform.localPosition;
        m_ringStartScale = m_heightRing.transform.localScale;
    }

    private void Update()
    {
        if (m_player.GetCharacterState() == PlayerCharacter.State.BOOST_1 || m_player.GetCharacterState() == PlayerCharacter.State.BOOST_2)
        {
            Vector3 pos = transform.position;
            float HEIGHT_CORRECTION = 0.1f;
            pos.y = HEIGHT_CORRECTION + m_floorPos;
            transform.position = pos;
            m_diff = m_player.GetPosY() - m_floorPos;

            // The ring grows with height: 4 units up with a damping of 0.5 gives 3 times the start
            // scale, and at floor level it is the start scale.
            Vector3 scale = m_ringStartScale * ((m_diff * RING_DAMPEN_AMOUNT) + 1f);
            m_heightRing.transform.localScale = scale;

            Rigidbody body = m_player.GetComponent<Rigidbody>();

            if (body)
            {
                if (!m_falling)
                {
                    if (body.velocity.y < 0)
                    {
                        // Latched on the first downward velocity; only Jump or a restart clears
                        // it.
                        m_falling = true;
                    }
                }
            }

            if (m_diff <= 1f && m_falling)
            {
                // Time.deltaTime is scaled, so the slowdown stretches this window in real time.
                m_timer += Time.deltaTime;

                if (!m_slowedDown)
                {
                    m_slowedDown = true;
                }

                // The curve is sampled backwards over the window, with m_maxSlowdown as the floor:
                // a quarter of the way through, it reads curve(0.75).
                Time.timeScale = Mathf.Max(m_maxSlowdown, m_slowdownCurve.Evaluate(1f - (m_timer / m_slowDownTime)));
                m_camera.ZoomIn();

                if (m_timer >= m_slowDownTime)
                {
                    m_failed = true;
                    GameplayEvents.SendGameOverEvent();
                }
            }
        }
        else
        {
            // Time and the camera are restored only if a slowdown had begun, so this does not run
            // every frame outside boost.
            if (m_slowedDown)
            {
                m_slowedDown = false;
                Time.timeScale = 1f;
                m_camera.StopZoomIn();
                m_timer = 0f;
            }
        }
    }

    public bool DidFail()
    {
        return m_failed;
    }

    private float GetPerfectDistance()
    {
        return 0f;
    }

    private float GetGoodDistance()
    {
        return 1f;
    }

    public void Jump()
    {
        // Grades: at most 0 above the floor is PERFECT, at most 1 is GOOD, and anything else is
        // OKAY. If the timer has passed m_slowDownPerfectTime, the jump is OKAY regardless of
        // height.
        bool diffPerfect = m_diff <= GetPerfectDistance();
        bool diffGood = m_diff <= GetGoodDistance();

        if (m_slowDownPerfectTime < m_timer)
        {
            diffPerfect = false;
            diffGood = false;
        }

        // Clearing falling means the next descent must show downward velocity again before
        // slowdown or CanJump apply.
        m_falling = false;
        Time.timeScale = 1f;

        m_camera.StopZoomIn();

        m_timer = 0f;
        if (diffPerfect)
        {
            m_quality = BoostLine.Quality.PERFECT;
        }
        else if (diffGood)
        {
            m_quality = BoostLine.Quality.GOOD;
        }
        else
        {
            m_quality = BoostLine.Quality.OKAY;
        }

        GameplayEvents.SendPlayerJumped(m_quality);
    }

    public BoostLine.Quality GetJumpQuality()
    {
        return m_quality;
    }

    public bool CanJump()
    {
        return m_diff < DISTANCE_FOR_JUMP && m_falling;
    }

    private void ResetRingTransforms()
    {
        transform.localPosition = m_startOffset;
        m_heightRing.transform.localScale = m_ringStartScale;
    }

    /// <summary>
    /// Casts downward up to 1 unit, from the local position with y clamped between floor + 0.1 and
    /// 0.5. It returns the hit distance, or 0 when nothing is hit.
    /// </summary>
    private float GetFloorHeight()
    {
        RaycastHit hit;
        Vector3 dir = transform.localPosition;
        float posY = m_player.GetPosY();
        float HEIGHT_CORRECTION = 0.1f;

        float clampY = Mathf.Clamp(posY, m_floorPos + HEIGHT_CORRECTION, MAX_RING_HEIGHT);

        dir.y = clampY;
        // Does the ray intersect any objects
        if (Physics.Raycast(dir, transform.TransformDirection(Vector3.down), out hit, RING_RAY_DISTANCE))
        {
            return hit.distance;
        }

        return 0f;
    }
}
