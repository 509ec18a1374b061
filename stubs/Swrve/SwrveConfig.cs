// Stand-in for the Swrve SDK's SwrveConfig: the settings given before Init.
using System.Collections.Generic;

public class SwrveConfig
{
    public string UserId;

    public bool PushNotificationEnabled;

    public HashSet<string> PushNotificationEvents;
}
