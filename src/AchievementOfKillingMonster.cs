using UnityEngine;

public class AchievementOfKillingMonster : Achievement {

    public AchievementOfKillingMonster(Achievement.AchievementInfo info)
    {
        SetUp(info);
    }

    public override void OnMonsterKilled()
    {
        // Each kill adds one to the stored counter.
        IncreaseCurrentNumber();
        UpdateProgress();
    }

    public override void UpdateProgress()
    {
        //This will check if the user has reached the specific status of the acheivement
        if (IsAchievementCompleted() && GoogleAchievementManager.IsUserAuthenticated())
        {
            GoogleAchievementManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_MONSTER");
        }
    }
}
