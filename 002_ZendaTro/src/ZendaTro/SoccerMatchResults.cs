using System;

namespace ZendaTro
{
    public static class MatchResultExt
    {
        /// <summary>
        /// Flips the result to the other side's view; Draw and any other value map to Draw.
        /// </summary>
        public static MatchResult Reverse(this MatchResult result)
        {
            if (result == MatchResult.Win)
                return MatchResult.Loss;
            else if (result == MatchResult.Loss)
                return MatchResult.Win;
            else
                return MatchResult.Draw;
        }

    }

    /// <summary>
    /// Derived values are recomputed from the counters, and their private setters ignore incoming
    /// data, so serialized totals cannot disagree with them.
    /// </summary>
    public class SeasonRecord : ISeasonRecord
    {
        public SeasonRecord()
        {
        
        }


        public int Wins { get; set; }
        public int Losses { get; set; }
        public int Draws { get; set; }

        public int GoalsConceded { get; set; }
        public int GoalsScored { get; set; }


        public int this[MatchResult result]
        {
            get
            {
                switch (result)
                {
                    case MatchResult.Win: return Wins;
                    case MatchResult.Draw: return Draws;
                    case MatchResult.Loss: return Losses;
                    default: throw new IndexOutOfRangeException("Invalid Match Result Value passed");
                }
            }
            set
            {
                switch (result)
                {
                    case MatchResult.Win: Wins = value; break;
                    case MatchResult.Draw: Draws = value; break;
                    case MatchResult.Loss: Losses = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Match Result Value passed");
                }
            }
        }

        public int this[string result]
        {
            get
            {
                // The string is parsed to MatchResult first; any name that is not Win, Draw or
                // Loss throws.
                var matchResult = StringToEnumValue.ToEnum<MatchResult>(result);
                switch (matchResult)
                {
                    case MatchResult.Win: return Wins;
                    case MatchResult.Draw: return Draws;
                    case MatchResult.Loss: return Losses;
                    default: throw new IndexOutOfRangeException("Invalid Match Result Value passed");
                }
            }
        }

        /// <summary>
        /// Computed on read; any value given by deserialization is discarded.
        /// </summary>
        public int GamesPlayed { get { return Wins + Losses + Draws; } private set { /* de-serializer sets this, but don't let it */ } }

        public override string ToString()
        {
            string[] valueArray = new string[3];

            // This relies on the MatchResult values 0, 1 and 2 being exactly the three outcomes;
            // the text order follows those numeric values.
            for (int i = 0; i < 3; ++i)
                valueArray[i] = this[(MatchResult)i].ToString();

            return string.Join("-", (string[])valueArray);
        }

        public int Points
        {
            get
            {
                int retVal = 0;

                for (int i = 0; i < 3; ++i)
                {
                    // Every outcome present in PointMap is weighted by its count. For example,
                    // with 3/1/0 points, 2 wins and 1 draw give 7.
                    retVal += (SportDefs.PointMap[(MatchResult)i] * this[(MatchResult)i]);
                }

                return retVal;
            }

            private set { /* de-serializer sets this, but don't let it */ }
        }

        public int GoalDiffrential { get { return GoalsScored - GoalsConceded; } private set { /* de-serializer sets this, but don't let it */ } }

        public string GoalDiffrentialStr
        {
            get
            {
                int diff = GoalDiffrential;
                // Only positive values get a plus sign; zero prints as "0" and negatives keep
                // their minus.
                return diff > 0 ? "+" + diff.ToString() : diff.ToString();
            }
            private set { /* de-serializer sets this, but don't let it */ }
        }


        /// <summary>
        /// Changes this instance in place and returns it so calls can be chained; rhs is not
        /// modified.
        /// </summary>
        public SeasonRecord Add(SeasonRecord rhs)
        {
            this.Wins += rhs.Wins;
            this.Losses += rhs.Losses;
            this.Draws += rhs.Draws;
            this.GoalsConceded += rhs.GoalsConceded;
            this.GoalsScored += rhs.GoalsScored;

            return this;
        }
    }

    /// <summary>
    /// DO NOT CHANGE: This object is sent from the FrontEnd and must exactly match what is defined on the BackEnd for proper serialization
    /// </summary>
    public class TeamMatchResultData
    {
        public string teamID;
        public int score;
    }

    /// <summary>
    /// DO NOT CHANGE: This object is sent from the FrontEnd and must exactly match what is defined on the BackEnd for proper serialization
    /// </summary>
#pragma warning disable CS0649
    public class LeaderboardMatchData
    {
        public string LeaderboardID = "undefined";
        public int Points;
    }
#pragma warning restore CS0649

    /// <summary>
    /// DO NOT CHANGE: This object is sent from the FrontEnd and must exactly match what is defined on the BackEnd for proper serialization
    /// </summary>
    public class MatchResultData : Document
    {
        public MatchResultData()
        { }

        public MatchResultData(MatchInputData matchInput, MatchResult matchResult)
        {
            this.matchInput = matchInput;
            this.matchResult = matchResult;
        }


        public MatchInputData matchInput = new MatchInputData();
        public LeaderboardMatchData LeaderboardData = new LeaderboardMatchData();

        public MatchResult matchResult;

    }
}
