/*
 * Loads every active AchievementData asset under Resources/Data/Achievements into a dictionary
 * keyed by achievement id, and builds Achievement objects from those entries by reflection. Game
 * events such as monster kills, gold, tutorials, artifact sets, skills and dungeons are passed on
 * to the achievements that PlayerManager holds. Each of those event handlers then asks
 * PlayerManager to save. Awake must run before any getter is used, because the dictionary is
 * created there. RefreshAchievements and UpdateAllAchievementProgress work on the same player list
 * but do not save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galretix.Framework.Util;

public class AchievementManager : Singleton<AchievementManager> 
{
   Dictionary<uint,Achievement.AchievementInfo> achievementInfoDictionary;

	void Awake()
	{
        base.Awake();

        achievementInfoDictionary = new Dictionary<uint, Achievement.AchievementInfo>();

        // LoadAll returns every asset of this type in the folder. Inactive entries are skipped
        // below and never reach the dictionary, so none of the lookups can see them.
        AchievementData[] achievementDataArray = Resources.LoadAll<AchievementData>("Data/Achievements");

        foreach(AchievementData achievementData in achievementDataArray)
        {
            if(achievementData.isActive)
            {
                Achievement.AchievementInfo achievementInfo = new Achievement.AchievementInfo(achievementData.achievementId,
                                                                                          achievementData.achievementTitle,
                                                                                          achievementData.achievementDescription,
                                                                                          achievementData.achievementTarget,
                                                                                          achievementData.achievementClass);

                // Add throws if two active assets share an achievementId, and that stops the rest
                // of the load.
                achievementInfoDictionary.Add(achievementData.achievementId,achievementInfo);
            }

        }
	}

    //Public Method

    //Getter
    public Dictionary<uint,Achievement.AchievementInfo> GetAchievementDictionary()
    {
        return achievementInfoDictionary;
    }

    public Achievement.AchievementInfo GetAchievementInfo(uint id)
    {
        // The indexer throws KeyNotFoundException for an unknown or inactive id; it does not
        // return null.
        return achievementInfoDictionary[id];
    }

    public List<Achievement> GetAllDefaultAchievements()
    {
        List<Achievement> defaultAchievementList = new List<Achievement>();

        foreach(Achievement.AchievementInfo achievementInfo in achievementInfoDictionary.Values)
        {
            // The achievement class is a type name resolved with Type.GetType, and that type needs
            // a constructor taking an AchievementInfo. Each call creates new Achievement objects,
            // although they share the AchievementInfo instances held in the dictionary.
            Achievement achivement = Activator.CreateInstance(Type.GetType(achievementInfo.GetAchievementClass()), achievementInfo) as Achievement;
            defaultAchievementList.Add(achivement);
        }
      
        return defaultAchievementList;
    }

    //Actions
    public void OnMonsterKilled()
    {
       List<Achievement> achievementList = PlayerManager.Instance.GetAchievementList();
       foreach(Achievement achievement in achievementList)
       {
           achievement.OnMonsterKilled();
       }

       // The save comes after the loop so it sees every achievement's update from this event.
       PlayerManager.Instance.SaveForUpdatingAchievements();
    }

    public void OnGoldGained(int amount)
    {
       List<Achievement> achievementList = PlayerManager.Instance.GetAchievementList();
       foreach(Achievement achievement in achievementList)
       {
           achievement.OnGoldGained(amount);
       }   

       PlayerManager.Instance.SaveForUpdatingAchievements();
    }

    public void OnTutorialCompleted(int tutorialId)
    {
        List<Achievement> achievementList = PlayerManager.Instance.GetAchievementList();
        foreach(Achievement achievement in achievementList)
        {
            achievement.OnTutorialCompleted(tutorialId);
        }

        PlayerManager.Instance.SaveForUpdatingAchievements();
    }

    public void OnArtifactSetUpdated()
    {
        List<Achievement> achievementList = PlayerManager.Instance.GetAchievementList();
        foreach(Achievement achievement in achievementList)
        {
            achievement.OnArtifactSetUpdated();
        }

        PlayerManager.Instance.SaveForUpdatingAchievements();   
    }

    public void OnLearnedSkillUpdated()
    {
        List<Achievement> achievementList = PlayerManager.Instance.GetAchievementList();
        foreach(Achievement achievement in achievementList)
        {
            achievement.OnLearnedSkillUpdated();
        }

        PlayerManager.Instance.SaveForUpdatingAchievements();   
    }

    public void OnCompletedDungeonUpdated()
    {
        List<Achievement> achievementList = PlayerManager.Instance.GetAchievementList();
        foreach(Achievement achievement in achievementList)
        {
            achievement.OnCompletedDungeonUpdated();
        }

        PlayerManager.Instance.SaveForUpdatingAchievements();
    }

    public void RefreshAchievements()
    {
        List<Achievement> achievementList = PlayerManager.Instance.GetAchievementList();
        foreach(Achievement achievement in achievementList)
        {
            // Moves a completed achievement from status 0 to status 1 and leaves any other status
            // untouched. Calling this again changes nothing more for an achievement that has
            // already moved.
            if(achievement.IsAchievementCompleted() && achievement.GetStatusIndex() == 0)
            {
                achievement.SetStatusIndex(1);
            }
        }
    }

    public void UpdateAllAchievementProgress()
    {
        List<Achievement> achievementList = PlayerManager.Instance.GetAchievementList();
        foreach(Achievement achievement in achievementList)
        {
            achievement.UpdateProgress();
        }
    }
}
