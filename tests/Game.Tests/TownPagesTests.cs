/*
 * Drives the town menu through its pages in a running game. Each test builds a town with Ui.Town2
 * or Town.NewGame/Continue, presses menu buttons and steps frames until MenuController stops
 * loading. It then asserts on the current page, the audio channels, PlayerPrefs and the warning
 * bubbles. Town.Continue acts as a restart, so anything asserted after it must have come from the
 * save. Every test but the last ends by requiring Player.Exceptions to be empty.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TownPagesTests
{
    /// <summary>
    /// Finds the AudioController by name on each call, so the source returned belongs to whichever
    /// controller exists after a scene change or restart.
    /// </summary>
    static AudioSource Channel(AudioChannel channel) => GameObject.Find("AudioController").GetComponent<AudioController>().GetAudioSource(channel);

    /// <summary>
    /// Runs the button, then waits out the page transition; the result is null when the current
    /// page has no T, which is why callers assert NotNull to prove the right page came up.
    /// </summary>
    static T Open<T>(MenuController menu, Action button) where T : Component
    {
        button();
        Boot.StepUntil(() => !menu.GetIsLoading());
        return menu.GetCurrentPage().GetComponent<T>();
    }

    /// <summary>
    /// Waits for loading to end as well, because the current page is only gone once the closing
    /// transition has finished.
    /// </summary>
    static void Close(MenuController menu)
    {
        menu.ClosePage();
        Boot.StepUntil(() => !menu.GetIsLoading());
    }

    [Fact]
    public void PagesOpenAndCloseMusicOffIsKeptAfterRestartDeleteProgressGoesToTitle()
    {
        MenuController menu = Ui.Town2();
        Assert.NotNull(Open<InventoryPage>(menu, menu.GoToArmoryPage));
        Close(menu);
        Assert.Null(menu.GetCurrentPage());
        SettingPage settings = Open<SettingPage>(menu, menu.CheckPage);
        // Switching all three settings off must mute the BGM source at once and store "False"
        // under each of the three PlayerPrefs keys.
        settings.OnBGM(false);
        settings.OnSFX(false);
        settings.OnVFX(false);
        Assert.True(Channel(AudioChannel.BGM).mute);
        Assert.Equal(new[] { "False", "False", "False" }, new[] { "BGMSetting", "SFXSetting", "VFXSetting" }.Select(PlayerPrefs.GetString));
        // Closes through the page itself rather than menu.ClosePage, and the menu must still end
        // with no current page.
        settings.ClosePage();
        Boot.StepUntil(() => !menu.GetIsLoading());
        Assert.Null(menu.GetCurrentPage());

        // After the restart the mutes must come back from the save: BGM and UI_1 muted, VFX off.
        menu = Town.Continue();
        Assert.True(Channel(AudioChannel.BGM).mute);
        Assert.True(Channel(AudioChannel.UI_1).mute);
        Assert.False(PlayerManager.Instance.GetVFXSetting());
        Open<SettingPage>(menu, menu.CheckPage);
        // Deleting progress must reach StartingScene within 30 tries, remove the PlayerInfo key
        // and leave no Managers object; the extra step gives the new scene a frame before those
        // checks.
        menu.ClickToDeleteProgress();
        Assert.True(Boot.StepUntil(() => Player.Scene == "StartingScene", 30));
        Player.Step();
        Assert.False(PlayerPrefs.HasKey("PlayerInfo"));
        Assert.Null(GameObject.Find("Managers"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void EveryPageButtonOpensItsPageAndItClosesAgain()
    {
        MenuController menu = Ui.Town2();
        // Each page button gets the same round trip: the page is found with its component, then
        // closed to an empty menu.
        void Check<T>(Action button) where T : Component
        {
            Assert.NotNull(Open<T>(menu, button));
            Close(menu);
            Assert.Null(menu.GetCurrentPage());
        }
        Check<InventoryPage>(menu.GoToArmoryPage);
        Check<SkillPage>(menu.GoToSkillCustomizationPage);
        Check<MarketPage_v2>(menu.GoToMarketPage);
        Check<TreasureRoomPage>(menu.GoToTreasureRoomPage);
        Check<QuestBoard>(menu.GoToQuestPage);
        Check<SettingPage>(menu.CheckPage);
        Check<TavernPage>(menu.GoToTavernPage);

        // Map selection is not covered by Check: with nothing equipped a warning box comes first
        // and is accepted. map == null uses Unity's overloaded equality, which is true for a
        // destroyed object, so it proves the page went away within 60 frames.
        menu.GoToMapSelectionPage();
        Player.Step();
        Assert.StartsWith("Entering the Dungeon without any weapon and skill", Ui.Answer());
        Player.Step(30);
        MapSelection map = UnityEngine.Object.FindObjectOfType<MapSelection>();
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<WorldMap>());
        map.ClickToClosePage();
        Player.Step(60);
        Assert.True(map == null);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void EscapeWaitsForTheChatClosesAnOpenPageAndOtherwiseAsksToQuit()
    {
        // Right after NewGame(2) the opening chat is running; 30 frames after Escape its page must
        // still be open and no quit box shown.
        MenuController menu = Town.NewGame(2);
        Player.PressKey(KeyCode.Escape);
        Player.Step(30);
        Assert.NotNull(menu.GetCurrentPage());
        Assert.False(MessageBox.HasMessageBox());

        menu = Town.Continue();
        Open<InventoryPage>(menu, menu.GoToArmoryPage);
        Player.PressKey(KeyCode.Escape);
        Assert.True(Boot.StepUntil(() => menu.GetCurrentPage() == null, 60));
        Assert.False(MessageBox.HasMessageBox());

        // With no page open, Escape asks to quit; No closes the box without quitting, and a second
        // Escape answered Yes sets Player.HasQuit.
        Player.PressKey(KeyCode.Escape);
        Player.Step(2);
        Assert.Equal("Are you sure you want to quit this game?", Ui.Answer(false));
        Player.Step();
        Assert.False(MessageBox.HasMessageBox());
        Assert.False(Player.HasQuit);
        Player.PressKey(KeyCode.Escape);
        Player.Step(2);
        Ui.Answer();
        Assert.True(Player.HasQuit);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void WarningBubblesFollowTheSave()
    {
        // A restarted new game has new items, skills and a zone, so those three bubbles are on and
        // the treasure-room one is off; each bubble is checked against its PlayerManager flag.
        MenuController menu = Ui.Town2();
        PlayerManager player = PlayerManager.Instance;
        Assert.True(player.HasGainedItemId());
        Assert.True(menu.warningForArmoryRef.activeSelf);
        Assert.True(player.HasGainedSkillId());
        Assert.True(menu.warningForTrainingHallRef.activeSelf);
        Assert.True(player.HasNewUnlockedDungeonZone());
        Assert.True(menu.warningForDungeonRef.activeSelf);
        Assert.False(player.HasGainedBrokenArtifactId());
        Assert.False(menu.warningForTreasureRoomRef.activeSelf);

        // Visiting the skill page clears only the skill flag and its bubble; the armory bubble
        // stays.
        Open<SkillPage>(menu, menu.GoToSkillCustomizationPage);
        Close(menu);
        Assert.False(player.HasGainedSkillId());
        Assert.False(menu.warningForTrainingHallRef.activeSelf);
        Assert.True(menu.warningForArmoryRef.activeSelf);

        menu = Town.Continue();
        Assert.False(menu.warningForTrainingHallRef.activeSelf);
        Assert.True(menu.warningForArmoryRef.activeSelf);

        // Seeing each new item clears it; the bubble goes once none is new.
        InventoryPage armory = Open<InventoryPage>(menu, menu.GoToArmoryPage);
        foreach (InventoryItem item in armory.availableScrollListRef.gameObject.GetComponentsInChildren<InventoryItem>())
            Ui.Tap(item.GetItemDraggingObject());
        Close(menu);
        Assert.False(PlayerManager.Instance.HasGainedItemId());
        // This restart proves the cleared item flag was saved, not just hidden.
        Assert.False(Town.Continue().warningForArmoryRef.activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void StoryReplayFromSettingsPlaysTownMusicMutedAndReturnsToSettings()
    {
        MenuController menu = Ui.Town2();
        SettingPage settings = Open<SettingPage>(menu, menu.CheckPage);
        // Opening settings must have loaded the select and chain-down clips into the two UI
        // channels.
        Assert.Equal(AudioName.C1_SELECT, Channel(AudioChannel.UI_1).clip.name);
        Assert.Equal(AudioName.C4_CHAIN_DOWN, Channel(AudioChannel.UI_2).clip.name);
        settings.OnBGM(false);
        // With BGM muted, cut scene 0 must start the town music at volume 0.2 before the StoryPage
        // scene loads.
        settings.PlayCutScene(0);
        AudioSource bgm = Channel(AudioChannel.BGM);
        Assert.Equal(AudioName.TOWN_BGM, bgm.clip.name);
        Assert.True(bgm.isPlaying);
        Assert.Equal(0.2f, bgm.volume);
        Assert.True(Boot.StepUntil(() => Player.Scene == "StoryPage", 60));
        Player.Step();
        Player.PressMouse(0);
        Assert.True(Boot.StepUntil(() => Player.Scene == "MainMenu", 60));
        Player.Step();
        // The MenuController is looked up again after the scene reload; it must reopen settings by
        // itself, clear the on-setting-page flag, put the volume back to 1 and keep the mute.
        menu = UnityEngine.Object.FindObjectOfType<MenuController>();
        Boot.StepUntil(() => !menu.GetIsLoading());
        Assert.NotNull(menu.GetCurrentPage().GetComponent<SettingPage>());
        Assert.False(DataManager.Instance.GetOnSettingPage());
        Assert.Equal(1f, bgm.volume);
        Assert.True(bgm.mute);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheDungeonAfterTheFirstChatPlaysDungeonMusic()
    {
        Town.NewGame(2);
        Button next = UnityEngine.Object.FindObjectOfType<TutorialPanel>().talkNext;
        // Clicks talkNext once per frame until the chat runs out and GameScene loads, within 120
        // frames.
        Assert.True(Boot.StepUntil(() => { next.onClick.Invoke(); return Player.Scene == "GameScene"; }, 120));
        Player.Step();
        AudioSource bgm = Channel(AudioChannel.BGM);
        Assert.Equal(AudioName.DUNGEON_BGM, bgm.clip.name);
        Assert.True(bgm.isPlaying);
    }
}
