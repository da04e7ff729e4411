using UnityEngine;

public class AchievementOfCollectingArtifactSet : Achievement {

    public AchievementOfCollectingArtifactSet(Achievement.AchievementInfo info) {
        SetUp(info);
    }

    public override int GetCurrentNumber() {

        // Counts restored artifact groups live; the stored counter is ignored.
        return PlayerManager.Instance.RestoreCompleteGroupIdList.Count;

    }

    public override void OnArtifactSetUpdated() {
        UpdateProgress();
    }

    /// <summary>
    /// Unlocks only once the target is reached and the user is signed in.
    /// </summary>
    public override void UpdateProgress() {
        //This will check if the user has reached the specific status of the acheivement
        if (IsAchievementCompleted() && GoogleAchievementManager.IsUserAuthenticated())
        {
            GoogleAchievementManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_ARTIFACT_SET");
        }
    }
}
