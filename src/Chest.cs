/*
 * Plays a chest's landing and opening animations in sequence, then unlocks the trick set by
 * ConfigTrickToUnlock and calls back the caller. ConfigTrickToUnlock has to run before OpenChest,
 * because it stores the trick id that the unlock step reads and it places the trick coin under the
 * head transform.
 */
using DradaVia.UI;
using System;
using System.Collections;
using UnityEngine;

public class Chest : MonoBehaviour
{
    private const string ANIM_CHEST_OPEN = "Chest_Open";
    private const string ANIM_CHEST_OPEN_COINS = "Chest_OPen_Coins";
    private const string ANIM_HEADROTATE = "Headrotate";
    private const string ANIM_DEFAULT = "Default";
    private const string ANIM_CHEST_LAND = "Chest_Land";
    private const string CHEST_REWARD = "chest_reward";
    private const float CHEST_OPEN_SFX_DELAY = 1f;

    public enum ChestType
    {
        NORMAL,
        RARE,
        NONE
    }

    [SerializeField] private UIAnimator m_anim;
    [SerializeField] private ChestType m_chestType;
    [SerializeField] private Transform m_headParent;
    [SerializeField] private GameObject m_trickCoinBase;
    [SerializeField] private GameObject m_landVFX;
    [SerializeField] private GameObject m_glowVFX;

    private GameObject m_trickCoin;
    private string m_clientIDOfChest;
    private int m_coinsToGive;
    private Action m_openedCallback;

    /// <summary>
    /// finishedCallback must be non-null, since HandleChestOpened invokes it without a check. It is
    /// stored before the landing animation starts, so it is in place when the chain reaches
    /// HandleChestOpened.
    /// </summary>
    public void OpenChest(Action finishedCallback)
    {
        StartCoroutine(SFXAfterDelay());
        m_openedCallback = finishedCallback;
        m_anim.PlayAnimation(ANIM_CHEST_LAND, HandleChestLand);
    }

    private void HandleChestLand()
    {
        if (m_landVFX)
            m_landVFX.SetActive(true);
        // Opening only starts once landing has finished, because it is chained through the landing
        // animation's completion callback.
        m_anim.PlayAnimation(ANIM_CHEST_OPEN, HandleChestOpened);
    }

    IEnumerator SFXAfterDelay()
    {
        yield return new WaitForSeconds(CHEST_OPEN_SFX_DELAY);
    }

    public void ConfigTrickToUnlock(string clientID, int coinReward)
    {
        m_clientIDOfChest = clientID;
        m_coinsToGive = coinReward;

        TrickInventoryItem item = TrickManager.Instance.GetTrickItem(clientID);
        // When TrickManager returns no item, no coin is spawned, but the id and the reward are
        // still stored.
        if (item)
        {
            m_trickCoin = Instantiate(m_trickCoinBase, m_headParent);
            SpriteRenderer[] spriteRenderers = m_trickCoin.GetComponentsInChildren<SpriteRenderer>();
            // Every sprite renderer under the coin gets the same icon.
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                spriteRenderers[i].sprite = item.animIcon;
            }
        }
    }

    public ChestType GetChestType()
    {
        return m_chestType;
    }

    private void HandleChestOpened()
    {
        // A null or empty id skips the unlock, but the callback still runs.
        if (!string.IsNullOrEmpty(m_clientIDOfChest))
        {
            TrickManager.Instance.UnlockTrick(m_clientIDOfChest);
        }

        m_openedCallback.Invoke();
    }

    public void AnimEventGlowVFX()
    {
        if (m_glowVFX)
            m_glowVFX.SetActive(true);
    }
}
