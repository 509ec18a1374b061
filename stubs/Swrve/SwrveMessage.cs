// Stand-in for the Swrve SDK's SwrveMessage and SwrveMessageFormat (namespace Swrve.Messaging): an in-app
// message and one of its formats. None is ever shown, so they hold nothing.
namespace Swrve.Messaging
{
    public class SwrveMessage
    {
    }

    public class SwrveMessageFormat
    {
    }
}
