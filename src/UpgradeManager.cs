/*
 * Stores upgrade levels, and from them and the BasicGameSettings values works out costs, bike
 * speed and offline earnings. Levels are PlayerPrefs ints keyed by the enum name. A purchase
 * charges SimpleBank, raises the stored level and sends UpgradePurchased. Offline earnings come
 * from a time bank kept in milliseconds: pausing stamps the time, and resuming adds the elapsed
 * span to the bank, may show an earnings popup, then clears both. Session time is also added up
 * across pauses.
 */
using UnityEngine;
using KWCore;
using KWCore.Utils;
using KWCore.UI;
using KWGameplay;

public class UpgradeManager : MonoSingleton<UpgradeManager>
{
	public const int BASE_LEVEL = 0;

	private const string UPGRADE_PURCHASED = "upgrade_purcahsed";

	/// <summary>
	/// Set when the instance is created and reset on every resume, so session time counts from the
	/// last unpause.
	/// </summary>
	private long m_sessionStartTime = TimeUtils.GetEpochTimeMills();

	public enum UpgradeType
	{
		SPEED,
		RAMP,
		OFFLINE,
		PLAYERSTART
	}

	protected override void Init()
	{
		
	}

	/// <summary>
	/// A missing key reads as 0. Only RAMP and SPEED are clamped to their configured maximum, so a
	/// stored 7 with a ramp max of 5 reports 5; OFFLINE and PLAYERSTART return the raw stored
	/// value.
	/// </summary>
	public int GetUpgradeLevel(UpgradeType type)
	{
		int currentLevel = BASE_LEVEL;

		string upgradeName = type.ToString();

		currentLevel = PlayerPrefs.GetInt(upgradeName);

		int maxLevel = 0;

		switch(type)
		{
			case UpgradeType.RAMP:
				maxLevel = LevelMaxRamp();
				currentLevel = Mathf.Clamp(currentLevel, 0, maxLevel);
				break;
			case UpgradeType.SPEED:
				maxLevel = LevelMaxSpeed();
				currentLevel = Mathf.Clamp(currentLevel, 0, maxLevel);
				break;
		}
		return currentLevel;
	}

	public int LevelMaxRamp()
	{
		return MonoSingleton<BasicGameSettings>.Instance.maxRampLevel;
	}

	public int LevelMaxSpeed()
	{
		return MonoSingleton<BasicGameSettings>.Instance.maxSpeedLevel;
	}

	public bool CanAffordNextLevel(UpgradeType type)
	{
		int cost = GetCostForNextUpgrade(type);

		return MonoSingleton<SimpleBank>.Instance.CanAfford(cost);
	}

	/// <summary>
	/// Charges the cost of the next level unless free is set. It then increments the raw stored
	/// level, which is not clamped here, saves it and notifies listeners.
	/// </summary>
	public void HandlePurchaseUpgrade(UpgradeType type, bool free = false)
	{
		int currentLevel = 0;
		string upgradeName = type.ToString();


		if (!free)
		{
			MonoSingleton<SimpleBank>.Instance.Purchase(GetCostForNextUpgrade(type));
		}
		currentLevel = PlayerPrefs.GetInt(upgradeName);
		currentLevel++;
		PlayerPrefs.SetInt(upgradeName, currentLevel);
		PlayerPrefs.Save();

		GameplayEvents.SendUpgradePurchased(type);
	}


	/// <summary>
	/// Cost is the starting cost plus (level + 1) times the multiplier, rounded. For example, a
	/// start of 100 with a multiplier of 50 at level 2 gives 100 + 3 × 50 = 250. PLAYERSTART
	/// matches no case in either helper, so its cost is 0.
	/// </summary>
	public int GetCostForNextUpgrade(UpgradeType type)
	{
		int currentLevel = GetUpgradeLevel(type);
		currentLevel++;
		int initialCost = GetStartingCostForUpgrade(type);
		float multiplier = GetMultiplierForUpgrade(type);
		float cost = initialCost + (currentLevel * multiplier);

		return Mathf.RoundToInt(cost);
	}

	int GetStartingCostForUpgrade(UpgradeType type)
	{
		BasicGameSettings bgs = MonoSingleton<BasicGameSettings>.Instance;
		int startingCost = 0;
		switch(type)
		{
			case UpgradeType.SPEED:
				startingCost = bgs.speedStartingCost;
				break;

			case UpgradeType.RAMP:
				startingCost = bgs.rampStartingCost;
				break;

			case UpgradeType.OFFLINE:
				startingCost = bgs.offlineStartingCost;
				break;
		}
		return startingCost;
	}

	float GetMultiplierForUpgrade(UpgradeType type)
	{
		float multiplier = 0;
		BasicGameSettings bgs = MonoSingleton<BasicGameSettings>.Instance;

		switch(type)
		{
			case UpgradeType.SPEED:
				multiplier = bgs.speedCostMultiplier;
			break;

			case UpgradeType.RAMP:
				multiplier = bgs.rampCostMultiplier;
				break;

			case UpgradeType.OFFLINE:
				multiplier = bgs.offlineCostMultiplier;
				break;
		}
		return multiplier;
	}

	public long GetOfflineEarningsPerMinute()
	{
		BasicGameSettings settings = MonoSingleton<BasicGameSettings>.Instance;
		// For example, a start of 10 and a multiplier of 5 at level 0 give 10 + 1 × 5 = 15 per
		// minute.
		int level = GetUpgradeLevel(UpgradeType.OFFLINE) + 1; // PLUS ONE BECAUSE LEVEL 0 MEANS YOU HAVE LEVEL 1 TICED BANKS
		long earnings = settings.m_offlineEarningsStart + (level * settings.m_offlineEarningsMultiplier);
		return earnings;
	}

	/// <summary>
	/// Unity calls this with true on pause and with false on resume.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		if(paused == false)
		{
			// Unpause
			m_sessionStartTime = TimeUtils.GetEpochTimeMills();
			WhileYouWhereAwayPopupCheck();
		}
		else
		{
			// Pause
			PlayerPrefs.SetFloat("stats_session_finished_time_stamp", TimeUtils.GetEpochTimeMills());
			// Adds this session's milliseconds to the stored running total.
			float currentAccumlativeSessionTime = PlayerPrefs.GetFloat("accumulative_session_time", 0);
			float thisSessionTime = GetTimeSinceSessionStartTime();
			currentAccumlativeSessionTime += thisSessionTime;

			PlayerPrefs.SetFloat("accumulative_session_time", currentAccumlativeSessionTime);
		}
	}

	public float GetAccumulativeSessionTime()
	{
		float timeToReturn = PlayerPrefs.GetFloat("accumulative_session_time", 0);
		
		// Add time from current session
		float sessionTime = GetTimeSinceSessionStartTime();
		timeToReturn += sessionTime;
		return timeToReturn;
	}

	public long GetTimeSinceSessionStartTime()
	{
		return TimeUtils.GetEpochTimeMills() - m_sessionStartTime;
	}

	/// <summary>
	/// The order matters: the bank must be filled before the popup check reads it, and cleared only
	/// afterwards, or the popup would see 0.
	/// </summary>
	void WhileYouWhereAwayPopupCheck()
	{
		CheckTimeBank();
		WhileAwayCheck();

		ResetTimeBank();
	}

	void WhileAwayCheck()
	{
		BasicGameSettings bgs = MonoSingleton<BasicGameSettings>.Instance;
		float timeBank = MonoSingleton<UpgradeManager>.Instance.GetTimeBank();
		if(timeBank > 0)
		{
			// Cap off at max time
			if(timeBank > bgs.m_minTimeAway)
			{
				if(timeBank > bgs.m_maxTimeAway)
				{
					timeBank = bgs.m_maxTimeAway;
				}

				// The bank is in milliseconds, so 1,800,000 ms gives 30 minutes, which are rounded
				// and paid at the per-minute rate.
				float timeMins = timeBank / 60000;
				if(timeMins > 0)
				{
					PopUpEarnings popup = PopUpBase.ShowPopup<PopUpEarnings>(PopUpEarnings.PREFAB_NAME);

					int earnings = MonoSingleton<UpgradeManager>.Instance.GetOfflineEarningsToGive(Mathf.RoundToInt(timeMins));
					popup.Configure(earnings);
				}
			}
		}
	}

	public void ResetTimeBank()
	{
		PlayerPrefs.SetFloat(BucketUpgrades.TIME_BANK, 0);
		PlayerPrefs.DeleteKey("stats_session_finished_time_stamp");
	}

	public float GetTimeBank()
	{
		return PlayerPrefs.GetFloat(BucketUpgrades.TIME_BANK, 0);
	}

	public void CheckTimeBank()
	{
		long currentTime = TimeUtils.GetEpochTimeMills();
		// With no stamp stored, the current time is used instead, so the difference is 0 and the
		// bank is left alone.
		long oldTimeStamp = (long)PlayerPrefs.GetFloat("stats_session_finished_time_stamp", 0);
		if(oldTimeStamp == 0)
		{
			oldTimeStamp = currentTime;
		}

		
		float timeDiff = currentTime - oldTimeStamp;
		if(timeDiff > 0)
		{
			float currentTimeBank = PlayerPrefs.GetFloat(BucketUpgrades.TIME_BANK, 0);
			PlayerPrefs.SetFloat(BucketUpgrades.TIME_BANK, currentTimeBank + timeDiff);
		}
	}

	public int GetOfflineEarningsToGive(long mins)
	{
		long moneyEarned = mins * GetOfflineEarningsPerMinute();

		return (int)moneyEarned;
	}



	public long GetMoneyForTimeAway(long seconds)
	{
		BasicGameSettings bgs = MonoSingleton<BasicGameSettings>.Instance;
		// m_maxTimeAway is in milliseconds, so it is divided by 1000 to compare with seconds.
		// Whole minutes only are paid, so 150 seconds pays 2 minutes.
		long maxInSeconds = bgs.m_maxTimeAway / 1000;
		if(seconds > maxInSeconds)
		{
			seconds = maxInSeconds;
		}

		long mins = seconds / 60;

		long moneyToGive = GetOfflineEarningsPerMinute() * mins;

		return moneyToGive;
	}



	/// <summary>
	/// Uses the same threshold and cap as WhileAwayCheck, but only reports whether a payout is due,
	/// without showing a popup or touching the bank.
	/// </summary>
	public bool HasMoneyToCollect()
	{
		BasicGameSettings bgs = MonoSingleton<BasicGameSettings>.Instance;
		float timeBank = MonoSingleton<UpgradeManager>.Instance.GetTimeBank();
		if(timeBank > 0)
		{
			// Cap off at max time
			if(timeBank > bgs.m_minTimeAway)
			{
				if(timeBank > bgs.m_maxTimeAway)
				{
					timeBank = bgs.m_maxTimeAway;
				}
				float timeMins = timeBank / 60000;
				if(timeMins > 0)
				{
					return true;
				}
			}
		}

		return false;
	}

	#region GAMEPLAY

	public float GetBoostIncrease()
	{
		return MonoSingleton<BasicGameSettings>.Instance.m_intialBoostAmount;
	}

	public float GetPlayerStartingPosZ()
	{
		float speed = GetPlayerSpeed();

		// The starting offset grows with speed, so the player takes the configured travel time to
		// arrive whatever the speed upgrade.
		float posz = speed * MonoSingleton<BasicGameSettings>.Instance.m_playerTravelTimeSec;

		return posz;
	}

	public float GetBoosterSeperation()
	{
		return MonoSingleton<BasicGameSettings>.Instance.m_initialBoostSeperation;

	}

	public float GetPlayerSpeed()
	{

		// Base bike speed plus the clamped SPEED level times the per-level speed multiplier.
		return MonoSingleton<BasicGameSettings>.Instance.m_intialBikeSpeed + (GetUpgradeLevel(UpgradeType.SPEED) * GetPlayerSpeedMultiplier());
	}

	float GetPlayerSpeedMultiplier()
	{
		return MonoSingleton<BasicGameSettings>.Instance.m_bikeSpeedMultiplier;
	}

	#endregion
}
