namespace ZendaTro
{
    public class QuickMatchTuningData
    {
        /// <summary>
        /// The cost of a quick match.
        /// </summary>
        public MatchInfoData MatchInfo;
    }
}
