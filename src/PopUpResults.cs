/*
 * Shows the end-of-run results popup, reusing the earnings collect-and-close flow. Configure adds
 * trick and pickup bonuses to the run amount and hides the tip and best-distance panels. It then
 * runs the base setup, which uses the game-over text, and shows the total as a plain number. If a
 * trick was unlocked, its icon replaces the coin model. The popup leaves time running, and closing
 * it also sends a restart event.
 */
using KWCore;
using KWCore.UI;
using KWGameplay;
using KWCore.Utils;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopUpResults: PopUpEarnings
{
    private const string ANIM_RESULTSPOPUPLOOP = "ResultsPopupLoop";
    private const string ANIM_NEWBESTPOPUP = "NewBestPopup";
    private const string ANIM_GOLDJPDOUBLE = "GoldJPDouble";

    private const float DOUBLE_COIN_ANIM_DELAY = 0.5f;

    //prefab name resource address
    public const string PREFAB_NAME = "Prefabs/Popups/PopupResults";

    [SerializeField]
    private const string PRE_JUMP_TIP = "PopupEarnings.PreJumpTip";
    [SerializeField]
    private const string JUMP_TIP = "PopupEarnings.JumpTip";

    [Header("Tips")]
    [SerializeField]
    private Text m_tip;

    [Header("Best Distance")]
    [SerializeField]
    private GameObject m_bestDistance = null;

    [Header("3D Models")]
    [SerializeField]
    private GameObject m_coinObject = null;

    [SerializeField]
    private UIAnimator m_myAnim;

    [Header("Golden Jetpack")] 
    [SerializeField]
    private GameObject m_myGoldenJetpackBonus = null;

    /// <summary>
    /// Time keeps running, and s_showing stays false, so Showing() is false while this popup is
    /// open.
    /// </summary>
    protected override void StopTime()
    {
        //does nothing
    }

	#region Configuration
	public override void Configure(int amountToGive)
    {
        GameplayEvents.SendResultsOpened();

        //clamp amountToGive
        amountToGive = Mathf.Clamp(amountToGive, 0, int.MaxValue);

        //external bonuses
        amountToGive += MonoSingleton<TrickManager>.Instance.GetTricksDone() * MonoSingleton<BasicGameSettings>.Instance.m_trickCoinReward;
        // Example: a raw 100, 3 tricks at a trick reward of 10, and 5 collected coins give 100 +
        // 30 + 5 = 135. A negative raw value is clamped to 0 first.
        amountToGive += MonoSingleton<TrickManager>.Instance.GetCoinsCollected();

        //reset stuff
        this.m_tip.gameObject.SetActive(false);
        this.m_bestDistance.SetActive(false);

        //configure through base
        base.Configure(amountToGive);

        //set amount
        this.m_amountText.text = amountToGive.ToString();

        string clientID = ChestManager.Instance.GetClientIDOfTrick();
        // With no unlocked trick, the method hides the trick model and returns early, so the coin
        // and spotlight keep their current state.
        if(string.IsNullOrEmpty(clientID))
        {
            this.m_coinObject.SetActive(false);
            return;
        }
        else
        {
            m_coinObject.SetActive(true);
        }

        // Every child sprite gets the same trick icon.
        SpriteRenderer[] renderers = m_coinObject.GetComponentsInChildren<SpriteRenderer>();
        TrickInventoryItem trickInventoryItem = TrickManager.Instance.GetTrickItem(clientID);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sprite = trickInventoryItem.animIcon;
        }

        // The coin and spotlight are hidden only when a trick model takes their place.
        m_coin.SetActive(false);
        m_spotLight.SetActive(false);
    }

    protected override EarningsType GetPopUpType()
    {
        return EarningsType.GAME_OVER;
    }

    protected override void ConfigVisual()
    {      

        //set game over visuals:
        this.GameOverEarningsVisuals();
        this.CommonVisuals();
            
    }
    #endregion

    public void ShowBestDistance( float distance )
    {
        // The animation plays only when the distance manager reports a new record.
        bool isNew = DistanceManager.Instance.TrySetNewBestDistance(distance);
        if(isNew)
        {
            m_myAnim.PlayAnimation(ANIM_NEWBESTPOPUP);
        }
    }

    #region Close
    public override void CommonClose()
    {
        // The base close restores time and closes the popup before the restart event is sent.
        base.CommonClose();
        GameplayEvents.SendRestartGameEvent();
		PlayerPrefs.Save();
    }

    #endregion

    public void DisplayCollectButton()
    {
        StartCoroutine(DisplayCollectButtonOnDelay());
    }

    /// <summary>
    /// The button is activated at once, then the coroutine waits one frame and ends.
    /// </summary>
    private IEnumerator DisplayCollectButtonOnDelay()
    {
        this.m_collectButton.gameObject.SetActive(true);
        yield return null;
    }

    private void GameOverEarningsVisuals()
    {
        string clientID = ChestManager.Instance.GetClientIDOfTrick();
        //set proper text
        if (this.m_description)
        {
            // The description follows the same trick ID check that Configure uses for the model.
            if(!string.IsNullOrEmpty(clientID))
            {
                this.m_description.text = "Trick Unlocked";
            }
            else
            {
                this.m_description.text = "Coins Gained";
            }
        }
    }
}
