// Stand-in for Google Play Games (GooglePlayGames) and Unity's Social API: nobody is signed in unless the environment
// variable GOOGLE_PLAY_ACCOUNT names an account, which Google Play sign-in then signs in (Social.localUser stays nobody).
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class Nobody : ILocalUser
        {
            public string id { get { return ""; } }
            public string userName { get { return ""; } }
            public bool authenticated { get { return false; } }
        }
        public static ILocalUser localUser { get; } = new Nobody();
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() { return Instance; }
        static string account = "";   // the account signed in, "" for nobody
        internal static void Reset() { account = ""; }

        /// <summary>The account named by the environment variable GOOGLE_PLAY_ACCOUNT signs in; without it nobody does. The callback answers on the next frame.</summary>
        public void Authenticate(Action<bool> callback)
        {
            EngineLoop.Later(() =>
            {
                account = Environment.GetEnvironmentVariable("GOOGLE_PLAY_ACCOUNT") ?? "";
                callback?.Invoke(account.Length > 0);
            });
        }
        public bool IsAuthenticated() { return account.Length > 0; }
        public string GetUserId() { return account; }
        public string GetUserDisplayName() { return account; }
        public void SignOut() { account = ""; }
    }
}
