namespace Swrve.Messaging
{
    /// <summary>
    /// The client should implement this interface
    /// if they wish to be notified of triggered messages showing
    /// </summary>
    public interface ISwrveMessageListener
    {
        /// <summary>
        /// Triggers when a message is shown
        /// </summary>
        /// <param name="format">The format that was shown</param>
        void OnShow(SwrveMessageFormat format);

        /// <summary>
        /// Triggers when a message is showing and is just about to be shown
        /// </summary>
        /// <param name="format">The format that is about to be shown</param>
        void OnShowing(SwrveMessageFormat format);

        /// <summary>
        /// Triggers when a message is being dismissed
        /// </summary>
        /// <param name="format">The format that was shown</param>
        void OnDismiss(SwrveMessageFormat format);
    }
}
