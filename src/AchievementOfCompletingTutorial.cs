/*
 * Counts distinct tutorials finished from a fixed set and keeps the finished IDs in PlayerPrefs as
 * a comma-separated string, so progress survives restarts. The constructor reloads that list.
 * OnTutorialCompleted adds a new ID, rewrites and saves the string, then calls UpdateProgress.
 * UpdateProgress unlocks the external achievement once the list's size reaches the target.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AchievementOfCompletingTutorial : Achievement {

    private const string COMPLETED_TUTORIAL_ID_LIST = "CompletedTutorialIDs";

    public List<int> completedTutorialIdList;

    /// <summary>
    /// Only IDs 1 and 2 are counted, so progress can reach at most 2.
    /// </summary>
    private readonly List<int> TUTORIAL_ID_LIST = new List<int> { 1, 2 };

    public AchievementOfCompletingTutorial(Achievement.AchievementInfo info)
    {

        SetUp(info);

        completedTutorialIdList = new List<int>();

        if (PlayerPrefs.HasKey(COMPLETED_TUTORIAL_ID_LIST))
        {
            string completedTutorialIDs = PlayerPrefs.GetString(COMPLETED_TUTORIAL_ID_LIST);

            if (!string.IsNullOrEmpty(completedTutorialIDs))
            {
                // A stored "1,2" splits into "1" and "2" and loads as [1, 2]; int.Parse throws
                // FormatException on any non-numeric piece.
                string[] handledIds = completedTutorialIDs.Split(',');

                foreach (string id in handledIds)
                {
                    completedTutorialIdList.Add(int.Parse(id));
                }
            }
        }
    }

    public override void OnTutorialCompleted(int tutorialId) {

        if (IsTutorialId(tutorialId))
        {
            // Guards against counting the same tutorial twice.
            if (!completedTutorialIdList.Contains(tutorialId))
            {
                completedTutorialIdList.Add(tutorialId);

                string completedTutorialIDs = string.Empty;
                int counter = 0;

                // Rebuilds the whole string with commas only between entries: [1, 2] becomes
                // "1,2".
                foreach (int completedId in completedTutorialIdList)
                {
                    if (counter > 0) { completedTutorialIDs = completedTutorialIDs + ","; }

                    completedTutorialIDs = completedTutorialIDs + completedId.ToString();

                    counter++;
                }

                PlayerPrefs.SetString(COMPLETED_TUTORIAL_ID_LIST, completedTutorialIDs);
                PlayerPrefs.Save();
            }
        }

        // Runs on every call, including unknown or repeated IDs, so the unlock check is retried
        // each time.
        UpdateProgress();

    }

    public override void UpdateProgress() {

        //This will check if the user has reached the specific status of the acheivement
        if (IsAchievementCompleted() && GoogleAchievementManager.IsUserAuthenticated())
        {
            GoogleAchievementManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_TUTORIAL");
        }
    }

    public override int GetCurrentNumber() {
        return completedTutorialIdList.Count;
    }

    bool IsTutorialId(int id)
    {
        if (TUTORIAL_ID_LIST.Contains(id))
        {
            return true;
        }

        return false;
    }
}
