/*
 * Supports a simulated league season. A team archetype is drawn from a seeding,
 * GetRecordProabilities turns it into a target win count and draw chance, and CalculateMatchResult
 * uses those to pick each match result. SimState keeps one Entry per team, each with a
 * SeasonRecord, and re-sorts them into a table. Order is points descending, then goal differential
 * descending, then the user's entry ahead of equal teams.
 */
using Newtonsoft.Json;
using ZendaTro.RandomExtensions;
using dortelor.tech;
using System.Collections.Generic;
using System.Linq;

namespace ZendaTro
{
    public static class SimUtil
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class SimTeam
        {
            [JsonProperty]
            public string name;
            [JsonProperty]
            public string logo;
        }       
        public class SimState
        {
            public List<Entry> sortedTable;
            public Entry userEntry;

            public class Entry
            {
                /// <summary>
                /// Gives the same order as UpdateSortedTable. Example: a with 10 points and b with
                /// 7 gives 7 - 10 = -3, so a sorts first. It returns 0 only when neither points,
                /// goal differential nor playerEntry separates the two.
                /// </summary>
                public class SortByRecord : IComparer<Entry>
                {
                    public Entry playerEntry;
                    public int Compare(Entry a, Entry b)
                    {
                        int diff = b.record.Points - a.record.Points;
                        if(diff == 0)
                        {
                            if(a.record.GoalDiffrential < b.record.GoalDiffrential)
                            {
                                diff = 1;
                            }
                            else if(a.record.GoalDiffrential > b.record.GoalDiffrential)
                            {
                                diff = -1;
                            }
                        }
                        if(diff == 0)
                        {
                            if (a == playerEntry)
                                diff  = -1;
                            else if (b == playerEntry)
                                diff = 1;

                        }
                        return diff;
                    }
                }

                public SimTeam team;
                public SeasonRecord record;
                public Entry(SimTeam team)
                {
                    this.team = team;
                    record = new SeasonRecord();
                }
            }

            /// <summary>
            /// Returns the 1-based position of entry, matched by reference, or -1 if absent; the
            /// rank only means table order after UpdateSortedTable has run.
            /// </summary>
            public int GetRank(Entry entry)
            {
                int cumRank = 1;
                foreach (Entry e in sortedTable)
                {
                    if (entry == e)
                    {
                        return cumRank;
                    }
                    cumRank++;
                }

                return -1;
            }

            /// <summary>
            /// Rebuilds sortedTable from nested groups: distinct points, then distinct goal
            /// differential inside each, then userEntry first within a group. Pass true only while
            /// userEntry is not already in sortedTable, or it appears twice.
            /// </summary>
            public void UpdateSortedTable(bool addUserEntry = true)
            {
                if (addUserEntry)
                {               
                    sortedTable.Add(userEntry);
                }

                var newTable = new List<Entry>();

                // sort by Points First
                var table = from x in sortedTable where true orderby x.record.Points descending select x;
                // Distinct keeps first-seen order from the descending query, so point groups are
                // visited from highest to lowest.
                var allPointsFromTable = (from x in table select x.record.Points).Distinct();
                foreach (var points in allPointsFromTable)
                {
                    // then by goal diff
                    var teamsWithSamePoints = from x in table where x.record.Points == points orderby x.record.GoalDiffrential descending select x;
                    var allGoalDiffFromTable = (from x in teamsWithSamePoints select x.record.GoalDiffrential).Distinct();
                    foreach (var diff in allGoalDiffFromTable)
                    {
                        // finally players above opponents
                        var teamsWithSameDiff = from x in teamsWithSamePoints where x.record.GoalDiffrential == diff orderby (x == userEntry) descending select x;
                        
                        // Example: A (9 pts, +2), B (9 pts, +5) and user (9 pts, +2) give the
                        // single points group 9, then differentials +5 and +2, so the result is B,
                        // user, A.
                        newTable.AddRange(teamsWithSameDiff);
                    }
                }        
                sortedTable = newTable;
            }
        }

        public class TeamArchetype
        {
            // Generic Stat Params, not yet used.
            public GaussianParams GP;

            // Win Pct of Team
            public GaussianParams WinPct;
            // Chance for draw
            public GaussianParams ChanceForDraw;
        }

        /// <summary>
        /// index is the match's position in the season: the first targetWin matches are wins, and
        /// each later one is a draw when NextFloat is below chanceForDraw, else a loss. Example:
        /// targetWin 3 and chanceForDraw 0.25 make matches 0 to 2 wins, and match 3 a draw only if
        /// the roll is under 0.25.
        /// </summary>
        public static MatchResult CalculateMatchResult(hhRandom r, int index, int targetWin, double chanceForDraw)
        {
            // Count is only a starting value; every branch below overwrites it.
            MatchResult result = MatchResult.Count; 
            if (index < targetWin)
            {
                result = MatchResult.Win;
            }
            else if (r.NextFloat() < chanceForDraw)
            {
                result = MatchResult.Draw;
            }
            else
            {
                result = MatchResult.Loss;
            }
            return result;
        }

        /// <summary>
        /// Draws one archetype key from seeding through DiscretePDF, takes the first result and
        /// looks it up in achetypes, so each seeding key needs a matching archetype.
        /// </summary>
        public static TeamArchetype GetTeamArchetype(hhRandom r, SortedDictionary<string, int> seeding, Dictionary<string, TeamArchetype> achetypes)
        {
            string type = r.DiscretePDF(seeding, 1)[0];
            var arch = achetypes[type];
            return arch;
        }

        /// <summary>
        /// The draw chance is sampled first because it lowers the win share by half its value
        /// before scaling to games. Example: WinPct sample 0.6, draw 0.2 and 38 games give (0.6 -
        /// 0.1) * 38 = 19 wins. The int cast truncates, and samples outside 0 to 1 are not clamped.
        /// </summary>
        public static void GetRecordProabilities(hhRandom r, TeamArchetype arch, int gameCount, out int targetWin, out double chanceForDraw)
        {
            chanceForDraw = r.Gaussian(arch.ChanceForDraw);
            targetWin = (int)((r.Gaussian(arch.WinPct) - chanceForDraw * 0.5) * gameCount);
        }
    }
}
