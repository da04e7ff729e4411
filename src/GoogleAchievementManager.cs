/*
 * Wraps Google Play Games achievements in static calls. Initialize makes Play Games the active
 * Unity Social platform, so it must run before the Social calls here can reach it; showing the
 * achievements screen signs the user in first.
 */
using System;

public class GoogleAchievementManager
{
    public static void Initialize()
    {
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    public static void SignIn(Action<bool> onCompleteCallback)
    {
        if (IsUserAuthenticated())
        {
            onCompleteCallback(true);
        }
        else
        {
            // Passing false for silent lets authentication show the sign-in prompt instead of
            // failing quietly.
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(onCompleteCallback, false);
        }
    }

    public static void SignOut()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
    }

    public static void RevealAchievement(string achievementId)
    {
        // Reporting 0 percent makes a hidden achievement visible without granting progress, while
        // 100 unlocks it.
        UpdateAchievementProgress(achievementId, 0.0f);
    }

    public static void UnlockAchievement(string achievementId)
    {
        UpdateAchievementProgress(achievementId, 100.0f);
    }

    private static void UpdateAchievementProgress(string achievementId, double completionPercentage)
    {
        // The result is ignored, so callers learn nothing of success or failure.
        UnityEngine.Social.ReportProgress(achievementId, completionPercentage, (bool success) => {
        });
    }

    public static void ShowAchievementsUI()
    {
        SignIn(CallToShowAchievementsUI);
    }

    private static void CallToShowAchievementsUI(bool success)
    {
        // The screen opens only after a successful sign-in; a failed one does nothing.
        if (success)
        {
            UnityEngine.Social.ShowAchievementsUI();
        }
    }

    public static bool IsUserAuthenticated()
    {
        return UnityEngine.Social.localUser.authenticated;
    }
}
