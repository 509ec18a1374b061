/*
 * Describes one interactive match moment: its soccer state, per-slot player info, an optional
 * flag, a reward, per-difficulty values and an optional tutorial config. The constructor leaves
 * every collection empty and tutorialConfig null.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;

namespace ZendaTro
{
    public class InteractiveMomentDef
    {
        /// <summary>
        /// Home slots take values 0 to 4 and away slots 5 to 9, so a SortedDictionary keyed by this
        /// enum lists home players before away ones. Count equals 10, the number of slots.
        /// </summary>
        public enum PlayerType
        {
            HomePlayer1 = 0,
            HomePlayer2,
            HomePlayer3,
            HomePlayer4,
            HomePlayer5,
            AwayPlayer1,
            AwayPlayer2,
            AwayPlayer3,
            AwayPlayer4,
            AwayPlayer5,
            Count
        }
        public class playerInfo
        {
            public string playerID;
            public int primaryStatPoints;
            public string primaryStatString;
            public SkillTypes skill;
            public bool bigImpactPlayer;

            public playerInfo(string _playerID)
            {
                playerID = _playerID;
            }
        }

        public class MomentReward
        {
            public int xpReward;
            /// <summary>
            /// Starts as an empty string rather than null.
            /// </summary>
            public string matchReward = String.Empty;
        }

        public InteractiveMomentDef()
        {
            playersInfos = new SortedDictionary<PlayerType,playerInfo>();
            difficulty = new SortedDictionary<DifficultyType, int>();
            reward = new MomentReward();

            tutorialConfig = null;

        }

        public SoccerStates moment;
        public SortedDictionary<PlayerType, playerInfo> playersInfos;

        public bool optional;
        public MomentReward reward;
        public SortedDictionary<DifficultyType,int> difficulty;

        //Use for flags for specific tunes in for a tutorial
        public InteractiveTutorialData tutorialConfig;
    }
}
