/*
 * Builds ArtifactGroup objects at Awake from every ArtifactData asset in Resources/Data/Artifacts.
 * Lookups then work on that list by artifact id or by group id. InitBrokenArtifactId picks a
 * random group and then a weighted random artifact within it, using each entry's chance. Lookups
 * by artifact id scan all groups in list order, so the first group containing the id answers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Galretix.Framework.Util;

public class ArtifactManager : Singleton<ArtifactManager> 
{
    List<ArtifactGroup> artifactGroupList;

	void Awake()
	{
        base.Awake();
        InitArtifact();
    }

    void InitArtifact()
    {
        artifactGroupList = new List<ArtifactGroup>();

        ArtifactData[] artifactDataArray = Resources.LoadAll<ArtifactData>("Data/Artifacts/");

        foreach(ArtifactData artifactData in artifactDataArray)
        {
            artifactGroupList.Add(new ArtifactGroup(artifactData.groupId,
                                                    artifactData.groupName,
                                                    artifactData.groupArea,
                                                    artifactData.artifactGroupStatus,
                                                    artifactData.artifactList));
        }
    }

    //Public Method

    //Setter

    /// <summary>
    /// Initiates the broken artifact identifier.
    /// </summary>
    public void InitBrokenArtifactId(out ArtifactGroup groupInfo,out int artifactId)
    {
        // Groups are picked uniformly; the chance weights apply only inside the chosen group.
        groupInfo = artifactGroupList[UnityEngine.Random.Range(0,artifactGroupList.Count)];

        List<KeyValuePair<string,float>> artifactDictionary = new List<KeyValuePair<string,float>>();

        // The chances are summed into an int, so chances of 50, 30 and 20 give a total of 100.
        int total = 0;

        for(int i = 0; i < groupInfo.GetArtifactList().Count;i++)
        {
            ArtifactData.ArtifactInfo artifactData = groupInfo.GetArtifactList()[i];
            // Entries are added in the same order as GetArtifactList, with the id stored as a
            // string key and parsed back below.
            artifactDictionary.Add(new KeyValuePair<string, float>(artifactData.artifactId.ToString(),artifactData.chance));
            total += artifactData.chance;
        }

        // DiceRoll.Dice gets the weight pairs and their sum, and its result is used as an index
        // into this list to recover the artifact id.
        artifactId = int.Parse(artifactDictionary[DiceRoll.Dice(artifactDictionary,total)].Key);
    }

    public List<ArtifactGroup> GetArtifactGroupList()
    {
        return artifactGroupList;
    }

    public CharacterStats GetGroupStatus(int groupId)
    {
        ArtifactGroup artifactGroup = GetArtifactGroupDataBaseGroupId(groupId);
        // GetArtifactGroupDataBaseGroupId returns null for an unknown group id, and this call then
        // throws NullReferenceException.
        return artifactGroup.GetGroupStatus();
    }

    public ArtifactGroup GetArtifactGroupDataBaseId(int id)
    {
        for(int i = 0; i < artifactGroupList.Count;i++)
        {
            List<ArtifactData.ArtifactInfo> artifactList = artifactGroupList[i].GetArtifactList();
            
            for(int j = 0; j < artifactList.Count; j++)
            {
                if(artifactList[j].artifactId == id)
                {
                    return artifactGroupList[i];
                }
            }
        }

        return null;
    }

    public ArtifactGroup GetArtifactGroupDataBaseGroupId(int groupId)
    {
        for(int i = 0; i < artifactGroupList.Count;i++)
        {
            if(artifactGroupList[i].GetGroupId() == groupId)
            {
                return artifactGroupList[i];
            }
        }

        return null;
    }

    public int GetArtifactIndexInGroup(int id)
    {
        for(int i = 0; i < artifactGroupList.Count;i++)
        {
            List<ArtifactData.ArtifactInfo> artifactList = artifactGroupList[i].GetArtifactList();
            
            for(int j = 0; j < artifactList.Count; j++)
            {
                if(artifactList[j].artifactId == id)
                {
                    // Returns the position within the artifact's own group, not a position across
                    // all groups. The method returns -1 when no group has the id.
                    return j;
                }
            }
        }

        return -1;
    }

    public ArtifactData.ArtifactInfo GetArtifactData(int id)
    {
        ArtifactGroup artifactGroup = GetArtifactGroupDataBaseId(id);

        // Finds the artifact's group first; an id that is in no group gives a null group, and this
        // loop then throws.
        for(int j = 0; j < artifactGroup.GetArtifactList().Count; j++)
        {
            if(artifactGroup.GetArtifactList()[j].artifactId == id)
            {
                return artifactGroup.GetArtifactList()[j];
            }
        }    

        return null;   
    }

    public int GetTotalArtifacts()
    {
        // Multiplies the number of groups by the size of the first group, so 4 groups with 5
        // artifacts in the first give 20. The other groups' sizes are not read.
        return artifactGroupList.Count * artifactGroupList[0].GetArtifactList().Count;
    }

    public int GetArtifactPartsRequirement(int id)
    {
        return GetArtifactData(id).artifactRestoreParts;
    }
}
