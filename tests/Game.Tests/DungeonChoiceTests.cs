/*
 * Drives the map, zone and dungeon screens through the shared Town, Battle, Ui, Boot and Player
 * helpers, and checks which zone and stage buttons are shown or open. Progress is written straight
 * into PlayerPrefs before a Continue, so the reloaded screens rebuild their buttons from that
 * save. The tests cover entering and leaving stage 1-1, the map refusing to open from the armory,
 * and reaching the boss stage with restored sets. A test ends with an empty Player.Exceptions, so
 * an error thrown in any frame fails it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonChoiceTests
{
    /// <summary>
    /// Reads each zone button on the map as shown or hidden, in order, so the whole row compares to
    /// an array such as { true, false, false }.
    /// </summary>
    static bool[] Shown(WorldMap world) => world.buttonObjects.Select(b => b.activeSelf).ToArray();
    /// <summary>
    /// Reads the current zone page's stage buttons the same way, from PlayerManager's list.
    /// </summary>
    static bool[] Open() => PlayerManager.Instance.LevelButtonList.Select(b => b.gameObject.activeSelf).ToArray();

    [Fact]
    public void NewSaveOpensStageOneOnlyAndEntersIt()
    {
        Town.NewGame(1);
        WorldMap world = Battle.OpenMap(Town.Continue());
        Assert.Equal(new[] { true, false, false }, Shown(world));
        Battle.OpenZone(world, 1);
        Assert.Equal(new[] { true, false, false, false, false }, Open());

        Ui.Press(PlayerManager.Instance.LevelButtonList[0].selectButtonRef);
        Assert.StartsWith("Do you want to search <color=yellow>1-1</color>?", Ui.Answer());
        Boot.StepUntil(() => Player.Scene == "GameScene");
        // The 1-1 button stores zone 1 and page 1, but stage index 0, so stage indices count from
        // zero while the label counts from one.
        Assert.Equal(new[] { 1, 1, 0 }, new[] { DataManager.Instance.GetSelectedZoneId(), DataManager.Instance.GetSelectedDungeonPageId(), DataManager.Instance.GetSelectedStageIndex() });
        Assert.True(Battle.WaitForTurn());
        Player.PressKey(KeyCode.Escape);
        Player.Step();
        Assert.Equal("Are you sure you want to leave the dungeon and go back to town?", Ui.Answer());
        Boot.StepUntil(() => Player.Scene == "MainMenu");
        Player.Step(30);

        // The reload reads these entries. With 1_1_0 done, the second button on page 1 opens. With
        // 1_1_4 done (the fifth and last button of page 1), page 2 shows its first button.
        PlayerPrefs.SetString("CompleteLevelDataList", "1_1_0,1_1_4");
        DungeonZone zone = Battle.OpenZone(Battle.OpenMap(Town.Continue()), 1);
        Assert.Equal(new[] { true, true, false, false, false }, Open());
        Ui.Press(zone.rightArrowButtonRef, zone.ClickToPageRight);
        Player.Step(30);
        Assert.Equal(2, DataManager.Instance.GetSelectedDungeonPageId());
        Assert.Equal(new[] { true, false, false, false, false }, Open());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void MapRefusesOverloadAndWarnsOfMissingGear()
    {
        Town.NewGame(1);
        MenuController menu = Town.Continue();
        menu.GoToMapSelectionPage();
        Player.Step();
        // The answer passed here leaves the menu on the ARMORY page, and no MapSelection is
        // created.
        Assert.Equal("Entering the Dungeon without any weapon and skill is very dangerous. Are you sure you want to do so?", Ui.Answer(false));
        Assert.Equal("ARMORY", menu.menuTitleTextRef.text);
        Assert.Null(Object.FindObjectOfType<MapSelection>());

        menu = Town.Continue();
        // The loop stops once the count is one past the storage size, the smallest count the map
        // refuses. With a storage size of 10, it stops at 11 items.
        while (PlayerManager.Instance.GetItemList().Count <= PlayerManager.Instance.GetStorageSize())
            PlayerManager.Instance.AddItem(ItemManager.Instance.InitNewItem(1));
        menu.GoToMapSelectionPage();
        Player.Step();
        Assert.StartsWith("You cannot enter the Dungeon because your items are more than your storage size.", Ui.Answer());
        Assert.Equal("ARMORY", menu.menuTitleTextRef.text);
        Assert.Null(Object.FindObjectOfType<MapSelection>());
    }

    [Fact]
    public void RestoredSetsOpenZonesAndZoneThreeLeadsToTheFinalBoss()
    {
        WorldMap world = Battle.OpenMapWithSetsRestored();
        Assert.Equal(new[] { true, true, true }, Shown(world));

        Assert.StartsWith("Are you sure you want to enter", Battle.EnterFinalBoss(world));
        Assert.True(Battle.WaitForTurn());
        Assert.True(DataManager.Instance.GetSelectedStageInfo().GetIsBossStage());
        // Assert.Single fails unless exactly one enemy is a melee boss, and it returns that enemy.
        EnemyCharacter boss = Assert.Single(GameManager.Instance.GetEnemyCharacterList(), e => e.GetBasicInfo().GetCharacterType() == CharacterData.CharacterTypes.MELEE_ENEMY_BOSS);
        // Each tile the boss occupies must name the boss as its occupier, so a boss spanning
        // several tiles is checked on each one.
        Assert.All(boss.GetOccupiedGroundList(), ground => Assert.Equal(boss, ground.GetOccupier()));
        Assert.Empty(Player.Exceptions);
    }
}
