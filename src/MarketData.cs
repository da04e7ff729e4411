/*
 * Holds a market snapshot: the last refresh time and two item lists, gear and scrolls, with each
 * item marked Available or Sold. MarketDataSerializer converts it to and from a string.
 */
using System;
using System.Collections.Generic;

public class MarketData
{
    public DateTime lastRefreshTime;
    public List<MarketItem> gearItemList;
    public List<MarketItem> scrollItemList;

	public MarketData(DateTime lastRefreshTime, List<MarketItem> gearItemList, List<MarketItem> scrollItemList)
	{
		this.lastRefreshTime = lastRefreshTime;
		this.gearItemList = gearItemList;
		this.scrollItemList = scrollItemList;
	}

	public MarketData() {}

	public enum ItemStatus
	{
		Available,
		Sold
	}

	public class MarketItem
	{
		public Item item;
		public ItemStatus status;

		public MarketItem(Item item, ItemStatus status)
		{
			this.item = item;
			this.status = status;
		}
	}
}
