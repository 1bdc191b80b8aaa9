// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform: a plain sign-in that always succeeds locally and signs out.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform instance;
        bool signedIn;

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return signedIn; } }
        public string userName { get { return signedIn ? "Play Games Player" : string.Empty; } }
        /// <summary>
        /// This stub succeeds at once, unlike Google Play Games, where sign-in can fail.
        /// </summary>
        public void Authenticate(Action<bool> callback) { signedIn = true; callback(true); }
        public void SignOut() { signedIn = false; }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}
