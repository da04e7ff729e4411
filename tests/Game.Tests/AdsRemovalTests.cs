using System.Reflection;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsRemovalTests
{
    static readonly string AdsRemovalId = (string)typeof(IAPStoreHandler).GetField("ADS_REMOVAL_ID", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    static bool AdsRemoved => PlayerManager.Instance.IsAdsRemovalActivated();

    static Button AdsRemovalButton(SettingPage page) =>
        (Button)typeof(SettingPage).GetField("adsRemovalButtonRef", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

    // Frames for the store's answer, then the title of the message box it left on screen.
    static string Answer()
    {
        Player.Step(5);
        return Object.FindObjectOfType<MessageEvent>().TitleField.text;
    }

    [Fact]
    public void RestoreBringsBackOnlyWhatWasBoughtOnAWipedSave()
    {
        MenuController menu = Town.NewGame();
        SettingPage page = GooglePlayTests.OpenSettings(menu);
        page.ClickToRestoreInAppPurchases();
        Assert.Equal("No Purchases", Answer());
        Assert.False(AdsRemoved);
        GoogleIAB.SetPaidForTest(AdsRemovalId, true);
        page.ClickToPurchaseAdsRemoval();
        Assert.Equal("Purchase Successful", Answer());

        menu.ClickToDeleteProgress();
        Boot.StepUntil(() => Player.Scene == "StartingScene");
        page = GooglePlayTests.OpenSettings(Town.NewGameFromTitle());
        Assert.False(AdsRemoved);
        Assert.True(AdsRemovalButton(page).interactable);
        page.ClickToRestoreInAppPurchases();
        Assert.Equal("Restore Complete", Answer());
        Assert.True(AdsRemoved);
        Assert.False(AdsRemovalButton(page).interactable);

        menu = Object.FindObjectOfType<MenuController>();
        menu.ClickToDeleteProgress();
        Boot.StepUntil(() => Player.Scene == "StartingScene");
        page = GooglePlayTests.OpenSettings(Town.NewGameFromTitle());
        page.ClickToPurchaseAdsRemoval();
        Assert.Equal("Restore Complete", Answer());
        Assert.True(AdsRemoved);
        Assert.Empty(Player.Exceptions);
    }
}
