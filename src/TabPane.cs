using UnityEngine;

public class TabController : MonoBehaviour
{
	[SerializeField]
	TabPane[] tabPaneList;
	[SerializeField]
	TabPane defaultTabPane;
	
	public void TabClick(TabPane tabPane)
	{
		SelectTab(tabPane);
	}
	
	void Start()
	{
		SelectTab(defaultTabPane);
	}
	
	/// <summary>
	/// Resets sibling order to array order, then moves the chosen pane to index Length - 1 so it
	/// draws over the others; that is the top only when the panes are the parent's only children.
	/// </summary>
	void SelectTab(TabPane tabPane)
	{	
		//set all tabs unselect
		for (int i = 0; i < tabPaneList.Length; i++)
		{
			tabPaneList[i].SetSelected(false);
			
			//set sorting layer
			tabPaneList[i].transform.SetSiblingIndex(i);
		}
			
			
		//set selected tab
		tabPane.SetSelected(true);
		
		//set child index to be hightest index (to be showned on another)
		tabPane.transform.SetSiblingIndex(tabPaneList.Length - 1);
	}
}

public class TabPane : MonoBehaviour
{
	[SerializeField]
	GameObject normal;
	[SerializeField]
	GameObject selected;
	
	[SerializeField]
	bool isSelected;
	
	public void SetSelected(bool value)
	{
		isSelected = value;
		normal.SetActive(!value);
		selected.SetActive(value);
	}
	
	/// <summary>
	/// Applies the Inspector value; TabController's Start may later override it.
	/// </summary>
	void Start()
	{
		SetSelected(isSelected);		
	}
}
