// Stands in for UnityEngine.Social and UnityEngine.SocialPlatforms: sign-in and achievement reports through the active platform.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Active starts as a Local platform on every target in this stub, whereas Unity picks Game
        /// Center on iOS and Local elsewhere.
        /// </summary>
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    // The default platform: a local user who signs in at once; achievement progress kept in memory.
    public class Local : ISocialPlatform, ILocalUser
    {
        public readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        public bool authenticated { get; private set; }
        public ILocalUser localUser => this;
        public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { this.progress[achievementID] = progress; callback?.Invoke(true); }
        public void ShowAchievementsUI() { }
    }
}
