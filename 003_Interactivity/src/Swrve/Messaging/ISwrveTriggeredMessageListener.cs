namespace Swrve.Messaging
{
    /// <summary>
    /// The client game should implement this interface
    /// if they wish to handle where possible messages should be shown
    /// with what should happen in absence of Campaign support
    /// </summary>
    public interface ISwrveTriggeredMessageListener
    {
        /// <summary>
        /// Only hands the message over. Showing it, and later dismissing it, is up to the client,
        /// as the notes below describe.
        /// </summary>
        void OnMessageTriggered(SwrveMessage message);

        /// <summary>
        /// The workflow is as follows: First, the client is assumed to be at an optimal part
        /// of a game to display the message. It checks to see if there are any messages
        /// available for the given gameplay trigger by calling <function name>
        /// Then, if there is a message, the client is responsible for shwoing it when possible.
        /// If at a later point the message is no longer needed or the client sees fit to dismiss it,
        /// <function name> can be called and the message will be dismissed if it was showing,
        /// no change if otherwise.
        /// </summary>
        void DismissCurrentMessage();
    }
}
