/*
 * Lets the game see time pass while it is closed. ClosedGame spends both heroes' stamina, saves,
 * quits and then backdates the saved stamina and quest refresh times in PlayerPrefs. The next
 * Continue must add the stamina owed, capped at the maximum, and swap the offered quests for new
 * ones while keeping a quest already taken.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TimersTests
{
    // A new game (the first offered quest taken if asked), quit with the heroes' stamina spent and the saved timer times
    // set back by the given ages; returns the heroes' saved stamina.
    static int[] ClosedGame(int spent, TimeSpan staminaAge, TimeSpan refreshAge, bool takeQuest = false)
    {
        Town.NewGame();
        if (takeQuest)
        {
            MenuController menu = Town.Continue();
            // Opens the quest board and takes the first bill shown.
            QuestSteps.Press(QuestSteps.Open(menu, QuestSteps.OpenBoard(menu).questBillList[0]));
        }
        int[] saved = new int[2];
        // Ids 1 and 2 are both heroes, and each has its own stamina.
        for (uint id = 1; id <= 2; id++)
        {
            PlayerManager.Instance.GetCharacterStatus(id).MinusStamina(spent);
            saved[id - 1] = PlayerManager.Instance.GetCharacterStatus(id).GetCurrentStamina();
        }
        // Saves stamina before quitting, so the times written below are not overwritten.
        PlayerManager.Instance.SaveForAllGainingStamina();
        Application.Quit();
        // Invariant culture makes the text independent of the machine's date format.
        PlayerPrefs.SetString("LastStaminaRestorationTime", (DateTime.UtcNow - staminaAge).ToString(System.Globalization.CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("LastQuestRefreshTime", (DateTime.UtcNow - refreshAge).ToString(System.Globalization.CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
        return saved;
    }

    /// <summary>
    /// Empty quest slots are null, so they are skipped.
    /// </summary>
    static uint[] Offered() => QuestManager.Instance.GetAvailableQuestList().Where(q => q != null).Select(q => q.GetQuestID()).ToArray();

    [Fact]
    public void StaminaAndOfferedQuestsCatchUpOnTimePassedWhileClosed()
    {
        // Three stamina spent, stamina timer 10 minutes old, quest refresh 21 minutes old.
        int[] saved = ClosedGame(3, TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(21));
        MenuController menu = Town.Continue();
        // Ten minutes closed give each hero exactly two stamina back.
        for (uint id = 1; id <= 2; id++) Assert.Equal(saved[id - 1] + 2, PlayerManager.Instance.GetCharacterStatus(id).GetCurrentStamina());
        Character.CharacterStatus hero = PlayerManager.Instance.GetCurrentCharacterStatus();
        Assert.Equal(hero.GetCurrentStamina() + " / " + hero.GetMaxStamina(), menu.profileMenuRef.playerStaminaRef.text);
        Assert.True(menu.warningForQuestRef.activeSelf);

        uint[] before = Offered();
        QuestBoard board = QuestSteps.OpenBoard(menu);
        // Forty frames for the board to refresh its offers.
        Player.Step(40);
        Assert.Equal(4, Offered().Length);
        // The refresh replaces all four offers, with none of the old ones kept.
        Assert.Empty(Offered().Intersect(before));
        Assert.Equal(Offered(), board.questBillList.Select(b => b.GetSelectedQuestData().GetQuestID()));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void StaminaStopsAtMaxAndATakenQuestOutlastsTheRefresh()
    {
        // An hour closed is more than one spent point needs, so stamina must stop at the maximum.
        ClosedGame(1, TimeSpan.FromHours(1), TimeSpan.FromMinutes(21), true);
        uint taken = PlayerManager.Instance.QuestList.Single().GetQuestID();
        MenuController menu = Town.Continue();
        for (uint id = 1; id <= 2; id++)
            Assert.Equal(PlayerManager.Instance.GetCharacterStatus(id).GetMaxStamina(), PlayerManager.Instance.GetCharacterStatus(id).GetCurrentStamina());

        uint[] before = Offered();
        QuestSteps.OpenBoard(menu);
        Player.Step(40);
        // The taken quest stays first on the board and the other three offers are new.
        Assert.Equal(taken, Offered()[0]);
        Assert.Equal(3, Offered().Except(before).Count());
        Assert.Empty(Player.Exceptions);
    }
}
