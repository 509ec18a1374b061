namespace ZendaTro
{
    /// <summary>
    /// How a reward bundle is shown: the index of its pack image.
    /// </summary>
    public class RewardBundleTypes
    {
        public int ImageIndex;
    }
}
