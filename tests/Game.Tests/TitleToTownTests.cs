/*
 * Plays a new game to the town and checks the save it writes. The test then restarts on the same
 * prefs, continues, and checks that hero, gold, items, skill, quests and zones are restored
 * without passing hero selection. A second test shows that Continue with no save runs the intro
 * and then asks for a hero, with chat 9 set.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleToTownTests
{
    [Fact]
    public void NewGameChoosesHeroAndOpensTavernThenContinueRestoresTheSave()
    {
        MenuController menu = Town.NewGame(2);
        Assert.Empty(Player.Exceptions);
        PlayerManager player = PlayerManager.Instance;
        // Fields 1 and 2 of PlayerInfo hold the hero id and the gold.
        string[] info = PlayerPrefs.GetString("PlayerInfo").Split('_');
        Assert.Equal(new[] { "2", "1000" }, new[] { info[1], info[2] });
        Assert.Equal(1000, player.GetGold());
        ProfileMenu profile = menu.profileMenuRef;
        // AllowThousands lets the shown gold carry group separators.
        Assert.Equal(player.GetGold(), int.Parse(profile.playerGoldRef.text, NumberStyles.AllowThousands));
        Assert.Equal("1", profile.playerLevel.text);
        Assert.Equal("Scarlet", profile.playerName.text);
        // The starting items, in this order.
        Assert.Equal(new[] { 16, 10, 7, 1 }, player.GetItemList().Select(i => i.GetInfo().GetItemId()));
        Assert.True(player.IsLearnedSkill(1));
        uint[] quests = QuestManager.Instance.GetAvailableQuestList().Select(q => q.GetQuestID()).ToArray();
        Assert.Equal(4, quests.Length);
        // Only the first dungeon zone is unlocked.
        Assert.Equal(new[] { 1, 0, 0 }, Enumerable.Range(0, 3).Select(player.GetUnlockedDungeonZoneStatus));
        Assert.NotNull(menu.GetCurrentPage().GetComponent<TavernPage>());
        Assert.Equal(9, DataManager.Instance.GetOnChat());
        Assert.True(TutorialManager.Instance.GetTutorialProgressing());

        // Restart fails the test if the first run logged any exception, before clearing them.
        Town.Restart();
        Object.FindObjectOfType<StartingScene>().ClickToContinueGame();
        List<string> scenes = new List<string>();
        // Records the scene on every frame and taps away the story, stopping at MainMenu.
        Boot.StepUntil(() => { scenes.Add(Player.Scene); if (Player.Scene == "StoryPage") Player.PressMouse(0); return Player.Scene == "MainMenu"; });
        Player.Step(30);
        Assert.Empty(Player.Exceptions);
        Assert.Contains("RestoringProgress", scenes);
        // With a save present, Continue restores progress and skips hero selection.
        Assert.DoesNotContain("CharacterSelection", scenes);
        player = PlayerManager.Instance;
        Assert.Equal(2u, player.GetCurrentSelectedCharacterId());
        Assert.Equal(1000, player.GetGold());
        Assert.Equal(new[] { 16, 10, 7, 1 }, player.GetItemList().Select(i => i.GetInfo().GetItemId()));
        Assert.True(player.IsLearnedSkill(1));
        Assert.Equal(quests, QuestManager.Instance.GetAvailableQuestList().Select(q => q.GetQuestID()));
        Assert.Equal(1, player.GetUnlockedDungeonZoneStatus(0));
        // Continue opens the town with no page, unlike a new game, which opens the tavern.
        Assert.Null(Object.FindObjectOfType<MenuController>().GetCurrentPage());
    }

    [Fact]
    public void ContinueWithNoSaveLeadsToHeroSelection()
    {
        Boot.Start();
        Player.Step();
        Object.FindObjectOfType<StartingScene>().ClickToContinueGame();
        Boot.StepUntil(() => Player.Scene == "StoryPage");
        Player.Step();
        Player.PressMouse(0);
        // Without a save, Continue passes the intro into hero selection within 300 frames, with
        // chat 9 already set.
        Assert.True(Boot.StepUntil(() => Player.Scene == "CharacterSelection", 300));
        Assert.Equal(9, DataManager.Instance.GetOnChat());
        Assert.Empty(Player.Exceptions);
    }
}
