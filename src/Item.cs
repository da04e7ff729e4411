/*
 * Base item type whose nested ItemInfo carries the template fields shared by all items plus the
 * prices of one selected rarity. Selecting a rarity copies purchase, market and repair values from
 * that entry of the rarity list, when the list is not empty. Subclasses fill the protected info
 * field in their constructors. Item itself only exposes that info and its name.
 */
using System.Collections.Generic;

public class Item {
	public class ItemInfo {
		protected int itemId;
		protected string itemName;
		protected string iconPath;
		protected string prefabPath;
		protected string itemDescription;
		protected int itemDurability;
		protected int levelRequirement;
		protected ItemData.BodyPart bodyPart;
		protected ItemData.ItemType itemType;
		protected int itemPriority;
		protected List<ItemData.ItemRarity> itemRarityList;
		protected int repair;
		protected int sell;
		protected int buy;
		protected ItemData.Rarity itemRarity;

		/// <summary>
		/// SetItemRarity(0) runs last, so with a non-empty rarity list the sell, buy and repair
		/// arguments are replaced by rarity 0's values; with an empty list they stay as passed.
		/// </summary>
		public ItemInfo(int itemId, string itemName, string iconPath, string prefabPath, string itemDescription, ItemData.BodyPart bodyPart, ItemData.ItemType itemType, int itemDurability, int itemPriority, List<ItemData.ItemRarity> itemRarityList, int sell = 0, int buy = 0, int repair = 0, int levelRequirement = 0) {
			this.itemId = itemId;
			this.itemName = itemName;
			this.iconPath = iconPath;
			this.prefabPath = prefabPath;
			this.itemDescription = itemDescription;
			this.levelRequirement = levelRequirement;
			this.bodyPart = bodyPart;
			this.itemType = itemType;
			this.itemDurability = itemDurability;
			this.itemPriority = itemPriority;
			this.itemRarityList = itemRarityList;
			this.repair = repair;
			this.sell = sell;
			this.buy = buy;
			SetItemRarity(0);
		}

		public int GetItemId() {
			return itemId;
		}

		public string GetItemName() {
			return itemName;
		}

		public string GetIconPath() {
			return iconPath;
		}

		/// <summary>
		/// The hidden icon path is the icon path with "_Hidden" appended; for example,
		/// "Icons/Sword" gives "Icons/Sword_Hidden".
		/// </summary>
		public string GetIconShadowPath() {
			return iconPath + "_Hidden";
		}

		public string GetPrefabPath() {
			return prefabPath;
		}

		public string GetItemDescription() {
			return itemDescription;
		}

		public int GetLevelRequirement() {
			return levelRequirement;
		}

		public ItemData.BodyPart GetBodyPart() {
			return bodyPart;
		}

		public ItemData.ItemType GetItemType() {
			return itemType;
		}

		public int GetItemDurability() {
			return itemDurability;
		}

		public int GetItemPriority() {
			return itemPriority;
		}

		/// <summary>
		/// The rarity number indexes the list directly, so it must be below the list's count or the
		/// list indexer throws.
		/// </summary>
		public List<ItemData.Status> GetItemStatus(int itemRarity) {
			return itemRarityList[itemRarity].itemStatus;
		}

		public List<ItemData.ItemRarity> GetItemRarityList() {
			return itemRarityList;
		}

		public int GetPurchaseValue() {
			return buy;
		}

		public int GetMarketValue() {
			return sell;
		}

		public int GetRepairValue() {
			return repair;
		}

		public int GetBonusStatus(int itemRarity) {
			return itemRarityList[itemRarity].bonus;
		}

		public ItemData.Rarity GetItemRarity() {
			return itemRarity;
		}

		/// <summary>
		/// The int is cast straight to the Rarity enum, and with a non-empty list it must also be a
		/// valid index; SetItemRarity(2) on a three-entry list copies entry 2's purchase, market
		/// and repair values.
		/// </summary>
		public void SetItemRarity(int rarity) {
			itemRarity = (ItemData.Rarity)rarity;
			if (itemRarityList.Count != 0) {
				buy = itemRarityList[rarity].purchaseValue;
				sell = itemRarityList[rarity].marketValue;
				repair = itemRarityList[rarity].repairValue;
			}
		}

		/// <summary>
		/// The clone shares the same rarity list instance, and its constructor resets it to rarity
		/// 0, so callers such as EquitableItem call SetItemRarity again afterwards.
		/// </summary>
		public ItemInfo CloneItemInfo() {
			return new ItemInfo(itemId, itemName, iconPath, prefabPath, itemDescription, bodyPart, itemType, itemDurability, itemPriority, itemRarityList, sell, buy, repair, levelRequirement);
		}
	}

	protected ItemInfo info;
	protected bool equitable;

	public ItemInfo GetInfo() {
		return info;
	}

	public string GetItemName() {
		return info.GetItemName();
	}
}
