/*
 * Keeps a single live instance of item definitions read by XmlManager, and creates Item objects
 * from them by reflection. GetItemData scans the list for a numeric item id. GetNewItem and
 * GetNewScroll both depend on it and return null when the definition is missing. The uint id
 * passed in is a separate id handed straight to the created item, while itemId or the fixed value
 * selects the definition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ItemDatabase : MonoBehaviour
{
    List<ItemData> itemDataList;
    List<Item> itemList;

    public static ItemDatabase Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        // A second instance destroys its own GameObject before loading, so only the first keeps
        // Instance and the list.
        if(Instance)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        itemDataList = XmlManager.LoadItemDataList();
    }

    public ItemData GetItemData(int itemId)
    {
        foreach(ItemData data in itemDataList)
        {
            // Linear scan; the first entry with a matching id wins.
            if(data.GetItemId() == itemId)
            {

                return data;
            }
        }

        return null;
    }

    public Item GetNewItem(uint id, int itemId)
    {
        ItemData data = GetItemData(itemId);
        
        if(data != null)
        {
            // The named type needs a constructor taking a uint, an int and seven strings in this
            // order: instance id, item id, name, icon, slot, description, requirement, type,
            // parameter.
            return Activator.CreateInstance(Type.GetType(data.GetClassName()),
                                          id,
                                          data.GetItemId(),
                                          data.GetItemName(),
                                          data.GetIconPath(),
                                          data.GetSlotPath(),
                                          data.GetItemDescription(),
                                          data.GetItemRequirement(),
                                          data.GetItemType(),
                                          data.GetParameter()) as Item;
        }
        
        return null;
    }

    public Item GetNewScroll(uint id, int skillId)
    {
        // Always reads the definition whose item id is 1, whatever skillId is; skillId only
        // reaches the constructor.
        ItemDatabase.ItemData data = GetItemData(1);
        
        if(data != null)
        {
            // This constructor order differs from GetNewItem's: instance id, item id, skill id,
            // name, icon, slot, parameter. Description, requirement and type are not passed.
            return Activator.CreateInstance(Type.GetType(data.GetClassName()),
                                          id,
                                          data.GetItemId(),
                                          skillId,
                                          data.GetItemName(),
                                          data.GetIconPath(),
                                          data.GetSlotPath(),
                                          data.GetParameter()) as Item;
        }
        
        return null;
    }

    public class ItemData
    {
        private int itemId;
        private string itemName;
        private string iconPath;
        private string slotPath;
        private string itemDescription;
        private string itemRequirement;
        private string itemType;
        private string className;
        private string parameter;

        public ItemData(int itemId, string itemName, string iconPath, string slotPath, string itemDescription, string itemRequirement, string itemType, string className, string parameter)
        {
            this.itemId = itemId;
            this.itemName = itemName;
            this.iconPath = iconPath;
            this.slotPath = slotPath;
            this.itemDescription = itemDescription;
            this.itemRequirement = itemRequirement;
            this.itemType = itemType;
            this.className = className;
            this.parameter = parameter;
        }

        public int GetItemId()
        {
            return itemId;
        }

        public string GetItemName()
        {
            return itemName;
        }

        public string GetIconPath()
        {
            return iconPath;
        }

        public string GetSlotPath()
        {
            return slotPath;
        }

        public string GetItemDescription()
        {
            return itemDescription;
        }

        public string GetItemRequirement()
        {
            return itemRequirement;
        }

        public string GetItemType()
        {
            return itemType;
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
}
