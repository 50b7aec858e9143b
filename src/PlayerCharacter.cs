/*
 * Drives one run of the BMX rider as a state machine held in m_state. Level generation caches the
 * start pose, and game start turns the rider around. Taps during MOVE and the three BOOST states
 * step through the boost lines, and a ramp hit launches the rider along a spline in FREE_FALL. A
 * floor hit swaps the bike for a physics ragdoll, and once it settles the results popup appears.
 * Update reads input and switches states, FixedUpdate moves the transform for the current state
 * and measures its real speed for the animator, and GameplayEvents handlers reset everything
 * between runs.
 */
using KWCore.Utils;
using KWGameplay;
using System.Collections;
using System.Linq;
using UnityEngine;
using KWCore.UI;

public class PlayerCharacter : MonoBehaviour
{
    //The different states the player could be in at any given point
    public enum State
    {
        IDLE,
        WAIT,
        TURN,
        READY,
        MOVE_FTUE,
        /// <summary>
        /// MOVE, BOOST_1, BOOST_2, BOOST_3 and AIR must stay consecutive and in this order, because
        /// PlayerMissedBoost advances the state by adding one to its numeric value.
        /// </summary>
        MOVE,
        BOOST_1,
        BOOST_2,
        BOOST_3,
        AIR,
        AIR_FTUE,
        FREE_FALL,
        DEATH
    }

    /// <summary>
    /// Used both as the length of the turn-around rotation and as the pause before cycling starts.
    /// </summary>
    private const float TURN_TIME = 1.0f;
    private const float CHEST_OPENING_DELAY = 5.0f;
    private const float BOUNCING_FORWARD_FORCE = 15.0f;
    private const float GAME_OVER_TIME = 1.0f;
    private const float BOUNCING_IMPULSE_MULTIPLIER = 0.3f;
    /// <summary>
    /// Air time runs this many times faster than real fixed time, so a spline whose timer span is
    /// 10 seconds is crossed in 2.5 seconds.
    /// </summary>
    private const float AIR_TRAVEL_TIME_MULTIPLIER = 4.0f;
    private const int BURST_HAPTICS_AMOUNT = 100;
    private const float BOOST_TIMER = 0.1f;

    /// <summary>
    /// The minimum coin reward on the results popup, applied when the travelled distance is lower.
    /// </summary>
    public static int MIN_COINS_GIVEN = 10;

    private const float DEATH_FORCE_WIN = 7.0f;
    private const float DEATH_FORCE_FAIL = 3.0f;
    private const float DEATH_FORCE_SPAWN_CHEST = 12.0f;
    private const float DEATH_CHEST_BACKWARDS_FORCE = -5.0f;

    private const float MAX_HEIGHT = 425.0f;

    private const float MIN_NO_BOUNCE_TIME = 0.2f;
    private const float TRAIL_DELAY = 0.05f;
    public enum JetPackVariant
    {
        DEFAULT,
        GOLD
    }

    private const float TRAIL_KILL_DIST = 7.7f;

    private const float TIME_BETWEEN_FOOTSTEPS = 0.1f;
    private const float FOOTSTEP_MIN_PITCH = 0.8f;
    private const float FOOTSTEP_MAX_PITCH = 1.2f;

    //Animator Parameter names
    private const string PARAM_READY = "PlayerReady_b";
    private const string PARAM_PEDAL = "PlayerPedal_b";
    private const string PARAM_PEDAL_FAST = "PlayerPedalFast_b";
    private const string PARAM_PEDAL_EXTREME = "PlayerPedalExtreme_b";
    private const string PARAM_IN_AIR = "PlayerInAir_b";

    private const string ANIM_IDLE = "bmx_idle";
    private const string ANIM_PEDAL = "bmx_pedal";
    private const string ANIM_PEDAL_FAST = "bmx_pedal_head_down";
    private const string ANIM_PEDAL_EXTREME = "bmx_pedal_extreme";
    private const string ANIM_ON = "bmx_on";
    private const string ANIM_AIR = "bmx_air";

    private const int TRICK_LAYER = 1;

    [SerializeField] private Animator m_animator;

    [SerializeField] private float m_perfectMultipler;
    [SerializeField] private float m_goodMultipler;
    [SerializeField] private float m_okayMultipler;

    /// <summary>
    /// One pitch per perfect boost, indexed by m_perfectBoostCount; a run has at most three boost
    /// taps, so indices 0 to 2 are reached.
    /// </summary>
    [SerializeField] private float[] m_perfectJumpPitches = new float[3];

    [SerializeField] private GameObject m_playerFloor;

    [Header("SFX")]
    [SerializeField] private AudioSource m_leftFootstepAudioSource;
    [SerializeField] private AudioSource m_rightFootstepAudioSource;
    [SerializeField] private AudioSource m_thrustSFX;
    [SerializeField] private AudioSource m_perfectJumpSFX;

    [SerializeField] private GameObject m_bikeContainer;
    [SerializeField] private GameObject m_lineMarker;

    [SerializeField] private TrailRenderer m_bmxWheelMarks;
    [SerializeField] private GameObject m_ragdollPlayerPrefab;
    [SerializeField] private GameObject m_bmxPlayer;
    [SerializeField] private GameObject m_impactParticle;

    [Space]
    [Header("Spline")]
    [SerializeField] private Spline m_spline;
    [SerializeField] private AnimationCurve m_curve;
    /// <summary>
    /// Length of the flight in timer units: the approximate spline length divided by the player
    /// speed, set when leaving the ramp.
    /// </summary>
    private float m_airDuration;

    private bool m_trySpawnChest = true;
    private Rigidbody m_body;
    private RigidbodyConstraints m_constraints;
    private float m_playerSpeed;
    private CameraTracker m_camera;
    private State m_state;
    /// <summary>
    /// Indexed 0 to 2 by the BOOST states and GetBoostAmount, so the scene's boost lines must sort
    /// into that left-to-right order.
    /// </summary>
    private BoostLine[] m_boostLines = new BoostLine[3];

    private Vector3 m_startPos;
    private Vector3 m_startCharacterOffset;
    private Quaternion m_startRot;
    private float m_footStepTimer;
    private bool m_leftFootSFX = true;
    private int m_perfectBoostCount;
    /// <summary>
    /// Starts true at each game start and is cleared only when the third boost tap lands; it
    /// decides the death force, whether the best distance is shown, and whether the ragdoll's floor
    /// hit ends the game.
    /// </summary>
    private bool m_hasFailedThisRun = true;
    private bool m_hasRagdolled = false;
    /// <summary>
    /// Measured in FixedUpdate from the real displacement per step, clamped to 1 to 100, and read
    /// by Update to set animation speed and the extreme pedal flag.
    /// </summary>
    private float m_activeMovementSpeed;
    private Vector3 m_lastPosition = Vector3.zero;
    private Rigidbody m_ragdollPlayerRb;
    
    private GameObject m_activePlayerFloor;
    
    /// <summary>
    /// Height above which the rider can steer in the air; at or below it the rider is pulled back
    /// toward the start x.
    /// </summary>
    private float m_alignHeight;

    private float m_timer;
    private float m_initialTime;

    /// <summary>
    /// Horizontal finger position mapped to -1 at the left screen edge and +1 at the right edge,
    /// written only while the screen is held during FREE_FALL.
    /// </summary>
    private float m_fingerPos;
    private float m_airLerpTime;
    private float m_airDestinationX;

    public State GetCharacterState()
    {
        return m_state;
    }

    /// <summary>
    /// Reads the animated character's transform, not this root object, so it reflects the model's
    /// own offset.
    /// </summary>
    public float GetPosY()
    {
        return m_animator.transform.position.y;
    }

    /// <summary>
    /// The events are static, so the matching removals in OnDestroy stop a destroyed player from
    /// still receiving them.
    /// </summary>
    private void Awake()
    {
        GameplayEvents.GameStarted += HandleGameStarted;
        GameplayEvents.GameOver += HandleGameOver;
        GameplayEvents.RestartedGame += HandleRestartedGame;

        GameplayEvents.LevelGenerated += GameplayEvents_LevelGenerated;
    }

    private void OnDestroy()
    {
        GameplayEvents.GameStarted -= HandleGameStarted;
        GameplayEvents.GameOver -= HandleGameOver;
        GameplayEvents.RestartedGame -= HandleRestartedGame;

        GameplayEvents.LevelGenerated -= GameplayEvents_LevelGenerated;
    }

    private void GameplayEvents_LevelGenerated()
    {
        InitialisePlayer();
        SetupBoostLines();
    }

    /// <summary>
    /// Caches the pose and the starting Rigidbody constraints that HandleRestartedGame restores
    /// later, and spawns the floor object that follows this transform.
    /// </summary>
    private void InitialisePlayer()
    {
        m_body = GetComponent<Rigidbody>();
        m_constraints = m_body.constraints;
        m_camera = FindObjectOfType<CameraTracker>();
        m_lineMarker.SetActive(false);
        m_startPos = transform.position;
        m_startRot = transform.rotation;

        if (m_animator != null)
        {
            m_startCharacterOffset = m_animator.transform.localPosition;
        }

        m_perfectBoostCount = 0;
        m_activePlayerFloor = Instantiate(m_playerFloor);
        m_activePlayerFloor.GetComponent<PlayerFloor>().Init(transform);

        m_initialTime = 0;
        m_alignHeight = MonoSingleton<BasicGameSettings>.Instance.m_distanceBeforeAlign;
    }

    /// <summary>
    /// Resets the per-run counters and the air-steering values, then starts the turn-around
    /// coroutine, which leads into READY.
    /// </summary>
    private void HandleGameStarted()
    {
        m_bmxPlayer.SetActive(true);
        m_playerSpeed = MonoSingleton<UpgradeManager>.Instance.GetPlayerSpeed();
        m_footStepTimer = TIME_BETWEEN_FOOTSTEPS;

        m_trySpawnChest = true;
        m_perfectBoostCount = 0;
        m_airLerpTime = 0.0f;
        m_airDestinationX = 0.0f;
        m_fingerPos = 0.0f;
        
        m_camera.PanOut();

        StartCoroutine(Turn());

        m_hasFailedThisRun = true;
        m_hasRagdolled = false;

        m_bmxWheelMarks.emitting = false;
        m_timer = m_initialTime;
    }

    /// <summary>
    /// The ragdoll may already exist from a floor hit; otherwise one is made here so DEATH always
    /// has m_ragdollPlayerRb to follow.
    /// </summary>
    private void HandleGameOver()
    {
        if (!m_hasRagdolled)
        {
            PlayerRagdoll();
        }
        m_state = State.DEATH;
    }

    private void SetupBoostLines()
    {
        //Grab Boost Lines and order them into an array, this is to ensure the order of the array is always left to right running alongside the spline
        m_boostLines = FindObjectsOfType<BoostLine>().OrderBy(line => line.gameObject.name).ToArray();
        for (int i = 0; i < m_boostLines.Length; i++)
        {
            m_boostLines[i].SetCamera(m_camera);
        }
    }

    /// <summary>
    /// Undoes what a run changed: it makes the body non-kinematic again and restores the
    /// constraints that Turn froze, replaces the floor that followed the ragdoll, and returns the
    /// rider to the cached pose in IDLE.
    /// </summary>
    private void HandleRestartedGame()
    {
        m_body.isKinematic = false;
        m_body.constraints = m_constraints;

        Destroy(m_activePlayerFloor);
        m_activePlayerFloor = Instantiate(m_playerFloor);
        m_activePlayerFloor.GetComponent<PlayerFloor>().Init(transform);
        m_bmxPlayer.SetActive(true);

        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.START_SCREEN, false);

        m_state = State.IDLE;
        transform.position = m_startPos;
        transform.rotation = m_startRot;

        m_lineMarker.SetActive(false);
        // Stops any turn, cycling, off-ramp or game-over coroutine still pending from the last
        // run, so none of them change the state after the reset.
        StopAllCoroutines();

        m_bmxWheelMarks.emitting = false;

        m_animator.speed = 1.0f;
        m_activeMovementSpeed = 0.0f;

        SetupBoostLines();

        m_animator.SetBool(PARAM_READY, false);
        m_animator.SetBool(PARAM_PEDAL, false);
        m_animator.SetBool(PARAM_PEDAL_FAST, false);
        m_animator.SetBool(PARAM_PEDAL_EXTREME, false);
        m_animator.SetBool(PARAM_IN_AIR, false);
        m_animator.Play(ANIM_IDLE);

        m_animator.transform.localPosition = m_startCharacterOffset;
    }

    /// <summary>
    /// Rotates the rider 180 degrees about the vertical axis over TURN_TIME, then sets READY, which
    /// Update picks up on its next frame.
    /// </summary>
    private IEnumerator Turn()
    {
        m_animator.SetBool(PARAM_READY, true);

        float timer = 0.0f;
        float delta = 0.0f;
        Quaternion start = transform.rotation;
        Quaternion end = start * Quaternion.AngleAxis(-180.0f, Vector3.up);
        m_state = State.TURN;
        while (timer < TURN_TIME)
        {
            timer += Time.deltaTime;
            // On the last frame delta can go past 1; Quaternion.Lerp clamps it, and the snap to
            // end after the loop removes any shortfall.
            delta = timer / TURN_TIME;
            transform.rotation = Quaternion.Lerp(start, end, delta);
            yield return null;
        }
        transform.rotation = end;

        // Locks sideways position and yaw and roll for the ride, and still lets the body move
        // forward, move vertically and pitch.
        m_body.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

        m_state = State.READY;
        yield break;
    }

    /// <summary>
    /// Runs the delayed start for players who finished the tutorial, while READY has already been
    /// swapped for WAIT so Update does not start it again.
    /// </summary>
    private IEnumerator StartCycling()
    {
        yield return new WaitForSeconds(TURN_TIME);
        m_lineMarker.SetActive(true);
        m_bmxWheelMarks.emitting = true;

        m_animator.SetBool(PARAM_READY, false);
        m_animator.SetBool(PARAM_PEDAL, true);

        yield return new WaitForSeconds(TIME_BETWEEN_FOOTSTEPS);
        GameplayEvents.SendPlayerReady();

        m_state = State.MOVE;
        m_camera.StartCam();
        yield break;
    }

    /// <summary>
    /// Started from Update in AIR; the code up to the yield runs at once and leaves AIR, so only
    /// one coroutine is started per launch.
    /// </summary>
    private IEnumerator OffRamp()
    {
        //Put the Camera directly behind the player, and fire forwards
        m_camera.PutCamerBehindPlayer();

        // The spline length is approximated with 50 samples; for example, length 200 at speed 20
        // gives an air duration of 10 timer units.
        m_airDuration = m_spline.GetLengthApproximately(0, 1, 50) / m_playerSpeed;

        m_bmxWheelMarks.emitting = false;
        m_lineMarker.SetActive(false);

        SimpleHaptics.Trigger(SimpleHaptics.Type.BURST, BURST_HAPTICS_AMOUNT, 0.01f);

        m_animator.speed = 1.0f;

        if (PlayerPrefs.GetInt(BucketFTUE.COMPLETED_FTUE) == 1)
        {
            m_state = State.FREE_FALL;
        }
        else
        {
            // Freezing time keeps the rider still while the boost tutorial is open;
            // FtueBoostClosed sets the scale back to 1 and then starts FREE_FALL.
            Time.timeScale = 0;
            PopUpBase.ShowPopup<FTUE>(FTUE.PREFAB_NAME, FtueBoostClosed).Initialise(FTUE.FtueType.BOOST);
            m_state = State.AIR_FTUE;
        }

        GameplayEvents.SendLeftRamp();
        m_animator.SetBool(PARAM_IN_AIR, true);

        yield return null;
    }

    /// <summary>
    /// Waits GAME_OVER_TIME, then fills the results popup; the coin amount is the distance reached
    /// with MIN_COINS_GIVEN as a floor, so a distance of 6 pays 10.
    /// </summary>
    private IEnumerator ShowGameOverScreen()
    {
        yield return new WaitForSeconds(GAME_OVER_TIME);

        PopUpResults results = PopUpBase.ShowPopup<PopUpResults>(PopUpResults.PREFAB_NAME);
        DistanceMarker distanceMarker = MonoSingleton<DistanceManager>.Instance.GetDistanceMarker();

        int amountToGive = distanceMarker.GetDistance();
        if (amountToGive < MIN_COINS_GIVEN)
        {
            amountToGive = MIN_COINS_GIVEN;
        }

        results.Configure(amountToGive);

        // The best-distance line is only shown when the third boost was reached this run.
        if (!m_hasFailedThisRun)
        {
            results.ShowBestDistance(distanceMarker.GetDistance());
        }
        results.DisplayCollectButton();
    }

    private float GetBoostAmount(int nextBoostLine)
    {
        float playerBoostAmount = MonoSingleton<UpgradeManager>.Instance.GetBoostIncrease();
        if (nextBoostLine > 0)
        {
            playerBoostAmount *= 0.5f + nextBoostLine;
        }

        // A quality that matches none of the three cases keeps a multiplier of 1.
        float multiplier = 1;
        switch (m_boostLines[nextBoostLine].GetBoostQuality())
        {
            case BoostLine.Quality.OKAY:
                multiplier = m_okayMultipler;
                break;
            case BoostLine.Quality.GOOD:
                multiplier = m_goodMultipler;
                break;
            case BoostLine.Quality.PERFECT:
                multiplier = m_perfectMultipler;
                break;
        }

        return playerBoostAmount * multiplier;
    }

    /// <summary>
    /// Popup callback for the run tutorial that does the same as StartCycling, but without its
    /// waits.
    /// </summary>
    private void FtueRunClosed()
    {
        m_animator.SetBool(PARAM_READY, false);
        m_animator.SetBool(PARAM_PEDAL, true);

        m_lineMarker.SetActive(true);
        m_bmxWheelMarks.emitting = true;
        GameplayEvents.SendPlayerReady();

        m_state = State.MOVE;
        m_camera.StartCam();
    }

    /// <summary>
    /// Popup callback for the boost tutorial; recording completion here means later runs go
    /// straight to FREE_FALL in OffRamp.
    /// </summary>
    private void FtueBoostClosed()
    {
        Time.timeScale = 1;

        m_state = State.FREE_FALL;
        
        PlayerPrefs.SetInt(BucketFTUE.COMPLETED_FTUE, 1);
    }

    private float GetBoostSpeed(int boostLine)
    {
        return m_playerSpeed + GetBoostAmount(boostLine);
    }

    /// <summary>
    /// Puts the rider back to the starting height before each boost, so any vertical drift from the
    /// ride does not build up across boosts.
    /// </summary>
    private void SetYPosBeforeBoost()
    {
        Vector3 pos = transform.position;
        pos.y = m_startPos.y;
        transform.position = pos;
    }

    private void FixedUpdate()
    {
        // While a pause or other popup shows, no state moves the rider, but the speed measurement
        // below still runs.
        if (!PausePopUp.Showing() && !PopUpBase.IsTherePopupActive())
        {
            //Movement should be called in FixedUpdate so all movement can be assured at time intervals no matter the users device / setup
            switch (m_state)
            {
                case State.IDLE:
                    break;
                case State.WAIT:
                    break;
                case State.TURN:
                    break;
                case State.READY:
                    break;
                case State.MOVE_FTUE:
                    break;
                case State.MOVE:
                    // Plain riding moves along world forward at the upgraded speed; the BOOST
                    // states below add that line's boost amount on top.
                    transform.position += Vector3.forward * m_playerSpeed * Time.fixedDeltaTime;
                    break;
                case State.BOOST_1:
                    transform.position += Vector3.forward * GetBoostSpeed(0) * Time.fixedDeltaTime;
                    break;
                case State.BOOST_2:
                    transform.position += Vector3.forward * GetBoostSpeed(1) * Time.fixedDeltaTime;
                    break;
                case State.BOOST_3:
                    transform.position += Vector3.forward * GetBoostSpeed(2) * Time.fixedDeltaTime;
                    break;
                case State.AIR:
                    break;
                case State.AIR_FTUE:
                    break;
                case State.FREE_FALL:
                    // The timer starts from m_initialTime and advances at
                    // AIR_TRAVEL_TIME_MULTIPLIER times fixed time; with 0.02 second steps it gains
                    // 0.08 per step, so an air duration of 10 takes 125 steps.
                    if (m_timer < m_airDuration + m_initialTime)
                    {
                        m_timer += Time.fixedDeltaTime * AIR_TRAVEL_TIME_MULTIPLIER;

                        float distanceTimer = m_timer;
                        // When a start time above zero pushes the timer past one air duration, one
                        // duration is taken off before the timer is turned into a spline fraction.
                        if (distanceTimer > m_airDuration && m_initialTime > 0)
                        {
                            distanceTimer -= m_airDuration;
                        }

                        float distanceAlongSpline = distanceTimer / m_airDuration;
                        distanceAlongSpline = Mathf.Min(1.0f, distanceAlongSpline);

                        // The curve remaps the linear time fraction into a spline parameter, so
                        // the flight can ease in or out along the path.
                        float desiredDistance = m_curve.Evaluate(distanceAlongSpline);
                        Vector3 newPos = m_spline.GetPoint(desiredDistance);

                        float height = transform.position.y;
                        // Steering is allowed only above the align height and past the first tenth
                        // of the spline; otherwise the rider is pulled back toward the centre
                        // line.
                        if (height > m_alignHeight && desiredDistance > 0.1f)
                        {
                            newPos.x = GetNewXInAir(false);
                        }
                        else
                        {
                            newPos.x = GetNewXInAir(true);
                        }

                        // The spline sets height and forward position, and only x comes from
                        // steering.
                        transform.position = newPos;
                        SplineRotation(desiredDistance);
                    }
                    break;
                case State.DEATH:
                    break;
            }
        }

        // Real speed from this step's displacement; for example, 0.8 units in a 0.02 second step
        // gives 40, kept within 1 to 100.
        m_activeMovementSpeed = Mathf.Clamp((transform.position - m_lastPosition).magnitude / Time.fixedDeltaTime, 1.0f, 100.0f);
        m_lastPosition = transform.position;
    }
    
    private void Update()
    {
        // Extreme pedalling shows only when moving faster than 50 after the third boost, and not
        // in the AIR state.
        if(m_activeMovementSpeed > 50 && m_state != State.AIR && !m_hasFailedThisRun)
        {
            m_animator.SetBool(PARAM_PEDAL_EXTREME, true);
        }
        else
        {
            m_animator.SetBool(PARAM_PEDAL_EXTREME, false);
        }

        if (!PausePopUp.Showing() && !PopUpBase.IsTherePopupActive())
        {
            switch (m_state)
            {
                case State.IDLE:
                    if(m_animator != null)
                    {
                        m_animator.Play(ANIM_IDLE);
                    }                   
                    break;
                case State.READY:
                    // READY is left in the same frame, to WAIT or MOVE_FTUE, so the coroutine or
                    // popup is started only once.
                    if (PlayerPrefs.GetInt(BucketFTUE.COMPLETED_FTUE) == 1)
                    {
                        StartCoroutine(StartCycling());
                        m_state = State.WAIT;
                    }
                    else
                    {
                        PopUpBase.ShowPopup<FTUE>(FTUE.PREFAB_NAME, FtueRunClosed).Initialise(FTUE.FtueType.RUN);
                        m_state = State.MOVE_FTUE;
                    }

                    break;
                case State.MOVE:
                    // Animation plays faster with real speed but never below normal; for example,
                    // 40 units per second gives 2.
                    m_animator.speed = Mathf.Clamp(m_activeMovementSpeed / 20.0f, 1.0f, 100.0f);
                    m_bmxWheelMarks.emitting = true;

                    // Each tap moves to the next boost state and fires that line's boost; the
                    // line's quality is read right after the boost fires, for the perfect-boost
                    // sound.
                    if (Input.GetMouseButtonDown(0))
                    {
                        SimpleHaptics.Trigger(SimpleHaptics.Type.MEDIUM, 15, 0.1f);
                        SetYPosBeforeBoost();
                        m_animator.SetBool(PARAM_PEDAL_FAST, true);
                        m_animator.SetBool(PARAM_PEDAL, false);
                        m_state = State.BOOST_1;
                        m_boostLines[0].Boost();

                        BoostLine.Quality quality = m_boostLines[0].GetBoostQuality();
                        if (quality == BoostLine.Quality.PERFECT)
                        {
                            PlayerGotPerfectBoost();
                            m_perfectJumpSFX.Play();
                        }

                        m_camera.ChaseCam();
                    }
                    break;
                case State.MOVE_FTUE:
                    break;
                case State.BOOST_1:
                    m_animator.speed = Mathf.Clamp(m_activeMovementSpeed / 20.0f, 1.0f, 100.0f);
                    if (Input.GetMouseButtonDown(0))
                    {
                        SetYPosBeforeBoost();
                        m_state = State.BOOST_2;
                        m_boostLines[1].Boost();

                        BoostLine.Quality quality = m_boostLines[1].GetBoostQuality();
                        if (quality == BoostLine.Quality.PERFECT)
                        {
                            PlayerGotPerfectBoost();
                            m_perfectJumpSFX.Play();
                        }

                        m_camera.ChaseCam();
                        SimpleHaptics.Trigger(SimpleHaptics.Type.MEDIUM, 15, 0.1f);
                    }
                    break;
                case State.BOOST_2:
                    m_animator.speed = Mathf.Clamp(m_activeMovementSpeed / 20.0f, 1.0f, 100.0f);
                    if (Input.GetMouseButtonDown(0))
                    {
                        SetYPosBeforeBoost();
                        m_state = State.BOOST_3;
                        m_boostLines[2].Boost();

                        BoostLine.Quality quality = m_boostLines[2].GetBoostQuality();

                        // Reaching the third tap is what marks the run as successful, whatever
                        // that tap's quality.
                        m_hasFailedThisRun = false;

                        if (quality == BoostLine.Quality.PERFECT)
                        {
                            PlayerGotPerfectBoost();
                            m_perfectJumpSFX.Play();
                        }

                        m_camera.ChaseCam();
                        SimpleHaptics.Trigger(SimpleHaptics.Type.MEDIUM, 15, 0.1f);
                    }
                    break;
                case State.BOOST_3:
                    // BOOST_3 takes no more taps; the next change comes from the ramp collision,
                    // which sets AIR.
                    m_animator.speed = Mathf.Clamp(m_activeMovementSpeed / 20.0f, 1.0f, 100.0f);
                    break;
                case State.AIR:
                    StartCoroutine(OffRamp());
                    break;
                case State.AIR_FTUE:

                    break;
                case State.FREE_FALL:
                    if (Input.GetMouseButton(0))
                    {
                        // Screen.width / 2 uses integer division; for example, on a 1080 wide
                        // screen a touch at x 810 gives (810 - 540) / 540 = 0.5.
                        m_fingerPos = (Input.mousePosition.x - (Screen.width / 2)) / (Screen.width / 2);
                    }
                    break;
                case State.DEATH:
                    // Keeps this object with the ragdoll; once the ragdoll is nearly still and no
                    // chest is active, the results are shown, and WAIT stops this from running
                    // again.
                    transform.position = m_ragdollPlayerRb.position;
                    if (m_ragdollPlayerRb.velocity.magnitude < 0.1f)
                    {
                        if (MonoSingleton<ChestManager>.Instance.GetCurrentChestType() == Chest.ChestType.NONE)
                        {
                            StartCoroutine(ShowGameOverScreen());
                        }
                        m_state = State.WAIT;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Gives the chest spawn point: the ragdoll position plus the given offset, plus 5 more on z.
    /// For example, z 100 with a forward speed of 8 gives z 113.
    /// </summary>
    private Vector3 TryCalcFinalPos(Vector3 vel)
    {
        Vector3 final = m_ragdollPlayerRb.transform.position + vel;
        final.z += 5.0f;

        return final;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("TrickRing"))
        {
            IAirPickUpInterface pickUp = collision.gameObject.GetComponent<IAirPickUpInterface>();

            // A null or empty name from the pickup means no trick animation is played.
            string animName = pickUp.HasCollided();
            if (!string.IsNullOrEmpty(animName))
            {
                PlayTrick(animName);
            }
        }

        if (collision.gameObject.CompareTag("Chest"))
        {
            SimpleHaptics.Trigger(SimpleHaptics.Type.MEDIUM, 15, 0.1f);
            DistanceMarker marker = MonoSingleton<DistanceManager>.Instance.GetDistanceMarker();
            marker.StopMarkerFollowing();
        }

        // Only a rider in the third boost launches off the ramp; ramp contact in any other state
        // is ignored.
        if (collision.gameObject.CompareTag("Ramp"))
        {
            if (m_state == State.BOOST_3)
            {
                m_state = State.AIR;
            }
        }

        // Landing from the flight makes one ragdoll, with an impact effect, and parks the state in
        // WAIT so later floor contacts do nothing.
        if (collision.gameObject.tag == "Floor" && m_state == State.FREE_FALL)
        {
            SimpleHaptics.Trigger(SimpleHaptics.Type.MEDIUM, 15, 0.1f);

            if (!m_hasRagdolled)
            {
                Instantiate(m_impactParticle, transform.position, m_impactParticle.transform.rotation);
                PlayerRagdoll();
            }

            m_state = State.WAIT;
        }
    }

    /// <summary>
    /// Picks the sound pitch for the nth perfect boost of the run, so repeated perfect boosts can
    /// rise in pitch; the count is reset at game start.
    /// </summary>
    private void PlayerGotPerfectBoost()
    {
        float playerPitch = m_perfectJumpPitches[m_perfectBoostCount];

        m_perfectJumpSFX.pitch = playerPitch;

        m_perfectBoostCount++;
    }


    public bool GetHasFailed()
    {
        return m_hasFailedThisRun;
    }

    /// <summary>
    /// Hides the bike rider and spawns a ragdoll in its place. The main body goes kinematic so it
    /// no longer simulates on its own, and the floor, distance tracking and camera are moved onto
    /// the ragdoll.
    /// </summary>
    private void PlayerRagdoll()
    {
        m_body.isKinematic = true;
        m_hasRagdolled = true;

        m_bmxPlayer.SetActive(false);

        GameObject player = Instantiate(m_ragdollPlayerPrefab, transform.position, transform.rotation);
        Rigidbody[] ragdollRbs = player.GetComponentsInChildren<Rigidbody>();

        transform.up = Vector3.up;

        float force;

        // A successful run throws the ragdoll harder: force 7 gives a forward impulse of 14 and an
        // upward one of 7 on the tracked body, compared with 6 and 3 after a failure.
        if (!m_hasFailedThisRun)
        { 
            force = DEATH_FORCE_WIN;
        }
        else
        {
            force = DEATH_FORCE_FAIL;
        }

        m_animator.SetBool(PARAM_IN_AIR, false);
        Vector3 furtherDist = Vector3.forward * force * 2;

        // The first child Rigidbody gets only a forward push; the second child is tracked and is
        // the one whose floor hit and settling drive the rest of the flow.
        ragdollRbs[0].AddForce(Vector3.forward * force, ForceMode.Impulse);
        m_ragdollPlayerRb = ragdollRbs[1];
        m_ragdollPlayerRb.GetComponent<PlayerRagdoll>().Init(this);
        m_ragdollPlayerRb.velocity = Vector3.one;
        m_ragdollPlayerRb.AddForce(furtherDist, ForceMode.Impulse);

        m_ragdollPlayerRb.AddForce(Vector3.up * force, ForceMode.Impulse);

        Destroy(m_activePlayerFloor);
        m_activePlayerFloor = Instantiate(m_playerFloor);
        m_activePlayerFloor.GetComponent<PlayerFloor>().Init(m_ragdollPlayerRb.transform);

        Transform ragdollTransform = m_ragdollPlayerRb.transform;
        MonoSingleton<DistanceManager>.Instance.SwapTarget(ragdollTransform);
        m_camera.PlayerDied(ragdollTransform);
    }

    public float GetBikeLength()
    {
        return m_bikeContainer.GetComponent<BoxCollider>().size.z;
    }

    /// <summary>
    /// Moves to the next state in enum order, for example from BOOST_1 to BOOST_2, or from BOOST_3
    /// to AIR.
    /// </summary>
    public void PlayerMissedBoost()
    {
        m_state = m_state + 1;
    }

    /// <summary>
    /// Called once per ragdoll by its first floor hit. Only after a successful run does it try one
    /// chest spawn ahead of the ragdoll and send the game-over event.
    /// </summary>
    public void RagdollHitFloor()
    {
        if (!m_hasFailedThisRun)
        {
            if (m_trySpawnChest)
            {
                m_trySpawnChest = false;
                MonoSingleton<ChestManager>.Instance.TrySpawnChest(TryCalcFinalPos(Vector3.forward * m_ragdollPlayerRb.velocity.z));
            }
            GameplayEvents.SendGameOverEvent();
        }
    }

    /// <summary>
    /// Faces the rider along its movement since the last fixed step, then rolls it against its
    /// sideways offset; for example, x = 3 gives a roll of -3 degrees, capped at the spline width.
    /// </summary>
    private void SplineRotation(float distanceAlongSpline)
    {
        Vector3 movementDirection = transform.position - m_lastPosition;
        transform.rotation = Quaternion.LookRotation(movementDirection);

        float maxAngle = SplineManager.s_maxSplineWidth;
        float desiredRotZ = transform.position.x * -1;
        desiredRotZ = Mathf.Clamp(desiredRotZ, -maxAngle, maxAngle);
        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, desiredRotZ);
    }

    /// <summary>
    /// Returns the next x while flying. Steering lerps toward the spline edge on the finger's side
    /// by |finger| × fixed step × 2, so a full-edge touch at 0.02 seconds moves 4% of the gap per
    /// step.
    /// </summary>
    private float GetNewXInAir(bool center)
    {
        float newX = 0;
        float maxXRange = SplineManager.s_maxSplineWidth;
        Vector3 pos = transform.position;

        if (!center)
        {
            m_airLerpTime = Mathf.Abs(m_fingerPos) * Time.fixedDeltaTime * 2;
            m_airDestinationX = m_fingerPos > 0 ? maxXRange : -maxXRange;
        }
        else if (Mathf.Abs(transform.position.x) > m_startPos.x)
        {
            // When centring, the lerp factor grows as the rider drops: half the gap per step at
            // height 0, falling to none at the align height.
            float heightVal = transform.position.y / m_alignHeight;
            m_airLerpTime = (1.0f - heightVal) / 2;
            m_airDestinationX = m_startPos.x;
        }
        else
        {
            return transform.position.x;
        }

        newX = Mathf.Lerp(pos.x, m_airDestinationX, m_airLerpTime);

        return newX;
    }

    /// <summary>
    /// Tricks play on their own animator layer, so the riding animation on the base layer keeps
    /// running.
    /// </summary>
    private void PlayTrick(string trickName)
    {
        m_animator.Play(trickName, TRICK_LAYER);
    }
}
