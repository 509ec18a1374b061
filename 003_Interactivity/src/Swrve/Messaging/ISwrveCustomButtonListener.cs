namespace Swrve.Messaging
{
    /// <summary>
    /// The client game should implement this interface
    /// if they wish to handle custom button events disregarding where the button was clicked
    /// </summary>
    public interface ISwrveCustomButtonListener
    {
        /// <summary>
        /// The action arrives as a plain string, and its meaning is left to the implementer.
        /// </summary>
        void OnAction(string customAction);
    }
}
