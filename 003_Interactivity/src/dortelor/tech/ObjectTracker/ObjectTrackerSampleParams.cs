namespace dortelor.tech.ObjectTracker
{
    /// <summary>
    /// Settings for one ObjectTracker sample and the comparison after it. The defaults are those of
    /// ObjectTracker: one stored sample per name, the ten largest items printed, and the last two
    /// samples compared.
    /// </summary>
    public class ObjectTrackerSampleParams
    {
        public int NumSamplesToStore = 1;
        public bool ShowMemoryStats = false;
        public bool TrackObjectDetails = true;
        public int ShowTopSampleItems = 10;
        public int[] CompareIndices = new int[] { -2, -1 };
        public int ShowTopCompareItems = 10;
    }
}
