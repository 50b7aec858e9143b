/*
 * Holds a participant's name, score and local-player flag, and keeps it listed in Ranking from
 * Awake until OnDestroy. Each score change calls Ranking.ScoreChanged, so the shared list is
 * re-sorted in Ranking's next LateUpdate.
 */
namespace KWGameplay
{
	using UnityEngine;

	public class RankedPlayer : MonoBehaviour
	{
	// Define variables
	//--------------------------------------------------------
		private string m_name = string.Empty;
		private int m_points;
		private bool m_isLocalPlayer;

	// Properties
		public string Name { get { return m_name; } }
		public int Points { get { return m_points; } }
		public bool IsLocalPlayer { get { return m_isLocalPlayer; } }

	// Methods
	//--------------------------------------------------------
		public void Init(string name, bool isLocalPlayer = false)
		{
			m_name = name;
			m_isLocalPlayer = isLocalPlayer;
			m_points = 0;
		}

		public void ChangeName(string _name)
		{
			m_name = _name;
		}

		public string GetName()
		{
			return m_name;
		}

	// MonoBehaviour Methods
	//--------------------------------------------------------
		public void Awake()
		{
			Ranking.RegisterElement(this);
		}

		public void OnDestroy()
		{
			Ranking.DeregisterElement(this);            
		}

		public void AddPoints(int points)
		{
			// No clamping, so negative amounts can take the score below zero.
			m_points += points;
			Ranking.ScoreChanged();
		}

		public void SetPoints(int points)
		{
			m_points = points;
			Ranking.ScoreChanged();
		}

		public void Reset()
		{
			m_points = 0;
			Ranking.ScoreChanged();
		}
	}

}
