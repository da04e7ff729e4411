using UnityEngine;

public class AchievementOfCollectingGold : Achievement {

    public AchievementOfCollectingGold(Achievement.AchievementInfo info)
    {
        SetUp(info);
    }

    public override void OnGoldGained(int amount)
    {
        // Gold adds its amount, so one large gain can cross the target in a single call.
        IncreaseCurrentNumber(amount);
        UpdateProgress();
    }

    public override void UpdateProgress()
    {
        //This will check if the user has reached the specific status of the acheivement
        if (IsAchievementCompleted() && GoogleAchievementManager.IsUserAuthenticated())
        {
            GoogleAchievementManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_GOLD");
        }
    }
}
