/*
 * Keeps the distance records for runs. On each game start it creates a marker that follows the
 * player. If a best distance is stored, it also places a world marker that many units past the
 * ramp. Best distances are stored in PlayerPrefs under "best_distance", rounded to one decimal
 * place.
 */
using UnityEngine;
using KWCore.Utils;
using TMPro;

public class DistanceManager : MonoSingleton<DistanceManager>
{
    private const int NUMBER_OF_DECIMAL_PLACES = 1;

    [SerializeField]
    PlayerCharacter m_player;

    [SerializeField]
    GameObject m_bestDistanceWorldMarker;

    [SerializeField]
    DistanceMarker m_marker;

    DistanceMarker m_markerObj;

    GameObject m_bestDistanceMarker;


    protected override void Init()
    {
    }

    void Awake()
    {
        GameplayEvents.GameStarted   += GameplayEvents_GameStarted;
    }

    void GameplayEvents_GameStarted()
    {
        SpawnMarker();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameplayEvents.GameStarted -= GameplayEvents_GameStarted;
    }

    void SpawnMarker()
    {
        // A new follow marker is created on every game start at the player's position, and
        // SwapTarget can later point it at another transform.
        m_markerObj = Instantiate(m_marker, m_player.transform.position, Quaternion.identity);
        m_markerObj.SetPlayer(m_player.transform);

        var bestDistance = GetBestDistance();

        // With no stored best the value is 0, so no best marker is shown before the first saved
        // run.
        if (bestDistance > 0)
        {
            //spawn best marker
            if(m_bestDistanceMarker)
                Destroy(m_bestDistanceMarker);

            m_bestDistanceMarker = Instantiate(m_bestDistanceWorldMarker);
            var markerPos = m_markerObj.transform.position;
            markerPos.y = .09f;
            // Distances count from the ramp's z, so a best of 120 puts the marker 120 units past
            // the ramp, slightly above the ground.
            markerPos.z = MonoSingleton<PreRampGenerationManager>.Instance.GetRampPostion().z + GetBestDistance();
            m_bestDistanceMarker.transform.position = markerPos;
        }
    }

    public float GetBestDistance()
    {
        return PlayerPrefs.GetFloat(BucketGameplay.BEST_DISTANCE, 0f);
    }

    /// <summary>
    /// Rounds to the given number of decimal places: 12.36 with 1 digit gives Mathf.Round(123.6) /
    /// 10 = 12.4.
    /// </summary>
    float Round(float value, int digits)
    {
        float mult = Mathf.Pow(10.0f, digits);

        return Mathf.Round(value * mult) / mult;
    }

    public DistanceMarker GetDistanceMarker()
    {
        return m_markerObj;
    }

    public void SwapTarget(Transform newTarget)
    {
        m_markerObj.SetPlayer(newTarget);
    }

    public bool TrySetNewBestDistance(float distance)
    {
        bool newBest = false;

        distance       = Round(distance, NUMBER_OF_DECIMAL_PLACES);

        float oldBestDistance = GetBestDistance();

        // Only a strictly greater rounded value is saved, so tying the record returns false; the
        // world marker moves only on the next game start.
        newBest = distance > oldBestDistance;

        if (newBest)
        {
            PlayerPrefs.SetFloat(BucketGameplay.BEST_DISTANCE, distance);

        }
        return newBest;
    }
}
