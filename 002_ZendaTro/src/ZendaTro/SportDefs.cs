/*
 * Maps each match result to league points: 3 for a win, 1 for a draw and 0 for a loss.
 */
using dortelor.tech;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace ZendaTro
{
    public static class SportDefs
    {
        public static Dictionary<MatchResult, int> PointMap =
        new Dictionary<MatchResult,int>()
        {
            {MatchResult.Win, 3},
            {MatchResult.Draw, 1},
            {MatchResult.Loss, 0}
        };
        
    }
}
