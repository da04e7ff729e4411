/*
 * Serialized item template: identity, paths, slot, type, durability, priority and one rarity entry
 * per tier, each with its stat ranges, drop rate and prices. Item.ItemInfo reads the rarity
 * entries by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemData : ScriptableObject {
	public enum Rarity {
		normal,
		rare,
		unique,
		ancient,
		legendary
	}

	public enum BodyPart {
		NONE,
		HEAD,
		BODY,
		RIGHT,
		LEFT,
		BOTH,
		DUAL
	}

	/// <summary>
	/// This set has no attackCost entry, which ArtifactData.ArtifactStatus does have.
	/// </summary>
	[System.Serializable]
	public enum ItemStatus {
		hitpoint,
		actionPoint,
		attackDamage,
		attackRange,
		defense,
		hit,
		dodge,
		critical,
		block
	}

	public enum ItemType {
		sword,
		shield,
		staff,
		Bow,
		Helmet,
		Armor,
		Scroll,
		None
	}

	[System.Serializable]
	public class Status {
		public ItemStatus itemStatus;
		public int min;
		public int max;
		public bool compulsory;
	}

	/// <summary>
	/// Entries are looked up by list position through ItemInfo.SetItemRarity and GetItemStatus, so
	/// position 0 is what a new ItemInfo starts with.
	/// </summary>
	[System.Serializable]
	public class ItemRarity {
		public Rarity rarity;
		public int itemLevel;
		public List<Status> itemStatus;
		public float dropRate;
		public int purchaseValue;
		public int marketValue;
		public int repairValue;
		public int bonus;
	}

	public int itemId;

	public string itemName;

	public string iconPath;

	public string prefabPath;

	public string description;

	public int levelRequirement;

	public BodyPart bodyPartType;

	public ItemType itemType;

	public int maxDurability;

	public int itemPriority;

	public List<ItemRarity> itemRarity;
}
