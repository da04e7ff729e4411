using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Lays out clones of a Resources slot prefab in a grid under listHolder and resizes listHolder to
/// fit. maximumViewSlot.y of zero means vertical growth with x slots per row; otherwise y is the
/// fixed row count.
/// </summary>
public class TableClass 
{	
	private List<GameObject> itemObjectList = new List<GameObject>();	
	
	private RectTransform listHolder;
	private Vector2 maximumViewSlot;	

	private float row;
	private float column;
	private Vector2 gap;
	
	GameObject loadedUIobj;
	
	private bool haveScroller;
	
	public TableClass (RectTransform listHolder, Vector2 maximumViewSlot, Vector2 gap, string slotPath, bool haveScroller = false)
	{
		this.listHolder = listHolder;
		this.maximumViewSlot = maximumViewSlot;
		this.gap = gap;
		this.haveScroller = haveScroller;
		
		loadedUIobj = Resources.Load(slotPath) as GameObject;
	}	
	
	public List<GameObject> CreateTable(int listLength, System.Action<GameObject, int> SetTableSlotMenu)
	{
		//refresh table
		if (itemObjectList.Count != 0)
			RefreshTable();
			
			
		float uiWidth = loadedUIobj.GetComponent<RectTransform>().sizeDelta.x;
		float uiHeight = loadedUIobj.GetComponent<RectTransform>().sizeDelta.y;
		
		//adjust size and slot sorting
		ScrollRect scrollRect = listHolder.parent.GetComponent<ScrollRect>();
		
		if (maximumViewSlot.y == 0)
		{
			if (haveScroller)
			{
				scrollRect.verticalScrollbar.gameObject.SetActive(true);
				scrollRect.vertical = true;
			}
				
			//vertical
			//how many slot per column
			column = maximumViewSlot.x;			
			//how many row in total			
			row = Mathf.CeilToInt(listLength / maximumViewSlot.x);	
			//scale list rect size to be ready for adding item
			listHolder.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (uiHeight + gap.y) * row);
		}
		else
		{
			if (haveScroller)
			{
				scrollRect.horizontalScrollbar.gameObject.SetActive(true);
				scrollRect.horizontal = true;
			}
				
			//horizontal
			if (maximumViewSlot.x > 0)
			{
				//how many slot per row
				int perRow = Mathf.CeilToInt(listLength / maximumViewSlot.y);
				int remain = perRow % (int)maximumViewSlot.x;
			
				//calc how many diff between item total and max slot per row
				if (remain != 0)
					column = perRow - remain +  maximumViewSlot.x;
				else
					column = perRow;
			}
			else
			{
				column = listLength;
			}
						
			row = maximumViewSlot.y; //how many column	
			//scale list rect size to be ready for adding item
			listHolder.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (uiWidth + gap.x) * column);
		}
				
		// Every grid cell gets a slot object, even past listLength; only cells with itemIndex
		// below listLength reach SetTableSlotMenu, so trailing slots stay blank.
		for (int i = 0; i < row; i++)
		{
			for (int j = 0; j < column; j++)
			{
				// Row-major index using column as the row width.
				int itemIndex = j + (int)(i * column);
				
				//instantiate item object
				GameObject itemObj = GameObject.Instantiate(loadedUIobj) as GameObject;
				//set parent obj
				itemObj.transform.SetParent(listHolder, false);
				
				//set item obj position				
				itemObj.transform.localPosition = new Vector3(((uiWidth + gap.x) / 2) + ((uiWidth + gap.x) * j), ((uiHeight + gap.y) * -i) - ((uiHeight + gap.y) / 2), 0);
				
				//add itemObj to itemObjList
				itemObjectList.Add(itemObj);
				
				if (itemIndex < listLength)
				{
					//menu setting (Icon image, Text, etc.)
					SetTableSlotMenu(itemObj, itemIndex);
				}				
			}
		}
		
		return itemObjectList;
	}
	
	public List<GameObject> GetItemObjectList()
	{
		return itemObjectList;
	}
	
	public Vector2 GetViewSlot()
	{
		return maximumViewSlot;
	}
	
	public float GetTotalSlot()
	{
		return itemObjectList.Count;
	}
	
	public RectTransform GetListHolder()
	{
		return listHolder;
	}
	
	/// <summary>
	/// Toggles rather than sets; the prefab must have a child named SelectSlot.
	/// </summary>
	public void SelectSlot(GameObject obj)
	{
		GameObject selectSlot = obj.transform.FindChild("SelectSlot").gameObject;
	
		bool newInverse = !selectSlot.activeSelf;
		selectSlot.SetActive(newInverse);
	}
	
	/// <summary>
	/// itemIndex counts slots in creation order, including blank trailing ones.
	/// </summary>
	public void DeselectSlot(int itemIndex)
	{	
		GameObject selectSlot = itemObjectList[itemIndex].transform.FindChild("SelectSlot").gameObject;
		selectSlot.SetActive(false);
	}
	
	private void RefreshTable()
	{
		foreach (GameObject itemObj in itemObjectList)
		{
			GameObject.Destroy(itemObj);
		}
			
		itemObjectList.Clear();
	}	
	
	public void ShowItemEquipped(int itemIndex, bool show = true)
	{
		GameObject equip = itemObjectList[itemIndex].transform.FindChild("Equip").gameObject;
		equip.SetActive(show);
	}
}
