/*
 * Chooses and sizes the launch ramp from the RAMP upgrade level, and places three speed boosters
 * between the player and the ramp. The ramp prefab changes at levels 5 and 25. Between those
 * changes, the same prefab is rescaled on each purchase. ChunkManager calls PositionStartObjects
 * after it moves the player, so the boosters always span the current run-up.
 */
using KWCore.Utils;
using System.Collections.Generic;
using UnityEngine;

public class PreRampGenerationManager : MonoSingleton<PreRampGenerationManager>
{
    private const float BOOSTER_Y_OFFSET = 0.05f;
    [SerializeField]
    private Transform m_rampTransform;

    [SerializeField]
    private GameObject m_boosterPrefabs;

    [SerializeField]
    private List<GameObject> m_rampPrefabs = new List<GameObject>();

    private GameObject m_activeRamp;

    private int m_currentRampLevel;

    private GameObject m_player;

    private int m_activeRampNum;

    private List<GameObject> m_activeBoosters = new List<GameObject>();

    /// <summary>
    /// Levels at which the ramp switches from prefab 0 to 1 and from 1 to 2.
    /// </summary>
    private const int RAMP_1_LEVEL = 5;
    private const int RAMP_2_LEVEL = 25;

    protected override void Init()
    {
        m_player = FindObjectOfType<PlayerCharacter>().gameObject;
        GameplayEvents.UpgradePurchased += GameplayEvents_UpgradePurchased;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.UpgradePurchased -= GameplayEvents_UpgradePurchased;
    }

    private void Start()
    {
        m_currentRampLevel = MonoSingleton<UpgradeManager>.Instance.GetUpgradeLevel(UpgradeManager.UpgradeType.RAMP);
        // -1 matches no prefab index, so the first SpawnNextRamp call always instantiates one.
        m_activeRampNum = -1;
        if (m_currentRampLevel >= RAMP_2_LEVEL)
        {
            SpawnNextRamp(2);
        } else if (m_currentRampLevel >= RAMP_1_LEVEL)
        {
            SpawnNextRamp(1);
        } else
        {
            SpawnNextRamp(0);
        }
    }

    public void PositionStartObjects()
    {
        var playerPos = m_player.transform.position;
        var rampPos = m_rampTransform.position;
        // The boosters sit at one quarter, one half and three quarters of this distance back from
        // the ramp: with the ramp at z 100 and the player at z 60 on the same line, they land at z
        // 90, 80 and 70.
        float distance = Vector3.Distance(rampPos, playerPos);
        float halfDistance = distance / 2;
        var quarterDistance = distance / 4f;
        var thirdDistance = distance / 3f;
        //want 3 boosters
        // 1. 3/4 - r_rtP
        // 2. 1/2 - r_rtP
        // 3. 1/4 - r_rtP
        Vector3[] boosters = new Vector3[3] {
            new Vector3(rampPos.x, BOOSTER_Y_OFFSET, rampPos.z - quarterDistance),
            new Vector3 (rampPos.x, BOOSTER_Y_OFFSET, rampPos.z - halfDistance),
            new Vector3(rampPos.x, BOOSTER_Y_OFFSET, rampPos.z - (halfDistance + quarterDistance))
        };

        // Boosters are created only once and afterwards just moved, so they are never duplicated
        // when the start point changes.
        if (m_activeBoosters.Count == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                var booster = Instantiate(m_boosterPrefabs, boosters[i], Quaternion.identity);
                m_activeBoosters.Add(booster);
            }
        } else
        {
            for (int i = 0; i < m_activeBoosters.Count; i++)
            {
                m_activeBoosters[i].transform.position = boosters[i];
            }
        }
    }

    private void RampUpgrade()
    {

    }

    public Vector3 GetRampPostion()
    {
        return m_rampTransform.position;
    }

    void GameplayEvents_UpgradePurchased(UpgradeManager.UpgradeType type)
    {
        if (type == UpgradeManager.UpgradeType.RAMP)
        {
            UpgradeRamp();
        }
    }

    public void UpgradeRamp()
    {
        // The level is counted locally from the value read in Start, one step per RAMP purchase.
        m_currentRampLevel++;
        if(m_currentRampLevel >= RAMP_2_LEVEL)
        {
            SpawnNextRamp(2);
        } else if (m_currentRampLevel >= RAMP_1_LEVEL)
        {
            SpawnNextRamp(1);
        } else
        {
            SpawnNextRamp(0);
        }
    }

    void SpawnNextRamp(int rampNum)
    {
        // The prefab is replaced only when the tier changes; within a tier only the scale below is
        // updated.
        if (m_activeRampNum != rampNum)
        {
            
            if (m_activeRamp)
            {
                Destroy(m_activeRamp);
            }
            m_activeRampNum = rampNum;
            m_activeRamp = Instantiate(m_rampPrefabs[rampNum], m_rampTransform.position, Quaternion.identity, m_rampTransform);
        }

        if (m_activeRamp)
        {
            var scaleMultiplier = GetScaleRamp(rampNum);
            Vector3 rampScale = Vector3.one * scaleMultiplier;
            // The scale is applied to the first child of the ramp prefab, not to its root.
            m_activeRamp.transform.GetChild(0).localScale = rampScale;
        }
    }

    /// <summary>
    /// Scale rises linearly with the absolute ramp level: tier 0 goes from 5 at level 0 to 8 at
    /// level 4, tier 1 gives about 8.53 at level 5 and 10.53 at level 24, and tier 2 gives about
    /// 12.63 at level 25.
    /// </summary>
    float GetScaleRamp(int rampNum)
    {
        float start = 0f;
        float end = 0f;
        float currentLevel = 0;
        float stepSize = 0;
        float stepAmount = 0;
        switch (rampNum)
        {
            case 0:
                start = 5f;
                end = 8f;
                stepSize = end - start;
                stepAmount = stepSize / 4;
                return start + stepAmount * m_currentRampLevel;
            case 1:
                start = 8f;
                end = 10f;
                stepSize = end - start;
                stepAmount = stepSize / 19;
                return start + stepAmount * m_currentRampLevel;
            case 2:
                start = 10f;
                end = 12f;
                stepSize = end - start;
                stepAmount = stepSize / 19;
                return start + stepAmount * m_currentRampLevel;
        }
        // Any other tier number falls back to a scale of 1.
        return 1.0f;
    }
}
