/*
 * Loads buff definitions from XmlManager at Awake and finds them by numeric id. It can return the
 * raw BuffData record, or a new Buff built by reflection from the record's class name. There is no
 * static instance here, so callers need a reference to the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BuffDatabase : MonoBehaviour
{
    List<BuffData> buffDataList;

    void Awake()
    {
        buffDataList = XmlManager.LoadBuffDataList();
    }

    public BuffData GetBuffData(int buffId)
    {
        foreach(BuffData data in buffDataList)
        {
            // The first matching id wins; null is returned when none matches.
            if(data.GetBuffId() == buffId)
            {
                return data;
            }
        }

        return null;
    }

    public Buff GetBuff(int buffId)
    {
        foreach(BuffData data in buffDataList)
        {
            if(data.GetBuffId() == buffId)
            {
                // The named type needs a constructor taking an int and four strings in this order:
                // id, name, icon path, description, graphic path. Each call returns a new Buff.
                return Activator.CreateInstance(Type.GetType(data.GetClassName()),
                                                data.GetBuffId(),
                                                data.GetBuffName(),
                                                data.GetIconPath(),
                                                data.GetBuffDescription(),
                                                data.GetGraphicRefPath()) as Buff;
            }
        }

        return null;
    }

    public class BuffData
    {
        int buffId;
        string buffName;
        string iconPath;
        string buffDescription;
        string graphicRefPath;
        string className;

        /// <summary>
        /// The skillDescription argument is what gets stored as buffDescription.
        /// </summary>
        public BuffData(int buffId, string buffName, string iconPath, string skillDescription, string graphicRefPath, string className)
        {
            this.buffId = buffId;
            this.buffName = buffName;
            this.iconPath = iconPath;
            this.buffDescription = skillDescription;
            this.graphicRefPath = graphicRefPath;
            this.className = className;
        }

        public int GetBuffId()
        {
            return buffId;
        }

        public string GetBuffName()
        {
            return buffName;
        }

        public string GetIconPath()
        {
            return iconPath;
        }

        public string GetBuffDescription()
        {
            return buffDescription;
        }

        public string GetGraphicRefPath()
        {
            return graphicRefPath;
        }

        public string GetClassName()
        {
            return className;
        }
    }
}
