// The Market job: the stock kept for an hour, buying gear and skill scrolls for gold.
using System;
using UnityEngine;
using Xunit;

public class MarketTests
{
    /// <summary>
    /// FindObjectOfType returns one gear row from the listing, not a particular one, so tests use
    /// whatever item it holds.
    /// </summary>
    static MarketGearItem OpenMarket(MenuController menu)
    {
        menu.GoToMarketPage();
        Boot.StepUntil(() => !menu.GetIsLoading());
        return UnityEngine.Object.FindObjectOfType<MarketGearItem>();
    }

    // Presses a listing's buy button and answers the box: Yes to a purchase question, Ok to a refusal. Returns the box's text.
    static string Buy(Action buyButton)
    {
        buyButton();
        MessageEvent box = UnityEngine.Object.FindObjectOfType<MessageEvent>();
        // The text is read before the click, because answering closes the box.
        string text = box.MessageField.text;
        (box.YesButton ?? box.OkButton).onClick.Invoke();
        Player.Step(2);
        return text;
    }

    /// <summary>
    /// Matches the saved entry by new-item id, because a loaded save holds copies, not the same
    /// objects. It yields null once the entry is gone from the stock.
    /// </summary>
    static MarketData.MarketItem Saved(EquitableItem gear) =>
        PlayerManager.Instance.LoadMarketData().gearItemList.Find(x => ((EquitableItem)x.item).GetNewItemId() == gear.GetNewItemId());

    [Fact]
    public void BuyingGearPaysItsPriceAndItStaysSoldAfterARestart()
    {
        Town.NewGame();
        MarketGearItem row = OpenMarket(Town.Continue());
        // Counts the rows under the gear row's parent, which is the size of the listing before the
        // purchase.
        int listed = row.transform.parent.childCount;
        EquitableItem gear = (EquitableItem)row.item.item;
        int gold = PlayerManager.Instance.GetGold();

        Buy(row.ButtonClick_Buy);
        Assert.Equal(gold - gear.GetBuyingPrice(), PlayerManager.Instance.GetGold());
        // Before any restart, the bought object itself is in the item list.
        Assert.Contains(gear, PlayerManager.Instance.GetItemList());

        row = OpenMarket(Town.Continue());
        Assert.Equal(gold - gear.GetBuyingPrice(), PlayerManager.Instance.GetGold());
        // After the restart the item is a loaded copy, so it is matched by id, not by reference.
        Assert.Contains(PlayerManager.Instance.GetItemList(), x => x is EquitableItem e && e.GetNewItemId() == gear.GetNewItemId());
        Assert.Equal(MarketData.ItemStatus.Sold, Saved(gear).status);
        // The sold row is dropped from the listing: one fewer child, and no row left with that id.
        Assert.Equal(listed - 1, row.transform.parent.childCount);
        Assert.DoesNotContain(row.transform.parent.gameObject.GetComponentsInChildren<MarketGearItem>(), x => ((EquitableItem)x.item.item).GetNewItemId() == gear.GetNewItemId());
        Assert.Empty(Player.Exceptions);
    }

    // The saved gold as the next start reads it (PlayerInfo: name_hero_gold_storageSet).
    static MenuController RestartWithGold(int gold)
    {
        string[] info = PlayerPrefs.GetString("PlayerInfo").Split('_');
        // Field 2 of the underscore-split record is gold, so a gold of 99 turns "A_1_250_0" into
        // "A_1_99_0".
        info[2] = gold.ToString();
        PlayerPrefs.SetString("PlayerInfo", string.Join("_", info));
        return Town.Continue();
    }

    [Fact]
    public void TooLittleGoldIsRefusedAndAScrollCostsItsSkillPrice()
    {
        Town.NewGame();
        MarketGearItem row = OpenMarket(Town.Continue());
        SkillScroll scroll = (SkillScroll)UnityEngine.Object.FindObjectOfType<MarketScrollItem>().item.item;
        int price = SkillManager.Instance.GetSkillInfo(scroll.GetSkillScrollId()).GetPurchasePrice();
        // Sets gold one below the cheaper of the two prices, so both purchases are refused. A
        // scroll at 120 and gear at 80 give 79.
        int gold = Math.Min(price, ((EquitableItem)row.item.item).GetBuyingPrice()) - 1;

        row = OpenMarket(RestartWithGold(gold));
        int items = PlayerManager.Instance.GetItemList().Count;
        int scrolls = PlayerManager.Instance.GetSkillScrollIdList().Count;
        Assert.Contains("Insufficient gold", Buy(row.ButtonClick_Buy));
        Assert.Contains("Insufficient gold", Buy(UnityEngine.Object.FindObjectOfType<MarketScrollItem>().ButtonClick_Buy));
        // A refusal changes nothing: gold, item and scroll counts stay the same, and the gear
        // stays Available in the save.
        Assert.Equal(gold, PlayerManager.Instance.GetGold());
        Assert.Equal(items, PlayerManager.Instance.GetItemList().Count);
        Assert.Equal(scrolls, PlayerManager.Instance.GetSkillScrollIdList().Count);
        Assert.Equal(MarketData.ItemStatus.Available, Saved((EquitableItem)row.item.item).status);

        // Gold equal to the scroll's skill price drops to exactly 0 after the purchase, which
        // proves the charge is that price.
        OpenMarket(RestartWithGold(price));
        MarketScrollItem scrollRow = UnityEngine.Object.FindObjectOfType<MarketScrollItem>();
        Assert.Contains("Are you sure", Buy(scrollRow.ButtonClick_Buy));
        Assert.Equal(0, PlayerManager.Instance.GetGold());
        Assert.Equal(scrolls + 1, PlayerManager.Instance.GetSkillScrollIdList().Count);
        Assert.Equal(MarketData.ItemStatus.Sold, PlayerManager.Instance.LoadMarketData().scrollItemList.Find(x => ((SkillScroll)x.item).GetSkillScrollId() == scroll.GetSkillScrollId()).status);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheStockIsKeptWithinTheHourAndRestockedAfterIt()
    {
        Town.NewGame();
        MarketGearItem row = OpenMarket(Town.Continue());
        EquitableItem gear = (EquitableItem)row.item.item;
        // Buying first gives the stock a Sold entry whose survival or reset can then be checked.
        Buy(row.ButtonClick_Buy);

        // 59 and 61 minutes fall on either side of the one-hour restock.
        foreach (int minutes in new[] { 59, 61 })
        {
            // The saved stock as a game closed that many minutes after its last restock leaves it.
            string[] saved = PlayerPrefs.GetString("MarketItemData").Split(';');
            // Field 0 of the ';'-split save is the last restock time in round-trip "O" format.
            // Backdating it makes the next Continue see a stock that old.
            saved[0] = (DateTime.UtcNow - TimeSpan.FromMinutes(minutes)).ToString("O");
            PlayerPrefs.SetString("MarketItemData", string.Join(";", saved));
            OpenMarket(Town.Continue());
            MarketData data = PlayerManager.Instance.LoadMarketData();
            // Within the hour the same stock is kept, so the bought gear is still Sold.
            if (minutes < 60) Assert.Equal(MarketData.ItemStatus.Sold, Saved(gear).status);
            else
            {
                // After the hour the stock is regenerated: the bought gear's id is gone, the
                // restock time is within a minute of now, and every gear entry is Available.
                Assert.Null(Saved(gear));
                Assert.True(DateTime.UtcNow - data.lastRefreshTime < TimeSpan.FromMinutes(1));
                Assert.All(data.gearItemList, x => Assert.Equal(MarketData.ItemStatus.Available, x.status));
            }
        }
        Assert.Empty(Player.Exceptions);
    }
}
