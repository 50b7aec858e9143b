/*
 * Holds inspector-tuned gameplay numbers in one scene singleton that other code reads through
 * MonoSingleton<BasicGameSettings>.Instance, as BoostLine does for its jump grading windows. The
 * fields are only data: headers group them in the inspector, and nothing here computes with them.
 */
using DradaVia.Utils;
using UnityEngine;

public class BasicGameSettings : MonoSingleton<BasicGameSettings>
{
    public int rampStartingCost;

    [Space]
    [Header("OfflineEarnings")]
    public long m_offlineEarningsMultiplier;
    public long m_offlineEarningsStart;

    public long m_minTimeAway;
    public long m_maxTimeAway;

    [Header("Movement and Boost")]
    public float m_intialBikeSpeed = 15.0f;
    public float m_intialRampSize = 1.0f;
    public float m_bikeSpeedMultiplier = 1.15f;
    public float m_playerTravelTimeSec = 10.0f;
    public float m_distanceBeforeAlign = 50f;

    [Space]
    [Header("Boost Lines")]
    public float m_perfectBoostDistance = 2.0f;
    /// <summary>
    /// BoostLine checks this window only after the perfect one fails, so it matters only where it
    /// exceeds m_perfectBoostDistance; a jump outside both windows is OKAY.
    /// </summary>
    public float m_goodBoostDistance = 5.0f;

    public float m_intialBoostAmount = 7.0f;
    public float m_intialBoostMultiplier = 1.2f;
    public float m_boosterPerfectMulti;
    public float m_maxBoostMultiplier = 10.0f;

    [Space]
    [Header("Spline")]
    public float m_maxSplineApexHeight = 300f;
    public float m_defaultSplineEndPos = 300f;
    public float m_distanceBetweenRings = 300f;
    public int m_numCoinsInRow = 5;

    [Space]
    [Tooltip("Boosters multiplier that affects spline in negative way, if you get below perfect the spline will shrink")]
    public float m_boosterOkMulti = 0.1f;
    public float m_boosterGoodMulti = 0.05f;    

    [Space]
    [Header("Pre ramp chunks")]
    public float m_startingPosZ = -150.0f;
    public float m_initialBoostSeperation = 50.0f;

    [Space]
    [Header("Tricks")]
    public int m_trickCoinReward = 50;
    [Range(0, 1)] public float m_trickRingStartT = 0.3f;
    [Range(0, 1)] public float m_trickRingEndT = 0.8f;

    [Space]
    [Header("Ramp Upgrade Settings")]
    public int maxRampLevel = 45;
    public float rampCostMultiplier = 2000f;

    [Space]
    [Header("Speed Upgrade Settings")]
    public int maxSpeedLevel = 50;
    public int speedStartingCost = 500;
    public float speedCostMultiplier = 500f;

    [Space]
    [Header("Offline Upgrade Settings")]
    public int maxOfflineLevel = 100;
    public int offlineStartingCost = 500;
    public float offlineCostMultiplier = 500f;

    [Space]
    [Header("Chest")]
    public int m_roundsBetweenNextChest = 1;
    /// <summary>
    /// Init is an empty override, so the singleton needs no setup beyond its serialized values.
    /// </summary>
    protected override void Init()
    {        
    }
}
