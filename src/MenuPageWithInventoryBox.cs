using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Super class for all menu page that has inventory box inside
/// </summary>
public class MenuPageWithInventoryBox : MonoBehaviour
{
    public Transform availableScrollListRef; //the area that contain all inventory items or player stuffs
    public Transform itemInfoBoxContainerRef; //where to put the item info box
    public Transform itemInfoBoxMinPosX; //the min position on x-axis that item info box can be placed
    public Transform itemInfoBoxMaxPosY; //the max position on y-axis that item info box can be placed

    private ItemInfoBox itemInfoBoxComponent; //item info box component

    private RectTransform availableScrollListTransform;
    private List<GameObject> slotObjectList; //list of ui objects that behind item icon
    private List<GameObject> itemObjectList; //list of created inventory item objects

    protected Canvas canvasRef; //reference of canvas that is passed in, need this to generate message box
    protected SelectableItem selectedItem;
    private GameObject unlockingSlotButtonObj;
    private bool isShowingMessageBox;
    private bool isItemInfoBoxWithButtons; //option to add buttons for sell and repair item or not

    #region Common Creation Parameter
    /// <summary>
    /// Create the item slots and items inside the area that contain all inventory items or player stuffs,
    /// the area is resized to (row amount * item height + top left y offset)
    /// </summary>
    /// <param name="numberOfSlots">Number of item slot that about to be created</param>
    /// <param name="numberOfColumns">How many item slot is on one row</param>
    /// <param name="itemList">Item list</param>
    /// <param name="isItemDraggable">Ability to drag item or not, this is from whom that call it</param>
    /// <param name="topLeftX">Where to start creating item on x axis</param>
    /// <param name="topLeftY">Where to start creating item on y axis</param>
    /// <param name="itemWidth">The width size of each item slot</param>
    /// <param name="itemHeight">The height size of item slot</param>
    /// <param name="showInfoBox">Option to show info box or not</param>
    /// <param name="isInfoBoxWithButtons">If showInfoBox is true, this command select the info box type with or without buttons</param>
    /// <param name="onItemSetUpCallback">What about to be called when it is done setup an item using game object and item object as parameters</param>
    /// <param name="addingSlotPosition">If = -1, don't show the option to add slot, else put add slot option in that position</param>
    public void CreateInventoryBox(int numberOfSlots, int numberOfColumns, List<Item> itemList, bool isItemDraggable, float topLeftX, float topLeftY, float itemWidth, float itemHeight,
      bool showInfoBox = false, bool isInfoBoxWithButtons = false, Action<GameObject, Item> onItemSetUpCallback = null, int addingSlotPosition = -1,
      Canvas canvasRef = null, Action onItemSlotAmountChanged = null, bool isPointerUpToHideInfo = true)
    {
      this.canvasRef = canvasRef;

      // The slot count is raised to the item count, plus one when the add slot button sits among
      // the items, so every item gets a slot; items past the storage size are drawn with the
      // overload indicator instead.
      int requiredSlots = itemList.Count;
      if (addingSlotPosition >= 0 && addingSlotPosition < itemList.Count)
      {
        requiredSlots++;
      }
      if (numberOfSlots < requiredSlots)
      {
        numberOfSlots = requiredSlots;
      }

      // Worked example: 10 slots in 4 columns gives ceil(2.5) = 3 rows, the last row holding 2
      // slots.
      int rowNumber = Mathf.CeilToInt((float)numberOfSlots / (float)numberOfColumns); //round up the number of row to always able to contain the number of row we need

      availableScrollListTransform = availableScrollListRef.GetComponent<RectTransform>();
      // Abs is used because topLeftY is an offset below the top edge and is usually zero or
      // negative; for 3 rows of 100 with topLeftY -20 the height is 320.
      float availableScrollListHeight = rowNumber * itemHeight + Mathf.Abs(topLeftY); //resize available scroll list to contain everything inside of it
      availableScrollListTransform.SetHeight(availableScrollListHeight);

      slotObjectList = new List<GameObject>();
      int currentCreatedSlotNumber = 0;

      for (int row = 0; row < rowNumber; row++)
      {
        for (int column = 0; column < numberOfColumns; column++)
        {
          float itemPosX = topLeftX + (column * itemWidth); //calculate the position of each new item
          float itemPosY = topLeftY - (row * itemHeight);

          // The add slot button takes a grid position but is not added to slotObjectList, so item
          // indexes still map one to one onto real slots.
          if (currentCreatedSlotNumber == addingSlotPosition) //when current creating item in list have the same position as inform by user, create add slot button
          {
            unlockingSlotButtonObj = Instantiate(Resources.Load("Prefabs/Ui/Repeated/UnlockingSlotButton")) as GameObject;
            unlockingSlotButtonObj.transform.SetParent(availableScrollListTransform, false);
            unlockingSlotButtonObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(itemPosX, itemPosY);
            unlockingSlotButtonObj.GetComponent<Button>().onClick.AddListener(() =>
            {
              // The click is ignored when storage is already at its maximum set count or no canvas
              // was passed in, since the message box needs a canvas to attach to.
              if (PlayerManager.Instance.GetStorageSet() < GameDataManager.Instance.GetSelectedGameInfo().GetMaximumStorageSet() && canvasRef != null) //storage not maxed out yet
              {
                // The price is read at click time from the current storage set, so each purchase
                // can cost a different amount.
                int currentUnlockPrice = GameDataManager.Instance.GetSelectedGameInfo().GetUnlockingSlotPrice(PlayerManager.Instance.GetStorageSet());

                if (PlayerManager.Instance.GetGold() >= currentUnlockPrice) //buy slot message box
                {
                  isShowingMessageBox = true;
                  MessageBox.ShowMessageYesNo(canvasRef, "Prefabs/Ui/Repeated/MessageBoxYesNo", "Unlock Slot", "Are you sure you want to use <color=yellow>" +
                    currentUnlockPrice + " gold</color> to unlock <color=yellow>" + GameDataManager.Instance.GetSelectedGameInfo().GetSizeInStorageSet() +
                    " extra slots</color>?", (_event) =>
                    {
                      // Gold is taken only in the confirm callback, so cancelling the dialog
                      // leaves gold and storage unchanged.
                      PlayerManager.Instance.MinusGold(currentUnlockPrice);
                      PlayerManager.Instance.AddStorageSet();
                      MessageBox.Close();
                      isShowingMessageBox = false;
                      if (onItemSlotAmountChanged != null)
                      {
                        // The page is expected to rebuild through this callback, because this box
                        // does not recreate its own slots after storage grows.
                        onItemSlotAmountChanged();
                      }
                    }, (_event) =>
                    {
                      isShowingMessageBox = false;
                    });
                }
                else //not enough gold message box
                {
                  isShowingMessageBox = true;
                  MessageBox.ShowMessageOk(canvasRef, "Prefabs/Ui/Repeated/MessageBoxOk", "Unlock Slot", "It will cost <color=red>" + currentUnlockPrice + " gold</color> to unlock " + GameDataManager.Instance.GetSelectedGameInfo().GetSizeInStorageSet() +
                    " extra slots. <color=red>Unfortunately you do not have enough gold.</color>", (_event) =>
                    {
                      MessageBox.Close();
                      isShowingMessageBox = false;
                    });
                }
              }
            });
            // Counting the button here means it takes one of the numberOfSlots positions; without
            // it the button position would be reused by an item slot.
            currentCreatedSlotNumber++;
          }
          else if (currentCreatedSlotNumber < numberOfSlots) //normal weapon slot
          {
            GameObject itemSlot = Instantiate(Resources.Load("Prefabs/Ui/ArmoryPage/ItemSlot")) as GameObject;
            itemSlot.transform.SetParent(availableScrollListTransform, false);
            itemSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(itemPosX, itemPosY);
            slotObjectList.Add(itemSlot);
            currentCreatedSlotNumber++;
          }
          else //stop creating slot if it should end
          {
            break;
          }
        }
      }

      // Sorting happens after slots are built and before items are placed, so the list order
      // passed in decides which slot each item lands in; the caller's list is reordered in place.
      SortList(itemList);
      itemObjectList = new List<GameObject>();

      if (itemList.Count > 0) //create also weapons if any
      {
        int currentCreatedItemNumber = 0;
        // currentCreatedItemNumber only advances for gear, relics and scrolls, so an item of any
        // other type takes no slot and does not shift the indexes used for the overload check.
        foreach (Item item in itemList)
        {
          if (item is EquitableItem) //if this item is a weapon item
          {
            EquitableItem equipableItem = item as EquitableItem;

            GameObject inventoryItem = Instantiate(Resources.Load("Prefabs/Ui/ArmoryPage/InventoryItem")) as GameObject;
            // This index relies on slotObjectList having at least one slot per item, which the
            // slot count adjustment above provides.
            inventoryItem.transform.SetParent(slotObjectList[currentCreatedItemNumber].transform, false);
            InventoryItem inventoryItemComponent = inventoryItem.GetComponent<InventoryItem>();
            inventoryItemComponent.SetUp(item, this);
            // Rarity is zero based, so the star count is rarity plus one.
            inventoryItemComponent.ShowStars((int)equipableItem.GetInfo().GetItemRarity() + 1);

            GameObject icon = DataManager.Instance.GetItemIcon(equipableItem.GetInfo().GetIconPath()); //create item icon
            icon.transform.SetParent(inventoryItemComponent.iconContainerRef, false);

            // Broken gear, with durability zero or less, gets no draggable copy and goes through
            // the plain icon branch below instead.
            if (isItemDraggable && equipableItem.CurrentDurability > 0) //the item that has only interaction with inventory box place on armory page
            {
              GameObject draggableIcon = DataManager.Instance.GetItemIcon(equipableItem.GetInfo().GetIconPath());
              draggableIcon.transform.SetParent(inventoryItemComponent.draggableItemRef, false);

              SkillIcon skillIconScript = draggableIcon.GetComponent<SkillIcon>();
              skillIconScript.EnableIconRaycastTarget();

              Button draggableItemButton = draggableIcon.AddComponent<Button>();
              draggableItemButton.targetGraphic = skillIconScript.iconImageRef;

              DraggableItem draggableScript = draggableIcon.AddComponent<DraggableItem>();
              draggableScript.SetUp(equipableItem.GetNewItemId(), transform, "Prefabs/Ui/Repeated/ItemIcon", equipableItem.GetInfo().GetIconPath(), false, null);
              draggableScript.startDraggingCallback = () =>
              {
                HideItemInfo();
                inventoryItemComponent.HideNewIndicator();
              };

              SelectableItem selectableItemComponent = draggableIcon.AddComponent<SelectableItem>();
              selectableItemComponent.pointerDownCallback = () =>
              {
                inventoryItemComponent.HideNewIndicator();

                // Tapping the item that is already selected while its info is showing toggles the
                // box off; a tap on any other item shows its info.
                if (selectedItem != selectableItemComponent || !itemInfoBoxComponent.GetIsShowingInfo())
                {
                  inventoryItemComponent.ShowInfo();

                  if (inventoryItemComponent.GetItemRef() is EquitableItem)
                  {
                    ComparePlayerStats(inventoryItemComponent.GetItemRef() as EquitableItem);
                  }

                  selectedItem = selectableItemComponent;
                }
                else
                {
                  HideItemInfo();
                  selectedItem = null;
                }
              };

              if (isPointerUpToHideInfo)
              {
                // With this set, the info box shows only while the pointer is held down.
                selectableItemComponent.pointerUpCallback = HideItemInfo;
              }

              inventoryItemComponent.SetItemDraggingObject(draggableIcon);
            }
            else
            {
              SkillIcon skillIconScript = icon.GetComponent<SkillIcon>();
              skillIconScript.EnableIconRaycastTarget();

              Button draggableItemButton = icon.AddComponent<Button>();
              draggableItemButton.targetGraphic = skillIconScript.iconImageRef;

              SelectableItem selectableItemComponent = icon.AddComponent<SelectableItem>();
              selectableItemComponent.pointerDownCallback = inventoryItemComponent.ShowInfo;

              if (isPointerUpToHideInfo)
              {
                selectableItemComponent.pointerUpCallback = HideItemInfo;
              }

              // DragWithNoFunction is added to icons that must not be dragged into equipment
              // slots.
              icon.AddComponent<DragWithNoFunction>();
            }

            if (equipableItem.CurrentDurability > 0)
            {
              inventoryItemComponent.HideBrokenIndicator();
            }
            else
            {
              inventoryItemComponent.ShowBrokenIndicator();
            }

            // Items whose index reaches the player's storage size are beyond the paid storage and
            // get the overload marker.
            if (currentCreatedItemNumber < PlayerManager.Instance.GetStorageSize())
            {
              inventoryItemComponent.HideOverloadIndicator();
            }
            else
            {
              inventoryItemComponent.ShowOverloadIndicator();
            }

            if (PlayerManager.Instance.IsInsideGainedItemIdList(equipableItem.GetNewItemId()))
            {
              inventoryItemComponent.ShowNewIndicator();
            }
            else
            {
              inventoryItemComponent.HideNewIndicator();
            }

            if (onItemSetUpCallback != null)
            {
              onItemSetUpCallback(inventoryItem, item);
            }

            itemObjectList.Add(inventoryItem);
            currentCreatedItemNumber++;
          }
          else if (item is ArtifactGroup.Artifact) //if this item is an artifact item
          {
            // Relics get only an icon: they are not added to itemObjectList and get no setup
            // callback, so itemObjectList indexes match gear only while relics and scrolls come
            // after it.
            GenerateArtifactIcon(item.GetInfo().GetIconShadowPath(), currentCreatedItemNumber);
            currentCreatedItemNumber++;
          }
          else if (item is SkillScroll) //if this has skill scroll, create it here
          {
            GameObject icon = GenerateSkillScrollIcon(item as SkillScroll, currentCreatedItemNumber);

            if (onItemSetUpCallback != null)
            {
              onItemSetUpCallback(icon, item);
            }

            currentCreatedItemNumber++;
          }
        }
      }

      if (showInfoBox)
      {
        isItemInfoBoxWithButtons = isInfoBoxWithButtons;
        GenerateInfoBox(canvasRef, isInfoBoxWithButtons, onItemSlotAmountChanged);
        // The box is created and then hidden at once, so nothing shows until an item is pressed.
        HideItemInfo();
      }
    }

    /// <summary>
    /// Sort list that having most priority on the top and rarity is top-down if priority is the same
    /// </summary>
    /// <param name="itemList">The reference of item list that need to be sorted</param>
    private void SortList(List<Item> itemList)
    {
      // The comparer returns 0 whenever either side is not gear, and it never returns 0 for two
      // gear items, even equal ones, so the order of mixed lists is not defined.
      itemList.Sort(delegate(Item item1, Item item2)
      {
        EquitableItem equitableItem1 = null;
        if (item1 is EquitableItem)
        {
          equitableItem1 = item1 as EquitableItem;
        }

        EquitableItem equitableItem2 = null;
        if (item2 is EquitableItem)
        {
          equitableItem2 = item2 as EquitableItem;
        }

        if (equitableItem1 == null || equitableItem2 == null) //non-equitable items will not be sorted
        {
          return 0;
        }
        else
        {
          int item1Priority = equitableItem1.GetInfo().GetItemPriority();
          int item2Priority = equitableItem2.GetInfo().GetItemPriority();

          // Lower priority values sort first; with equal priority the higher rarity sorts first.
          if (item1Priority < item2Priority)
          {
            return -1;
          }
          else if (item1Priority == item2Priority && equitableItem1.GetInfo().GetItemRarity() > equitableItem2.GetInfo().GetItemRarity())
          {
            return -1;
          }
          else
          {
            return 1;
          }
        }
      });
    }

    private void GenerateArtifactIcon(string path, int itemIndex)
    {
      GameObject icon = DataManager.Instance.GetArtifactIcon(path);
      icon.transform.SetParent(slotObjectList[itemIndex].transform, false);
      // Relic icons are shrunk to 90% so they fit inside the slot frame.
      icon.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
    }

    private GameObject GenerateSkillScrollIcon(SkillScroll skillScroll, int itemIndex)
    {
      Skill.SkillInfo skillInfo = SkillManager.Instance.GetSkillInfo(skillScroll.GetSkillScrollId());
      Transform parent = slotObjectList[itemIndex].transform;

      GameObject icon;
      if (skillInfo.GetSkillType() == SkillData.SkillTypes.ACTIVE)
      {
        icon = DataManager.Instance.GetScrollIcon(true);
      }
      else
      {
        icon = DataManager.Instance.GetScrollIcon(false);
      }

      icon.transform.SetParent(parent, false);
      icon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

      // The weapon type badge goes into the same slot as the scroll, drawn after it so it appears
      // on top.
      GameObject weaponType;
      switch (skillInfo.GetSkillWeaponType())
      {
        case SkillData.SkillWeaponTypes.BOW:
          weaponType = DataManager.Instance.GetWeaponTypeIcon("Images/WeaponTypes/PM_UI_Skill_Bow_Icon");
          break;
        case SkillData.SkillWeaponTypes.STAFF:
          weaponType = DataManager.Instance.GetWeaponTypeIcon("Images/WeaponTypes/PM_UI_Skill_Staff_Icon");
          break;
        case SkillData.SkillWeaponTypes.SWORD:
          weaponType = DataManager.Instance.GetWeaponTypeIcon("Images/WeaponTypes/PM_UI_Skill_Sword_Icon");
          break;
        default:
          weaponType = DataManager.Instance.GetWeaponTypeIcon("Images/WeaponTypes/PM_UI_Skill_Generic_Icon");
          break;
      }

      weaponType.transform.SetParent(parent, false);
      weaponType.transform.localScale = new Vector3(0.6f, 0.6f, 1f);

      // The indicator object is handed to the scroll so it can be removed once the item is no
      // longer new.
      if (skillScroll.GetIsNewItem())
      {
        GameObject newIndicatorObj = Instantiate(Resources.Load("Prefabs/Ui/Repeated/NewIndicator")) as GameObject;
        newIndicatorObj.transform.SetParent(parent, false);
        newIndicatorObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -4f);
        skillScroll.SetNewItemIndicatorObj(newIndicatorObj);
      }

      return icon;
    }
    #endregion

    #region Info Box
    public virtual void GenerateInfoBox(Canvas canvas, bool isInfoBoxWithButtons, Action OnChange)
    {
      string itemInfoBoxPath = String.Empty;

      if (isInfoBoxWithButtons)
      {
        itemInfoBoxPath = "Prefabs/Ui/Repeated/ItemInfoBox";
      }
      else
      {
        itemInfoBoxPath = "Prefabs/Ui/Repeated/GeneralInfoBox";
      }

      GameObject itemInfoBox = Instantiate(Resources.Load(itemInfoBoxPath)) as GameObject;
      itemInfoBox.transform.SetParent(itemInfoBoxContainerRef, false);
      itemInfoBoxComponent = itemInfoBox.GetComponent<ItemInfoBox>();

      if (isInfoBoxWithButtons)
      {
        // sell is captured by the handler and set on each click before the dialog shows, so the
        // confirm callback pays the price shown.
        int sell = 0;
        itemInfoBoxComponent.sellButton.onClick.AddListener(() =>
        {
          Item selectItem = itemInfoBoxComponent.GetSelectedItem();

          TransactionManager.Instance.CheckHaveSelectedItem(selectItem);
          sell = TransactionManager.Instance.GetSellingPrice();

          isShowingMessageBox = true;
          MessageBox.ShowMessageYesNo(canvas, "Prefabs/Ui/Repeated/MessageBoxYesNo", "Sell Item", "Do you want to sell <color=yellow>" + selectItem.GetItemName() + "</color> for <color=yellow>" + sell + " gold</color>?", (_event) =>
          {
            // Removal, payment and save happen only on confirm; the info box is hidden because the
            // item it showed no longer exists.
            PlayerManager.Instance.RemoveItem(selectItem);
            PlayerManager.Instance.AddGold(sell);
            PlayerManager.Instance.SaveForSellingItem();

            itemInfoBoxComponent.HideItemInfo();

            MessageBox.ShowMessageOk(canvas, "Prefabs/Ui/Repeated/MessageBoxOk", "Sell Item", "<color=yellow>" + selectItem.GetItemName() + "</color> has been sold.", (_event1) =>
            {
              MessageBox.Close();
              isShowingMessageBox = false;
              if (OnChange != null)
              {
                OnChange();
              }
            });
          }, (_event) =>
          {
            isShowingMessageBox = false;
          });

          // ResetItem runs right after the dialog opens, before the player answers, so the confirm
          // callback uses only the captured item and price.
          TransactionManager.Instance.ResetItem();
        });

        int repair = 0;
        itemInfoBoxComponent.repairButton.onClick.AddListener(() =>
        {
          Item selectItem = itemInfoBoxComponent.GetSelectedItem();
          TransactionManager.Instance.CheckHaveSelectedItem(selectItem);
          repair = TransactionManager.Instance.GetRepairingPrice();

          // Without enough gold the dialog only reports the cost and changes nothing.
          if (PlayerManager.Instance.GetGold() >= repair)
          {
            isShowingMessageBox = true;
            MessageBox.ShowMessageYesNo(canvas, "Prefabs/Ui/Repeated/MessageBoxYesNo", "Repair Item", "Do you want to repair <color=yellow>" + selectItem.GetItemName() + "</color> for <color=yellow>" + repair + " gold</color>?", (_event) =>
            {
              // Durability is restored before the gold is taken and the game saved.
              PlayerManager.Instance.RestoreItemDurability(selectItem);
              PlayerManager.Instance.MinusGold(repair);
              PlayerManager.Instance.SaveForRepairingItem();

              itemInfoBoxComponent.HideItemInfo();

              MessageBox.ShowMessageOk(canvas, "Prefabs/Ui/Repeated/MessageBoxOk", "Repair Item", "<color=yellow>" + selectItem.GetItemName() + "</color> has been repaired.", (_event1) =>
              {
                MessageBox.Close();
                isShowingMessageBox = false;
                if (OnChange != null)
                {
                  OnChange();
                }
              });
            }, (_event) =>
            {
              isShowingMessageBox = false;
            });
          }
          else
          {
            isShowingMessageBox = true;
            MessageBox.ShowMessageOk(canvas, "Prefabs/Ui/Repeated/MessageBoxOk", "Repair Item", "It will cost <color=red>" + repair + " gold</color> to repair <color=yellow>" + selectItem.GetItemName() + "</color>. <color=red>Unfortunately you do not have enough gold.</color>", (_event) =>
            {
              MessageBox.Close();
              isShowingMessageBox = false;
            });
          }

          TransactionManager.Instance.ResetItem();
        });
      }
    }

    public virtual void ShowItemInfo(Vector3 infoPos, Item selectedItem)
    {
      if (itemInfoBoxComponent != null)
      {
        // By default the info box may go anywhere within one screen width to the left and up to
        // the screen height; the optional transforms narrow those limits.
        float newMinPosX = -Screen.width;
        float newMaxPosY = Screen.height;

        if (itemInfoBoxMinPosX != null)
        {
          newMinPosX = itemInfoBoxMinPosX.position.x;
        }

        if (itemInfoBoxMaxPosY != null)
        {
          newMaxPosY = itemInfoBoxMaxPosY.position.y;
        }

        itemInfoBoxComponent.ShowItemInfo(infoPos, selectedItem, newMinPosX, newMaxPosY, isItemInfoBoxWithButtons);
      }
    }

    public virtual void HideItemInfo()
    {
      if (itemInfoBoxComponent != null)
      {
        itemInfoBoxComponent.HideItemInfo();
        // Hiding the info restores the player stat view that item selection may have replaced with
        // a comparison.
        DisplayPlayerStatue();
      }
    }

    /// <summary>
    /// itemIndex indexes itemObjectList, which holds gear only, in sorted order.
    /// </summary>
    public void ShowItemEquippedIndicator(int itemIndex)
    {
      GameObject itemObject = itemObjectList[itemIndex];
      InventoryItem itemComponent = itemObject.GetComponent<InventoryItem>();
      itemComponent.ShowEquippedIndicator();
    }

    public void HideItemEquippedIndicator(int itemIndex)
    {
      GameObject itemObject = itemObjectList[itemIndex];
      InventoryItem itemComponent = itemObject.GetComponent<InventoryItem>();
      itemComponent.HideEquippedIndicator();
    }

    public void ShowItemBrokenIndicator(int itemIndex)
    {
      GameObject itemObject = itemObjectList[itemIndex];
      InventoryItem itemComponent = itemObject.GetComponent<InventoryItem>();
      itemComponent.ShowBrokenIndicator();

      GameObject itemDraggingObj = itemComponent.GetItemDraggingObject();
      if (itemDraggingObj != null)
      {
        // A broken item's drag copy is switched off so it cannot be equipped.
        itemDraggingObj.GetComponentInChildren<DraggableItem>().SetIsActive(false);
      }
    }

    public void HideItemBrokenIndicator(int itemIndex)
    {
      GameObject itemObject = itemObjectList[itemIndex];
      InventoryItem itemComponent = itemObject.GetComponent<InventoryItem>();
      itemComponent.HideBrokenIndicator();

      GameObject itemDraggingObj = itemComponent.GetItemDraggingObject();
      if (itemDraggingObj != null)
      {
        itemDraggingObj.GetComponentInChildren<DraggableItem>().SetIsActive(true);
      }
    }

    public ItemInfoBox GetItemInfoBoxComponent()
    {
      return itemInfoBoxComponent;
    }
    #endregion

    #region Clean Up
    /// <summary>
    /// Removes item objects only; slots and the add slot button stay until DestroyAll.
    /// </summary>
    public void DestroyAllItems()
    {
      if (itemObjectList != null)
      {
        foreach (GameObject icon in itemObjectList)
        {
          Destroy(icon);
        }
        itemObjectList.Clear();
      }
    }

    /// <summary>
    /// Call DestroyAllItems as well, since item objects are kept in a separate list and that list
    /// is not cleared here.
    /// </summary>
    public void DestroyAll()
    {
      if (slotObjectList != null)
      {
        foreach (GameObject icon in slotObjectList)
        {
          Destroy(icon);
        }
        slotObjectList.Clear();
      }

      if (unlockingSlotButtonObj != null)
      {
        Destroy(unlockingSlotButtonObj);
        unlockingSlotButtonObj = null;
      }
    }
    #endregion

    /// <summary>
    /// Lets pages ignore other input while a confirmation dialog opened by this box is up.
    /// </summary>
    public bool GetIsShowingMessageBox()
    {
      return isShowingMessageBox;
    }

    public virtual void DisplayPlayerStatue() //this is put here for armory page, can unequip while dragging to player and see stat change
    {
    }

    public virtual void ComparePlayerStats(EquitableItem _equippableItem) //this is put here for armory page, select item to display a little bit of stat comparing
    {
    }

    public GameObject GetItemObjectInList(int index)
    {
      return itemObjectList[index];
    }
}
