// Stand-in for Unity's Application, Screen, SystemInfo, Caching and Debug: a Japanese-language Android device of 1280x720 that logs to the console.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23 }
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        /// <summary>Stand-in hook: set when the game calls Quit().</summary>
        public static bool quitRequested;

        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath
        {
            get { var p = Path.Combine(Path.GetTempPath(), "unity-standin-persistent"); Directory.CreateDirectory(p); return p; }
        }
        /// <summary>
        /// Only prints the URL, whereas Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[Application.OpenURL] " + url); }
        /// <summary>
        /// Setting the flag is all this does: the program keeps running, whereas Unity's player
        /// exits.
        /// </summary>
        public static void Quit() { quitRequested = true; Console.WriteLine("[Application.Quit]"); }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        /// <summary>
        /// The fullscreen argument is ignored.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class SystemInfo
    {
        static string id;
        // Stable per machine: a hash of the machine and user names.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id != null) return id;
                using (var sha = SHA1.Create())
                {
                    var h = sha.ComputeHash(Encoding.UTF8.GetBytes("unity-standin:" + Environment.MachineName + ":" + Environment.UserName));
                    var sb = new StringBuilder();
                    foreach (var b in h) sb.Append(b.ToString("x2"));
                    return id = sb.ToString();
                }
            }
        }
        public static string deviceModel { get { return "StandIn Device"; } }
        public static string operatingSystem { get { return "Android OS 7.0 / API-24 (stand-in)"; } }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        /// <summary>
        /// Deletes nothing, yet reports success.
        /// </summary>
        public static bool CleanCache() { return true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }
}
