using UnityEngine;

public class GameplayEvents : MonoBehaviour
{

	public static void SendDummyEvent()
	{
		if(DummyEvent != null) DummyEvent();
	}
	public static event BasicDelegate DummyEvent;

	public delegate void UpgradeDelegate(UpgradeManager.UpgradeType type);
	public static void SendUpgradePurchased(UpgradeManager.UpgradeType type)
	{
		if(UpgradePurchased != null) UpgradePurchased(type);
	}
	public static event UpgradeDelegate UpgradePurchased;
	public static void SendLeftRamp()
	{
		if(LeftRamp != null) LeftRamp();
	}

	public static event BasicDelegate LeftRamp;

	public static void SendHatChanged()
	{
		if(HatChanged != null) HatChanged();
	}

	public static event BasicDelegate HatChanged;

	public delegate void JumpDelegate(BoostLine.Quality type);

	public static void SendPlayerJumped(BoostLine.Quality quality)
	{
		if(PlayerJumped != null) PlayerJumped(quality);
	}

	public static event JumpDelegate PlayerJumped;

	public static void SendPlayerReady()
	{
		if(PlayerReady != null) PlayerReady();
	}

	public static event BasicDelegate PlayerReady;

	// A public event to hook into that will tell us of new highscores
	public static void SendNewHighscore()
	{
		if(NewHighscore != null) NewHighscore();
	}
	public static event BasicDelegate NewHighscore;

	public static void SendVIPHatUnlocked()
	{
		if(VIPHatUnlocked != null) VIPHatUnlocked();
	}
	public static event BasicDelegate VIPHatUnlocked;

	/// <summary>
	/// Sends result open event.
	/// </summary>
	public static void SendResultsOpened()
	{
		if(ResultsOpened != null) ResultsOpened();
	}
	public static event BasicDelegate ResultsOpened;

	/// <summary>
	/// Sends level generated event.
	/// </summary>
	public static void SendLevelGenerated()
	{
		if(LevelGenerated != null) LevelGenerated();
	}
	public static event BasicDelegate LevelGenerated;

	/// <summary>
	/// Sends the player hit trick event.
	/// </summary>
	public static void SendPlayerHitTrick()
	{
		if(PlayerHitTrick != null) PlayerHitTrick();
	}
	public static event BasicDelegate PlayerHitTrick;

	/// <summary>
	/// Sends the level complete event.
	/// </summary>
	public static void SendLevelCompleteEvent()
	{
		if(LevelComplete != null) LevelComplete();
	}
	public static event BasicDelegate LevelComplete;

	/// <summary>
	/// Sends the game over event.
	/// </summary>
	public static void SendGameOverEvent()
	{
		if(GameOver != null) GameOver();
	}
	
	/// <summary>
	/// Occurs when game over.
	/// </summary>
	public static event BasicDelegate GameOver;

	/// <summary>
	/// Sends the restart game event.
	/// </summary>
	public static void SendRestartGameEvent()
	{
		if(RestartedGame != null) RestartedGame();
	}

	public delegate void IntDelegate(int integer);

	public delegate void FloatDelegate(float floatValue);

	public delegate void BasicDelegate();

	public delegate void LongDelegate(long longInteger);

	/// <summary>
	/// Occurs when game restarted.
	/// </summary>
	public static event BasicDelegate RestartedGame;

	/// <summary>
	/// Sends the game started event.
	/// </summary>
	public static void SendGameStartedEvent()
	{
		if(GameStarted != null) GameStarted();
	}

	/// <summary>
	/// Occurs when game started after pre game.
	/// </summary>
	public static event BasicDelegate GameStarted;
}
