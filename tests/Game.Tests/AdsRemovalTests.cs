/*
 * Drives the ad-removal purchase end to end through the settings page: a purchase before the store
 * reports the product paid fails and ads still show after a won battle, while a paid one disables
 * the button and stops them. Restore, across deleted saves, brings the purchase back only once it
 * has been paid. Private members are read by reflection, and both tests end by asserting that no
 * exception was recorded.
 */
using System;
using System.IO;
using System.Reflection;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsRemovalTests
{
    /// <summary>
    /// Reading the handler's private constant means the tests mark as paid the same product ID the
    /// settings page buys; GetField gives null if the field is absent, and this initializer then
    /// throws, failing every test here.
    /// </summary>
    static readonly string AdsRemovalId = (string)typeof(IAPStoreHandler).GetField("ADS_REMOVAL_ID", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    static bool AdsRemoved => PlayerManager.Instance.IsAdsRemovalActivated();

    /// <summary>
    /// The button's interactable flag is the visible sign of the purchase state: true while ads are
    /// on, false once removal is active.
    /// </summary>
    static Button AdsRemovalButton(SettingPage page) =>
        (Button)typeof(SettingPage).GetField("adsRemovalButtonRef", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

    // Frames for the store's answer, then the message box it left on screen answered Ok: its text.
    static string Answer()
    {
        Player.Step(5);
        return Ui.Answer();
    }

    // A stage won (the cheat "win" inside it, the artifact found tapped away), then the result page's button back to town: whether an ad was shown.
    static bool AdShownAfterVictory(MenuController menu)
    {
        Boot.StepUntil(() => menu.GetCurrentPage() == null && !menu.GetIsLoading());
        Battle.Enter(menu);
        CheatCodeTests.Enter("win");
        ResultPage page = null;
        // The mouse is pressed each frame for at most 600 frames until a ResultPage exists; if
        // none appears, page stays null and the click below throws.
        for (int i = 0; i < 600 && (page = UnityEngine.Object.FindObjectOfType<ResultPage>()) == null; i++)
        {
            Player.PressMouse(0);
            Player.Step();
        }
        // Only output written during ClickToGoToTown is captured; the finally restores Console.Out
        // even if the click throws, so later code never writes into this buffer.
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { page.ClickToGoToTown(); } finally { Console.SetOut(console); }
        Boot.StepUntil(() => Player.Scene == "MainMenu");
        Player.Step();
        return log.ToString().Contains("Advertisement: ad shown");
    }

    [Fact]
    public void AdsStayUntilThePurchaseIsPaidThenNoAdAfterAVictory()
    {
        Town.NewGame();
        MenuController menu = CheatCodeTests.WithCheats(() => Town.Continue());
        SettingPage page = GooglePlayTests.OpenSettings(menu);
        page.ClickToPurchaseAdsRemoval();
        // Nothing is marked paid yet, so the store's answer is a failure and ads stay active.
        Assert.StartsWith("Purchase Unsuccessful.", Answer());
        Assert.False(AdsRemoved);
        Assert.True(AdsRemovalButton(page).interactable);
        page.ClosePage();
        Assert.True(AdShownAfterVictory(menu));
        // The victory must also have been logged as an analytics hit, with the stage won in normal
        // mode.
        Assert.Contains("LogEvent(Battle, Finished Battle in Normal Mode, Win, 0)", GooglePlayServiceController.Instance.googleAnalytics.hits);

        menu = UnityEngine.Object.FindObjectOfType<MenuController>();
        page = GooglePlayTests.OpenSettings(menu);
        // From here on the store reports the product as paid, so the same button press now
        // succeeds.
        GoogleIAB.SetPaidForTest(AdsRemovalId, true);
        page.ClickToPurchaseAdsRemoval();
        Assert.Equal("You have successfully removed advertisement.", Answer());
        Assert.True(AdsRemoved);
        Assert.False(AdsRemovalButton(page).interactable);
        page.ClosePage();
        Assert.False(AdShownAfterVictory(menu));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void RestoreBringsBackOnlyWhatWasBoughtOnAWipedSave()
    {
        MenuController menu = Town.NewGame();
        SettingPage page = GooglePlayTests.OpenSettings(menu);
        page.ClickToRestoreInAppPurchases();
        Assert.Equal("Nothing to restore from in-app purchase.", Answer());
        Assert.False(AdsRemoved);
        GoogleIAB.SetPaidForTest(AdsRemovalId, true);
        page.ClickToPurchaseAdsRemoval();
        Assert.Equal("You have successfully removed advertisement.", Answer());

        // Deleting progress wipes the save; the paid flag at the store stays, which is what the
        // restore below relies on.
        menu.ClickToDeleteProgress();
        Boot.StepUntil(() => Player.Scene == "StartingScene");
        page = GooglePlayTests.OpenSettings(Town.NewGameFromTitle());
        Assert.False(AdsRemoved);
        Assert.True(AdsRemovalButton(page).interactable);
        page.ClickToRestoreInAppPurchases();
        Assert.Equal("You have successfully restored your in-app purchases.", Answer());
        Assert.True(AdsRemoved);
        Assert.False(AdsRemovalButton(page).interactable);

        menu = UnityEngine.Object.FindObjectOfType<MenuController>();
        menu.ClickToDeleteProgress();
        Boot.StepUntil(() => Player.Scene == "StartingScene");
        page = GooglePlayTests.OpenSettings(Town.NewGameFromTitle());
        page.ClickToPurchaseAdsRemoval();
        // On a wiped save whose product is already paid, pressing purchase gives the restore
        // message rather than the purchase one.
        Assert.Equal("You have successfully restored your in-app purchases.", Answer());
        Assert.True(AdsRemoved);
        Assert.Empty(Player.Exceptions);
    }
}
