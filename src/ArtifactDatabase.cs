/*
 * Keeps a single live instance holding the artifact group definitions that XmlManager reads, and
 * looks up or randomly picks artifact parts by string id. Each ArtifactData is a group with a
 * bonus string and a list of ArtifactDataPart entries. Lookups scan the groups in list order and
 * return the first group that contains the id. GetArtifactPart turns a part definition into an
 * ArtifactGroup object by reflection, passing the part's fields plus its group name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ArtifactDatabase : MonoBehaviour
{
    List<ArtifactData> artifactDataList;

    public static ArtifactDatabase Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        // A second instance destroys its own GameObject and returns before loading. Only the first
        // instance keeps Instance and the data list.
        if(Instance)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        artifactDataList = XmlManager.LoadArtifactDataList();
    }

    public ArtifactData GetArtifactData(string artifactId)
    {
        foreach(ArtifactData data in artifactDataList)
        {
            // Linear scan over groups and their parts; null means no group holds the id.
            if(data.GetArtifactPart(artifactId) != null)
            {
                return data;
            }
        }

        return null;
    }

    public ArtifactGroup GetArtifactPart(string artifactId)
    {
        foreach(ArtifactData artifactData in artifactDataList)
        {
            string group = artifactData.GetArtifactGroup();
            ArtifactDataPart part = artifactData.GetArtifactPart(artifactId);
            if(part != null)
            {
                // The class name picks the concrete type, which needs a constructor taking six
                // strings in this order: id, name, icon, status, group, parameter.
                return Activator.CreateInstance(Type.GetType(part.GetClassName()),
                                                part.GetId(),
                                                part.GetName(),
                                                part.GetIcon(),
                                                part.GetStatus(),
                                                group,
                                                part.GetParameter()) as ArtifactGroup;
            }
        }

        return null;
    }

    public string GetNewArtifactId()
    {
        // The integer Random.Range excludes its upper bound, so 3 groups give 0, 1 or 2. An empty
        // list gives 0, and the indexer in the overload then throws.
        int randomGroup = UnityEngine.Random.Range(0,artifactDataList.Count);
        return GetNewArtifactId(randomGroup);
    }

    public string GetNewArtifactId(int group)
    {
        List<ArtifactDataPart> artifactPartsList = artifactDataList[group].GetArtifactPartsList();
        // Every part in the chosen group is equally likely. Group and part are separate draws, so
        // with groups of 2 and 4 parts each part in the first group has a 1/4 chance and each part
        // in the second has a 1/8 chance.
        string artifactId = artifactPartsList[UnityEngine.Random.Range(0,artifactPartsList.Count)].GetId();
        return artifactId;
    }

    /// <summary>
    /// Holds one part's strings, set once in the constructor and only read afterwards.
    /// </summary>
    public class ArtifactDataPart
    {
        string id;
        string name;
        string icon;
        string status;
        string className;
        string parameter;

        public ArtifactDataPart(string id, string name, string icon, string status, string className, string parameter)
        {
            this.id = id;
            this.name = name;
            this.icon = icon;
            this.status = status;
            this.className = className;
            this.parameter = parameter;
        }

        public string GetId()
        {
            return id;
        }

        public string GetName()
        {
            return name;
        }

        public string GetIcon()
        {
            return icon;
        }

        public string GetStatus()
        {
            return status;
        }

        public string GetClassName()
        {
            return className;
        }

        public string GetParameter()
        {
            return parameter;
        }
    }

    public class ArtifactData
    {
        string artifactGroup;
        string artifactBonus;

        List<ArtifactDataPart> artifactParts;

        /// <summary>
        /// The log line writes the names of all parts in the group, whatever their count.
        /// </summary>
        public ArtifactData(string artifactGroup,string artifactBonus, List<ArtifactDataPart> artifactParts)
        {
            Debug.Log(string.Join(" ", artifactParts.ConvertAll(p => p.GetName()).ToArray()));
            this.artifactGroup = artifactGroup;
            this.artifactBonus = artifactBonus;
            this.artifactParts = artifactParts;
        }

        public string GetArtifactGroup()
        {
            return artifactGroup;
        }

        public string GetArtifactBonus()
        {
            return artifactBonus;
        }

        public List<ArtifactDataPart> GetArtifactPartsList()
        {
            return artifactParts;
        }

        public ArtifactDataPart GetArtifactPart(string id)
        {
            foreach(ArtifactDataPart part in artifactParts)
            {
                // Compares strings by value; if ids repeat, the first matching part wins.
                if(part.GetId() == id)
                {
                    return part;
                }
            }

            return null;
        }
    }
}
