using UnityEngine;

public class AchievementOfExploringDungeon : Achievement {

    public AchievementOfExploringDungeon(Achievement.AchievementInfo info) {
        SetUp(info);
    }

    public override int GetCurrentNumber() {

        // The count is the number of completed stages, read live.
        return PlayerManager.Instance.GetCompletedStageDataList().Count;

    }

    public override void OnCompletedDungeonUpdated()
    {
        UpdateProgress();
    }

    public override void UpdateProgress() {
        //This will check if the user has reached the specific status of the acheivement
        if (IsAchievementCompleted() && GoogleAchievementManager.IsUserAuthenticated())
        {
            GoogleAchievementManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_DUNGEON");
        }

    }
}
