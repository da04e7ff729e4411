/*
 * Converts MarketData to and from a single delimited string built from nested separators. The
 * character ';' splits the refresh time, gear section and scroll section; ',' splits items within
 * a section; '|' splits an item's payload from its status; and '_' splits the payload fields.
 * Serialize and Deserialize mirror each other field by field, so a field added on one side must be
 * added on the other at the same position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galretix.Framework.Util;

public static class MarketDataSerializer
{
	private const string TIME_FORMAT = "O"; // ISO 8601

	public static string Serialize(MarketData data)
	{
		string[] result = new string[3];
		// The round-trip format is read back with ParseExact using the same format string.
		result[0] = data.lastRefreshTime.ToString(TIME_FORMAT);
		result[1] = String.Join(",", data.gearItemList.Select(x => SerializeGearItem(x)).ToArray());
		result[2] = String.Join(",", data.scrollItemList.Select(x => SerializeScrollItem(x)).ToArray());
		
		return String.Join(";", result);
	}

	public static MarketData Deserialize(string data)
	{
		// The input is expected to hold three sections, and each list section is then split on ','
		// into items.
		string[] dataElements = data.Split(';');

		// The parsed time is converted to UTC, so a value saved with a local offset comes back as
		// the same instant expressed in UTC.
		DateTime lastRefreshTime = DateTime.ParseExact(dataElements[0], TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture).ToUniversalTime();
		List<MarketData.MarketItem> gearItemList = dataElements[1].Split(',').Select(x => DeserializeGearItem(x)).ToList();
		List<MarketData.MarketItem> scrollItemList = dataElements[2].Split(',').Select(x => DeserializeScrollItem(x)).ToList();

		return new MarketData(lastRefreshTime, gearItemList, scrollItemList);
	}

	/// <summary>
	/// Assumes the item is an EquitableItem.
	/// </summary>
	private static string SerializeGearItem(MarketData.MarketItem item)
	{
		string[] result = new string[2];
		result[0] = SerializeGear(item.item as EquitableItem);
		// Status is written as its integer, 0 for Available and 1 for Sold. Enum.Parse on the
		// reading side accepts that numeric string.
		result[1] = ((int)item.status).ToString();

		return String.Join("|", result);
	}

	private static MarketData.MarketItem DeserializeGearItem(string data)
	{
		string[] dataElements = data.Split('|');
		EquitableItem gear = DeserializeGear(dataElements[0]);
		MarketData.ItemStatus status = (MarketData.ItemStatus)Enum.Parse(typeof(MarketData.ItemStatus), dataElements[1]);

		return new MarketData.MarketItem(gear, status);
	}

	private static string SerializeGear(EquitableItem gear)
	{
		Item.ItemInfo itemInfo = gear.GetInfo();
		CharacterStats itemStats = gear.GetEquitableItemStats();

		// Thirteen fields go in fixed order: new item id, item id, rarity as an int, the nine
		// stats, then durability. DeserializeGear reads them back by the same indices.
		string[] result = new string [13];
		result[0] = gear.GetNewItemId().ToString();
		result[1] = itemInfo.GetItemId().ToString();
		result[2] = ((int)itemInfo.GetItemRarity()).ToString();
		result[3] = itemStats.GetHitpoint().ToString();
		result[4] = itemStats.GetActionPoint().ToString();
		result[5] = itemStats.GetAttackDamage().ToString();
		result[6] = itemStats.GetAttackRange().ToString();
		result[7] = itemStats.GetDefense().ToString();
		result[8] = itemStats.GetHit().ToString();
		result[9] = itemStats.GetDodge().ToString();
		result[10] = itemStats.GetCritical().ToString();
		result[11] = itemStats.GetBlock().ToString();
		result[12] = gear.CurrentDurability.ToString();

		return String.Join("_", result);
	}

	private static EquitableItem DeserializeGear(string data)
	{
		string[] dataElements = data.Split('_');
		uint newId = uint.Parse(dataElements[0]);
		int itemId = int.Parse(dataElements[1]);
		ItemData.Rarity rarity = (ItemData.Rarity)Enum.Parse(typeof(ItemData.Rarity), dataElements[2]);
		int hitpoint = int.Parse(dataElements[3]);
		int actionPoint = int.Parse(dataElements[4]);
		int attackDamage = int.Parse(dataElements[5]);
		int attackRange = int.Parse(dataElements[6]);
		int defense = int.Parse(dataElements[7]);
		int hit = int.Parse(dataElements[8]);
		int dodge = int.Parse(dataElements[9]);
		int critical = int.Parse(dataElements[10]);
		int block = int.Parse(dataElements[11]);
		int durability = int.Parse(dataElements[12]);

		// The gear is rebuilt through ItemManager from its ids and rarity, then each stat and the
		// durability are overwritten with the saved values.
		EquitableItem gear = Singleton<ItemManager>.Instance.InitNewItem(newId, itemId, (int)rarity);
		CharacterStats gearStats = gear.GetEquitableItemStats();
		gearStats.SetHitpoint(hitpoint);
		gearStats.SetActionPoint(actionPoint);
		gearStats.SetAttackDamage(attackDamage);
		gearStats.SetAttackRange(attackRange);
		gearStats.SetDefense(defense);
		gearStats.SetHit(hit);
		gearStats.SetDodge(dodge);
		gearStats.SetCritical(critical);
		gearStats.SetBlock(block);
		gear.CurrentDurability = durability;

		return gear;
	}

	private static string SerializeScrollItem(MarketData.MarketItem item)
	{
		string[] result = new string[2];
		result[0] = SerializeScroll(item.item as SkillScroll);
		result[1] = ((int)item.status).ToString();

		return String.Join("|", result);
	}

	private static MarketData.MarketItem DeserializeScrollItem(string data)
	{
		string[] dataElements = data.Split('|');
		SkillScroll scroll = DeserializeScroll(dataElements[0]);
		MarketData.ItemStatus status = (MarketData.ItemStatus)Enum.Parse(typeof(MarketData.ItemStatus), dataElements[1]);

		return new MarketData.MarketItem(scroll, status);
	}

	private static string SerializeScroll(SkillScroll scroll)
	{
		// A Sold scroll with id 5 and level 2 becomes "5_2|1" after SerializeScrollItem.
		string[] result = new string[2];
		result[0] = scroll.GetSkillScrollId().ToString();
		result[1] = scroll.GetSkillScrollLevel().ToString();

		return String.Join("_", result);
	}

	private static SkillScroll DeserializeScroll(string data)
	{
		string[] dataElements = data.Split('_');
		uint id = uint.Parse(dataElements[0]);
		int level = int.Parse(dataElements[1]);

		return new SkillScroll(id, level, true);
	}
}
