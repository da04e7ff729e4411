using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// Contains logic when the Inventory Button (Armory Button) is selected in the
/// Lobby menu.
/// </summary>
public class InventoryPage : MenuPageWithInventoryBox
{
	/// <summary>
	/// Contains the list of equipments per body part. Equipments in the list
	/// is based on what the character is currently wearing.
	/// </summary>
    public List<EquipmentSlot> equipmentSlotsList;

    #region Public Fields

    /// <summary>
    /// Reference to the Breakpoint that shows the Character's Stat.
    /// </summary>
    public GameObject statueMenu;

    /// <summary>
    /// Reference to the male Character that is displayed in the menu.
    /// </summary>
    public GameObject maleCharacterRef;

    /// <summary>
    /// Reference to the female Character that is displayed in the menu.
    /// </summary>
    public GameObject femaleCharacterRef;

    /// <summary>
    /// Reference to the slots with assigned ID based on its body part.
    /// </summary>
    public List<Slot> slotRefList;

    /// <summary>
    /// Reference to the Gears tab button.
    /// </summary>
    public GameObject gearsTabSelectedRef;

    /// <summary>
    /// Reference to the Gears box that displays all the Gear in the player's storage.
    /// </summary>
    public GameObject gearsBoxRef;

    /// <summary>
    /// Reference to the MyDragHandler component of the gearsBoxRef.
    /// </summary>
    public MyDragHandler gearsBoxScrollDrag;

    /// <summary>
    /// Reference to the Scrolls tab button.
    /// </summary>
    public GameObject scrollsTabSelectedRef;

    /// <summary>
    /// Reference to the Scroll box that displays all the Scroll in the player's storage.
    /// </summary>
    public GameObject scrollsBoxRef;

    /// <summary>
    /// Reference to the Scroll box.
    /// </summary>
    public SkillScrollBox skillScrollBoxRef;
    #endregion

    #region Private Fields

    /// <summary>
    /// Contains reference to the Text that shows the Character's name.
    /// </summary>
    private Text characterNameText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Health.
    /// </summary>
    private Text healthStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Action Point.
    /// </summary>
    private Text actionPointsStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Damage.
    /// </summary>
    private Text damageStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Damage Bonus.
    /// </summary>
    private Text damageBonusStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Defense.
    /// </summary>
    private Text defenseStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Defense Bonus.
    /// </summary>
    private Text defenseBonusStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Dodge.
    /// </summary>
    private Text dodgeStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Dodge Bonus.
    /// </summary>
    private Text dodgeBonusStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Critical Chance.
    /// </summary>
    private Text criticalStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Critical Chance Bonus.
    /// </summary>
    private Text criticalBonusStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Block.
    /// </summary>
    private Text blockStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Block Bonus.
    /// </summary>
    private Text blockBonusStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Hit.
    /// </summary>
    private Text hitStatueText;

    /// <summary>
    /// Contains reference to the Text that shows the Character's Hit Bonus.
    /// </summary>
    private Text hitBonusStatueText;
    public TableClass table;

	/// <summary>
	/// Reference to the Scroll Rect component inside the ContentBox prefab.
	/// </summary>
    private ScrollRect scrollRect;

    /// <summary>
    /// Flag if Male Character is selected or not.
    /// </summary>
    private bool isMaleCharacter;

    /// <summary>
    /// Reference to the MenuController component.
    /// </summary>
    private MenuController menuControllerRef;

    private bool isShowingInfoAndMouseUp;

    #endregion
    public GameObject handIndicator;
    private int handIndicatorId;

    /// <summary>
    /// Reference to the Warning that a new item has been added to the player's storage.
    /// </summary>
    public GameObject gearWarningRef;
    /// <summary>
    /// Reference to the warning that a new Scroll has been added to the player's storage.
    /// </summary>
    public GameObject scrollWarningRef;

	// Use this for initialization
	void Start ()
    {
        equipmentSlotsList = new List<EquipmentSlot>();
        // Each Slot gets one EquipmentSlot, in the same order. Drops on a slot call EquippedItem
        // with that slot's id.
        foreach(Slot eachSlot in slotRefList)
        {
            equipmentSlotsList.Add(new EquipmentSlot(eachSlot));
            eachSlot.equipAction = EquippedItem;
        }

        InitCharacterStats();
        InitInventoryBox();
        skillScrollBoxRef.Init(menuControllerRef);
        // Equipped and broken markers are set for both characters, because the storage box is
        // shared between them.
        UpdateCharacterEquipmentStatus(PlayerManager.MALE_CHARACTER_ID);
        UpdateCharacterEquipmentStatus(PlayerManager.FEMALE_CHARACTER_ID);
        if (PlayerManager.Instance.GetCurrentSelectedCharacterId() == PlayerManager.MALE_CHARACTER_ID)
        {
            SelectMaleCharacter();
        } else if (PlayerManager.Instance.GetCurrentSelectedCharacterId() == PlayerManager.FEMALE_CHARACTER_ID)
        {
            SelectFemaleCharacter();
        }

        DisplayPlayerStatue();
        HideItemInfo();

        // Starting to drag the gear box hides the item info, so it does not linger over moved
        // content.
        gearsBoxScrollDrag.onBeingDragCallback = HideItemInfo;
        SelectGearsTab();

        // The warnings are shown only while PlayerManager reports unseen items or scrolls.
        gearWarningRef.SetActive(PlayerManager.Instance.HasGainedItemId());
        scrollWarningRef.SetActive(PlayerManager.Instance.HasNewSkillScroll());
    }

    void Update()
    {
        // The new-item warnings are checked again on every click, because equipping or viewing
        // items can clear them.
        if(Input.GetMouseButtonDown(0))
        {
            gearWarningRef.SetActive(PlayerManager.Instance.HasGainedItemId());
            scrollWarningRef.SetActive(PlayerManager.Instance.HasNewSkillScroll());
        }

        // The scroll tab manages its own info box, so the gear info handling is skipped while it
        // is open.
        if (scrollsBoxRef.activeSelf)
        {
            return;
        }

        // Closing the info box takes two stages. The box must first be showing and the button
        // released, so the click that opened it does not close it at once.
        if(!isShowingInfoAndMouseUp)
        {
            if(GetItemInfoBoxComponent().GetIsShowingInfo() && Input.GetMouseButtonUp(0))
            {
                isShowingInfoAndMouseUp = true;
            }
        } else
        {
            if (Input.GetMouseButtonDown(0))
            {
                // While a message box is up, the press is ignored and the pending state stays, so
                // the info box remains open.
                if (GetIsShowingMessageBox())
                {
                    return;
                }

                GameObject currentSelectedObj = EventSystem.current.currentSelectedGameObject;
                // A press on an object tagged ButtonObject, or on one holding a SelectableItem,
                // keeps the info box open. A press anywhere else hides it.
                if (currentSelectedObj == null || !currentSelectedObj.CompareTag("ButtonObject"))
                {
                    if (currentSelectedObj == null || (currentSelectedObj != null && currentSelectedObj.GetComponentInChildren<SelectableItem>() == null))
                    {
                        HideItemInfo();
                    }
                }

                // Each press after the release resets the stage, so a further release is needed
                // again.
                isShowingInfoAndMouseUp = false;
            }
        }
    }

    /// <summary>
    /// Called by the MenuController when a MenuPage is loaded.
    /// </summary>
    /// <param name="menuControllerRef">Reference to the MenuController component.</param>
    public void SetUp(MenuController menuControllerRef)
    {
        this.menuControllerRef = menuControllerRef;
        this.menuControllerRef.onClosingPageCallback = HideItemInfo;
        this.menuControllerRef.callback = EquipIndicator;
        this.menuControllerRef.onClosingPageCallback = ShowEquipIndicator;
    }

    public MenuController GetMenuController()
    {
        return menuControllerRef;
    }

    /// <summary>
    /// Initializes the Text components that contains the values of the Character's stats.
    /// </summary>
    public void InitCharacterStats()
    {
        characterNameText = statueMenu.transform.FindChild("CharacterName").GetComponent<Text>();
        healthStatueText = statueMenu.transform.FindChild("Value_Hitpoint").GetComponent<Text>();
        actionPointsStatueText = statueMenu.transform.FindChild("Value_ActionPoint").GetComponent<Text>();
        damageStatueText = statueMenu.transform.FindChild("DamageValue").GetComponent<Text>();
        defenseStatueText = statueMenu.transform.FindChild("DefenseValue").GetComponent<Text>();
        dodgeStatueText = statueMenu.transform.FindChild("DodgeValue").GetComponent<Text>();
        criticalStatueText = statueMenu.transform.FindChild("CriticalValue").GetComponent<Text>();
        blockStatueText = statueMenu.transform.FindChild("BlockValue").GetComponent<Text>();
        hitStatueText = statueMenu.transform.FindChild("HitValue").GetComponent<Text>();

        damageBonusStatueText = statueMenu.transform.FindChild("DamageBonusValue").GetComponent<Text>();
        damageBonusStatueText.text = string.Empty;
        defenseBonusStatueText = statueMenu.transform.FindChild("DefenseBonusValue").GetComponent<Text>();
        defenseBonusStatueText.text = string.Empty;
        dodgeBonusStatueText = statueMenu.transform.FindChild("DodgeBonusValue").GetComponent<Text>();
        dodgeBonusStatueText.text = string.Empty;
        criticalBonusStatueText = statueMenu.transform.FindChild("CriticalBonusValue").GetComponent<Text>();
        criticalBonusStatueText.text = string.Empty;
        blockBonusStatueText = statueMenu.transform.FindChild("BlockBonusValue").GetComponent<Text>();
        blockBonusStatueText.text = string.Empty;
        hitBonusStatueText = statueMenu.transform.FindChild("HitBonusValue").GetComponent<Text>();
        hitBonusStatueText.text = string.Empty;

        CharacterStats currentCharacterStats = PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentCharacterStats();

        // Outside combat, current equals maximum, so the maximum is shown on both sides.
        healthStatueText.text = currentCharacterStats.GetHitpoint() + " / " + currentCharacterStats.GetHitpoint();
        actionPointsStatueText.text = currentCharacterStats.GetActionPoint() + " / " + currentCharacterStats.GetActionPoint();
        damageStatueText.text = currentCharacterStats.GetAttackDamage().ToString();
        defenseStatueText.text = currentCharacterStats.GetDefense().ToString();
        dodgeStatueText.text = currentCharacterStats.GetDodge().ToString();
        criticalStatueText.text = currentCharacterStats.GetCritical().ToString();
        blockStatueText.text = currentCharacterStats.GetBlock().ToString();
        hitStatueText.text = currentCharacterStats.GetHit().ToString();
    }

    /// <summary>
    /// Adds the Gears and Scrolls in the player's storage in the InventoryBox.
    /// </summary>
    public void InitInventoryBox()
    {
        // The box is rebuilt from scratch. InitInventoryBox is also passed as the rebuild
        // callback, so it can run again later.
        DestroyAll();

        int minimumItemIdSize = -1;
        int currentItemIdSize = PlayerManager.Instance.GetStorageSize();
        if (PlayerManager.Instance.GetStorageSet() < GameDataManager.Instance.GetSelectedGameInfo().GetMaximumStorageSet())
        {
            if (PlayerManager.Instance.GetItemList().Count > PlayerManager.Instance.GetStorageSize())
            {
                minimumItemIdSize = PlayerManager.Instance.GetItemList().Count;
            } else
            {
                minimumItemIdSize = PlayerManager.Instance.GetStorageSize();
            }
        }

        // When the storage set is below the game's maximum, the box gets at least one cell more
        // than the larger of the item count and the storage size. For example, 10 items with a
        // storage size of 8 gives a minimum of 10 and 11 cells. At the maximum set, the minimum
        // stays -1 and the storage size is used as is.
        if(currentItemIdSize <= minimumItemIdSize)
        {
            currentItemIdSize = minimumItemIdSize + 1;
        }

        CreateInventoryBox(currentItemIdSize, 4,
                   PlayerManager.Instance.GetItemList(),
                   true, 7f, -57f,
                   98f, 98f,
                   true,
                   true,
                   null,
                   minimumItemIdSize, menuControllerRef.canvasRef, InitInventoryBox, false);

        // Equipment visuals are refreshed after the rebuild so that the item markers match the new
        // box.
        UpdateCurrentCharacterEquipments();

        // The hand guide starts from the first item cell, when the box holds gear (relics and
        // scrolls get no item cell), and moves toward a slot from there.
        if (PlayerManager.Instance.GetItemList().Exists(item => item is EquitableItem))
        {
            handIndicator.transform.position = GetItemObjectInList(0).transform.position;
        }
    }

    /// <summary>
    /// Updates the Equipments of the currently selected Character.
    /// </summary>
    public void UpdateCurrentCharacterEquipments()
    {
        // Spawned slot icons are destroyed first. Without this, switching characters would stack
        // icons on top of each other.
        foreach (EquipmentSlot eachEquipmentSlot in equipmentSlotsList)
        {
            eachEquipmentSlot.Reset();
        }

        UpdateCharacterEquipments(PlayerManager.Instance.GetCurrentSelectedCharacterId());
    }

    /// <summary>
    /// Updates the Equipments of the given Character's Id.
    /// </summary>
    /// <param name="characterId">Character id. 1 = male, 2 = female.</param>
    public void UpdateCharacterEquipments (uint characterId)
    {
        int slotIndex = 0;
        List<uint> equippedItemIdList = PlayerManager.Instance.GetPlayerEquipmentIdList(characterId);
        foreach (uint equippableItemId in equippedItemIdList.ToArray())
        {
            // Equipped ids map to slotRefList by position, so the id list must not be longer than
            // slotRefList or the index goes out of range.
            EquippedItem(slotRefList[slotIndex].slotID, equippableItemId);
            slotIndex ++;
        }
    }

    public void UpdateCharacterEquipmentStatus(uint characterId)
    {
        List<uint> equippableItemIds = PlayerManager.Instance.GetPlayerEquipmentIdList(characterId);
        for (int equippableItemIdIndex = 0; equippableItemIdIndex < equippableItemIds.Count; equippableItemIdIndex ++)
        {

            int index;
            if (PlayerManager.Instance.CheckItemInList(equippableItemIds[equippableItemIdIndex], out index))
            {
                // An equipped item with zero durability is marked as broken instead of equipped.
                if (PlayerManager.Instance.GetItemData(equippableItemIds[equippableItemIdIndex]).CurrentDurability > 0)
                {
                    ShowItemEquippedIndicator(index);
                }
                else
                {
                    ShowItemBrokenIndicator(index);
                }
            }
        }
    }

    /// <summary>
    /// Resets the Text of the Statues.
    /// </summary>
    private void ResetStatue()
    {
        damageStatueText.text = string.Empty;
        defenseStatueText.text = string.Empty;
        healthStatueText.text = string.Empty;
        actionPointsStatueText.text = string.Empty;
        dodgeStatueText.text = string.Empty;
        criticalStatueText.text = string.Empty;
        blockStatueText.text = string.Empty;
        hitStatueText.text = string.Empty;
    }

    /// <summary>
    /// Resets the slot in Equipment.
    /// </summary>
    /// <param name="slotIndex">Resets the given Equipment selot.</param>
    /// <param name="both">Indicates if the itemdata has item body part of type BOTH.</param>
    public void ResetEquipedSlot(int slotIndex, bool both)
    {
        int index = -1;
        // Slot numbers here are 1-based, while PlayerManager equipment and equipmentSlotsList are
        // 0-based, hence the "- 1".
        uint equipmentID = PlayerManager.Instance.GetEquipmentID(slotIndex - 1);
        EquitableItem itemData = PlayerManager.Instance.GetItemData(equipmentID);
        if (PlayerManager.Instance.CheckItemInList(equipmentID, out index))
        {
            HideItemEquippedIndicator(index);
        }

        if (itemData != null)
        {
            if (itemData.GetInfo().GetBodyPart() == ItemData.BodyPart.BOTH)
            {
                // A BOTH item fills hand slots 3 and 4, so clearing either one also clears its
                // partner. For example, slotIndex 3 clears slot 4, which is list index 3.
                if (slotIndex == 3 || slotIndex == 4)
                {
                    int equiped_handSlot = slotIndex == 3 ? 4 : 3;
                    PlayerManager.Instance.ResetEquipment(equiped_handSlot - 1);
                    PlayerManager.Instance.ResetBothHandItem();

                    equipmentSlotsList[equiped_handSlot - 1].Reset();
                }
            }
        }

        PlayerManager.Instance.ResetEquipment(slotIndex - 1);
        equipmentSlotsList[slotIndex - 1].Reset();
    }

    /// <summary>
    /// Triggered when the item selected is stopped from being dragged.
    /// </summary>
    /// <param name="equipmentSlot">The item body part or the slot index of the item in Equipment.</param>
    public void UnequippedItem (int equipmentSlot)
    {
        ResetEquipedSlot(equipmentSlot, false);

        ResetStatue();

        DisplayPlayerStatue();
    }

    /// <summary>
    /// Adapter for the callback signature. paramObj must be a boxed int, or the cast throws.
    /// </summary>
    private void UnequippedItem(uint itemId, System.Object paramObj)
    {
        UnequippedItem((int)paramObj);
    }

    /// <summary>
    /// Triggered if an item has been dropped on the slot in Equipment.
    /// </summary>
    /// <param name="slot">The slot index of the equipment slot the item has been dropped on.</param>
    /// <param name="selectedItemId">The item id of the selected item. For retrieving the item information.</param>
    private void EquippedItem(int slot, uint selectedItemId)
    {
        int itemIndex = -1;

        // Non-equippable items dropped on a slot are ignored, and the stats are not refreshed.
        if (!(PlayerManager.Instance.GetItemData(selectedItemId) is EquitableItem))
        {
            return;
        }
        EquitableItem equipableItem = PlayerManager.Instance.GetItemData(selectedItemId);
        if (equipableItem != null)
        {
            ItemData.BodyPart bodyPart = equipableItem.GetInfo().GetBodyPart();
            if (bodyPart == ItemData.BodyPart.DUAL)
            {
                if (equipmentSlotsList[2] != null)
                {
                    EquippedDualItem();
                }
                // For a DUAL item, the item currently held at list index 2 is equipped again
                // before the new item takes the LEFT slot.
                SetEquippedItem(equipableItem, ItemData.BodyPart.LEFT);
            } else if (bodyPart == ItemData.BodyPart.BOTH)
            {
                // A BOTH item is set on both hands, so each call clears whatever was in that hand
                // first.
                SetEquippedItem(equipableItem, ItemData.BodyPart.LEFT);
                SetEquippedItem(equipableItem, ItemData.BodyPart.RIGHT);
            } else {
                SetEquippedItem(equipableItem, bodyPart);
            }

            if (PlayerManager.Instance.CheckItemInList(selectedItemId, out itemIndex))
            {
                ShowItemEquippedIndicator(itemIndex);
            }
        }

        // Any equip ends the hand guide. The tween is cancelled with its complete callback, and
        // the closing-page callback is cleared so that closing the page no longer toggles the
        // hand.
        DataManager.Instance.SetShowArmoryIndicator(false);
        LeanTween.cancel(handIndicatorId, true);
        menuControllerRef.onClosingPageCallback = null;

        ResetStatue();

        DisplayPlayerStatue();
    }

    /// <summary>
    /// Displays the Statues in the Character Menu.
    /// </summary>
    public override void DisplayPlayerStatue ()
    {
        CharacterStats currentCharacterStat = PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentCharacterStats();
        CharacterStats equippedItemsBasedStat = PlayerManager.Instance.GetEquippedItemsBasedStats();
        CharacterStats completeArtifactStat = PlayerManager.Instance.GetArtifactCompleteStats();

        CharacterStats characterStats = currentCharacterStat + equippedItemsBasedStat + completeArtifactStat;

        healthStatueText.text = characterStats.GetHitpoint() + " / " + characterStats.GetHitpoint();
        actionPointsStatueText.text = characterStats.GetActionPoint() + " / " + characterStats.GetActionPoint();
        damageStatueText.text = characterStats.GetAttackDamage().ToString();
        defenseStatueText.text = characterStats.GetDefense().ToString();
        dodgeStatueText.text = characterStats.GetDodge().ToString();
        criticalStatueText.text = characterStats.GetCritical().ToString();
        blockStatueText.text = characterStats.GetBlock().ToString();
        hitStatueText.text = characterStats.GetHit().ToString();

        damageBonusStatueText.text = string.Empty;
        defenseBonusStatueText.text = string.Empty;
        dodgeBonusStatueText.text = string.Empty;
        criticalBonusStatueText.text = string.Empty;
        blockBonusStatueText.text = string.Empty;
        hitBonusStatueText.text = string.Empty;
    }
    
    /// <summary>
    /// Compares the given equippable Item to the currently selected Character's Statues.
    /// </summary>
    /// <param name="_equippableItem">The equippable item that will be used to compare.</param>
    public override void ComparePlayerStats(EquitableItem _equippableItem)
    {
        int slotIndex = -1;
        // These indices are 0-based, unlike the 1-based ones in SetEquippedItem. BOTH and DUAL
        // leave slotIndex at -1, so no single slot is skipped for them.
        switch (_equippableItem.GetInfo().GetBodyPart())
        {
            case ItemData.BodyPart.HEAD:
                slotIndex = 0;
                break;
            case ItemData.BodyPart.BODY:
                slotIndex = 1;
                break;
            case ItemData.BodyPart.RIGHT:
                slotIndex = 2;
                break;
            case ItemData.BodyPart.LEFT:
                slotIndex = 3;
                break;
        }

        CharacterStats currentCharacterStat = PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentCharacterStats();
        CharacterStats artifactCharacterStats = PlayerManager.Instance.GetArtifactCompleteStats();
        CharacterStats equippedItemsBasedStat = PlayerManager.Instance.GetEquippedItemsBasedStats();

        // Computes the total stats of the currently equipped items.
        CharacterStats equippedSumStats = new CharacterStats();
        List<uint> characterEquippedItemIds = PlayerManager.Instance.GetPlayerEquipmentIdList();
        for (int index = 0; index < characterEquippedItemIds.Count; index ++)
        {
            // A BOTH candidate replaces both hands, so hand indices 2 and 3 are left out of the
            // sum. Any other candidate leaves out only the slot it would replace.
            if (_equippableItem.GetInfo().GetBodyPart() == ItemData.BodyPart.BOTH)
            {
                if (index == 2 || index == 3)
                {
                    continue;
                }
            } else
            {
                if (index == slotIndex)
                {
                    continue;
                }
            }

            EquitableItem itemData = PlayerManager.Instance.GetItemData(characterEquippedItemIds[index]);
            if (itemData != null)
            {
                // An equipped BOTH item is left out when the candidate is BOTH or goes to a hand,
                // because the candidate would displace it.
                if (itemData.GetInfo().GetBodyPart() == ItemData.BodyPart.BOTH)
                {
                    if(_equippableItem.GetInfo().GetBodyPart() == ItemData.BodyPart.BOTH || slotIndex == 2 || slotIndex == 3)
                    {
                        continue;
                    }
                }

                equippedSumStats += itemData.GetEquitableItemStats();
                // Once an equipped BOTH item is counted, the loop stops, so no slots after it are
                // added to the sum.
                if (itemData.GetInfo().GetBodyPart() == ItemData.BodyPart.BOTH)
                {
                    break;
                }
            }
        }

        // Add the equipment replacement.
        equippedSumStats += _equippableItem.GetEquitableItemStats();

        // Calculate the current player stats.
        CharacterStats characterStats = currentCharacterStat + equippedItemsBasedStat + artifactCharacterStats;
        // Calculate the difference.
        CharacterStats bonusStats = equippedSumStats - equippedItemsBasedStat;

        // The hitpoint and action point change is appended after the "max / max" text only when it
        // is not zero.
        string hitpointText = GetStatDifferenceText(bonusStats.GetHitpoint());
        healthStatueText.text = characterStats.GetHitpoint() + " / "
                                            + characterStats.GetHitpoint() + (hitpointText != string.Empty ? " " + hitpointText : string.Empty);
        string actionPointText = GetStatDifferenceText(bonusStats.GetActionPoint());
        actionPointsStatueText.text = characterStats.GetActionPoint() + " / "
                                        + characterStats.GetActionPoint() + (actionPointText != string.Empty ? " " + actionPointText : string.Empty);
        damageBonusStatueText.text = GetStatDifferenceText(bonusStats.GetAttackDamage());
        defenseBonusStatueText.text = GetStatDifferenceText(bonusStats.GetDefense());
        dodgeBonusStatueText.text = GetStatDifferenceText(bonusStats.GetDodge());
        criticalBonusStatueText.text = GetStatDifferenceText(bonusStats.GetCritical());
        blockBonusStatueText.text = GetStatDifferenceText(bonusStats.GetBlock());
        hitBonusStatueText.text = GetStatDifferenceText(bonusStats.GetHit());
    }

    private string GetStatDifferenceText(int statNumber)
    {
        // Positive values show green as "+ n" and negative values show red as "- n" with the
        // absolute value. Zero gives an empty string, so no suffix or bonus is shown.
        if(statNumber > 0)
        {
            return "<color=#5ff25f>+ " + statNumber + "</color>";
        } else if (statNumber < 0)
        {
            return "<color=red>- " + Mathf.Abs(statNumber) + "</color>";
        }

        return string.Empty;
    }

    /// <summary>
    /// Displays the item body part and the statue bonus of the given item.
    /// </summary>
    /// <param name="_item">The equippable item.</param>
    /// <param name="bodyPart">The item's body part.</param>
    private void SetEquippedItem (EquitableItem _item, ItemData.BodyPart bodyPart)
    {
        int slotIndex = 0;
        bool both = false;

        // Maps the body part to a 1-based slot number. both is always false here.
        switch (bodyPart)
        {
            case ItemData.BodyPart.HEAD:
                slotIndex = 1;
                both = false;
                break;
            case ItemData.BodyPart.BODY:
                slotIndex = 2;
                both = false;
                break;
            case ItemData.BodyPart.RIGHT:
                slotIndex = 3;
                both = false;
                break;
            case ItemData.BodyPart.LEFT:
                slotIndex = 4;
                both = false;
                break;
        }
        ResetEquipedSlot(slotIndex, both);
        equipmentSlotsList[slotIndex - 1].SetEquipmentData(this, _item);
        // Equipment is recorded in PlayerManager after the slot visual is rebuilt, using the
        // item's new id.
        PlayerManager.Instance.EquipItem(bodyPart, _item.GetNewItemId(), both);

        PlayerManager.Instance.SaveHandIndicatorGuide();
    }

    private void EquippedDualItem ()
    {
        EquitableItem itemData = PlayerManager.Instance.GetCurrentCharacterEquippedItemData(2);

        if (itemData != null && itemData.GetInfo().GetBodyPart() != ItemData.BodyPart.BOTH)
        {
            SetEquippedItem(itemData, itemData.GetInfo().GetBodyPart());
        }
    }

    /// <summary>
    /// Changes the currently loaded Character 2D Sprite.
    /// </summary>
    public void ChangeCharacter()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        
        // Profile listeners are removed while switching characters; the profile is repainted for the
        // new hero and its listeners added back after the stats are redrawn.
        menuControllerRef.profileMenuRef.RemoveListeners();
        if (!isMaleCharacter)
        {
            SelectMaleCharacter();
        } else
        {
            SelectFemaleCharacter();
        }
        PlayerManager.Instance.SavePlayerInfo();
        DisplayPlayerStatue();
        menuControllerRef.profileMenuRef.Initialize();
    }

    #region Character

    /// <summary>
    /// Selects the male character and sets its current character equipment.
    /// </summary>
    private void SelectMaleCharacter ()
    {
        characterNameText.text = "CRIMSON";
        femaleCharacterRef.SetActive(false);
        maleCharacterRef.SetActive(true);
        isMaleCharacter = true;

        // The selected id is written only when it changes.
        if(PlayerManager.Instance.GetCurrentSelectedCharacterId() != PlayerManager.MALE_CHARACTER_ID)
        {
            PlayerManager.Instance.SetCurrentSelectedCharacterId(PlayerManager.MALE_CHARACTER_ID);
        }
        UpdateCurrentCharacterEquipments();
    }

    /// <summary>
    /// Selects the female character and sets its current character equipment.
    /// </summary>
    private void SelectFemaleCharacter ()
    {
        characterNameText.text = "SCARLET";
        maleCharacterRef.SetActive(false);
        femaleCharacterRef.SetActive(true);
        isMaleCharacter = false;

        if (PlayerManager.Instance.GetCurrentSelectedCharacterId() != PlayerManager.FEMALE_CHARACTER_ID)
        {
            PlayerManager.Instance.SetCurrentSelectedCharacterId(PlayerManager.FEMALE_CHARACTER_ID);
        }
        UpdateCurrentCharacterEquipments();
    }

    #endregion

    #region Upgrade

    /// <summary>
    /// Triggered when the Gears button is selected.
    /// </summary>
    public void SelectGearsTab()
    {
        skillScrollBoxRef.HideItemInfo();
        gearsBoxRef.SetActive(true);
        scrollsBoxRef.SetActive(false);
        gearsTabSelectedRef.SetActive(true);
        scrollsTabSelectedRef.SetActive(false);
    }

    /// <summary>
    /// Triggered when the Scroll button is selected.
    /// </summary>
    public void SelectScrollsTab()
    {
        HideItemInfo();
        gearsBoxRef.SetActive(false);
        scrollsBoxRef.SetActive(true);
        gearsTabSelectedRef.SetActive(false);
        scrollsTabSelectedRef.SetActive(true);
    }

    #endregion
    public void EquipIndicator()
    {
        if (DataManager.Instance.GetShowArmoryIndicator())
        {
            // The hand moves toward slotRefList[3] over 1.5 seconds and repeats. Visibility flips
            // on start and at each loop end, which makes it blink. The id is kept so the tween can
            // be cancelled when an item is equipped.
            handIndicatorId = LeanTween.move(handIndicator, (Vector2)slotRefList[3].transform.position, 1.5f)
               .setOnStart(ShowEquipIndicator)
               .setOnComplete(ShowEquipIndicator)
               .setLoopClamp()
               .uniqueId;
        }
    }

    private void ShowEquipIndicator()
    {
        // This toggles visibility instead of setting it, so each call reverses the previous one.
        handIndicator.SetActive(!handIndicator.activeSelf);
    }

    /// <summary>
    /// Owns the item view spawned inside one equipment Slot. It holds only one view at a time, so
    /// Reset must run before SetEquipmentData.
    /// </summary>
    public class EquipmentSlot
    {
        private Slot slotRef;
        private GameObject inventoryItemObj;

        public EquipmentSlot (Slot slotRef)
        {
            this.slotRef = slotRef;
        }

        public void SetEquipmentData(InventoryPage inventoryPageRef, EquitableItem selectedItem)
        {
            // A fresh prefab instance is placed under the slot, keeping its local layout.
            inventoryItemObj = Instantiate(Resources.Load("Prefabs/Ui/ArmoryPage/InventoryItem")) as GameObject;
            inventoryItemObj.transform.SetParent(slotRef.transform, false);
            inventoryItemObj.transform.localScale = Vector3.one;
            InventoryItem inventoryItem = inventoryItemObj.GetComponent<InventoryItem>();

            inventoryItem.SetUp(selectedItem, inventoryPageRef);
            // Rarity starts at zero, so one is added to get the star count.
            inventoryItem.ShowStars((int)selectedItem.GetInfo().GetItemRarity() + 1);
            inventoryItem.itemIconRef.localScale = Vector3.one;

            GameObject iconContainer = DataManager.Instance.GetItemIcon(selectedItem.GetInfo().GetIconPath());
            iconContainer.transform.SetParent(inventoryItem.iconContainerRef, false);
            SkillIcon skillIconRef = iconContainer.GetComponent<SkillIcon>();
            skillIconRef.EnableIconRaycastTarget();
            // A Button and a DraggableItem are added at runtime, so the icon can be clicked for
            // info and dragged out.
            Button iconContainerButtonRef = iconContainer.AddComponent<Button>();
            iconContainerButtonRef.targetGraphic = skillIconRef.iconImageRef;

            DraggableItem draggableItemRef = iconContainer.AddComponent<DraggableItem>();
            draggableItemRef.SetUp(selectedItem.GetNewItemId(), inventoryPageRef.transform,
                                    "Prefabs/Ui/Repeated/ItemIcon", selectedItem.GetInfo().GetIconPath(), true, slotRef.slotID);
            // Dragging the icon out of the slot unequips the item using this slot's id.
            draggableItemRef.stopDraggingCallback = inventoryPageRef.UnequippedItem;
        }

        public void Reset()
        {
            // Only the spawned view is destroyed. PlayerManager equipment is cleared by
            // ResetEquipedSlot.
            if(inventoryItemObj != null)
            {
                Destroy(inventoryItemObj);
            }
        }
    }
}
