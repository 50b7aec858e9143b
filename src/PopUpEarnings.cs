/*
 * Shows an earned coin amount in a popup and pays it out when the player collects. Configure
 * stores the amount, fills in the text and then freezes game time. OnCollectPressed adds the
 * amount to the bank and calls CommonClose. CommonClose records a timestamp, restores time, clears
 * the shared showing flag and closes the popup. Subclasses override the type, visual and time-stop
 * hooks to reuse this flow for other screens.
 */
using KWCore;
using KWCore.Utils;
using KWCore.UI;
using KWGameplay;
using UnityEngine;
using UnityEngine.UI;

public class PopUpEarnings : PopUpBase
{

	#region Fields

	private static bool s_quadButtonOffered = false;

	//animations
	private const string ANIM_WHILEYOUWHEREAWAY_LOOP = "WhileYouWhereAway-Loop";
	private const string ANIM_WHILEYOUWHEREAWAY_INTRO = "WhileYouWhereAway-Intro";

	private const string ANIM_GOLDJPDOUBLE = "GoldJPDouble";
	private const string GOLD_JETPACK_1 = "jetpackjump_gold_jetpack_1";
	private const string GOLD_JETPACK_2 = "jetpackjump_gold_jetpack_2";

	//prefab name resource address
	public const string PREFAB_NAME = "Prefabs/Popups/PopupEarnings";

	public const string WHILE_AWAY_COLLECTED = "while_away_collected";

	public enum EarningsType
	{
		OFFLINE, GAME_OVER
	}

	public enum RewardAdType
	{
		COLLECT,
		DOUBLE,
		QUAD
	}

	public enum ToolTipType
	{
		PRE_JUMP,
		JUMP
	}

	public const int DOUBLE = 2;
	public const int TRIPLE = 3;

	[SerializeField]
	private const string REWARD_AD_GAME_OVER_DOUBLE = "double_game_over";
	[SerializeField]
	private const string REWARD_AD_GAME_OVER_TRIPLE = "triple_game_over";
	[SerializeField]
	private const string REWARD_AD_WHILE_AWAY_DOUBLE = "double_while_away";
	[SerializeField]
	private const string REWARD_AD_WHILE_AWAY_TRIPLE = "triple_while_away";

	/// <summary>
	/// Shared by all instances. It is set only when time is frozen and cleared in CommonClose, so
	/// Showing() reports whether a popup that paused the game is still open.
	/// </summary>
	private static bool s_showing = false;

	//values
	[SerializeField]
	protected Text m_amountText = null;
	[SerializeField]
	protected Text m_description = null;
	[SerializeField]
	protected GameObject m_coin = null;
	[SerializeField]
	protected GameObject m_spotLight = null;

	[Header("Buttons")]
	[SerializeField]
	protected Button m_collectButton = null;

	//other
	protected EarningsType m_popUpType;
	private RewardAdType m_adType;

	private int m_amountToGive;
	private bool m_rewardAdReady;

	protected int m_tempCoinAmount;

	#endregion Fields

	public static bool Showing()
	{
		return s_showing;
	}

	public virtual void Configure(int amountToGive)
	{
		this.m_popUpType = this.GetPopUpType();

		this.m_amountToGive = amountToGive;

		// This must follow the assignment above because CommonVisuals prints m_amountToGive.
		this.ConfigVisual();
		this.StopTime();
	}

	protected virtual void StopTime()
	{
		s_showing = true;
		// A time scale of 0 halts scaled-time gameplay and animation until CommonClose sets it
		// back to 1.
		Time.timeScale = 0;
	}

	protected virtual EarningsType GetPopUpType()
	{
		return EarningsType.OFFLINE;
	}

	#region Visuals
	protected virtual void ConfigVisual()
	{

		this.OfflineEarningsVisuals();
		this.CommonVisuals();

	}

	private void OfflineEarningsVisuals()
	{
		if (m_description)
		{
			m_description.text = "Offline Earnings";
		}

	}

	protected void CommonVisuals()
	{
		// An amount of 250 is shown as "$250".
		m_amountText.text = "$" + m_amountToGive;
	}
	#endregion
	#region Close
	private void NoConnectionClosed()
	{

	}

	/// <summary>
	/// Gives the money and closes the popup
	/// </summary>
	public void OnCollectPressed()
	{
		// The money is added before closing, so the bank already holds it when the popup goes
		// away.
		GiveMoney(m_amountToGive);

		CommonClose();
	}

	protected virtual void TryShowAd()
	{
	}

	private void GiveMoney(int amount)
	{
		MonoSingleton<SimpleBank>.Instance.AddMoney(amount);
	}

	public virtual void CommonClose()
	{
		// Saved right away so the time the session finished is kept even if the app stops soon
		// after.
		PlayerPrefs.SetFloat("stats_session_finished_time_stamp", TimeUtils.GetEpochTimeMills());
		PlayerPrefs.Save();
		Time.timeScale = 1;
		s_showing = false;
		MonoSingleton<UpgradeManager>.Instance.ResetTimeBank();
        // Close runs last, after time, the flag and the time bank have all been reset.
        Close();
	}
	#endregion

    private void Update()
    {

    }

    protected virtual void SetAmountToGive(int newAmount)
	{
		m_amountToGive = newAmount;
	}
}
