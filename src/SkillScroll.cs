/*
 * Item for a skill scroll that stores the skill id, its level, a learned flag, a new-item flag and
 * an indicator object. Its price is fixed at 100 per level and passed to ItemInfo as the sell
 * value.
 */
using UnityEngine;

public class SkillScroll : Item {

	protected uint id;
	protected int level;
	protected int price;
	protected bool learn;
	protected bool isNewItem;

	private GameObject newItemIndicatorObj;

	public SkillScroll(uint id, int level, bool isNewItem) {
		this.id = id;
		this.level = level;
		// Level 3 gives 300; level 0 gives 0.
		this.price = 100 * level;
		learn = false;
		this.isNewItem = isNewItem;
		// The rarity list is empty, so SetItemRarity(0) in the ItemInfo constructor leaves this
		// sell price in place.
		this.info = new ItemInfo(0, "skillScroll", string.Empty, string.Empty, string.Empty, ItemData.BodyPart.NONE, ItemData.ItemType.Scroll, 0, 0, new System.Collections.Generic.List<ItemData.ItemRarity>(), price);
	}

	public void LearnedSkill() {
		learn = true;
	}

	public uint GetSkillScrollId() {
		return id;
	}

	public int GetSkillScrollLevel() {
		return level;
	}

	public int GetSkillScrollPrice() {
		return price;
	}

	public bool GetSkillScrollLearn() {
		return learn;
	}

	public void SetIsNewItem(bool isNewItem) {
		this.isNewItem = isNewItem;
	}

	public bool GetIsNewItem() {
		return isNewItem;
	}

	public void SetNewItemIndicatorObj(GameObject indicatorObj) {
		newItemIndicatorObj = indicatorObj;
	}

	public GameObject GetNewItemIndicatorObj() {
		return newItemIndicatorObj;
	}
}
