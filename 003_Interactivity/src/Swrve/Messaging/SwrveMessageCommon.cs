/*
 * Names message button actions (install, dismiss, custom) and message orientations.
 */
namespace Swrve.Messaging
{
    public enum SwrveActionType
    {
        Install,
        Dismiss,
        Custom
    }

    public enum SwrveOrientation
    {
        Portrait,
        Landscape,
        Both
    }
}
