using UnityEngine;

/// <summary>
/// One gear item in an inventory grid or equipment slot: icon containers, rarity stars and the
/// new, broken, overload and equipped indicators.
/// </summary>
public class InventoryItem : MonoBehaviour
{
    public Transform itemIconRef;
    public Transform iconContainerRef;
    public Transform draggableItemRef;
    public Transform starContainerRef;
    public GameObject newIndicatorRef;
    public GameObject brokenIndicatorRef;
    public GameObject overloadIndicatorRef;
    public GameObject equippedIndicatorRef;

    private Item itemRef;
    private MenuPageWithInventoryBox pageRef;
    private GameObject itemDraggingObject;

    public void SetUp(Item item, MenuPageWithInventoryBox page)
    {
        itemRef = item;
        pageRef = page;
    }

    public void ShowStars(int count)
    {
        // The first count star children are shown, the rest hidden.
        foreach (Transform child in starContainerRef)
        {
            child.gameObject.SetActive(count > 0);
            count -= 1;
        }
    }

    /// <summary>
    /// Asks the page to show this item's info box at the item.
    /// </summary>
    public void ShowInfo()
    {
        pageRef.ShowItemInfo(transform.position, itemRef);
    }

    public Item GetItemRef()
    {
        return itemRef;
    }

    public void SetItemDraggingObject(GameObject itemDraggingObject)
    {
        this.itemDraggingObject = itemDraggingObject;
    }

    public GameObject GetItemDraggingObject()
    {
        return itemDraggingObject;
    }

    public void ShowNewIndicator()
    {
        newIndicatorRef.SetActive(true);
    }

    public void HideNewIndicator()
    {
        newIndicatorRef.SetActive(false);

        // A seen item is new no more, so the armory's gear warning can clear.
        uint newItemId = (itemRef as EquitableItem).GetNewItemId();
        if (PlayerManager.Instance.IsInsideGainedItemIdList(newItemId))
        {
            PlayerManager.Instance.RemoveGainedItemId(newItemId);
            PlayerManager.Instance.SaveGainedItemIds();
        }
    }

    public void ShowBrokenIndicator()
    {
        brokenIndicatorRef.SetActive(true);
    }

    public void HideBrokenIndicator()
    {
        brokenIndicatorRef.SetActive(false);
    }

    public void ShowOverloadIndicator()
    {
        overloadIndicatorRef.SetActive(true);
    }

    public void HideOverloadIndicator()
    {
        overloadIndicatorRef.SetActive(false);
    }

    public void ShowEquippedIndicator()
    {
        equippedIndicatorRef.SetActive(true);
    }

    public void HideEquippedIndicator()
    {
        equippedIndicatorRef.SetActive(false);
    }
}
