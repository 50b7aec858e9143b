/*
 * Keeps a static, shared list of RankedPlayer entries sorted by score and raises RankingChanged
 * after each re-sort. Changes only set a flag on the singleton instance, so any number of score
 * changes in one frame lead to one sort and one event in LateUpdate.
 */
namespace KWGameplay
{
    using System.Collections.Generic;
    using UnityEngine;

    public class Ranking : KWCore.Utils.MonoSingleton<Ranking>
    {
        // Delegates and events
        //------------------------------------------------
        public delegate void BasicDelegate();
        public static BasicDelegate RankingChanged;

        // Define variables
        //-------------------------------------------------
        static private List<RankedPlayer> s_ranking = new List<RankedPlayer>();
        private bool m_scoreChanged;

        // Events Methods
        //--------------------------------------------------
        public static void SendRankingChangedEvent()
        {
            if(RankingChanged != null)
            {
                RankingChanged();
            }
        }

        // Properties
        //--------------------------------------------------
        public static List<RankedPlayer> RankedPlayers { get { return s_ranking; } }

        // Methods
        //--------------------------------------------------
        protected override void Init()
        {

        }

        /// <summary>
        /// Duplicate registrations are ignored; a new entry marks the ranking for re-sorting.
        /// </summary>
        public static void RegisterElement(RankedPlayer rankedElement)
        {
            if(!s_ranking.Contains(rankedElement))
            {
                s_ranking.Add(rankedElement);
                ScoreChanged();
            }
        }

        /// <summary>
        /// Removal does not mark the ranking changed, so no event is raised for it.
        /// </summary>
        public static void DeregisterElement(RankedPlayer rankedElement)
        {
            if(s_ranking.Contains(rankedElement))
            {
                s_ranking.Remove(rankedElement);
            }
        }

        public static void Clear()
        {
            s_ranking.Clear();
        }

        /// <summary>
        /// Reads the singleton's s_instance, so a Ranking instance must exist before any player
        /// registers or changes score.
        /// </summary>
        public static void ScoreChanged()
        {
            s_instance.m_scoreChanged = true;
        }

        // Mono Methods
        //------------------------------------------------------

        void LateUpdate()
        {
            if(m_scoreChanged)
            {
                s_ranking.Sort(Compare);
                SendRankingChangedEvent();
                // The flag is cleared after the event, so a score change made by a listener during
                // the event is dropped until the next change.
                m_scoreChanged = false;
            }
        }

        /// <summary>
        /// Orders by points descending; on a tie the local player comes first, then names in
        /// descending order, so with equal points "Bob" is placed before "Ann".
        /// </summary>
        public int Compare(RankedPlayer x, RankedPlayer y)
        {
            int points = y.Points.CompareTo(x.Points);

            if (points == 0)
            {
                // List.Sort may compare an element with itself, and returning 0 here keeps the
                // local-player rule consistent.
                if(x == y)
                {
                    return 0;
                }

                if (x.IsLocalPlayer)
                {
                    return -1;
                }

                if (y.IsLocalPlayer)
                {
                    return 1;
                }

                return y.Name.CompareTo(x.Name);
            }
            else
            {
                return points;
            }
        }

    }
}
