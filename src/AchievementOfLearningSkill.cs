using UnityEngine;

public class AchievementOfLearningSkill : Achievement {

    public AchievementOfLearningSkill(Achievement.AchievementInfo info) {
        SetUp(info);
    }

    public override int GetCurrentNumber() {

        // The count is the number of learned skills, read live.
        return PlayerManager.Instance.GetLearnedSkillDataList().Count;

    }

    public override void OnLearnedSkillUpdated()
    {
        UpdateProgress();
    }

    public override void UpdateProgress()
    {
        //This will check if the user has reached the specific status of the acheivement
        if (IsAchievementCompleted() && GoogleAchievementManager.IsUserAuthenticated())
        {
            GoogleAchievementManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_SKILL");
        }
    }
}
