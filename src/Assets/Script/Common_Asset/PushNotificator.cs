using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets up Pushwoosh when Start runs. The static helpers do nothing until Start has completed.
/// </summary>
public class PushNotificator : MonoBehaviour
{
    void Start()
    {
        Pushwoosh.ApplicationCode = "YOUR-PUSHWOOSH-APP-CODE"; // AppCode for the iOS version of the app
        Pushwoosh.GcmProjectNumber = "YOUR-GCM-PROJECT-NUMBER"; // This config element is present for Android version, please ignore it in iOS build

        // setting Pushwoosh push notifications callbacks
        Pushwoosh.Instance.OnRegisteredForPushNotifications += OnRegisteredForPushNotifications;
        Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications += OnFailedToRegisteredForPushNotifications;
        Pushwoosh.Instance.OnPushNotificationsReceived += OnPushNotificationsReceived;


        // Registration follows the stored push preference on every launch, so a disabled
        // preference also unregisters this device.
        if (DataDic.chkPushState())
        {
            Pushwoosh.Instance.RegisterForPushNotifications(); //Register for push notifications.
        }
        else
        {
            Pushwoosh.Instance.UnregisterForPushNotifications();
        }

        Pushwoosh.Instance.SetUserId("%userId%"); // Sets User ID using the example macros header


        // Posts any platform-specific events. Event attributes should be treated as constants and not include dynamic or user tracking data in them
        Dictionary<String, object> events = new Dictionary<String, object>
        {
            { "attribute" , "value" }
        };
        Pushwoosh.Instance.PostEvent("applicationOpened", events); //applicationOpened for a platform-specific application started event


        //You may also want to check for a launch notification, which would occur if the user tapped the push notification to launch your app when not already running.
        Pushwoosh.Instance.GetLaunchNotification();

        // Set last, so local notifications can only be scheduled or cleared after the callbacks
        // and registration above are in place.
        isInitiated = true;
    }




    static bool isInitiated = false;
    public static void setLocalNotifications(string txt, int second)
    {
        // Scheduling also requires the push preference. Clearing below does not, so pending local
        // notifications can still be removed after the user opts out.
        if (isInitiated && DataDic.chkPushState())
        {
            Pushwoosh.Instance.ScheduleLocalNotification(txt, second);
        }
    }

    static void setLocalNotificationIOS(string text, int seconds)
    {
    }

    public static void clearLocalNotificationIOS()
    {
    }

    public static void clearLocalNotifications()
    {
        if (isInitiated)
        {
            Pushwoosh.Instance.ClearLocalNotifications();
        }
    }

    public void OnSubscribe()
    {
        Pushwoosh.Instance.RegisterForPushNotifications();
    }

    public void OnUnsubscribe()
    {
        Pushwoosh.Instance.UnregisterForPushNotifications();
    }

    // Callback for push registration
    void OnRegisteredForPushNotifications(string token)
    {
    }

    // Callback for push registration error
    void OnFailedToRegisteredForPushNotifications(string error)
    {
    }

    // Callback for push notification
    void OnPushNotificationsReceived(string payload)
    {
    }
}
