// Stand-in for the Swrve SDK's SwrveSDK: analytics and in-app messages, no network. After Init it counts as
// initialised; events and user updates are not sent anywhere and no message is ever shown, so the listeners
// are only kept.
using System.Collections.Generic;
using Swrve.Messaging;

public class SwrveSDK
{
    public ISwrveCustomButtonListener GlobalCustomButtonListener;

    public ISwrveMessageListener GlobalMessageListener;

    public bool Initialised { get; private set; }

    public void Init(SwrveComponent component, int appId, string apiKey, SwrveConfig config)
    {
        Initialised = true;
    }

    public void NamedEvent(string name, Dictionary<string, string> payload)
    {
    }

    public void UserUpdate(Dictionary<string, string> attributes)
    {
    }
}
