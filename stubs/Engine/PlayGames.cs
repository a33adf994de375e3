// Stand-in for Google Play Games (GooglePlayGames) and Unity's Social API: nobody is signed in, so sign-in answers false on the next frame.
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
        /// <summary>Nobody signs in: the callback gets false on the next frame.</summary>
        public void Authenticate(Action<bool> callback) { EngineLoop.Later(() => callback?.Invoke(false)); }
        public bool IsAuthenticated() { return false; }
        public string GetUserId() { return ""; }
        public string GetUserDisplayName() { return ""; }
        public void SignOut() { }
    }
}
