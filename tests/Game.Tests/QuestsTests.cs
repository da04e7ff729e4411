/*
 * Plays the quest board and the achievement board as a player taps them, through the QuestSteps
 * helpers, and checks gold, experience, saved quest data and the worn title. The first test
 * accepts a melee-kill quest and fights seeded battles until both that quest and the kill
 * achievement are done. It then claims the reward, equips the title, and checks that both survive
 * a restart. The second test accepts and then aborts a quest, checks that nothing is paid, and
 * checks that no achievement panel can be equipped. Each bill's questButton both opens it on the
 * board and, inside its description, performs Accept, Abort or Claim.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Quest board steps as a player taps them.
public static class QuestSteps
{
    public static QuestBoard OpenBoard(MenuController menu)
    {
        menu.GoToQuestPage();
        Boot.StepUntil(() => !menu.GetIsLoading());
        // The quest board is looked up on the page that opened once loading ended.
        return menu.GetCurrentPage().GetComponent<QuestBoard>();
    }

    // Taps a bill on the board: its description opens.
    public static QuestBill Open(MenuController menu, QuestBill bill)
    {
        bill.questButton.onClick.Invoke();
        // The description is the QuestBill that the tap placed under the quest container, a
        // different object from the board's bill.
        return menu.questContainerRef.gameObject.GetComponentInChildren<QuestBill>();
    }

    // Taps the description's button (Accept, Abort or Claim, as its label says).
    public static void Press(QuestBill description)
    {
        description.questButton.onClick.Invoke();
        // Sixty frames let the chosen action take effect before the caller reads any state.
        Player.Step(60);
    }

    /// <summary>
    /// The button's child Text is the only thing that tells Accept, Abort and Claim apart.
    /// </summary>
    public static string Label(QuestBill description) => description.questButton.GetComponentInChildren<Text>().text;
}

public class QuestsTests
{
    [Fact]
    public void KillQuestClaimedAndCompletedAchievementWornAsTitle()
    {
        Town.NewGame(1);
        MenuController menu = Town.Continue();
        QuestBoard board = QuestSteps.OpenBoard(menu);
        // First throws if the board offers no melee-kill quest.
        QuestBill bill = board.questBillList.First(b => b.GetSelectedQuestData().GetQuestMode() == QuestManager.QuestType.KILL_MELEE_MONSTER);
        QuestManager.QuestData offered = bill.GetSelectedQuestData();
        QuestSteps.Press(QuestSteps.Open(menu, bill));
        Player.PressKey(KeyCode.Escape);
        // StepUntil with a limit of 60 reports whether Escape closed the page in time.
        Assert.True(Boot.StepUntil(() => menu.GetCurrentPage() == null, 60));

        Achievement slayer = PlayerManager.Instance.GetAchievementList().First(a => a is AchievementOfKillingMonster);
        // Runs up to 10 battles and stops early once both the quest and the achievement are
        // complete. The seed changes each run (5, 6, 7…), so battles differ but repeat from one
        // test run to the next.
        for (int run = 0; run < 10 && !(PlayerManager.Instance.GetQuestData(offered.GetQuestID()).GetIsCompleted() && slayer.IsAchievementCompleted()); run++)
        {
            Random.seed = 5 + run;
            Battle.Enter(menu);
            // Each battle runs for at most 40 turns, or ends earlier when PlayTurn returns false.
            for (int turn = 0; turn < 40 && Battle.PlayTurn(); turn++) { }
            menu = Town.Continue();
            // Looked up again after Continue, so completion is read from the reloaded list.
            slayer = PlayerManager.Instance.GetAchievementList().First(a => a is AchievementOfKillingMonster);
        }
        Assert.True(slayer.IsAchievementCompleted());
        // The menu's quest warning shows that a reward is waiting to be claimed.
        Assert.True(menu.warningForQuestRef.activeSelf);

        board = QuestSteps.OpenBoard(menu);
        bill = board.questBillList.First(b => b.GetSelectedQuestData().GetQuestID() == offered.GetQuestID());
        Assert.True(bill.warningIndicatorRef.activeSelf);
        QuestBill description = QuestSteps.Open(menu, bill);
        // A finished quest's description offers Claim.
        Assert.Equal("Claim", QuestSteps.Label(description));
        int gold = PlayerManager.Instance.GetGold(), experience = PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentExperience();
        QuestSteps.Press(description);
        Assert.Equal(gold + offered.GetGoldEarned(), PlayerManager.Instance.GetGold());
        Assert.Equal(experience + offered.GetExperienceEarned(), PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentExperience());
        // Claiming pays the quest's exact gold and experience, and removes it from the taken
        // quests.
        Assert.Empty(PlayerManager.Instance.QuestList);

        board.ClickToShowAchievementBoard();
        Player.Step();
        // Single requires exactly one panel to show an equip button, the completed achievement's.
        AchievementPanel panel = menu.questContainerRef.gameObject.GetComponentsInChildren<AchievementPanel>().Single(p => p.equipButtonRef.gameObject.activeSelf);
        panel.ClickToEquipTitle();
        string title = slayer.GetInfo().GetAchievementTitle();
        Assert.Equal(title, menu.achievementTitleRef.text);
        Assert.Empty(Player.Exceptions);

        // After a restart, the reward and the worn title are both still there.
        menu = Town.Continue();
        Assert.Equal(gold + offered.GetGoldEarned(), PlayerManager.Instance.GetGold());
        Assert.Equal(experience + offered.GetExperienceEarned(), PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentExperience());
        Assert.Equal(title, menu.achievementTitleRef.text);
    }

    [Fact]
    public void UnfinishedQuestCannotBeClaimedAbortDropsItUnfinishedAchievementCannotBeWorn()
    {
        Town.NewGame();
        MenuController menu = Town.Continue();
        QuestBoard board = QuestSteps.OpenBoard(menu);
        QuestBill bill = board.questBillList[0];
        uint id = bill.GetSelectedQuestData().GetQuestID();
        QuestBill description = QuestSteps.Open(menu, bill);
        Assert.Equal("Accept", QuestSteps.Label(description));
        QuestSteps.Press(description);
        Assert.True(PlayerManager.Instance.IsQuestTaken(id));
        // Accepting saves the quest's id followed by "_0_0", so quest 7 saves "7_0_0".
        Assert.Equal(id + "_0_0", PlayerPrefs.GetString("AcceptedQuestDataList"));

        int gold = PlayerManager.Instance.GetGold(), experience = PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentExperience();
        description = QuestSteps.Open(menu, bill);
        Assert.Equal("Abort", QuestSteps.Label(description));
        // An unfinished quest offers Abort and shows no complete mark.
        Assert.False(description.completeMark.gameObject.activeSelf);
        QuestSteps.Press(description);
        // Abort asks for confirmation in a box titled "Abort Quest", answered here with Yes.
        MessageEvent box = menu.canvasRef.gameObject.GetComponentInChildren<MessageEvent>();
        Assert.Equal("Abort Quest", box.TitleField.text);
        box.YesButton.onClick.Invoke();
        Player.Step(40);
        Assert.False(PlayerManager.Instance.IsQuestTaken(id));
        // Aborting clears the saved list, leaves QuestManager with no data for the id, and pays
        // nothing.
        Assert.Equal("", PlayerPrefs.GetString("AcceptedQuestDataList"));
        Assert.Null(QuestManager.Instance.GetQuestData(id));
        Assert.Equal(gold, PlayerManager.Instance.GetGold());
        Assert.Equal(experience, PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentExperience());

        board.ClickToShowAchievementBoard();
        Player.Step();
        AchievementPanel[] panels = menu.questContainerRef.gameObject.GetComponentsInChildren<AchievementPanel>();
        // There is one panel per achievement, and none can be equipped, because nothing is
        // complete.
        Assert.Equal(PlayerManager.Instance.GetAchievementList().Count, panels.Length);
        Assert.All(panels, p => Assert.False(p.equipButtonRef.gameObject.activeSelf));

        menu.questContainerRef.gameObject.GetComponentInChildren<AchievementBoard>().ClickToClose();
        board.ClickToShowAchievementBoard();
        Player.Step();
        // Closing and reopening the board must build the same number of panels, so panels don't
        // pile up on each visit.
        Assert.Equal(panels.Length, menu.questContainerRef.gameObject.GetComponentsInChildren<AchievementPanel>().Length);
        Assert.Empty(Player.Exceptions);
    }
}
