/*
 * Holds static login and client settings. init fills the device-based ids, version, platform,
 * provider and server URLs, and the two builders turn these into request query text.
 */
using UnityEngine;

public class Setting {
    public static int streamAssetVersion = 100;

    public static string locale_image;
    public static string locale = "JP";
    public static string uid1;
    public static string uid2;
    public static string version;
    public static string platform;
    public static string provider;
    public static string userData = string.Empty;

    public static string loginUrl;
    public static string baseGameUrl;
    public static string baseResUrl;
    public static string requestAbUrl = "http://login.defence.example/game/dl/Top?locale=jp&atype=0&platform=";
    public static string requestLoginUrl = "http://203.0.113.10:10020/game/login/Login";
    

    public Setting() {
    }

    public static void init() {
        string uniqID = SystemInfo.deviceUniqueIdentifier;
        version = "1.0.1";
        uid1 = uniqID;
        // Both ids hold the device's unique identifier.
        uid2 = uid1;
        platform = "none";
        provider = "googleplay";
        baseGameUrl = "http://game.defence.example/game/"; ;
        requestLoginUrl = "http://login.defence.example/game/login/Login";
        // A non-empty GAME_LOGIN_URL environment variable overrides the login URL set just above.
        string envLoginUrl = System.Environment.GetEnvironmentVariable("GAME_LOGIN_URL");
        if (!string.IsNullOrEmpty(envLoginUrl)) {
            requestLoginUrl = envLoginUrl;
        }

    }

    /// <summary>
    /// Builds the login query with no leading separator, appending each value as it is.
    /// </summary>
    internal static string getLoginParam() {
        System.Text.StringBuilder param = new System.Text.StringBuilder();
        param.Append("uid1=").Append(uid1);
        param.Append("&uid2=").Append(uid2);
        param.Append("&version=").Append(version);
        param.Append("&platform=").Append(platform);
        param.Append("&provider=").Append(provider);
        param.Append("&user_data=").Append(userData);
        return param.ToString();
    }

    /// <summary>
    /// Every field starts with an ampersand so the result can be appended to another query. Device
    /// model and OS are URL-escaped, while the language name is appended as it is.
    /// </summary>
    internal static string getUserInfoParam() {
        System.Text.StringBuilder param = new System.Text.StringBuilder();

        param.Append("&extra_1=").Append(Application.systemLanguage.ToString());

        param.Append("&extra_2=").Append(WWW.EscapeURL(SystemInfo.deviceModel));
        param.Append("&extra_3=").Append(WWW.EscapeURL(SystemInfo.operatingSystem));
        return param.ToString();
    }
}
