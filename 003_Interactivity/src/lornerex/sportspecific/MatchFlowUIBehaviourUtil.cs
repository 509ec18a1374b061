namespace lornerex.sportspecific
{
    public static class MatchFlowUIBehaviourUtil
    {
        /// <summary>
        /// Integer division floors to whole minutes, so 125 seconds shows as "2'".
        /// </summary>
        public static string GetTimeTextForMoment(int seconds)
        {
            return (seconds / 60) + "'";
        }
    }
}
