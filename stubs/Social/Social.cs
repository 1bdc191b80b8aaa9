// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (the active sign-in platform), so the scripts can run without the engine.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    // Unity's default platform: signs in locally, shows nothing.
    public class Local : ISocialPlatform, ILocalUser
    {
        bool signedIn;
        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return signedIn; } }
        public string userName { get { return signedIn ? "Local User" : string.Empty; } }
        public void Authenticate(Action<bool> callback) { signedIn = true; callback(true); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        /// <summary>
        /// This is a settable field that always starts as Local. In Unity, Active is a property
        /// whose default depends on the build platform.
        /// </summary>
        public static ISocialPlatform Active = new Local();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
