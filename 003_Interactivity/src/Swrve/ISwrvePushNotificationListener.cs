/*
 * Declares callbacks for a received push notification and for opening from one, each given the
 * notification as a string-keyed dictionary.
 */
using Swrve.Helpers;
using System.Collections.Generic;

namespace Swrve
{
    public interface ISwrvePushNotificationListener
    {
        void OnNotificationReceived(Dictionary<string, object> notificationJson);

        void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
    }
}
