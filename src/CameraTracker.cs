/*
 * Moves the camera toward the player's position plus an offset, easing by a fraction m_lerp each
 * physics step; Update raises that fraction by m_lerpToAdd per second up to m_maxLerp. Start
 * computes three offsets from the player's position (start, play and in-air), and the public
 * methods and coroutines swap or blend m_offset between them. m_canUpdatePos gates both the
 * movement and the growth of m_lerp, so clearing it briefly freezes the camera. Start must run
 * before the restart handler, because the handler reads the player reference that Start fills.
 */
using System.Collections;
using UnityEngine;

public class CameraTracker : MonoBehaviour
{
    private const float ZOOM_TIME = 1f;
    /// <summary>
    /// Duration in seconds of the offset blends in ExtendOffset and AirOffset; the curves are
    /// sampled at timer / PAN_TIME.
    /// </summary>
    private const float PAN_TIME = 1f;
    private const float LERP_DECAY_TIME = 5f;

    [SerializeField] private Vector3 m_startPos;
    [SerializeField] private Vector3 m_playPos;
    [SerializeField] private Vector3 m_inAirPos;

    [SerializeField] private AnimationCurve m_panCurve;
    [SerializeField] private AnimationCurve m_lerpDecayCurve;
    [SerializeField] private AnimationCurve m_toAirPanCurve;

    [SerializeField] private float m_maxLerp;
    [SerializeField] private float m_chaseLerp;
    [SerializeField] private float m_lerpToAdd;
    [SerializeField] private float m_airLerp;

    [SerializeField] private Vector3 m_startRotation;
    [SerializeField] private Vector3 m_airRotation;

    private PlayerCharacter m_playerCharacter;
    private Transform m_target;
    private Vector3 m_offset;
    private Vector3 m_startOffset;
    private Vector3 m_playOffset;
    private Vector3 m_airOffset;
    private bool m_canUpdatePos = true;
    /// <summary>
    /// Fraction of the remaining gap closed each physics step: 0 holds the camera still and 1 snaps
    /// it onto the target.
    /// </summary>
    private float m_lerp;

    private void Awake()
    {
        GameplayEvents.RestartedGame += HandleRestartedGame;
        GameplayEvents.UpgradePurchased += GameplayEvents_UpgradePurchased;
    }

    private void OnDestroy()
    {
        GameplayEvents.RestartedGame -= HandleRestartedGame;
        GameplayEvents.UpgradePurchased -= GameplayEvents_UpgradePurchased;
    }

    private void Start()
    {
        m_playerCharacter = FindObjectOfType<PlayerCharacter>();
        m_target = m_playerCharacter.transform;
        // The inspector z values are overwritten, so depth always comes from the player: with the
        // player at z 0, the start z is -10 and the play and air z are both -15.
        m_startPos.z = m_target.position.z - 10f;
        transform.position = m_startPos;
        m_offset = m_startOffset = m_startPos - m_target.position;
        m_playPos.z = m_startPos.z - 5;
        m_playOffset = m_playPos - m_target.position;
        m_inAirPos.z = m_startPos.z - 5f;
        m_airOffset = m_inAirPos - m_target.position;
        // With x zeroed, the air view sits centred on the player's x whatever x the inspector
        // gave.
        m_airOffset.x = 0f;

        // Because m_canUpdatePos starts true, Update grows this from 0, so following eases in
        // rather than snapping.
        m_lerp = 0f;
    }

    private void HandleRestartedGame()
    {
        // A factor of 1 puts the camera straight onto target plus start offset; Update then caps
        // it at m_maxLerp on its next run.
        m_lerp = 1f;
        m_canUpdatePos = true;
        m_offset = m_startOffset;
        // Restores the player as the target after PlayerDied has pointed the camera elsewhere.
        m_target = m_playerCharacter.transform;
        transform.rotation = Quaternion.Euler(m_startRotation);
    }

    private void FixedUpdate()
    {
        if (m_canUpdatePos)
        {
            // A constant factor gives an exponential approach: at 0.1 the camera closes 10% of the
            // remaining gap each step.
            transform.position = Vector3.Lerp(transform.position, m_target.position + m_offset, m_lerp);
        }
    }

    public void StartCam()
    {
        // Following stays off for 0.4 s, and the coroutine zeroes m_lerp so movement resumes from
        // rest at the chase value.
        m_canUpdatePos = false;
        StartCoroutine(DelayBeforeStart());
    }

    private IEnumerator DelayBeforeStart()
    {
        m_lerp = 0f;
        yield return new WaitForSeconds(0.4f);
        m_canUpdatePos = true;
        ChaseCam();
    }

    public void ChaseCam()
    {
        m_lerp = m_chaseLerp;
    }

    private void Update()
    {
        if (m_canUpdatePos)
        {
            // Linear growth: with m_lerpToAdd 0.5 and a 0.02 s frame, m_lerp rises by 0.01.
            m_lerp += m_lerpToAdd * Time.deltaTime;
            m_lerp = Mathf.Min(m_maxLerp, m_lerp);
        }
    }

    public void PanOut()
    {
        StartCoroutine(ExtendOffset());
    }

    public void ZoomIn()
    {
        // Called every frame while the jump slowdown runs; each call shrinks the offset toward
        // zero by a fraction equal to the scaled frame time.
        m_offset = Vector3.Lerp(m_offset, Vector3.zero, Time.deltaTime);
    }

    public void StopZoomIn()
    {
        // Restores the play offset rather than the start offset.
        m_offset = m_playOffset;
    }

    public void PutCamerBehindPlayer()
    {
        // The air lerp applies at once, while the offset and rotation blend waits 0.5 s.
        m_lerp = m_airLerp;
        StartCoroutine(AirOffset());
    }

    private IEnumerator ExtendOffset()
    {
        float timer = 0f;
        while (timer < PAN_TIME)
        {
            timer += Time.deltaTime;
            m_offset = Vector3.Lerp(m_startOffset, m_playOffset, m_panCurve.Evaluate(timer / PAN_TIME));
            yield return null;
        }

        // The last loop pass can sample past 1, so the offset is set to the exact end value.
        m_offset = m_playOffset;
    }

    private IEnumerator AirOffset()
    {
        yield return new WaitForSeconds(0.5f);
        float timer = 0f;
        Vector3 rotation = Vector3.zero;
        while (timer < PAN_TIME)
        {
            timer += Time.deltaTime;
            // The blend starts from m_startOffset and m_startRotation, not from the current offset
            // or rotation.
            m_offset = Vector3.Lerp(m_startOffset, m_airOffset, m_toAirPanCurve.Evaluate(timer / PAN_TIME));
            transform.rotation = Quaternion.Euler(Vector3.Lerp(m_startRotation, m_airRotation, m_toAirPanCurve.Evaluate(timer / PAN_TIME)));
            yield return null;
        }

        m_offset = m_airOffset;
    }

    public void PlayerDied(Transform newTarget)
    {
        m_target = newTarget;
    }

    private void GameplayEvents_UpgradePurchased(UpgradeManager.UpgradeType type)
    {
        // Only these two upgrade types pause following, for 0.15 s.
        if (type == UpgradeManager.UpgradeType.OFFLINE ||
            type == UpgradeManager.UpgradeType.PLAYERSTART)
        {
            StartCoroutine(UpgradeLerpDelay());
        }
    }

    private IEnumerator UpgradeLerpDelay()
    {
        m_canUpdatePos = false;
        yield return new WaitForSeconds(0.15f);
        m_canUpdatePos = true;
    }
}
