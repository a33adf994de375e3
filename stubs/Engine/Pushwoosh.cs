// Stand-in for the Pushwoosh push-notification plug-in: accepts the calls and does nothing else (no event is ever raised).
using System.Collections.Generic;

public class Pushwoosh
{
    public delegate void RegistrationSuccessHandler(string token);
    public delegate void RegistrationErrorHandler(string error);
    public delegate void NotificationHandler(string payload);

    public static string ApplicationCode { get; set; }
    public static string GcmProjectNumber { get; set; }
    public static Pushwoosh Instance { get; } = new Pushwoosh();

    public event RegistrationSuccessHandler OnRegisteredForPushNotifications;
    public event RegistrationErrorHandler OnFailedToRegisteredForPushNotifications;
    public event NotificationHandler OnPushNotificationsReceived;

    public void RegisterForPushNotifications() { }
    public void UnregisterForPushNotifications() { }
    public void SetUserId(string userId) { }
    public void PostEvent(string eventName, IDictionary<string, object> attributes) { }
    public string GetLaunchNotification() { return null; }
    public int ScheduleLocalNotification(string text, int seconds) { return 0; }
    public void ClearLocalNotifications() { }
}
