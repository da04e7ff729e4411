using UnityEngine;
using Xunit;

public class BattleTests
{
    static PlayerManager Hero => PlayerManager.Instance;

    static int Loot() => Hero.GetItemList().Count + Hero.GetSkillScrollIdList().Count + Hero.BrokenArtifactList.Count;

    [Fact]
    public void StageWonSavesCompletionGoldExperienceAndLoot()
    {
        Town.NewGame(1);
        MenuController menu = Town.Continue();
        int gold = Hero.GetGold(), experience = Hero.GetCurrentCharacterStatus().GetCurrentExperience(), items = Hero.GetItemList().Count, loot = Loot();
        Random.seed = 5;
        GameManager game = Battle.Enter(menu);
        Assert.Equal(new[] { 1, 1, 0 }, new[] { DataManager.Instance.GetSelectedZoneId(), DataManager.Instance.GetSelectedDungeonPageId(), DataManager.Instance.GetSelectedStageIndex() });

        for (int turn = 0; turn < 40 && Battle.PlayTurn(); turn++) { }

        Assert.True(game.GetIsGameEnded());
        Assert.False(game.GetCurrentPlayerCharacter().GetIsDead());
        Assert.Equal(DataManager.Instance.GetTotalEnemies(), game.GetNumberOfKills());
        int collected = game.GetCollectedGold();
        int equipment = game.GetItemDropList().FindAll(d => d == "Equipment").Count;
        Assert.True(collected > 0);
        ResultPage page = null;
        for (int i = 0; i < 600 && (page = Object.FindObjectOfType<ResultPage>()) == null; i++)
        {
            Player.PressMouse(0);
            Player.Step();
        }
        Assert.Equal(Loot() - loot, page.itemContainerRef.childCount);
        page.ClickToGoToTown();
        Boot.StepUntil(() => Player.Scene == "MainMenu");
        Assert.Empty(Player.Exceptions);

        Town.Continue();
        Assert.True(Hero.IsCompletedStageAdded(new PlayerManager.DungeonStageData(1, 1, 0)));
        Assert.Equal(gold + collected, Hero.GetGold());
        Assert.True(Hero.GetCurrentCharacterStatus().GetCurrentExperience() > experience);
        Assert.Equal(items + equipment, Hero.GetItemList().Count);
        Assert.True(Hero.HaveBrokenArtifact(GameDataManager.Instance.GetSelectedStageInfo(1, 1, 0).GetDroppableArtifactId()));
    }

    [Fact]
    public void DefeatOffersOneReviveThenSavesTheDefeat()
    {
        Town.NewGame(1);
        MenuController menu = Town.Continue();
        int gold = Hero.GetGold();
        Random.seed = 2;
        GameManager game = Battle.Enter(menu);
        PlayerCharacter hero = game.GetCurrentPlayerCharacter();

        for (int turn = 0; turn < 40 && Battle.PlayTurn(false); turn++) { }
        Assert.True(hero.GetIsDead());
        Boot.StepUntil(() => MessageBox.HasMessageBox());
        Assert.Equal("Revive", Object.FindObjectOfType<MessageEvent>().TitleField.text);
        Battle.Yes();
        Assert.True(Boot.StepUntil(() => !hero.GetIsDead()));
        Assert.Equal(Mathf.CeilToInt(hero.GetCurrentStats().GetHitpoint() * 0.5f), hero.GetCurrentHitpoint());
        Assert.True(Battle.WaitForTurn());

        for (int turn = 0; turn < 40 && Battle.PlayTurn(false); turn++) { }
        Assert.True(hero.GetIsDead());
        ResultPage page = null;
        Boot.StepUntil(() => (page = Object.FindObjectOfType<ResultPage>()) != null);
        Assert.False(MessageBox.HasMessageBox());
        int experience = Hero.GetCurrentCharacterStatus().GetCurrentExperience();
        page.ClickToGoToTown();
        Boot.StepUntil(() => Player.Scene == "MainMenu");
        Assert.Empty(Player.Exceptions);

        Town.Continue();
        Assert.False(Hero.IsCompletedStageAdded(new PlayerManager.DungeonStageData(1, 1, 0)));
        Assert.Equal(gold, Hero.GetGold());
        Assert.Equal(experience, Hero.GetCurrentCharacterStatus().GetCurrentExperience());
    }
}
