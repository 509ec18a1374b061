namespace Swrve.Messaging
{
    /// <summary>
    /// The client game should implement this interface
    /// if they wish to override the launching of the game's appstore url
    /// disregarding where the button was clicked
    /// </summary>
    public interface ISwrveInstallButtonListener
    {
        /// <summary>
        /// If the listener returns false then after evaluating this method, the message will
        /// be dismissed and the url will be launched
        /// If the listener returns true then it is left up to the listener to
        /// handle any subsequent action, i.e. to dismiss when needed
        /// </summary>
        /// <param name="gameAppStoreUrl">The associated url</param>
        /// <returns>True if a url was launched</returns>
        bool OnAction(string gameAppStoreUrl);
    }
}
