// Stand-in for the Google Play Games plug-in: a local player signs in at once, achievement progress is kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        public static bool DebugLogEnabled { get; set; }
        public Dictionary<string, double> achievements = new Dictionary<string, double>();
        PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>
        /// The configuration is ignored and any earlier instance is replaced, whereas the plug-in
        /// uses the configuration to set itself up.
        /// </summary>
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// The silent flag is ignored and sign-in always succeeds at once, whereas the plug-in can
        /// fail or show its sign-in UI.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            user.Authenticate(callback);
        }

        public void SignOut()
        {
            user.authenticated = false;
        }

        // Progress 0 reveals, 100 unlocks; progress is only reported while signed in and never goes back.
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
            {
                double old;
                achievements.TryGetValue(achievementID, out old);
                achievements[achievementID] = Math.Max(old, progress);
            }
            if (DebugLogEnabled)
            {
                Debug.Log("PlayGamesPlatform: ReportProgress " + achievementID + " " + progress + " " + user.authenticated);
            }
            callback(user.authenticated);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("PlayGamesPlatform: achievements shown");
        }
    }

    class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

// Types the plug-in's fragments in the game name, with no member used.
namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}
