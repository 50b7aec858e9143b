/*
 * Decides at the end of a run whether to drop a reward chest, then animates it falling to the
 * landing spot, opens it and, after a delay, shows the results popup. A counter of rounds, raised
 * on each RestartedGame, must reach the threshold in BasicGameSettings, and TrickManager must
 * supply a next trick item for a chest to spawn. The current chest, trick id and coin reward are
 * stored at spawn time and read by the results step and by other callers.
 */
using UnityEngine;
using System;
using DradaVia.Utils;
using System.Collections;
using UI;
using DradaVia.UI;

public class ChestManager : MonoSingleton<ChestManager>
{
    private const float GAME_OVER_DELAY = 2f;

    /// <summary>
    /// The default constructor leaves item null, which TrySpawnChest treats as no trick to unlock.
    /// </summary>
    public class ChestConfig {
        public bool isRare;
        public int coinReward;
        public TrickInventoryItem item;

        public ChestConfig(TrickInventoryItem item, bool rare, int coin) {
            this.item = item;
            this.isRare = rare;
            this.coinReward = coin;
        }
        public ChestConfig() {}
    }

    [SerializeField] private Chest m_normalChest;
    [SerializeField] private Chest m_rareChest;

    [Header("Chest Spawn Config")]
    [SerializeField] private float m_chestClampX;
    [SerializeField] private float m_chestSpawnY;
    [SerializeField] private float m_chestOffsetZ;
    [SerializeField] private float m_chestDropDownTime;
    [SerializeField] private AnimationCurve m_dropCurve;

    private Chest m_currentChest;
    private string m_clientIDOfTrick;
    private int m_chestCoinReward; 
    private int m_roundsSinceLastChest = 0;

    protected override void Init()
    {
    }

	private void Awake()
	{
        GameplayEvents.RestartedGame += GameplayEvents_RestartedGame;
	}


    private void GameplayEvents_RestartedGame()
    {
        // Any chest left from the previous round is destroyed, and its trick id is cleared.
        m_roundsSinceLastChest++;
        if (m_currentChest)
        {
            Destroy(m_currentChest.gameObject);
        }
        m_clientIDOfTrick = string.Empty;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.RestartedGame -= GameplayEvents_RestartedGame;
    }

    public void TrySpawnChest(Vector3 pos)
    {
        int roundsNeededToSpawnChest = BasicGameSettings.Instance.m_roundsBetweenNextChest;
        ChestConfig config = new ChestConfig();

        // Passed by ref so TrickManager can fill in the item, rarity and reward for this distance.
        TrickManager.Instance.GetNextTrickUnlock(pos.z, ref config);

        // After a spawn the counter becomes -1, so the next restart brings it to 0: with a
        // threshold of 3, rounds at 0, 1 and 2 fail, and a chest can appear again on the fourth
        // round.
        if (m_roundsSinceLastChest >= roundsNeededToSpawnChest && config.item != null)
        {
            // Kept so OnGameOver can add the reward to the score.
            m_chestCoinReward = config.coinReward;
            Chest.ChestType chestType = config.isRare ? Chest.ChestType.RARE : Chest.ChestType.NORMAL;
            SpawnChest(chestType, pos, config.item.clientID, config.coinReward);
            m_roundsSinceLastChest = -1;
        }
    }

    private void SpawnChest(Chest.ChestType type, Vector3 position, string clientID, int coins)
    {
        // Any type other than NORMAL takes the rare prefab.
        m_currentChest = Instantiate(type == Chest.ChestType.NORMAL ? m_normalChest : m_rareChest);
        position.z += m_chestOffsetZ;
        Vector3 pos = position;

        // The chest starts at m_chestSpawnY above the pushed-forward spot, and the drop ends at
        // the same x and z with m_chestClampX as its height.
        pos.y = m_chestSpawnY;

        m_clientIDOfTrick = clientID;
        m_currentChest.transform.position = pos;
        m_currentChest.ConfigTrickToUnlock(clientID, coins);
        position.y = m_chestClampX;
        // OpenCurrentChest runs as the completion callback once the drop reaches its target.
        StartCoroutine(MoveTo(m_currentChest.transform, pos, position, m_chestDropDownTime, m_dropCurve, OpenCurrentChest, true));
    }

    private IEnumerator MoveTo(Transform movingTransform, Vector3 origin, Vector3 target, float duration, AnimationCurve curve, Action callBack = null, bool clamp = true)
    {
        float journey = 0f;
        // The loop repeats while journey <= duration. With duration 0 and clamping on, the first
        // pass clamps journey / 0 to 1 and the loop exits, so the chest still lands and the
        // callback runs.
        while (journey <= duration)
        {
            journey += Time.deltaTime;
            float percent = clamp ? Mathf.Clamp01(journey / duration) : journey / duration;
            if (curve != null)
            {
                // Vector3.Lerp clamps its factor to 0..1, so a curve that overshoots is capped at
                // the target only when clamp is true.
                movingTransform.position = clamp ? Vector3.Lerp(origin, target, curve.Evaluate(percent)) : Vector3.LerpUnclamped(origin, target, curve.Evaluate(percent));
            }
            else
            {
                movingTransform.position = clamp ? Vector3.Lerp(origin, target, percent) : Vector3.LerpUnclamped(origin, target, percent);
            }
            yield return null;
        }

        // Snapped to the exact target, because the last sampled step can fall short of it.
        movingTransform.position = target;
        if (callBack != null)
            callBack();
    }

    public bool ChestActive()
    {
        return m_currentChest != null;
    }

    public Chest.ChestType GetCurrentChestType()
    {
        if (m_currentChest)
        {
            return m_currentChest.GetChestType();
        }

        return Chest.ChestType.NONE;
    }

    public void OpenCurrentChest()
    {
        if (m_currentChest)
        {
            m_currentChest.OpenChest(ChestOpen);
        }
    }

    private void ChestOpen()
    {
        StartCoroutine(GameOverDelay());
    }

    IEnumerator GameOverDelay()
    {
        yield return new WaitForSeconds(GAME_OVER_DELAY);
        OnGameOver();
    }
    
    private void OnGameOver()
    {
        // Score is distance plus chest reward: 120 m and a 50-coin chest give 170, while
        // ShowBestDistance gets the raw 120.
        DistanceMarker distanceMarker = DistanceManager.Instance.GetDistanceMarker();
        int score = distanceMarker.GetDistance();
        score += m_chestCoinReward;

        PopUpResults popup = PopUpBase.ShowPopup<PopUpResults>(PopUpResults.PREFAB_NAME);
        popup.Configure(score);
        popup.DisplayCollectButton();
        popup.ShowBestDistance(distanceMarker.GetDistance());
    }

    public string GetClientIDOfTrick()
    {
        return m_clientIDOfTrick;
    }
}
