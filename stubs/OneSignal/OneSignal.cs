// Stand-in for the OneSignal push notification SDK for Unity. Not the real SDK and no network:
// init succeeds and logs one line; no push ever arrives, so the opened handler is never called.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public class UnityBuilder
    {
        internal string appID;
        internal NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            Debug.Log("OneSignal initialized (app id " + appID + ")");
        }
    }

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder { appID = appID };
    }
}
