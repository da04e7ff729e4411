/// <summary>
/// Equipment item that keeps its own clone of the template ItemInfo, set to this item's rarity, so
/// buy, sell and repair values come from that rarity. Current durability starts at the template
/// durability and can be set freely. ModifyStats adds the item's CharacterStats into a caller's
/// stats. Prices multiply the rarity value by the sum of nine stat fields, attack cost excluded;
/// for example, buy 10 with a total of 25 gives 250.
/// </summary>
public class EquitableItem : Item {
	private uint id;
	private int itemId;
	private CharacterStats stats;
	private int currentDurability;

	public EquitableItem(ItemInfo info, uint id, int rarity, CharacterStats stats) {
		currentDurability = info.GetItemDurability();
		this.info = info.CloneItemInfo();
		this.info.SetItemRarity(rarity);
		this.id = id;
		this.stats = stats;
	}

	public uint GetNewItemId() {
		return id;
	}

	public CharacterStats GetEquitableItemStats() {
		return stats;
	}

	public virtual void ModifyStats(ref CharacterStats itemStats) {
		itemStats += stats;
	}

	public int GetDurability() {
		return info.GetItemDurability();
	}

	public int CurrentDurability {
		get { return currentDurability; }
		set { currentDurability = value; }
	}

	public int TotalStatsPoints() {
		int equipmentValue = stats.GetHitpoint() + stats.GetActionPoint() + stats.GetAttackDamage() + stats.GetAttackRange() + stats.GetDefense()
							 + stats.GetHit() + stats.GetDodge() + stats.GetCritical() + stats.GetBlock();
		return equipmentValue;
	}

	public int GetBuyingPrice() {
		return info.GetPurchaseValue() * TotalStatsPoints();
	}

	public int GetSellingPrice() {
		return info.GetMarketValue() * TotalStatsPoints();
	}
}
