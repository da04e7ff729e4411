/*
 * Builds the market's inventory grid from the player's items and lets the player mark items for
 * selling or repair. Clicking a slot tints its icon and recomputes the sell and repair totals from
 * the TransactionManager selection. SellList and RestoreList apply the change, and inside the
 * confirmation box callback they adjust gold, rebuild the grid through RefreshList and save. SetUp
 * must supply the MenuController before Start, because building the grid reads its canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galretix.Framework.Util;
using UnityEngine;
using UnityEngine.UI;

public class MarketPage : MenuPageWithInventoryBox
{
    public UnityEngine.RectTransform itemHolder;
    public Text totalEarn;
    public Text totalSpend;
    public GameObject lockSlotObject;

    private MenuController menuControllerRef;
    private ItemInfoBox itemInfoBox;
    private TableClass table;
    /// <summary>
    /// DisplayCost writes these totals and a confirmed sale or repair reads them, so they hold the
    /// totals from the last change to the selection.
    /// </summary>
    private int sellCost = 0;
    private int repairCost = 0;

    private List<Item> itemList = new List<Item>();

    void Awake()
    {
    }

    void Start()
    {
        ResetInventoryBox();
    }

    void ResetInventoryBox()
    {
        DestroyAll();
        // The slot count is the storage size, raised to the item count if that is larger. With
        // storage 20 and 23 items the grid gets 23 slots, so no item is left out.
        int slotCount = Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetStorageSize();
        if (slotCount < Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetItemList().Count)
        {
            slotCount = Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetItemList().Count;
        }
        // OnItemSetUp is the per-slot callback, and menuControllerRef must already be set or
        // reading canvasRef fails.
        CreateInventoryBox(slotCount,
                                   4, Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetItemList(), false, 14, -57, 98, 98, true, false,
                                   OnItemSetUp ,-1, menuControllerRef.canvasRef, null, true);
        
        // Equipped markers for both characters are added after the slots exist, because each
        // indicator is placed by slot index.
        UpdateCharacterEquipmentStatus(PlayerManager.MALE_CHARACTER_ID);
        UpdateCharacterEquipmentStatus(PlayerManager.FEMALE_CHARACTER_ID);
    }

    public override void GenerateInfoBox(Canvas canvas, bool isInfoBoxWithButtons, Action OnChange)
    {
        // The canvas, button flag and change callback are ignored. ShowItemInfo and HideItemInfo
        // both go through itemInfoBox, so this must run before them.
        GameObject g = Instantiate(Resources.Load("Prefabs/Ui/Repeated/GeneralInfoBox")) as GameObject;
        g.transform.SetParent(itemInfoBoxContainerRef, false);
        itemInfoBox = g.GetComponent<ItemInfoBox>();
    }
    public override void ShowItemInfo(Vector3 infoPos, Item selectedItem)
    {
        itemInfoBox.ShowItemInfo(infoPos, selectedItem, itemInfoBoxMinPosX.position.x, itemInfoBoxMaxPosY.position.y, false);
    }

    public override void HideItemInfo()
    {
        itemInfoBox.HideItemInfo();
    }

    public void SetUp(MenuController menuControllerRef)
    {
        this.menuControllerRef = menuControllerRef;
    }

    public void OnItemSetUp(GameObject itemObject , Item itemData)
    {
        Button towerButton = itemObject.GetComponentInChildren<Button>();
        // Takes the second Image in the slot's hierarchy, which is the one ShowSelectItem tints,
        // so this depends on the prefab's child order.
        Image itemImage = itemObject.GetComponentsInChildren<Image>()[1];

        // Each setup adds a listener, and the closure keeps this slot's item and image so a click
        // acts on the right entry.
        towerButton.onClick.AddListener(delegate { ShowSelectItem(itemData, itemImage); });
    }

    public void UpdateCharacterEquipmentStatus(uint characterId)
    {
        List<uint> weaponID = new List<uint>();

        weaponID = Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetPlayerEquipmentIdList(characterId);

        int slotIndex;

        foreach (uint id in weaponID)
        {
            // Only equipment ids found in the item list yield a slot index, and ids with no
            // matching item get no indicator.
            if (Galretix.Framework.Util.Singleton<PlayerManager>.Instance.CheckItemInList(id, out slotIndex))
            {
                ShowItemEquippedIndicator(slotIndex);
            }
        }
    }

    void Update()
    {
        // While one of the keys 1 to 4 is held, EquipItem runs with a fixed body part and index on
        // every frame.
        if (Input.GetKey(KeyCode.Alpha1))
        {
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.EquipItem(ItemData.BodyPart.RIGHT, 0, false);
        }

        if (Input.GetKey(KeyCode.Alpha2))
        {
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.EquipItem(ItemData.BodyPart.LEFT, 8, false);
        }

        if (Input.GetKey(KeyCode.Alpha3))
        {
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.EquipItem(ItemData.BodyPart.RIGHT, 4, false);
        }

        if (Input.GetKey(KeyCode.Alpha4))
        {
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.EquipItem(ItemData.BodyPart.RIGHT, 3, false);
        }
    }

    public void RestoreList()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        for (int i = 0; i < Galretix.Framework.Util.Singleton<TransactionManager>.Instance.GetItemList().Count; i++)
        {
            // Each selected EquitableItem has its durability restored right away, while any other
            // item only logs a message.
            if (Galretix.Framework.Util.Singleton<TransactionManager>.Instance.GetItemList()[i] is EquitableItem)
            {
                Galretix.Framework.Util.Singleton<PlayerManager>.Instance.RestoreItemDurability(Galretix.Framework.Util.Singleton<TransactionManager>.Instance.GetItemList()[i]);
            }
            else
            {
                PopUpMessage();
            }
        }

        // Gold is taken inside the OK callback using repairCost from the last DisplayCost run, so
        // the charge matches the total shown rather than being recomputed here.
        MessageBox.ShowMessageOk(menuControllerRef.canvasRef, "Prefabs/Ui/Repeated/MessageBoxOk", "Repair Item", "All the selected items have been repaired.", _event1 =>
        {
            MessageBox.Close();
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.MinusGold(repairCost);
            RefreshList();
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.SaveForRepairingItem();
        });
    }

    public void SellList()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        List<Item> itemHave = Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetItemList();
        List<Item> itemSelect = Galretix.Framework.Util.Singleton<TransactionManager>.Instance.GetItemList();

        // Equipped items are removed from the selection, with a log line for each, so they stay in
        // the player's list after the sale.
        for (int j = 0; j < Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetAllPlayerEquipmentIdList().Count; j++)
        {
            Item removeItem = Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetItemData(Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetAllPlayerEquipmentIdList()[j]);
            if (itemSelect.Contains(removeItem))
            {
                PopUpMessage();
                itemSelect.Remove(removeItem);
            }
        }

        // Except is deferred, so the remaining items are worked out only when ToList runs in the
        // OK callback, from the lists as they are then. Except also drops duplicate entries.
        IEnumerable<Item> result = itemHave.Except(itemSelect);
        
        MessageBox.ShowMessageOk(menuControllerRef.canvasRef, "Prefabs/Ui/Repeated/MessageBoxOk", "Sell Item", "All the selected item have been sold.", _event1 =>
        {
            MessageBox.Close();
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.SetItemList(result.ToList());
            // The gold added is sellCost as last computed by DisplayCost.
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.AddGold(sellCost);
            RefreshList();
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.SaveForSellingItem();
        });
    }

    public void RefreshList()
    {
        ResetInventoryBox();
        UpdateCharacterEquipmentStatus(PlayerManager.MALE_CHARACTER_ID);
        UpdateCharacterEquipmentStatus(PlayerManager.FEMALE_CHARACTER_ID);
        // The shown totals and the transaction selection are cleared after the rebuild, so no item
        // stays marked.
        totalEarn.text = "0";
        totalSpend.text = "0";
        Galretix.Framework.Util.Singleton<TransactionManager>.Instance.ResetItem();
    }

    void SlotSetUp(GameObject slot, int index)
    {
        // Only indexes inside the player's item list get an icon and a click listener, and extra
        // slots stay empty.
        itemList = Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetItemList();
        if (index < itemList.Count)
        {
            Item itemData = itemList[index];
            Image weaponSprite = slot.transform.FindChild("SlotPanel").FindChild("WeaponSprite").GetComponent<Image>();

            weaponSprite.sprite = Resources.Load<Sprite>(itemData.GetInfo().GetIconPath());

            weaponSprite.enabled = true;

            Button towerButton = slot.GetComponent<Button>();
            
            towerButton.onClick.AddListener(delegate { ShowSelectItem(itemData, weaponSprite); });
        }
    }

    public void ShowSelectItem(Item _itemData, Image _itemImage)
    {
        // When the check returns true the icon goes back to white with the release sound;
        // otherwise it is dimmed to 40% gray. The totals are recomputed in both cases.
        if (Galretix.Framework.Util.Singleton<TransactionManager>.Instance.CheckHaveSelectedItem(_itemData))
        {
            AudioManagementSystem.Instance.Play_UI_Release();
            _itemImage.color = Color.white;
        }
        else
        {
            AudioManagementSystem.Instance.Play_UI_Select();
            _itemImage.color = new Color(0.4f, 0.4f, 0.4f);
        }
        DisplayCost();
    }

    void DisplayCost()
    {
        sellCost = 0;
        repairCost = 0;

        for (int i = 0; i < Galretix.Framework.Util.Singleton<TransactionManager>.Instance.GetItemList().Count; i++)
        {
            // The "as" cast gives null for anything that is not an EquitableItem, and such items
            // are skipped here.
            EquitableItem removeItem = Galretix.Framework.Util.Singleton<TransactionManager>.Instance.GetItemList()[i] as EquitableItem;
            if (removeItem == null)
            {
                continue;
            }
            // Equipped items add nothing to the sell total but still add to the repair total.
            if (!Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetAllPlayerEquipmentIdList().Contains(removeItem.GetNewItemId()))
            {
                sellCost += removeItem.GetSellingPrice();
            }
            repairCost += RepairCost(removeItem);
        }

        // An empty selection or a total that is not positive shows a plain 0. Positive totals get
        // a green plus or a red minus through rich text color tags.
        if (Galretix.Framework.Util.Singleton<TransactionManager>.Instance.GetItemList().Count == 0)
        {
            totalEarn.text = "0";
            totalSpend.text = "0";
        }
        else
        {
            if (sellCost > 0)
            {
                totalEarn.text = "<color=green>+</color> " + sellCost.ToString();
            }
            else
            {
                totalEarn.text = "0";
            }

            if (repairCost > 0)
            {
                totalSpend.text = "<color=red>-</color> " + repairCost.ToString();
            }
            else
            {
                totalSpend.text = "0";
            }
        }
    }

    int RepairCost(EquitableItem equipment)
    {
        int newCost = equipment.GetInfo().GetRepairValue();
        // The cost is the repair value times the gap between GetDurability and CurrentDurability.
        // For example, value 5, durability 100 and current 80 give 5 * 20 = 100.
        int newDurability = equipment.GetDurability() - equipment.CurrentDurability;

        return newCost * newDurability;
    }

    void PopUpMessage()
    {
        Debug.Log("Cannot do any transaction");
    }
}
