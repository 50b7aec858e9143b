/*
 * Shapes the jump arc as a four-point spline that starts at the ramp. It stretches and raises the
 * arc by a multiplier built from the RAMP and SPEED upgrade levels, minus a penalty for each jump
 * that is not perfect. The shape is recomputed whenever an upgrade or jump changes it. When the
 * player leaves the ramp, trick rings and coin rows are spawned along the current shape. They stay
 * until a restart destroys them and clears the penalty.
 */
using KWCore.Utils;
using KWGameplay;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

public class SplineManager : MonoSingleton<SplineManager>
{

    /// <summary>
    /// Half-width of the lane band: rings and coins get x positions within ±15 of it (this value
    /// minus STEP_SIZE), snapped to steps of 5.
    /// </summary>
    public static float s_maxSplineWidth = 20f;


    /// <summary>
    /// 0 = start
    /// 1 = 1/3 position
    /// 2 = 2/3 position
    /// 3 = end
    //   of control points
    /// </summary>
    [Header("Spline")] [SerializeField] private Spline m_spline;

    [Space] [SerializeField] private Transform m_rampLocation;

    [ReadOnly] [SerializeField] private Vector3 m_startPoint;

    [Header("Objects")]


    [SerializeField] private GameObject m_trickRingPrefab;
    [SerializeField] private GameObject m_coinPrefab;

    /// <summary>
    /// Control points 1 and 2 as placed in the scene; they are cached so that repeated reshaping
    /// scales from the originals instead of compounding.
    /// </summary>
    private Vector3 m_point1;
    private Vector3 m_point2;
    private Vector3 m_endPoint;

    /// <summary>
    /// Sum of the penalties from all jumps since the last restart; higher values shorten the arc.
    /// </summary>
    private float m_boostMulti;

    private int m_nextTrick;

    private List<GameObject> m_spawnedRings = new List<GameObject>();
    private List<GameObject> m_spawnedCoins = new List<GameObject>();

    private const float OKAY_MULTI = .1f;
    private const float GOOD_MULTI = .05f;
    private const float PERFECT_MULTI = 0f;

    private const int STEP_SIZE = 5;

    protected override void Init()
    {
    }

    void Start()
    {
        m_startPoint = m_rampLocation.position;
        m_point1 = m_spline.GetControlPoint(1);
        m_point2 = m_spline.GetControlPoint(2);
        m_endPoint = m_spline.GetControlPoint(3);
        m_boostMulti = 0f;
        m_nextTrick = 0;
        SetSplineLength();
        GameplayEvents.UpgradePurchased += GameplayEvents_UpgradePurchased;
        GameplayEvents.PlayerJumped += GameplayEvents_PlayerJumped;
        GameplayEvents.RestartedGame += GameplayEvents_RestartedGame;
        GameplayEvents.LeftRamp += GameplayEvents_LeftRamp;
    }

    protected override void OnDestroy()
    {
        GameplayEvents.UpgradePurchased -= GameplayEvents_UpgradePurchased;
        GameplayEvents.PlayerJumped -= GameplayEvents_PlayerJumped;
        GameplayEvents.RestartedGame -= GameplayEvents_RestartedGame;
        GameplayEvents.LeftRamp -= GameplayEvents_LeftRamp;
    }

    void GameplayEvents_RestartedGame()
    {
        m_boostMulti = 0;
        ClearSpline();
    }

    void SetSplineLength()
    {
        // The start is pinned to the ramp position cached in Start, and the end z is the default
        // end scaled by the multiplier.
        m_spline.SetControlPoint(0, m_startPoint);
        var multiplier = GetMultiplier();
        var endPos = m_spline.GetControlPoint(3);
        endPos.z = MonoSingleton<BasicGameSettings>.Instance.m_defaultSplineEndPos*multiplier;
        m_spline.SetControlPoint(3, endPos);

        for (var i = 1; i < m_spline.ControlPointCount - 1; i++)
        {
            if (i == 1)
            {
                var p1 = m_point1;
                var p1x = p1.x;
                var dir = (m_spline.GetControlPoint(i) - m_spline.GetControlPoint(0)).normalized;
                // The first inner point rises by twice the multiplier, up to the apex cap.
                p1.y = m_point1.y * multiplier * 2f;
                // While the multiplier is at most 2 the clamp is 1, so z scales by the multiplier
                // (1.5 gives 1.5 times); above 2 this works out to 2, so z at most doubles.
                p1.z = p1.z * (multiplier / Mathf.Clamp(multiplier / 2, 1, 100));
                p1.x = p1x;
                if (p1.y > MonoSingleton<BasicGameSettings>.Instance.m_maxSplineApexHeight)
                {
                    p1.y = MonoSingleton<BasicGameSettings>.Instance.m_maxSplineApexHeight;
                }
                m_spline.SetControlPoint(i, p1);
            }
            else
            {
                // Later inner points start from their current value, not a cached original, and
                // are pulled to the new end z minus the z part of their direction to the end times
                // the multiplier.
                var p2 = m_spline.GetControlPoint(i);
                var p2x = p2.x;
                var dir = (m_spline.GetControlPoint(3) - m_spline.GetControlPoint(i)).normalized;
                p2.z = m_spline.GetControlPoint(3).z - (dir.z * multiplier);
                // Height uses the cached point 2 height scaled once by the multiplier, with the
                // same apex cap.
                p2.y = m_point2.y * multiplier;
                p2.x = p2x;
                if (p2.y > MonoSingleton<BasicGameSettings>.Instance.m_maxSplineApexHeight)
                {
                    p2.y = MonoSingleton<BasicGameSettings>.Instance.m_maxSplineApexHeight;
                }
                m_spline.SetControlPoint(i, p2);
            }
        }
    }

    private void GameplayEvents_LeftRamp()
    {
        SpawnRings();
        SpawnCoins();
    }

    /// <summary>
    /// The multiplier is 1 plus (ramp level + 1)/10 times (speed level + 1)/10 times (1 - penalty):
    /// ramp 4 and speed 9 give 1.5, and a 0.1 penalty gives 1.45.
    /// </summary>
    private float GetMultiplier()
    {
        float multiplier = 1f;

        float rampLevel = MonoSingleton<UpgradeManager>.Instance.GetUpgradeLevel(UpgradeManager.UpgradeType.RAMP) + 1;
        float speedLevel = MonoSingleton<UpgradeManager>.Instance.GetUpgradeLevel(UpgradeManager.UpgradeType.SPEED) + 1;

        var baseMulti = rampLevel / 10;
        var speedMulti = speedLevel / 10;

        multiplier += ((speedMulti * baseMulti) * (1 - m_boostMulti));

        // When penalties pass 1 the product turns negative, and this keeps the arc at its base
        // size.
        if (multiplier < 1)
        {
            multiplier = 1;
        }

        return multiplier;
    }

    void SpawnRings()
    {
        var unlockedTricks = MonoSingleton<TrickManager>.Instance.GetAllUnlockedTricksInGame();
        var startT = MonoSingleton<BasicGameSettings>.Instance.m_trickRingStartT;
        var endT = MonoSingleton<BasicGameSettings>.Instance.m_trickRingEndT;
        var distance = endT - startT;

        var apprxLength = m_spline.GetLengthApproximately(startT, endT);
        // The ring count is the approximate arc length between the two settings' t values divided
        // by the ring spacing, rounded up; a zero length gives no rings.
        var numRings = Mathf.CeilToInt(apprxLength / MonoSingleton<BasicGameSettings>.Instance.m_distanceBetweenRings);
        //split the distance between T1 - T2 by how many rings
        var iteratorShare = distance / numRings;
        var iterators = new float[numRings];

        var newPosx = 0;
        var maxRingX = Mathf.RoundToInt(s_maxSplineWidth - STEP_SIZE);
        // A single ring goes at t 0.6 on the centre line.
        if (numRings == 1)
        {
            iterators[0] = .6f;
            var splinepos = m_spline.GetPointInternal(iterators[0]);
            newPosx = 0;
            splinepos.x = newPosx;
            var go = Instantiate(m_trickRingPrefab, splinepos, Quaternion.identity);
            var trickRing = go.GetComponent<TrickRing>();
            trickRing.Init(unlockedTricks[m_nextTrick], splinepos);
            m_spawnedRings.Add(go);
            if (m_nextTrick < (unlockedTricks.Count - 1))
            {
                m_nextTrick++;
            }
            else
            {
                m_nextTrick = 0;
            }
        }
        else
        {
            float prevIt = endT;
            // Only numRings - 1 rings are placed, stepping back from endT: with startT 0.3, endT
            // 0.9 and 4 rings they sit at t 0.75, 0.6 and 0.45.
            for (var i = 0; i < numRings - 1; i++)
            {
                iterators[i] = prevIt - (distance / numRings);
                var point = m_spline.GetPoint(iterators[i]);
                newPosx = UnityEngine.Random.Range(-maxRingX, maxRingX + 1);
                // Both operands are ints, so the division truncates toward zero: 13 becomes 10 and
                // -7 becomes -5, giving x values from -15 to 15 in steps of 5.
                int biggestMult = Mathf.FloorToInt(newPosx / STEP_SIZE );
                int finalPos    = biggestMult * STEP_SIZE;
                point.x = finalPos;

                // The ring lowest on the arc, which the player reaches first, is always centred at
                // x 0.
                if (i == (numRings - 2)) //next should be the last ring
                {
                    point.x = 0; //we want to line it up with the player in middle of ramp
                }

                var go = Instantiate(m_trickRingPrefab, point, Quaternion.identity);
                var trickRing = go.GetComponent<TrickRing>();
                // Tricks are handed out in turn from the unlocked list, and the turn carries over
                // between jumps because m_nextTrick is never reset.
                trickRing.Init(unlockedTricks[m_nextTrick], point);
                m_spawnedRings.Add(go);
                prevIt = iterators[i];
                if (m_nextTrick < (unlockedTricks.Count - 1))
                {
                    m_nextTrick++;
                }
                else
                {
                    m_nextTrick = 0;
                }
            }
            
        }
    }

    void SpawnCoins()
    {
        
        // One coin group per 100 units of arc between t 0.2 and 0.8, rounded up; the loop below
        // places one fewer group, so a single group gives no coins.
        int numCoinGroups = Mathf.CeilToInt(m_spline.GetLengthApproximately(.2f, .8f) / 100 );
        float[] iterations = new float[numCoinGroups];
        float endIter = .8f;
        for (int i = 0; i < numCoinGroups - 1; i++)
        {
            if (endIter > .2f)
            {
                // Example with 3 groups and 5 coins per row: the first row starts at t 0.6 and
                // runs to 0.68, the next start falls to 0.5, the second row starts at 0.3, and the
                // loop then ends.
                iterations[i] = endIter - (.6f / numCoinGroups);
                int sz = Mathf.RoundToInt(s_maxSplineWidth - STEP_SIZE);
                var numCoins = MonoSingleton<BasicGameSettings>.Instance.m_numCoinsInRow;
                var it = iterations[i];
                var newPosx = UnityEngine.Random.Range(-sz, sz +1);
                for (int j = 0; j < numCoins; j++)
                {
                    InstantiateCoins(it, newPosx);
                    it += (.02f); //we want the coins to spawn 2 seconds behind the player - this is just their percentages if they were to travel the full ramp
                }

                // The next row starts below this row's start by the t span of one row, so rows
                // never overlap.
                endIter = iterations[i] - (.02f * numCoins);
            }
            else
            {
                return;
            }
        }
    }

    void InstantiateCoins(float t, float xPos)
    {
        // we need to spawn the coins in the correct space
        // so lets just take the point on the curve
        var pointOnCurve = m_spline.GetPoint(t);
        // Here the division is in floats, so negative values floor away from zero: -7 becomes -10,
        // while the ring code would give -5.
        int biggestMult = Mathf.FloorToInt(xPos / STEP_SIZE);
        int finalPos    = biggestMult * STEP_SIZE;
        pointOnCurve.x  = finalPos;
        var coinInstance = Instantiate(m_coinPrefab, pointOnCurve, Quaternion.identity);
        m_spawnedCoins.Add(coinInstance);
    }

    private void GameplayEvents_UpgradePurchased(UpgradeManager.UpgradeType type)
    {
        //if upgrade is in ramp, speed or player start, then update it
        if (type == UpgradeManager.UpgradeType.RAMP || type == UpgradeManager.UpgradeType.SPEED || type == UpgradeManager.UpgradeType.PLAYERSTART)
        {
            SetSplineLength();
        }
    }

    private void GameplayEvents_PlayerJumped(BoostLine.Quality type)
    {
        float boostMulti = 0f;
        // PERFECT adds nothing, so only OKAY and GOOD jumps shorten the arc, and the penalties add
        // up over a run.
        switch (type)
        {
            case BoostLine.Quality.OKAY:
                boostMulti = OKAY_MULTI;
                break;
            case BoostLine.Quality.GOOD:
                boostMulti = GOOD_MULTI;
                break;
            case BoostLine.Quality.PERFECT:
                boostMulti = PERFECT_MULTI;
                break;
        }

        m_boostMulti += boostMulti;

        // Reshaping after the jump changes the arc that the rings and coins follow once the player
        // leaves the ramp.
        SetSplineLength();
    }

    private void ClearSpline()
    {
        // Removes every spawned coin and ring so that a restart begins with an empty arc.
        if (m_spawnedCoins.Count > 0)
        {
            foreach (var coin in m_spawnedCoins)
            {
                Destroy(coin);
            }

            m_spawnedCoins.Clear();
        }

        if (m_spawnedRings.Count > 0)
        {
            foreach (var ring in m_spawnedRings)
            {
                Destroy(ring);
            }

            m_spawnedRings.Clear();
        }
    }
}
