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
        return menu.GetCurrentPage().GetComponent<QuestBoard>();
    }

    // Taps a bill on the board: its description opens.
    public static QuestBill Open(MenuController menu, QuestBill bill)
    {
        bill.questButton.onClick.Invoke();
        return menu.questContainerRef.gameObject.GetComponentInChildren<QuestBill>();
    }

    // Taps the description's button (Accept, Abort or Claim, as its label says).
    public static void Press(QuestBill description)
    {
        description.questButton.onClick.Invoke();
        Player.Step(60);
    }

    public static string Label(QuestBill description) => description.questButton.GetComponentInChildren<Text>().text;
}

public class QuestsTests
{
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
        Assert.Equal(id + "_0_0", PlayerPrefs.GetString("AcceptedQuestDataList"));

        int gold = PlayerManager.Instance.GetGold(), experience = PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentExperience();
        description = QuestSteps.Open(menu, bill);
        Assert.Equal("Abort", QuestSteps.Label(description));
        Assert.False(description.completeMark.gameObject.activeSelf);
        QuestSteps.Press(description);
        MessageEvent box = menu.canvasRef.gameObject.GetComponentInChildren<MessageEvent>();
        Assert.Equal("Abort Quest", box.TitleField.text);
        box.YesButton.onClick.Invoke();
        Player.Step(40);
        Assert.False(PlayerManager.Instance.IsQuestTaken(id));
        Assert.Equal("", PlayerPrefs.GetString("AcceptedQuestDataList"));
        Assert.Null(QuestManager.Instance.GetQuestData(id));
        Assert.Equal(gold, PlayerManager.Instance.GetGold());
        Assert.Equal(experience, PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentExperience());

        board.ClickToShowAchievementBoard();
        Player.Step();
        AchievementPanel[] panels = menu.questContainerRef.gameObject.GetComponentsInChildren<AchievementPanel>();
        Assert.Equal(PlayerManager.Instance.GetAchievementList().Count, panels.Length);
        Assert.All(panels, p => Assert.False(p.equipButtonRef.gameObject.activeSelf));
        Assert.Empty(Player.Exceptions);
    }
}
