using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonChoiceTests
{
    static bool[] Shown(WorldMap world) => world.buttonObjects.Select(b => b.activeSelf).ToArray();
    static bool[] Open() => PlayerManager.Instance.LevelButtonList.Select(b => b.gameObject.activeSelf).ToArray();

    [Fact]
    public void NewSaveOpensStageOneOnlyAndEntersIt()
    {
        Town.NewGame(1);
        WorldMap world = Battle.OpenMap(Town.Continue());
        Assert.Equal(new[] { true, false, false }, Shown(world));
        Battle.OpenZone(world, 1);
        Assert.Equal(new[] { true, false, false, false, false }, Open());

        PlayerManager.Instance.LevelButtonList[0].selectButtonRef.onClick.Invoke();
        Battle.Yes();
        Boot.StepUntil(() => Player.Scene == "GameScene");
        Assert.Equal(new[] { 1, 1, 0 }, new[] { DataManager.Instance.GetSelectedZoneId(), DataManager.Instance.GetSelectedDungeonPageId(), DataManager.Instance.GetSelectedStageIndex() });
        Assert.True(Battle.WaitForTurn());
        Player.PressKey(KeyCode.Escape);
        Player.Step();
        Assert.Equal("Surrender", Object.FindObjectOfType<MessageEvent>().TitleField.text);
        Battle.Yes();
        Boot.StepUntil(() => Player.Scene == "MainMenu");

        PlayerPrefs.SetString("CompleteLevelDataList", "1_1_0");
        Battle.OpenZone(Battle.OpenMap(Town.Continue()), 1);
        Assert.Equal(new[] { true, true, false, false, false }, Open());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void MapRefusesOverloadAndWarnsOfMissingGear()
    {
        Town.NewGame(1);
        MenuController menu = Town.Continue();
        menu.GoToMapSelectionPage();
        Player.Step();
        MessageEvent box = Object.FindObjectOfType<MessageEvent>();
        Assert.Equal("Entering the Dungeon without any weapon and skill is very dangerous. Are you sure you want to do so?", box.MessageField.text);
        box.NoButton.onClick.Invoke();
        Player.Step();
        Assert.Equal("ARMORY", menu.menuTitleTextRef.text);
        Assert.Null(Object.FindObjectOfType<MapSelection>());

        menu = Town.Continue();
        while (PlayerManager.Instance.GetItemList().Count <= PlayerManager.Instance.GetStorageSize())
            PlayerManager.Instance.AddItem(ItemManager.Instance.InitNewItem(1));
        menu.GoToMapSelectionPage();
        Player.Step();
        box = Object.FindObjectOfType<MessageEvent>();
        Assert.Equal("Item Overloaded", box.TitleField.text);
        box.OkButton.onClick.Invoke();
        Player.Step();
        Assert.Equal("ARMORY", menu.menuTitleTextRef.text);
        Assert.Null(Object.FindObjectOfType<MapSelection>());
    }

    [Fact]
    public void RestoredSetsOpenZonesAndZoneThreeLeadsToTheFinalBoss()
    {
        Town.NewGame(1);
        PlayerPrefs.SetString("BrokenArtifactDataList", string.Join(",", Enumerable.Range(31, 5).Concat(Enumerable.Range(41, 5)).Select(id => (id / 10 - 1) + "_" + id + "_0_1_True")));
        WorldMap world = Battle.OpenMap(Town.Continue());
        Assert.Equal(new[] { true, true, true }, Shown(world));

        world.SelectZone(3);
        Player.Step();
        world.SelectZone(3);
        Assert.Equal("Stage", Object.FindObjectOfType<MessageEvent>().TitleField.text);
        Battle.Yes();
        Boot.StepUntil(() => Player.Scene == "GameScene");
        Assert.True(Battle.WaitForTurn());
        Assert.True(DataManager.Instance.GetSelectedStageInfo().GetIsBossStage());
        EnemyCharacter boss = Assert.Single(GameManager.Instance.GetEnemyCharacterList(), e => e.GetBasicInfo().GetCharacterType() == CharacterData.CharacterTypes.MELEE_ENEMY_BOSS);
        Assert.All(boss.GetOccupiedGroundList(), ground => Assert.Equal(boss, ground.GetOccupier()));
        Assert.Empty(Player.Exceptions);
    }
}
