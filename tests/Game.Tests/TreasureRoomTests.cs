// The Treasure Room job: artifacts found in a dungeon, restored for gold, completed sets, zones and stories.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TreasureRoomTests
{
    // What a won stage does with its artifact (GameManager's victory path and the completion page), then back to town.
    static MenuController FindArtifacts(int zoneId, int pageId)
    {
        // Adds the droppable artifact of stages 0 to 4 of this dungeon page, one per stage, to the
        // broken list.
        GameDataManager.DungeonPageInfo page = GameDataManager.Instance.GetZoneInfoDictionary()[zoneId].GetDungeonPageInfo(pageId);
        for (int i = 0; i < 5; i++) PlayerManager.Instance.AddBrokenArtifactList(page.GetStageInfo(i).GetDroppableArtifactId());
        // The Treasure Room is only flagged to open on the way back when the restore guide is not
        // 1; the first test relies on it opening, while the zone two test, after Saved, expects no
        // page.
        if (PlayerManager.Instance.GetArtifactRestoreGuide() != 1) DataManager.Instance.SetNeedToShowTreasureRoom(true);
        // Saves as a finished dungeon would, then reloads through LoadingToMainMenu so the town
        // reads that save.
        PlayerManager.Instance.SaveForCompletingDungeon();
        Player.LoadScene("LoadingToMainMenu");
        return Settle();
    }

    // Restores the first artifact listed: its restore button, Yes, and a tap on the pop-up.
    static RestorationPanel Restore(TreasureRoomPage page)
    {
        // Always takes child 0, so the list's order decides which artifact is restored next.
        RestorationPanel panel = page.restoreScrollAreaRef.GetChild(0).GetComponent<RestorationPanel>();
        panel.restoreBtn.onClick.Invoke();
        Object.FindObjectOfType<MessageEvent>().YesButton.onClick.Invoke();
        Assert.True(Boot.StepUntil(() => page.restoreComplete.GetIsShowing(), 30));
        // The artifact must not yet count as restored while the pop-up shows; callers assert it is
        // restored only after the tap.
        Assert.False(PlayerManager.Instance.CheckSelectedArtifactRestored(panel.GetArtifactId()));
        Player.PressMouse(0);
        Player.Step(2);
        return panel;
    }

    // Waits out what a restore may start (fade, story scene, the tavern's chat) and comes back to the town with no page open.
    static MenuController Settle()
    {
        // If the scene is not MainMenu after 45 frames, a story was started; it is tapped through
        // and MainMenu awaited.
        Player.Step(45);
        if (Player.Scene != "MainMenu")
        {
            Assert.True(Boot.StepUntil(() => Player.Scene == "StoryPage"));
            Player.Step();
            Player.PressMouse(0);
            Assert.True(Boot.StepUntil(() => Player.Scene == "MainMenu"));
            Player.Step();
        }
        MenuController menu = Object.FindObjectOfType<MenuController>();
        Boot.StepUntil(() => !menu.GetIsLoading());
        // A chat index other than -1 means the tavern chat is running: talkNext is clicked each
        // frame a TutorialPanel exists until the index returns to -1, then the tavern is closed.
        if (DataManager.Instance.GetOnChat() != -1)
        {
            TavernPage tavern = Object.FindObjectOfType<TavernPage>();
            Assert.True(Boot.StepUntil(() => { if (Object.FindObjectOfType<TutorialPanel>() != null) Object.FindObjectOfType<TutorialPanel>().talkNext.onClick.Invoke(); return DataManager.Instance.GetOnChat() == -1; }));
            tavern.ClickToClosePage();
            Boot.StepUntil(() => !menu.GetIsLoading());
        }
        return menu;
    }

    static TreasureRoomPage Open(MenuController menu)
    {
        menu.GoToTreasureRoomPage();
        Boot.StepUntil(() => !menu.GetIsLoading());
        return Object.FindObjectOfType<TreasureRoomPage>();
    }

    [Fact]
    public void RestoringAGroupGivesItsSetBonusAfterARestart()
    {
        Town.NewGame();
        Town.Continue();
        // The set-bonus hitpoint of a restarted default save is the baseline for the bonus check.
        int hitpoint = PlayerManager.Instance.GetArtifactCompleteStats().GetHitpoint();
        FindArtifacts(1, 1);
        TreasureRoomPage page = Object.FindObjectOfType<TreasureRoomPage>();
        Assert.NotNull(page);
        // Five panels, one per stage found, and one trophy panel per artifact group.
        Assert.Equal(5, page.restoreScrollAreaRef.childCount);
        Assert.Equal(ArtifactManager.Instance.GetArtifactGroupList().Count, page.trophyScrollAreaRef.childCount);
        int gold = PlayerManager.Instance.GetGold();
        int groupId = -1;
        for (int i = 0; i < 5; i++)
        {
            // A restore may pass through a story scene and a reload, so the page is found again
            // and reopened when it is gone.
            if (page == null) page = Open(Object.FindObjectOfType<MenuController>());
            RestorationPanel panel = Restore(page);
            groupId = panel.GetGroupId();
            Assert.True(PlayerManager.Instance.CheckSelectedArtifactRestored(panel.GetArtifactId()));
            Assert.Contains(page.trophyScrollAreaRef.gameObject.GetComponentsInChildren<TrophiesPanel>(), t => t.GetRestoredArtifactList().Contains(panel.GetArtifactId()));
            // The expected gold falls by each artifact's own restore price, so the check holds
            // whatever the prices are.
            gold -= ArtifactManager.Instance.GetArtifactData(panel.GetArtifactId()).artifactRestorePrice;
            Assert.Equal(gold, PlayerManager.Instance.GetGold());
            Settle();
            page = Object.FindObjectOfType<TreasureRoomPage>();
        }
        // groupId is that of the last panel restored; the group must be complete and the unlocked
        // story index must equal the count of complete groups.
        Assert.Contains(groupId, PlayerManager.Instance.RestoreCompleteGroupIdList);
        Assert.Equal(PlayerManager.Instance.RestoreCompleteGroupIdList.Count, DataManager.Instance.GetUnlockStoryIndex());

        // After the restart the complete list, story index, gold and baseline hitpoint plus the
        // group bonus must all come back from the save.
        Town.Continue();
        Assert.Contains(groupId, PlayerManager.Instance.RestoreCompleteGroupIdList);
        Assert.Equal(PlayerManager.Instance.RestoreCompleteGroupIdList.Count, DataManager.Instance.GetUnlockStoryIndex());
        Assert.Equal(hitpoint + ArtifactManager.Instance.GetGroupStatus(groupId).GetHitpoint(), PlayerManager.Instance.GetArtifactCompleteStats().GetHitpoint());
        Assert.Equal(gold, PlayerManager.Instance.GetGold());
        Assert.Empty(Player.Exceptions);
    }

    // A save as the game leaves it: gold, the artifacts kept (group_id_time_parts_restored) and the Treasure Room already shown once.
    static void Saved(int gold, string brokenArtifacts)
    {
        // Field 2 of the underscore-joined PlayerInfo string is gold; only it is replaced and the
        // rest written back as read.
        string[] info = PlayerPrefs.GetString("PlayerInfo").Split('_');
        info[2] = gold.ToString();
        PlayerPrefs.SetString("PlayerInfo", string.Join("_", info));
        PlayerPrefs.SetString("BrokenArtifactDataList", brokenArtifacts);
        PlayerManager.Instance.SaveArtifactRestoreGuide();
    }

    [Fact]
    public void RestoringIsRefusedWithTooLittleGold()
    {
        Town.NewGame();
        // Gold goes one below the restore price of the artifact dropped by stage 0 of zone 1 page
        // 1: for a price p the save holds p - 1.
        ArtifactData.ArtifactInfo info = ArtifactManager.Instance.GetArtifactData(GameDataManager.Instance.GetZoneInfoDictionary()[1].GetDungeonPageInfo(1).GetStageInfo(0).GetDroppableArtifactId());
        Saved(info.artifactRestorePrice - 1, "");
        Town.Continue();
        TreasureRoomPage page = Open(FindArtifacts(1, 1));
        RestorationPanel panel = page.restoreScrollAreaRef.GetChild(0).GetComponent<RestorationPanel>();
        panel.restoreBtn.onClick.Invoke();
        MessageEvent box = Object.FindObjectOfType<MessageEvent>();
        // With too little gold the box has no Yes button, only Ok; after Ok the pop-up stays
        // hidden, gold and the artifact are unchanged and all five panels remain.
        Assert.Null(box.YesButton);
        Assert.Contains("do not have enough gold", box.MessageField.text);
        box.OkButton.onClick.Invoke();
        Player.Step(10);
        Assert.False(page.restoreComplete.GetIsShowing());
        Assert.Equal(info.artifactRestorePrice - 1, PlayerManager.Instance.GetGold());
        Assert.False(PlayerManager.Instance.CheckSelectedArtifactRestored(panel.GetArtifactId()));
        Assert.Equal(5, page.restoreScrollAreaRef.childCount);
        Assert.False(MessageBox.HasMessageBox());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void CompletingGroupsZeroAndOneOpensZoneTwo()
    {
        Town.NewGame();
        // All of group 0 and the first four artifacts of group 1 are written as restored (parts 0,
        // restored True), leaving one artifact of group 1.
        List<ArtifactData.ArtifactInfo> restored = new List<ArtifactData.ArtifactInfo>(ArtifactManager.Instance.GetArtifactGroupDataBaseGroupId(0).GetArtifactList());
        restored.AddRange(ArtifactManager.Instance.GetArtifactGroupDataBaseGroupId(1).GetArtifactList().GetRange(0, 4));
        Saved(PlayerManager.Instance.GetGold(), string.Join(",", restored.ConvertAll(a => a.groupId + "_" + a.artifactId + "_" + a.artifactRestoreTime + "_0_True")));
        Town.Continue();
        Assert.Equal(0, PlayerManager.Instance.GetUnlockedDungeonZoneStatus(1));

        // After the save above no Treasure Room page may open by itself, and the page opened by
        // hand lists a single panel.
        MenuController menu = FindArtifacts(1, 2);
        Assert.Null(Object.FindObjectOfType<TreasureRoomPage>());
        TreasureRoomPage page = Open(menu);
        Assert.Equal(1, page.restoreScrollAreaRef.childCount);
        Restore(page);
        MessageEvent box = Object.FindObjectOfType<MessageEvent>();
        Assert.Equal("New Dungeon", box.TitleField.text);
        Assert.Contains(GameDataManager.Instance.GetZoneInfoDictionary()[2].GetZoneName(), box.MessageField.text);
        // Restoring it names zone 2 in a "New Dungeon" box and moves zone 1's status from 0 to 1
        // while zone 2 reads 0; Settle and a restart show the change was saved.
        Assert.Equal(1, PlayerManager.Instance.GetUnlockedDungeonZoneStatus(1));
        Assert.Equal(0, PlayerManager.Instance.GetUnlockedDungeonZoneStatus(2));
        box.OkButton.onClick.Invoke();
        Settle();
        Town.Continue();
        Assert.Equal(1, PlayerManager.Instance.GetUnlockedDungeonZoneStatus(1));
        Assert.Empty(Player.Exceptions);
    }
}
