/*
 * Tracks which tricks are unlocked, and keeps per-round counts of tricks done and coins gained.
 * Unlock state lives in PlayerPrefs as one string of client ids, each followed by an underscore,
 * and every unlock query reads it again. The serialized m_tricks list is the catalogue, searched
 * in inspector order. The round counters are zeroed in Init and whenever the RestartedGame event
 * fires, so the Awake subscription needs its matching removal in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using KWCore.Utils;
using TMPro;
using KWCore.UI;





public class TrickManager : MonoSingleton<TrickManager>
{
	const string STARTING_TRICK = "bmx_trick_01";
	const int COIN_WORTH = 5;
	[Header("FOR TESTING PLEASE DISABLE")]
	private int m_tricksDoneInRound;
	private int m_coinsGained;

	[SerializeField]
	List<TrickInventoryItem> m_tricks = new List<TrickInventoryItem>();




	protected override void Init()
	{
		m_coinsGained = 0;
		m_tricksDoneInRound = 0;
		// Grants the starting trick only once, because UnlockTrick appends the id without checking
		// for duplicates.
		if(HasUnlockedTrick(STARTING_TRICK) == false)
		{
			UnlockTrick(STARTING_TRICK);
		}
	}

	private void Awake()
	{
		GameplayEvents.RestartedGame += GameplayEvents_RestartedGame;
	}

	private void GameplayEvents_RestartedGame()
	{
		m_tricksDoneInRound = 0;
		m_coinsGained = 0;
	}

	private void OnDestroy()
	{
		GameplayEvents.RestartedGame -= GameplayEvents_RestartedGame;
	}


	public TrickInventoryItem GetTrickItem(string clientID)
	{
		foreach(TrickInventoryItem item in m_tricks)
		{
			if(item.clientID == clientID)
			{
				return item;
			}
		}
		return null;
	}


	/// <summary>
	/// Picks the first trick in list order whose distance is set (not -1), is strictly below the
	/// given distance and is still locked. If no trick qualifies, the config gets whatever
	/// GetTrickFromClientID returns for the untouched id, with isRare false and zero coins.
	/// </summary>
	public void GetNextTrickUnlock(float distance, ref ChestManager.ChestConfig chestConfig)
	{
		int trickCount = m_tricks.Count;
		string nextId = string.Empty;
		bool isRare = false;
		int coins = 0;
		for(int i = 0; i < trickCount; i++)
		{
			TrickInventoryItem trick = m_tricks[i];
			if(trick != null && trick.distance != -1 && trick.distance < distance && !HasUnlockedTrick(trick.clientID))
			{
				isRare = trick.isRare;
				nextId = trick.clientID;
				coins = trick.coinReward;
				break;
			}
		}
		TrickInventoryItem item = GetTrickFromClientID(nextId);
		chestConfig.item = item;
		chestConfig.isRare = isRare;
		chestConfig.coinReward = coins;
	}


	public bool HasUnlockedTrick(string clientID)
	{
		string tricks = PlayerPrefs.GetString(BucketGameplay.UNLOCKED_TRICKS, string.Empty);
		// This is a substring test: it is true if the id appears anywhere in the stored string,
		// for example "bmx_trick_01_" once the starting trick is unlocked.
		return tricks.Contains(clientID);
	}

	public void UnlockTrick(string clientID)
	{
		string tricks = PlayerPrefs.GetString(BucketGameplay.UNLOCKED_TRICKS, string.Empty);
		tricks += clientID + "_";
		PlayerPrefs.SetString(BucketGameplay.UNLOCKED_TRICKS, tricks);
	}



	List<TrickInventoryItem> GetAllTricksInGame(bool onlyIncludeUnlocked = false)
	{
		List<TrickInventoryItem> allTricks = new List<TrickInventoryItem>();
		foreach(TrickInventoryItem trick in m_tricks)
		{
			if(onlyIncludeUnlocked)
			{
				if(HasUnlockedTrick(trick.clientID))
				{
					allTricks.Add(trick);
				}
			}
			else
			{
				allTricks.Add(trick);
			}
		}
		return allTricks;
	}

	TrickInventoryItem GetTrickFromClientID(string clientID)
	{
		List<TrickInventoryItem> tricks = GetAllTricksInGame();
		foreach(TrickInventoryItem trick in tricks)
		{
			if(trick.clientID == clientID)
			{
				return trick;
			}
		}
		return null;
	}

	public List<TrickInventoryItem> GetAllUnlockedTricksInGame()
	{
		List<TrickInventoryItem> allTricks = new List<TrickInventoryItem>();
		foreach(TrickInventoryItem trick in m_tricks)
		{
			if(HasUnlockedTrick(trick.clientID))
			{
				allTricks.Add(trick);
			}
		}
		return allTricks;
	}

	public void PlayerHitTrick()
	{
		m_tricksDoneInRound++;
		GameplayEvents.SendPlayerHitTrick();
	}

	public void CoinCollected()
	{
		// Each call adds COIN_WORTH, so three collected coins give 15.
		m_coinsGained += COIN_WORTH;
	}

	public int GetCoinsCollected()
	{
		return m_coinsGained;
	}

	public int GetTricksDone()
	{
		return m_tricksDoneInRound;
	}
}
