/*
 * Holds the items currently selected for a sell or repair transaction, along with their total sell
 * and repair prices. Every add or remove recomputes both totals from the whole list in
 * ProcessItemList, while ResetItem empties the list and zeroes the totals directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Galretix.Framework.Util;

public class TransactionManager : Singleton<TransactionManager> {
	private List<Item> itemList = new List<Item>();

	int totalSell;
	int totalRepair;

	void Awake()
	{
		base.Awake ();
	}

	public void AddItem(Item _item)
	{
		itemList.Add(_item);
		ProcessItemList ();
	}

	public void RemoveItem(Item _item)
	{
		itemList.Remove(_item);
		ProcessItemList ();
	}

	public void ResetItem()
	{
		totalRepair = 0;
		totalSell = 0;
		itemList.Clear();
	}

	/// <summary>
	/// Toggles the selection: returns true when the item was already selected and has now been
	/// removed, and false when it has just been added.
	/// </summary>
	public bool CheckHaveSelectedItem(Item _item)
	{
		if(itemList.Contains(_item))
		{
			RemoveItem(_item);
			return true;
		}
		else
		{
			AddItem(_item);
			return false;
		}
	}

	public Item GetItemData(int index)
	{
		return itemList [index];
	}

	public List<Item> GetItemList()
	{
		return itemList;
	}

	public int GetSellingPrice()
	{
		return totalSell;
	}

	public int GetRepairingPrice()
	{
		return totalRepair;
	}

	void ProcessItemList()
	{
		totalRepair = 0;
		totalSell = 0;

		for(int i = 0; i < itemList.Count; i++)
		{
			EquitableItem equitableItem = itemList [i] as EquitableItem;

			if(equitableItem != null)
			{
				// Repair cost scales with durability lost, e.g. a repair value of 5, durability
				// 100 and current durability 80 cost 5 × 20 = 100.
				int durabilityLoss = equitableItem.GetDurability() - equitableItem.CurrentDurability;
				totalRepair += itemList [i].GetInfo ().GetRepairValue () * durabilityLoss;
				totalSell += equitableItem.GetSellingPrice ();
			}
			else
			{
				// Items that are not EquitableItem add no repair cost and sell at their info's
				// market value.
				totalSell += itemList [i].GetInfo ().GetMarketValue ();
			}
		}
	}
}
