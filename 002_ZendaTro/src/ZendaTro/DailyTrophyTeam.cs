/*
 * Builds daily trophy teams, either from a random unused name or from an opponent's game state, in
 * both cases with a placeholder logo.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using dortelor.tech;
using System.Linq;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyTrophyTeam : SimUtil.SimTeam
    {
        public static DailyTrophyTeam Create(
            IList<string> teamNames,
            dortelor.tech.hhRandom r, List<string> usednames)
        {
            // Names already in usednames are excluded, but the chosen name is not added to that
            // list, so the caller must record it to avoid repeats.
            return new DailyTrophyTeam
            {
                name = r.Choice<string>(teamNames.Where(x => !usednames.Contains(x)).ToList()),
                logo = "placeholder"
            };
        }

        public static DailyTrophyTeam Create(GameStateData opponentState)
        {
            return new DailyTrophyTeam
            {
                name = opponentState.team.name,
                logo = "placeholder"
            };
        }
    }
}
