/*
 * Loads every ItemData asset under Resources/Data/Items into an ItemInfo list at Awake and builds
 * EquitableItem instances with random rarity and stats. The InitNewItem overloads all end in the
 * one taking a unique id, type id and rarity: the level overload keeps re-rolling until the
 * rarity's itemLevel fits, and the drop-list overload picks among level-valid entries by drop
 * rate, falling back to the level overload. Rarity comes from a weighted DiceRoll over each
 * rarity's dropRate, and stats combine compulsory rolls with a bonus count of optional ones.
 */
using System.Collections.Generic;
using UnityEngine;
using Galretix.Framework.Util;
 
/*****

item 에 대한 정적 정보 관리

*****/
 
public class ItemManager : Singleton<ItemManager> {

    /*******************************************************
	 *     private
	 ******************************************************/

    List<Item.ItemInfo> itemInfoList;

    /*******************************************************
	 *    MonoBehaviour
	 ******************************************************/

    private void Awake() {
        base.Awake();
        this.InitItem();        
    }

    private void InitItem()
    {        
        itemInfoList = new List<Item.ItemInfo>();      
        // The last four ItemInfo constructor arguments are passed as 0 for every item.
        var itemData = Resources.LoadAll<ItemData>("Data/Items");

        foreach(var item in itemData)
        {
            itemInfoList.Add(new Item.ItemInfo(item.itemId, item.itemName, item.iconPath, item.prefabPath, item.description, item.bodyPartType, item.itemType, item.maxDurability, item.itemPriority, item.itemRarity, 0, 0, 0, 0));
        }        
    }

    public Item.ItemInfo GetItemInfo(int itemId)
    {
        // Linear search; with duplicate ids the first loaded wins, and an unknown id returns null.
        foreach (var item in itemInfoList)
        {
            if (item.GetItemId() == itemId)
                return item;
        }
        return null;
    }

    /*****또 다른 item factory****/

    public EquitableItem CreateItem(int itemId, int rarity)
    {        
        // Each call draws a fresh unique id from PlayerManager.
        return this.InitNewItem(PlayerManager.GetNextItemId(), itemId, rarity);
    }

    /// <summary>
    /// Rolls a random item and rarity again and again until the rarity's itemLevel is at most
    /// level. If no item has a rarity that low, level is raised to the lowest itemLevel of any rarity.
    /// </summary>
    public EquitableItem InitNewItem(int level)
    {        
          
        int itemId = -1;
        int rarity = -1;        
        int demandLevel = -1;

        // Lowest itemLevel over every rarity of every item, used so the retry loop below can end.
        int minLevel = int.MaxValue;
        foreach (var info in itemInfoList)
            foreach (var r in info.GetItemRarityList())
                if (r.itemLevel < minLevel) minLevel = r.itemLevel;
        if (level < minLevel) level = minLevel;
        
        // Each attempt picks an item uniformly and then a rarity by drop weight, and discards the
        // pair when its itemLevel exceeds level.
        do
        {            
            var index = UnityEngine.Random.Range(0, itemInfoList.Count);
            itemId = itemInfoList[index].GetItemId();

            rarity = this.InitNewItemRarity(itemId);
            demandLevel = GetItemInfo(itemId).GetItemRarityList()[rarity].itemLevel;
        } while(demandLevel > level);       


        return this.InitNewItem(PlayerManager.GetNextItemId(), itemId, rarity);
    }

    public EquitableItem InitNewItem(int level, List<GameDataManager.StageInfo.DroppableItem> selectedItemList)
    {
        // Keeps drop entries having at least one rarity with itemLevel at or below level; a null
        // or fully filtered list falls back to InitNewItem(level).
        var residualList = new List<GameDataManager.StageInfo.DroppableItem>();

        if (selectedItemList != null) {
            foreach (var item in selectedItemList) {
                var isValid = false;
                var itemId = item.GetItemId();
                var itemInfo = this.GetItemInfo(itemId);

                foreach (var itemRarity in itemInfo.GetItemRarityList()) {
                    if (itemRarity.itemLevel <= level) {
                        isValid = true;
                        break;
                    }
                }

                if (isValid) {
                    residualList.Add(item);
                }
            }
        }

        if (residualList.Count > 0) {

            // 1. dice: 선택된 아이템 중 아이템 종류 선정
            
            var itemScoreList = new List<KeyValuePair<string, float>>();

            for (int i = 0; i < residualList.Count; i++) {
                var itemInfo = residualList[i];
                // The id string is only a label; DiceRoll.Dice's result is used as an index into
                // residualList, so repeated ids stay distinct.
                itemScoreList.Add(new KeyValuePair<string, float>(itemInfo.GetItemId().ToString(), itemInfo.GetDropRate()));
            }
            
           var selectedItem = residualList[DiceRoll.Dice(itemScoreList)];
                
            // 2. 등급 선정 (레벨 체크 없이, 주어진 등급에 따른 확률로)

            var selectedItemId = selectedItem.GetItemId();
            // The rarity roll here ignores level, so a rarity above it can still be chosen.
            var itemRarity = this.InitNewItemRarity(selectedItemId);

            // 3. 옵션 생성 : 4. 반환

            return this.InitNewItem(PlayerManager.GetNextItemId(), selectedItemId, itemRarity);

        } else {
            return this.InitNewItem(level);            
        }
    }

    public EquitableItem InitNewItem(uint _uniqueItemId, int _itemTypeId, int _rarity)
    {
        // Stats are rolled before the item is constructed around them.
        CharacterStats item_status = this.InitNewItemStatus(_itemTypeId, _rarity);        
        return new EquitableItem(GetItemInfo(_itemTypeId), _uniqueItemId, _rarity, item_status);     
    }

    private CharacterStats InitNewItemStatus(int _itemId, int _rarity)
    {
		Item.ItemInfo item_info = this.GetItemInfo(_itemId);
        List<ItemData.Status> statusRange = item_info.GetItemStatus(_rarity);
        List<int> statusList = new List<int>();
        
        var bonusStatus = item_info.GetBonusStatus(_rarity); // 보너스 옵션 개수
        int tempRange;

        // Compulsory stats get an inclusive roll, e.g. min 2 and max 5 gives 2 to 5; other slots
        // start at 0.
        for (var i = 0; i < statusRange.Count; i++)
        {
            tempRange =0;          
            if (statusRange[i].compulsory)
            {
                tempRange = UnityEngine.Random.Range(statusRange[i].min, statusRange[i].max+1);              
            }
            
            statusList.Add(tempRange);                   
        }

        // Keeps picking random slots and fills only optional slots still at 0, counting down
        // bonusStatus once per filled slot.
        while (bonusStatus > 0)
        {
            var index = UnityEngine.Random.Range(0, statusRange.Count);
            tempRange = 0;                
            if (!statusRange[index].compulsory && statusList[index] == 0)
            {
                tempRange = UnityEngine.Random.Range(statusRange[index].min, statusRange[index].max + 1);
                statusList[index] = tempRange;
                bonusStatus--;                
            }
        }
                
        // Needs at least nine stat entries; the fifth constructor argument is always 0, so entries
        // 4 to 8 land in arguments 6 to 10.
        return new CharacterStats(statusList[0],
                                    statusList[1],
                                    statusList[2],
                                    statusList[3],
                                    0,
                                    statusList[4],
                                    statusList[5],
                                    statusList[6],
                                    statusList[7],
                                    statusList[8]
                                    );   
    }

    /// <summary>
    /// Weights each rarity by its dropRate; the result is used by callers as an index into the
    /// item's rarity list.
    /// </summary>
    private int InitNewItemRarity(int itemId)
    {
        Item.ItemInfo item_info = this.GetItemInfo(itemId);
        var rarityRangeList = item_info.GetItemRarityList();                
        
        var rarityInfo = new List<KeyValuePair<string, float>> ();

        for (var i = 0; i < rarityRangeList.Count; i++) {

            var itemRarityInfo = rarityRangeList[i];
            rarityInfo.Add(new KeyValuePair<string, float>(itemRarityInfo.rarity.ToString(), itemRarityInfo.dropRate));
        }

        return DiceRoll.Dice(rarityInfo);
    }
}
