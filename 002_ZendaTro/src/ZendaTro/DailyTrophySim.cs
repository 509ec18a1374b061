/*
 * Rebuilds a daily trophy league table for a point in time by replaying each AI team's season from
 * the trophy's saved random state. For every team it draws an archetype, a games-played count, win
 * and draw figures, match results and play times, then counts only the games whose play time has
 * passed. The user's entry reuses the stored user record. Because the generator is reset from the
 * same saved state on each call, the table grows consistently as time passes, but only while the
 * number and order of random draws stay the same.
 */
using Newtonsoft.Json.Linq;
using dortelor.tech;
using System;
using System.Collections.Generic;
using System.Linq;
using SimState = ZendaTro.SimUtil.SimState;
using SimTeam = ZendaTro.SimUtil.SimTeam;
using TeamArchetype = ZendaTro.SimUtil.TeamArchetype;

namespace ZendaTro
{
    public static class DailyTrophySim
    {
        public static SimState UpdateDailyTrophy(GameStateProxy gs, float? timeSinceStart = null)
        {
            ZendaTro.DailyTrophyState dailyTrophy = gs.GetDocument<ZendaTro.DailyTrophyState>();

            if (dailyTrophy == null)
            {
                return null;
            }

            if (!timeSinceStart.HasValue)
            {
                // Defaults to the seconds elapsed since StartTimeTicks, measured by server time.
                timeSinceStart = (float)new TimeSpan(ServerTime.UtcNowTicks - (long)dailyTrophy.StartTimeTicks).TotalSeconds;
            }

            float duration = (float)dailyTrophy.Duration.TotalSeconds;
            // Caps the first-game delay at 10% of the trophy's length; an 86,400 s trophy allows
            // at most 8,640 s.
            float minFirstGamePlayDelay = Math.Min(dailyTrophy.tuningSnapshot.Table.MinFirstGamePlayDelay, duration * 0.1f);

            SimState state = new SimState();
            state.sortedTable = new List<SimState.Entry>(dailyTrophy.teams.Count);

            // Clamped so that once the trophy has ended, every simulated game counts.
            if (timeSinceStart.HasValue && timeSinceStart.Value > duration)
            {
                timeSinceStart = duration;
            }

            dortelor.tech.hhRandom random = new dortelor.tech.hhRandom();
            // Restoring the same saved state on every call is what makes each team's draws repeat
            // identically between calls.
            random.SetState(dailyTrophy.randomState.ToObject<dortelor.tech.hhRandom.WHState>());
            foreach (DailyTrophyTeam t in dailyTrophy.teams)
            {
                SimState.Entry entry = new SimState.Entry(t);
                state.sortedTable.Add(entry);

                TeamArchetype arc = SimUtil.GetTeamArchetype(random,
                    dailyTrophy.tuningSnapshot.Table.Matchmaking.Seeding, dailyTrophy.tuningSnapshot.Table.TeamArchetypes);
                int gp = (int)(ZendaTro.RandomExtensions.RandomExtensions.Gaussian(random, arc.GP) * dailyTrophy.tuningSnapshot.Table.NumGames);
                // Example: a Gaussian draw of 0.8 with 10 games gives 8, which is then kept
                // between MinGP and NumGames.
                gp = Math.Min(Math.Max(gp, dailyTrophy.tuningSnapshot.Table.MinGP), dailyTrophy.tuningSnapshot.Table.NumGames );

                int numOfWinGames;
                double numOfDrawGames;
                SimUtil.GetRecordProabilities(random, arc, gp, out numOfWinGames, out numOfDrawGames);
                List<MatchResult> results = new List<MatchResult>(gp);
                int numOfSegments = 1000;
                // Play times come from 1,000 slots spread across the duration. With 3,600 s, slot
                // 250 becomes 900 s, which is then raised to at least the first-game delay.
                List<int> timePool = Enumerable.Range(0, numOfSegments).ToList();
                List<float> playingTimes = new List<float>();
                for (int r = 0; r < gp; r++)
                {
                    MatchResult matchResult = SimUtil.CalculateMatchResult(random, r, numOfWinGames, numOfDrawGames);
                    results.Add(matchResult);

                    float playingTime = (float)random.TakeItem<int>(timePool)/(float)numOfSegments*duration;
                    playingTime = Math.Max(minFirstGamePlayDelay, playingTime);
                    playingTimes.Add(playingTime);
                }
                // Sorting makes play times increase with game index, while results are drawn in
                // random order in the loop below.
                playingTimes.Sort();

                for (int i = 0; i < gp; i++)
                {               
                    float playingTime = playingTimes[i];
                    MatchResult result = random.TakeItem<MatchResult>(results);
                    // Drawn for every game, whether it is counted or not, so the random sequence
                    // does not depend on the current time.
                    int goalDiff = random.DiscretePDF<int>(dailyTrophy.tuningSnapshot.ScoreDiff[result], 1)[0];
                    if (timeSinceStart.HasValue && playingTime <= timeSinceStart.Value)
                    {
                        entry.record[result]++;
                        entry.record.GoalsScored += goalDiff;
                    }
                }
            }

            // The user row is built from the user's team name and the real stored record rather
            // than simulated.
            state.userEntry = new SimState.Entry(new DailyTrophyTeam { name = gs.userTeam.name });
            state.userEntry.record = dailyTrophy.userRecord;

            state.UpdateSortedTable(true);

            return state;
        }
    }
}
