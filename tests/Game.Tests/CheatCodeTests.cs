/*
 * Checks the cheat console that exists only when the GAME_CHEATS variable is set at startup. Each
 * code is typed into the input field and confirmed through Enter. Valid codes change gold, items,
 * skills, experience, artifacts or the save and close the box. Malformed codes show a fixed
 * message and change nothing. The changes also survive Town.Continue, which starts without the
 * cheat manager.
 */
using System;
using UnityEngine;
using Xunit;

public class CheatCodeTests
{
    // Starts the game with the start's cheat switch on (GAME_CHEATS=1, read when the Init scene is built).
    public static MenuController WithCheats(Func<MenuController> start)
    {
        // The variable is cleared in finally even when start throws, so later starts run without
        // cheats.
        Environment.SetEnvironmentVariable("GAME_CHEATS", "1");
        try { return start(); } finally { Environment.SetEnvironmentVariable("GAME_CHEATS", null); }
    }

    // The cheat button, the code typed, the confirm button.
    public static CheatCodeManager Enter(string code)
    {
        CheatCodeManager cheat = UnityEngine.Object.FindObjectOfType<CheatCodeManager>();
        cheat.ClickToShowInputField();
        // The input box must be showing before the code is typed.
        Assert.True(cheat.inputFieldBoxRef.activeSelf);
        cheat.inputFieldRef.text = code;
        cheat.ConfirmCheatCode();
        // One frame lets the confirmed code take effect before the caller checks the result.
        Player.Step();
        return cheat;
    }

    [Fact]
    public void CheatCodesAddGoldAndItemsAndRefuseMalformedOnes()
    {
        WithCheats(() => Town.NewGame());
        PlayerManager player = PlayerManager.Instance;
        int gold = player.GetGold();
        int items = player.GetItemList().Count;

        CheatCodeManager cheat = Enter("money:500");
        Assert.Equal(gold + 500, player.GetGold());
        // A valid code closes the input box.
        Assert.False(cheat.inputFieldBoxRef.activeSelf);

        // The id before the dash picks the item, and the number after it picks its rarity; here
        // that gives item 16 at rare rarity.
        Enter("item:16-2");
        Assert.Equal(items + 1, player.GetItemList().Count);
        // The new item is appended, so it sits at the old count as its index.
        Item.ItemInfo added = player.GetItemList()[items].GetInfo();
        Assert.Equal(16, added.GetItemId());
        Assert.Equal(ItemData.Rarity.rare, added.GetItemRarity());

        // Each of these is refused with the same message; the checks after the loop show that gold
        // and items stayed unchanged.
        foreach (string code in new[] { "money:lots", "item:16-9", "item:7-3", "artifact:99", "win" })
        {
            Enter(code);
            Assert.Equal("Invalid cheat code.", cheat.messageRef.text);
        }
        Assert.Equal(gold + 500, player.GetGold());
        Assert.Equal(items + 1, player.GetItemList().Count);
        Assert.Equal("Cheat Code Activated: Reset all the Items in the Market.", Enter("resetmarket").messageRef.text);
        Assert.Empty(Player.Exceptions);

        Town.Continue();
        // A plain Continue has no cheat manager, yet the cheated gold and item were saved.
        Assert.Null(UnityEngine.Object.FindObjectOfType<CheatCodeManager>());
        Assert.Equal(gold + 500, PlayerManager.Instance.GetGold());
        Assert.Equal(items + 1, PlayerManager.Instance.GetItemList().Count);
    }

    [Fact]
    public void EachCheatCodeGoesThroughItsManager()
    {
        WithCheats(() => Town.NewGame());
        PlayerManager player = PlayerManager.Instance;
        Character.CharacterStatus hero = player.GetCurrentCharacterStatus();
        int skillPoints = hero.GetSkillPoint();
        int experience = hero.GetCurrentExperience();
        int scrolls = player.GetSkillScrollIdList().Count;

        // These codes are entered in order; the assertions below check each manager's state
        // afterwards.
        Enter("setmoney:77");
        Enter("skillpoint:3");
        Enter("experience:5");
        Enter("artifactset:2");
        Enter("artifact:11,99");
        Enter("scroll:4,5");
        Enter("skill:9");
        Assert.Equal(77, player.GetGold());
        Assert.Equal(skillPoints + 3, hero.GetSkillPoint());
        Assert.Equal(experience + 5, hero.GetCurrentExperience());
        // artifactset:2 gives artifacts 21 and 25 but not 31, and the artifact code gives 11.
        Assert.True(player.HaveBrokenArtifact(21) && player.HaveBrokenArtifact(25) && player.HaveBrokenArtifact(11));
        Assert.False(player.HaveBrokenArtifact(31));
        Assert.Equal(scrolls + 2, player.GetSkillScrollIdList().Count);
        Assert.True(player.IsLearnedSkill(9));

        Enter("newgame");
        // newgame leaves the town and loads StartingScene.
        Boot.StepUntil(() => Player.Scene == "StartingScene");
        Assert.Equal("StartingScene", Player.Scene);
        Assert.Empty(Player.Exceptions);
    }
}
