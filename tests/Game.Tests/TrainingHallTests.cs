/*
 * Tests the skill page through its panels and slots. Panel picks the one SkillPanel showing a
 * given skill id, and Icons lists the SkillIcons a slot holds. Upgrade goes through Ui.Press, so a
 * button that is not interactable does nothing. Equips are checked through PlayerManager's id
 * list, the "SelectedSkillIDs" PlayerPrefs string and the slot icons, with Town.Continue as the
 * restart that proves they were saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrainingHallTests
{
    static SkillPage Open(MenuController menu) => Ui.Open<SkillPage>(menu, m => m.GoToSkillCustomizationPage());

    /// <summary>
    /// Single throws when no panel or more than one panel shows the id, so a skill missing from the
    /// page or listed twice fails the test.
    /// </summary>
    static SkillPanel Panel(SkillPage page, uint skillId) =>
        page.gameObject.GetComponentsInChildren<SkillPanel>().Single(p => p.GetSelectedSkillInfo().GetSkillId() == skillId);

    static SkillIcon[] Icons(Slot slot) => slot.gameObject.GetComponentsInChildren<SkillIcon>();

    /// <summary>
    /// Calls ClickOnUpgradeButton directly rather than the button's onClick, and only while
    /// upgradeButtonRef is interactable.
    /// </summary>
    static void Upgrade(SkillPanel panel) => Ui.Press(panel.upgradeButtonRef, panel.ClickOnUpgradeButton);

    [Fact]
    public void SkillOneInSlotOneUpgradedOnceKeepsSlotAndLevelAfterRestart()
    {
        SkillPage page = Open(Ui.Town2());
        PlayerManager player = PlayerManager.Instance;
        int gold = player.GetGold(), points = player.GetCurrentCharacterStatus().GetSkillPoint();
        SkillPanel bash = Panel(page, 1);
        Ui.Drag(bash.selectButtonRef.gameObject, page.slotRefList[0]);
        Upgrade(bash);
        // Two message boxes are accepted in turn.
        Ui.Answer();
        Ui.Answer();
        // Going from level 1 to 2 must cost (2 - 1) * 500 = 500 gold, and the skill points the
        // panel shows for the skill.
        Assert.Equal(gold - (2 - 1) * 500, player.GetGold());
        Assert.Equal(points - bash.GetSelectedSkillInfo().GetSkillPoint(), player.GetCurrentCharacterStatus().GetSkillPoint());

        page = Open(Town.Continue());
        player = PlayerManager.Instance;
        // 0 marks an empty slot; after the restart only slot one holds skill 1, and the level, the
        // single icon and the label "LV. 2" agree.
        Assert.Equal(new uint[] { 1, 0, 0, 0, 0 }, player.GetEquippedSkillIdList());
        Assert.Equal(2, player.GetLearnedSkillData(1).GetSkillLevel());
        Assert.Single(Icons(page.slotRefList[0]));
        Assert.Equal("LV. 2", Panel(page, 1).levelRef.text);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void DropsEquipSwapAndRemoveInOpenSlotsOnlyAndWarnOfAnUnmatchedWeapon()
    {
        MenuController menu = Ui.Town2();
        PlayerManager player = PlayerManager.Instance;
        // Level 5 and learning skill 2 give a second skill; the first drop, into slotRefList[2],
        // must leave that slot empty.
        player.GetCurrentCharacterStatus().SetCharacterLevel(5);
        player.AddLearnedSkillData(2);
        SkillPage page = Open(menu);
        Ui.Drag(Panel(page, 1).selectButtonRef.gameObject, page.slotRefList[2]);
        Assert.Empty(Icons(page.slotRefList[2]));
        Ui.Drag(Panel(page, 1).selectButtonRef.gameObject, page.slotRefList[0]);
        Ui.Drag(Panel(page, 2).selectButtonRef.gameObject, page.slotRefList[1]);
        Assert.Equal(new uint[] { 1, 2, 0, 0, 0 }, player.GetEquippedSkillIdList());
        // Skill 2 does not match the weapon; its icon is expected to carry one child under
        // iconImageRef while skill 1's carries none.
        Assert.False(player.IsSkillMatchedWithWeapon(2));
        Assert.Equal(new[] { 0, 1 }, page.slotRefList.Take(2).Select(s => Icons(s).Single().iconImageRef.transform.childCount));

        // Dropping slot one's icon on slot two swaps the pair; a drop with a null target removes
        // the icon, and the save then reads "2,0,0,0,0".
        Ui.Drag(Icons(page.slotRefList[0]).Single().gameObject, page.slotRefList[1]);
        Assert.Equal(new uint[] { 2, 1, 0, 0, 0 }, player.GetEquippedSkillIdList());
        Ui.Drag(Icons(page.slotRefList[1]).Single().gameObject, null);
        Assert.Equal(new uint[] { 2, 0, 0, 0, 0 }, player.GetEquippedSkillIdList());
        Assert.Equal("2,0,0,0,0", PlayerPrefs.GetString("SelectedSkillIDs"));
        Assert.Empty(Icons(page.slotRefList[1]));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void UpgradeIsRefusedShortOfGoldOrPointsAndAtTheLastLevel()
    {
        MenuController menu = Ui.Town2();
        PlayerManager player = PlayerManager.Instance;
        player.AddLearnedSkillData(2);
        // Skill 2 is put at its max level, and gold at 499 is one short of the 500 an upgrade to
        // level 2 cost above.
        player.GetLearnedSkillData(2).SetSkillLevel(SkillManager.Instance.GetSkillInfo(2).GetMaxLevel());
        player.SetGold(499);
        SkillPage page = Open(menu);
        // At max level no message box may open (Answer returns null).
        Upgrade(Panel(page, 2));
        Assert.Null(Ui.Answer());
        Upgrade(Panel(page, 1));
        Assert.Contains("Insufficient gold", Ui.Answer());
        Assert.Equal(1, player.GetLearnedSkillData(1).GetSkillLevel());
        Assert.Equal(499, player.GetGold());

        // Escape closes the page; then with gold but no skill points the upgrade again opens no
        // box and changes neither level nor gold.
        Player.PressKey(KeyCode.Escape);
        Player.Step();
        Assert.True(Boot.StepUntil(() => menu.GetCurrentPage() == null));
        player.SetGold(1000);
        player.GetCurrentCharacterStatus().SetSkillPoint(0);
        Upgrade(Panel(Open(menu), 1));
        Assert.Null(Ui.Answer());
        Assert.Equal(1, player.GetLearnedSkillData(1).GetSkillLevel());
        Assert.Equal(1000, player.GetGold());
        Assert.Empty(Player.Exceptions);
    }
}
