/*
 * Holds four integer counters for marketing tuning, with no logic of its own.
 */
namespace ZendaTro
{
    public class MarketingTuningData
    {
        public int ConsecutiveGameWins;
        public int ConsecutiveGameLosses;
        public int ConsecutiveGamePlays;
        public int ConsecutivePrizeClaims;
    }
}
