/*
 * Checks the Google Play sign-in toggle on the settings page, the achievements reported to
 * PlayGamesPlatform, and the analytics hits that GooglePlayServiceController records as strings.
 * Cheat codes from CheatCodeTests raise gold to the gold achievement's target, so a report can be
 * observed. The second test shows that nothing is reported while signed out, and that the next
 * Continue signs in and reports it. Quit durations are parsed back out of the recorded hits and
 * bounded against the FirstTimeDateTime save.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class GooglePlayTests
{
    /// <summary>
    /// This id is used only to look up the gold achievement's target in AchievementManager.
    /// </summary>
    const uint GoldAchievementId = 2;

    // The town's settings button (it closes a page that is open first), then frames until the page is down.
    public static SettingPage OpenSettings(MenuController menu)
    {
        SettingPage page = null;
        // Loading must end before CheckPage. The search then repeats until a SettingPage exists
        // and loading has stopped again; the assignment inside the lambda hands the found page
        // out.
        Boot.StepUntil(() => !menu.GetIsLoading());
        menu.CheckPage();
        Boot.StepUntil(() => (page = Object.FindObjectOfType<SettingPage>()) != null && !menu.GetIsLoading());
        return page;
    }

    /// <summary>
    /// Builds "money:" followed by the target, so a target of 500 gives "money:500", which brings
    /// gold up to the achievement's goal.
    /// </summary>
    static string CollectGoldAchievement() =>
        "money:" + AchievementManager.Instance.GetAchievementInfo(GoldAchievementId).GetAchievementTarget();

    /// <summary>
    /// The achievements the Play Games instance has recorded, keyed by id with their progress as
    /// the value.
    /// </summary>
    static Dictionary<string, double> Reported => PlayGamesPlatform.Instance.achievements;

    /// <summary>
    /// FirstTimeDateTime holds a DateTime's binary form as text. The cast truncates the elapsed
    /// time to whole seconds.
    /// </summary>
    static long SecondsSinceFirstStart() =>
        (long)(System.DateTime.UtcNow - System.DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("FirstTimeDateTime")))).TotalSeconds;

    // The duration the last quit sent in the "Total duration played" event.
    static long DurationSent(List<string> hits) =>
        long.Parse(hits.Last(h => h.StartsWith("LogEvent(Duration, Total duration played")).Split(", ")[3].TrimEnd(')'));

    [Fact]
    public void SignInFromSettingsReportsAchievementsAndHeroChoiceIsLogged()
    {
        MenuController menu = CheatCodeTests.WithCheats(() => Town.NewGame(2));
        // Choosing hero 2 logs a Character Selection hit that names Scarlet with a value of 1.
        Assert.Contains("LogEvent(Character, Character Selection, Scarlet, 1)", GooglePlayServiceController.Instance.googleAnalytics.hits);

        SettingPage page = OpenSettings(menu);
        Assert.Equal("Google\nSign-in", page.androidSignInTextRef.text);
        page.ClickToToggleSigning();
        Assert.True(GoogleAchievementManager.IsUserAuthenticated());
        Assert.Equal("Google\nSign-out", page.androidSignInTextRef.text);
        Assert.True(page.signInButtonRef.interactable);

        CheatCodeTests.Enter(CollectGoldAchievement());
        // The whole dictionary is compared, so any second reported achievement fails the check,
        // not only a wrong value.
        Assert.Equal(new Dictionary<string, double> { { "YOUR_ACHIEVEMENT_ID_GOLD", 100 } }, Reported);

        // The page is looked up again before toggling back; after the toggle, signed out, the
        // label returns to Sign-in.
        page = OpenSettings(menu);
        page.ClickToToggleSigning();
        Assert.False(GoogleAchievementManager.IsUserAuthenticated());
        Assert.Equal("Google\nSign-in", page.androidSignInTextRef.text);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void SignedOutNothingIsReportedUntilTheNextStartSignsInAndAQuitSendsTheTimeSinceTheFirstStart()
    {
        CheatCodeTests.WithCheats(() => Town.NewGame());
        string firstPlayed = PlayerPrefs.GetString("FirstTimeDateTime");
        Assert.False(GoogleAchievementManager.IsUserAuthenticated());
        CheatCodeTests.Enter(CollectGoldAchievement());
        // Reaching the goal while signed out adds nothing to Reported.
        Assert.Empty(Reported);

        List<string> hits = GooglePlayServiceController.Instance.googleAnalytics.hits;
        // The elapsed time is taken before Continue and again after it, so the duration sent by
        // the quit inside Continue must fall between the two.
        long played = SecondsSinceFirstStart();
        MenuController menu = Town.Continue();
        Assert.InRange(DurationSent(hits), played, SecondsSinceFirstStart());
        Assert.True(GoogleAchievementManager.IsUserAuthenticated());
        // The achievement missed while signed out is reported once the restart signs in. The
        // first-start time survives the restart unchanged.
        Assert.Equal(100, Reported["YOUR_ACHIEVEMENT_ID_GOLD"]);
        Assert.Equal(firstPlayed, PlayerPrefs.GetString("FirstTimeDateTime"));
        Assert.NotEqual("", PlayerPrefs.GetString("LastPlayedTime"));
        Assert.Contains("StartSession()", GooglePlayServiceController.Instance.googleAnalytics.hits);

        // Quit at the title after Delete progress: no first start is saved, so the time sent counts as 0.
        OpenSettings(menu);
        menu.ClickToDeleteProgress();
        Boot.StepUntil(() => Player.Scene == "StartingScene");
        hits = GooglePlayServiceController.Instance.googleAnalytics.hits;
        Application.Quit();
        Assert.Empty(Player.Exceptions);
        Assert.Equal(0, DurationSent(hits));
        // On quit, the session stop is the last hit recorded.
        Assert.Equal("StopSession()", hits.Last());
    }
}
