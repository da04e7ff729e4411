/*
 * Exercises the armory page through taps and drags on its UI: equipping starter gear and checking
 * the shown damage, selling items, per-hero equipment, repairing broken gear, unlocking storage
 * and learning or selling skill scrolls. Helpers open the page, pick items by ID and find their
 * grid cells, and several tests restart through Town.Continue to check that gold, items and
 * equipment were saved. Each test ends by asserting that no exception was recorded.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArmoryTests
{
    static InventoryPage Open(MenuController menu) => Ui.Open<InventoryPage>(menu, m => m.GoToArmoryPage());

    /// <summary>
    /// First throws if no item has that ID, and the cast throws if the match is not equipment.
    /// </summary>
    static EquitableItem Starter(int itemId) => (EquitableItem)PlayerManager.Instance.GetItemList().First(i => i.GetInfo().GetItemId() == itemId);

    // The item's cell in the storage grid.
    static InventoryItem Cell(InventoryPage page, Item item) =>
        page.availableScrollListRef.gameObject.GetComponentsInChildren<InventoryItem>().First(i => i.GetItemRef() == item);

    /// <summary>
    /// Items are gathered in slot order and empty slots add nothing, so only the filled slots
    /// appear in the result.
    /// </summary>
    static uint[] Shown(InventoryPage page) =>
        page.slotRefList.SelectMany(s => s.gameObject.GetComponentsInChildren<InventoryItem>()).Select(i => ((EquitableItem)i.GetItemRef()).GetNewItemId()).ToArray();

    [Fact]
    public void StarterSwordAndShieldStayEquippedAfterRestartAndSellingPaysThePrice()
    {
        InventoryPage page = Open(Ui.Town2());
        PlayerManager player = PlayerManager.Instance;
        EquitableItem sword = Starter(16), shield = Starter(10), cap = Starter(7);
        Ui.Drag(Cell(page, sword).GetItemDraggingObject(), page.slotRefList[2]);
        Ui.Drag(Cell(page, shield).GetItemDraggingObject(), page.slotRefList[3]);
        // Expected damage is the hero's own attack plus that of both dragged items; with 10, 5 and
        // 0 the label must read "15".
        int damage = player.GetCurrentCharacterStatus().GetCurrentCharacterStats().GetAttackDamage();
        damage += sword.GetEquitableItemStats().GetAttackDamage() + shield.GetEquitableItemStats().GetAttackDamage();
        Assert.Equal(damage.ToString(), page.statueMenu.transform.Find("DamageValue").GetComponent<Text>().text);
        int gold = player.GetGold();
        Ui.Tap(Cell(page, cap).GetItemDraggingObject());
        Ui.Press(page.GetItemInfoBoxComponent().sellButton);
        // The sale is answered twice before the gold is checked.
        Ui.Answer();
        Ui.Answer();
        Assert.Equal(gold + cap.GetSellingPrice(), player.GetGold());

        page = Open(Town.Continue());
        player = PlayerManager.Instance;
        // Slots 0 and 1 stay empty (0), while 2 and 3 hold the sword and shield where they were
        // dragged before the restart.
        uint[] equipped = { 0, 0, sword.GetNewItemId(), shield.GetNewItemId() };
        Assert.Equal(equipped, player.GetPlayerEquipmentIdList(2));
        Assert.Equal(equipped.Skip(2), Shown(page));
        Assert.Equal(gold + cap.GetSellingPrice(), player.GetGold());
        // The cast assumes every remaining item is equipment; the sold cap's ID must be gone after
        // the reload.
        Assert.DoesNotContain(player.GetItemList(), i => ((EquitableItem)i).GetNewItemId() == cap.GetNewItemId());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void SellingEveryItemLeavesAnArmoryThatOpensAgain()
    {
        InventoryPage page = Open(Ui.Town2());
        // Iterating a copy keeps the loop valid while each sale removes an item from the player's
        // list.
        foreach (Item item in PlayerManager.Instance.GetItemList().ToArray())
        {
            Ui.Tap(Cell(page, item).GetItemDraggingObject());
            Ui.Press(page.GetItemInfoBoxComponent().sellButton);
            Ui.Answer();
            Ui.Answer();
        }
        Assert.Empty(PlayerManager.Instance.GetItemList());
        page = Open(Town.Continue());
        Player.Step();
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void EquippedGearIsTheHerosOwnAndCannotBeSoldAndASwitchedHeroIsKept()
    {
        MenuController menu = Ui.Town2();
        InventoryPage page = Open(menu);
        PlayerManager player = PlayerManager.Instance;
        player.GetCurrentCharacterStatus().AddExperience(5000, true);
        EquitableItem sword = Starter(16);
        Ui.Drag(Cell(page, sword).GetItemDraggingObject(), page.slotRefList[2]);
        int gold = player.GetGold();
        Ui.Tap(Cell(page, sword).GetItemDraggingObject());
        Ui.Press(page.GetItemInfoBoxComponent().sellButton);
        // Selling an equipped item raises no message box, and both gold and the item stay as they
        // were.
        Assert.Null(Ui.Answer());
        Assert.Equal(gold, player.GetGold());
        Assert.Contains(sword, player.GetItemList());

        page.ChangeCharacter();
        Player.Step();
        // The town's profile shows Crimson, as does the next start.
        ProfileMenu profile = menu.profileMenuRef;
        Character.CharacterStatus crimson = player.GetCurrentCharacterStatus();
        Assert.Equal(("Crimson", true, false), (profile.playerName.text, profile.playerImageMale.activeSelf, profile.playerImageFemale.activeSelf));
        Assert.Equal(crimson.GetCharacterLevel().ToString(), profile.playerLevel.text);
        Assert.Equal(crimson.GetCurrentStamina() + " / " + crimson.GetMaxStamina(), profile.playerStaminaRef.text);
        page = Open(Town.Continue());
        player = PlayerManager.Instance;
        // After the restart the switched hero (ID 1) is still selected and shows no gear;
        // switching back shows only the sword, so equipment belongs to each hero.
        Assert.Equal(1u, player.GetCurrentSelectedCharacterId());
        Assert.Empty(Shown(page));
        page.ChangeCharacter();
        Player.Step();
        Assert.Equal(new[] { sword.GetNewItemId() }, Shown(page));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void BrokenGearCannotBeEquippedUntilRepairedForItsPrice()
    {
        MenuController menu = Ui.Town2();
        PlayerManager player = PlayerManager.Instance;
        Player.PressKey(KeyCode.J);
        Player.Step();
        EquitableItem sword = (EquitableItem)player.GetItemList()[0];
        InventoryPage page = Open(menu);
        GameObject icon = Cell(page, sword).iconContainerRef.GetChild(0).gameObject;
        // After the J key and one frame, the first item's cell has no dragging object, and
        // dragging its icon leaves slot 2 at 0.
        Assert.Null(Cell(page, sword).GetItemDraggingObject());
        Ui.Drag(icon, page.slotRefList[2]);
        Assert.Equal(0u, player.GetEquipmentID(2));

        int gold = player.GetGold();
        Ui.Tap(icon);
        Ui.Press(page.GetItemInfoBoxComponent().repairButton);
        Ui.Answer();
        Ui.Answer();
        // Repair costs the repair value times full durability, for example 3 × 20 = 60 gold, and
        // restores CurrentDurability to that full value.
        Assert.Equal(gold - sword.GetInfo().GetRepairValue() * sword.GetDurability(), player.GetGold());
        Assert.Equal(sword.GetDurability(), sword.CurrentDurability);
        Ui.Drag(Cell(page, sword).GetItemDraggingObject(), page.slotRefList[2]);
        Assert.Equal(sword.GetNewItemId(), player.GetEquipmentID(2));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void StorageSetCostsItsPriceAndIsRefusedWhenGoldIsShort()
    {
        InventoryPage page = Open(Ui.Town2());
        PlayerManager player = PlayerManager.Instance;
        int set = player.GetStorageSet(), price = GameDataManager.Instance.GetSelectedGameInfo().GetUnlockingSlotPrice(set);
        // The button is looked up again on each call, and Single throws unless exactly one
        // UnlockingSlotButton is in the grid.
        Button unlock() => page.availableScrollListRef.gameObject.GetComponentsInChildren<Button>().Single(b => b.name.StartsWith("UnlockingSlotButton"));
        // One gold short is refused with the storage set unchanged; exactly the price leaves 0
        // gold and one more set.
        player.SetGold(price - 1);
        Ui.Press(unlock());
        Assert.Contains("not have enough gold", Ui.Answer());
        Assert.Equal(set, player.GetStorageSet());

        player.SetGold(price);
        Ui.Press(unlock());
        Ui.Answer();
        Assert.Equal(0, player.GetGold());
        Assert.Equal(set + 1, player.GetStorageSet());
        Assert.Equal(player.GetStorageSize() + 1, page.availableScrollListRef.childCount);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ScrollsLoseTheirNewMarkSellForTheirLevelAndTeachAnUnlearnedSkillForGold()
    {
        MenuController menu = Ui.Town2();
        PlayerManager player = PlayerManager.Instance;
        // Three scrolls are added, only the second with its last argument true, and 600 gold is
        // given for the learning below.
        player.AddSkillScroll(new SkillScroll(1, 1, false));
        player.AddSkillScroll(new SkillScroll(2, 1, true));
        player.AddSkillScroll(new SkillScroll(3, 2, false));
        player.SetGold(600);
        InventoryPage page = Open(menu);
        page.SelectScrollsTab();
        SkillScrollBox box = page.skillScrollBoxRef;
        // Taps the scroll at that index in the box and returns the single info box it opens.
        ItemInfoBox Tap(int scroll)
        {
            Ui.Tap(box.gameObject.GetComponentsInChildren<SelectableItem>()[scroll].gameObject);
            return box.itemInfoBoxContainerRef.gameObject.GetComponentsInChildren<ItemInfoBox>().Single();
        }

        // Learning from the first scroll shows no message box and consumes nothing, so all three
        // scrolls remain.
        Ui.Press(Tap(0).learnButton);
        Assert.Null(Ui.Answer());
        Assert.Equal(3, player.GetSkillScrollIdList().Count);

        ItemInfoBox info = Tap(1);
        Assert.False(((SkillScroll)player.GetSkillScrollIdList()[1]).GetIsNewItem());
        // Each scroll is saved as three numbers; all three now end in 0, so tapping the second
        // cleared its mark before saving.
        Assert.Equal("1_1_0,2_1_0,3_2_0", PlayerPrefs.GetString("ScrollSkillDatas"));
        Ui.Press(info.learnButton);
        Ui.Answer();
        Ui.Answer();
        // 600 − 500 = 100, and skill 2 is now learned at level 1 alongside skill 1.
        Assert.Equal(100, player.GetGold());
        Assert.Equal(1, player.GetLearnedSkillData(2).GetSkillLevel());
        Assert.Equal("1_1,2_1", PlayerPrefs.GetString("LearnedSkillDatas"));

        // Learning consumed the second scroll, so index 1 is now the level 2 scroll for skill 3;
        // it cannot be learned with 100 gold, and selling it pays 100 per level, 100 + 200 = 300,
        // leaving only the first scroll saved.
        info = Tap(1);
        Ui.Press(info.learnButton);
        Assert.Contains("Insufficient gold", Ui.Answer());
        Assert.False(player.IsLearnedSkill(3));
        Ui.Press(info.sellButton);
        Ui.Answer();
        Ui.Answer();
        Assert.Equal(100 + 100 * 2, player.GetGold());
        Assert.Equal("1_1_0", PlayerPrefs.GetString("ScrollSkillDatas"));
        Assert.Empty(Player.Exceptions);
    }
}
