/*
 * Runs the market screen: it loads the saved stock, rerolls it once the reset interval has passed,
 * and builds a gear grid and a scroll grid from the entries still marked Available. SetUp must be
 * called before the first Update, because it creates the gear info box that Update uses without a
 * null check. A purchase goes through a yes/no dialog that remembers the tapped listing. On
 * confirm it charges gold, marks the entry Sold, saves, and destroys the listing. The gear info
 * box and the scroll description popup are never open together. Either one closes when its list is
 * dragged or when a click lands outside an object tagged ButtonObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Galretix.Framework.Util;

public class MarketPage_v2 : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Transform gearContainer;
    [SerializeField]
    private Transform scrollContainer;
    [SerializeField]
    private GameObject scrollDesc;
    [SerializeField]
    private GameObject scrollDescBackground;
    [SerializeField]
    private Text refreshTimer;
    [SerializeField]
    private GameObject pfbGearItem;
    [SerializeField]
    private GameObject pfbScrollItem;
    [SerializeField]
    private Sprite activeScroll;
    [SerializeField]
    private Sprite passiveScroll;
    [SerializeField]
    private MyDragHandler scrollListDrag;
    /// <summary>
    /// Top bound in world space: the scroll description background is clamped to this y, and
    /// ShowGearInfo passes it to the gear info box.
    /// </summary>
    [SerializeField]
    private Transform itemInfoBoxMaxPosY;
    [SerializeField]
    private MyDragHandler gearListDrag;
    [SerializeField]
    private Transform itemInfoBoxContainerRef;
    /// <summary>
    /// Left bound passed to the gear info box; when it is unset, ShowGearInfo falls back to
    /// -Screen.width.
    /// </summary>
    [SerializeField]
    private Transform gearInfoBoxMinPosX;

    private MenuController menuControllerRef;
    /// <summary>
    /// Gear listing that was tapped, kept while the yes/no dialog is open so OnPurchaseGearConfirm
    /// knows what to buy.
    /// </summary>
    private GameObject selectedItemObject;
    /// <summary>
    /// Same role as selectedItemObject, for scroll purchases.
    /// </summary>
    private GameObject selectedSkillObject;
    /// <summary>
    /// Current stock and its last reroll time; Update reads it every frame, so Start must have
    /// loaded or created it first.
    /// </summary>
    private MarketData marketData;
    private bool isShowingInfoAndMouseUp = false;
    private GameObject lastSelectedItemObject;
    /// <summary>
    /// Created once in SetUp from a prefab and parented under itemInfoBoxContainerRef.
    /// </summary>
    private ItemInfoBox gearInfoBoxComponent;

    // Unity's methods

    void Start()
    {
        // Stock is rerolled when nothing is saved or when at least MARKET_RESET_INTERVAL has
        // passed, so reopening the screen within one interval shows the same stock.
        marketData = Singleton<PlayerManager>.Instance.LoadMarketData();
        if (marketData == null || DateTime.UtcNow - marketData.lastRefreshTime >= DataManager.MARKET_RESET_INTERVAL)
        {
            RefreshMarketData();
        }
        InvalidateMarketList();

        // Dragging a list hides its popup, since each popup was placed at a listing's position and
        // that listing moves during the drag.
        gearListDrag.onBeingDragCallback = HideGearInfo;
        HideGearInfo();

        scrollListDrag.onBeingDragCallback = HideScrollDescription;
        HideScrollDescription();
    }

    void Update()
    {
        // Time left until the next reroll; with 1 h 5 min 9 s remaining, the label reads 01 : 05 :
        // 09.
        TimeSpan timerSpan = marketData.lastRefreshTime + DataManager.MARKET_RESET_INTERVAL - DateTime.UtcNow;
        refreshTimer.text = String.Format("{0:D2} : {1:D2} : {2:D2}", timerSpan.Hours, timerSpan.Minutes, timerSpan.Seconds);
        // When time runs out the market rerolls, which resets lastRefreshTime, so the span is
        // positive again on the next frame and the reroll runs once.
        if (timerSpan.TotalSeconds <= 0)
        {
            RefreshMarketListing();
        }

        // A click while the gear info box is open closes it, unless the event system's selected
        // object is tagged ButtonObject, so pressing such a button leaves it open.
        if (gearInfoBoxComponent.GetIsShowingInfo() && Input.GetMouseButtonDown(0))
        {
            GameObject currentSelectedGameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if (currentSelectedGameObject == null || !currentSelectedGameObject.CompareTag("ButtonObject"))
            {
                HideGearInfo();
            }
        }

        // Same outside-click rule, for the scroll description popup.
        if (scrollDesc.activeSelf && Input.GetMouseButtonDown(0))
        {
            GameObject currentSelectedGameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if (currentSelectedGameObject == null || !currentSelectedGameObject.CompareTag("ButtonObject"))
            {
                HideScrollDescription();
            }
        }
    }

    // This class' methods

    public void SetUp(MenuController menuControllerRef)
    {
        // Kept for its canvasRef, on which every purchase dialog is shown.
        this.menuControllerRef = menuControllerRef;

        // The box is parented with worldPositionStays false, so it takes the container's local
        // layout instead of keeping its spawn position.
        GameObject infoBoxObj = GameObject.Instantiate(Resources.Load("Prefabs/Ui/Repeated/GeneralInfoBox")) as GameObject;
        infoBoxObj.transform.SetParent(itemInfoBoxContainerRef, false);
        gearInfoBoxComponent = infoBoxObj.GetComponent<ItemInfoBox>();
    }

    private void RefreshMarketListing()
    {
        // Order matters: new data, then rebuilt listings, then the description is hidden because
        // it may describe a listing that no longer exists.
        RefreshMarketData();
        InvalidateMarketList();
        HideScrollDescription();
    }

    private void RefreshMarketData()
    {
        // Creates the data object on first use; otherwise the existing object is overwritten in
        // place and saved.
        if (marketData == null)
        {
            marketData = new MarketData();
        }

        marketData.lastRefreshTime = DateTime.UtcNow;
        marketData.gearItemList = RandomGearList();
        marketData.scrollItemList = RandomScrollList();
        Singleton<PlayerManager>.Instance.SaveMarketData(marketData);
    }

    private List<MarketData.MarketItem> RandomGearList()
    {
        // One listing per id in this fixed array, so every reroll offers six gear items.
        int[] doubleStatItemIdList = new int[] { 1, 4, 7, 10, 13, 16 };
        List<MarketData.MarketItem> gearItemList = new List<MarketData.MarketItem>();

        for (int i = 0; i < doubleStatItemIdList.Length; i++)
        {
            // The int overload of Random.Range excludes its upper bound, so the second argument is
            // 0 or 1.
            gearItemList.Add(
                new MarketData.MarketItem(
                    Singleton<ItemManager>.Instance.CreateItem(doubleStatItemIdList[i], UnityEngine.Random.Range(0, 2)), // Random between good and bad roll.
                    MarketData.ItemStatus.Available
                )
            );
        }

        return gearItemList;
    }

    private List<MarketData.MarketItem> RandomScrollList()
    {
        List<MarketData.MarketItem> scrollItemList = new List<MarketData.MarketItem>();
        // A copy of the market skill list, so removing picked entries leaves SkillManager's list
        // unchanged.
        List<Skill.SkillInfo> skillInfoInMarketList = new List<Skill.SkillInfo>(Singleton<SkillManager>.Instance.GetSkillInfoListInMarket());
        // At most four scrolls; if fewer market skills exist, each of them is offered.
        int amount = 4;
        if (amount > skillInfoInMarketList.Count)
        {
            amount = skillInfoInMarketList.Count;
        }

        for (int i = 0; i < amount; i++)
        {
            // Each pick is removed from the copy, so no skill appears twice; with 6 skills the
            // picks come from 6, then 5, 4 and 3 candidates.
            Skill.SkillInfo skillInfo = skillInfoInMarketList[UnityEngine.Random.Range(0, skillInfoInMarketList.Count)];
            skillInfoInMarketList.Remove(skillInfo);
            scrollItemList.Add(
                new MarketData.MarketItem(
                    new SkillScroll(skillInfo.GetSkillId(), 1, true),
                    MarketData.ItemStatus.Available
                )
            );
        }

        return scrollItemList;
    }

    private void InvalidateMarketList()
    {
        InvalidateGearList();
        InvalidateScrollList();
    }

    private void InvalidateGearList()
    {
        // Rebuilds the grid from scratch; entries that are not Available, such as sold ones, get
        // no listing.
        RemoveAllChildren(gearContainer);

        foreach (MarketData.MarketItem item in marketData.gearItemList)
        {
            if (item.status.Equals(MarketData.ItemStatus.Available))
            {
                // Gear entries are expected to hold an EquitableItem; for anything else the as
                // cast yields null.
                EquitableItem gear = item.item as EquitableItem;
                Sprite itemSprite = Resources.Load<Sprite>(gear.GetInfo().GetIconPath());
                string itemName = gear.GetItemName();
                int itemPrice = gear.GetBuyingPrice();
                string itemDesc = GetMainStatsDesc(gear);
                // Grades count from 1, so the first rarity value shows as grade 1.
                int itemGrade = (int)gear.GetInfo().GetItemRarity() + 1;

                GameObject marketItemClone = Instantiate(pfbGearItem);
                marketItemClone.transform.SetParent(gearContainer, false);
                MarketGearItem marketItemComponent = marketItemClone.GetComponent<MarketGearItem>();
                marketItemComponent.SetItem(
                    itemSprite,
                    itemName,
                    itemPrice,
                    itemDesc,
                    itemGrade,
                    item,
                    ButtonClick_BuyGear,
                    PointerDown_GearDesc
                );
            }
        }

        // Sizes the content to the new child count, then scrolls back to the start of the list.
        InvalidateScrollContentSize(gearContainer.GetComponent<RectTransform>());
        gearContainer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    private void InvalidateScrollList()
    {
        RemoveAllChildren(scrollContainer);

        foreach (MarketData.MarketItem item in marketData.scrollItemList)
        {
            if (item.status.Equals(MarketData.ItemStatus.Available))
            {
                SkillScroll skillScroll = item.item as SkillScroll;
                Skill.SkillInfo skillInfo = Singleton<SkillManager>.Instance.GetSkillInfo(skillScroll.GetSkillScrollId());
                // Active skills use the activeScroll sprite; every other skill type uses
                // passiveScroll.
                Sprite skillType = (skillInfo.GetSkillType().Equals(SkillData.SkillTypes.ACTIVE)) ? activeScroll : passiveScroll;
                Sprite skillWeaponType = GetSkillWeaponTypeSprite(skillInfo.GetSkillWeaponType());
                string skillName = skillInfo.GetSkillName();
                int price = skillInfo.GetPurchasePrice();
                // This level label fills the listing's description text.
                string skillLv = "LV. " + skillScroll.GetSkillScrollLevel();

                GameObject marketItemClone = Instantiate(pfbScrollItem);
                marketItemClone.transform.SetParent(scrollContainer, false);
                MarketScrollItem marketItemComponent = marketItemClone.GetComponent<MarketScrollItem>();
                marketItemComponent.SetItem(
                    skillType,
                    skillWeaponType,
                    skillName,
                    price,
                    skillLv,
                    item,
                    ButtonClick_BuyScroll,
                    PointerDown_ScrollDesc,
                    PointerUp_ScrollDesc
                );
            }
        }

        InvalidateScrollContentSize(scrollContainer.GetComponent<RectTransform>());
        scrollContainer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Each child is detached before Destroy because Destroy only takes effect at the end of the
    /// frame; without that, childCount would never drop and GetChild(0) would keep returning the
    /// same child.
    /// </summary>
    private void RemoveAllChildren(Transform targetTransform)
    {
        while (targetTransform.childCount > 0)
        {
            Transform childTransform = targetTransform.GetChild(0);
            childTransform.SetParent(null);
            GameObject.Destroy(childTransform.gameObject);
        }
    }

    /// <summary>
    /// Any weapon type other than bow, staff or sword gets the generic icon.
    /// </summary>
    private Sprite GetSkillWeaponTypeSprite(SkillData.SkillWeaponTypes weaponType)
    {
        switch (weaponType)
        {
            case SkillData.SkillWeaponTypes.BOW:
                return Resources.Load<Sprite>("Images/WeaponTypes/PM_UI_Skill_Bow_Icon");
            case SkillData.SkillWeaponTypes.STAFF:
                return Resources.Load<Sprite>("Images/WeaponTypes/PM_UI_Skill_Staff_Icon");
            case SkillData.SkillWeaponTypes.SWORD:
                return Resources.Load<Sprite>("Images/WeaponTypes/PM_UI_Skill_Sword_Icon");
            default:
                return Resources.Load<Sprite>("Images/WeaponTypes/PM_UI_Skill_Generic_Icon");
        }
    }

    private string GetMainStatsDesc(EquitableItem item)
    {
        List<string> markupedStatus = new List<string>();
        Item.ItemInfo itemInfo = item.GetInfo();

        // Only the stats of the item's own rarity that are marked compulsory are listed.
        List<ItemData.Status> docTypes = itemInfo.GetItemStatus((int)itemInfo.GetItemRarity());
        foreach (ItemData.Status ds in docTypes)
        {
            if (ds.compulsory)
            {
                string finalMarkup = null;
                CharacterStats stats = item.GetEquitableItemStats();
                switch (ds.itemStatus)
                {
                    case ItemData.ItemStatus.hitpoint:
                        finalMarkup = "HP" + " +" + stats.GetHitpoint();
                        break;
                    case ItemData.ItemStatus.actionPoint:
                        finalMarkup = "AP" + " +" + stats.GetActionPoint();
                        break;
                    case ItemData.ItemStatus.attackDamage:
                        finalMarkup = "ATK" + " +" + stats.GetAttackDamage();
                        break;
                    case ItemData.ItemStatus.attackRange:
                        finalMarkup = "AR" + " +" + stats.GetAttackRange();
                        break;
                    case ItemData.ItemStatus.defense:
                        finalMarkup = "DEF" + " +" + stats.GetDefense();
                        break;
                    case ItemData.ItemStatus.hit:
                        finalMarkup = "HIT" + " +" + stats.GetHit();
                        break;
                    case ItemData.ItemStatus.dodge:
                        finalMarkup = "DG" + " +" + stats.GetDodge();
                        break;
                    case ItemData.ItemStatus.critical:
                        finalMarkup = "CRI" + " +" + stats.GetCritical();
                        break;
                    case ItemData.ItemStatus.block:
                        finalMarkup = "BLK" + " +" + stats.GetBlock();
                        break;
                }

                // A stat type outside the switch adds null, which the string concatenation below
                // renders as nothing.
                markupedStatus.Add(finalMarkup);
            }
        }

        string allStatsWithMarkup = string.Empty;
        int i = 0;
        // Every second entry ends its line and the others get four trailing spaces; HP +5, ATK +3
        // and DEF +2 give "HP +5    ATK +3\nDEF +2    ".
        foreach (string s in markupedStatus)
        {
            i++;
            allStatsWithMarkup += s;
            if (i % 2 == 0)
            {
                allStatsWithMarkup += "\n";
            }
            else
            {
                allStatsWithMarkup += "    ";
            }
        }

        return allStatsWithMarkup;
    }

    private void ButtonClick_BuyGear(GameObject targetObject)
    {
        EquitableItem gear = targetObject.GetComponent<MarketGearItem>().item.item as EquitableItem;
        // Gold is checked before asking, and the listing is stored only on this path; Yes leads to
        // OnPurchaseGearConfirm.
        if (Singleton<PlayerManager>.Instance.GetGold() >= gear.GetBuyingPrice())
        {
            selectedItemObject = targetObject;
            MessageBox.ShowMessageYesNo(
                menuControllerRef.canvasRef,
                "Prefabs/Ui/Repeated/MessageBoxYesNo",
                "Purchase Item",
                " Are you sure you want to buy <color=yellow>" + gear.GetItemName() + "</color>?",
                OnPurchaseGearConfirm,
                OnPurchaseCancel
            );
        }
        else
        {
            MessageBox.ShowMessageOk(
                menuControllerRef.canvasRef,
                "Prefabs/Ui/Repeated/MessageBoxOk",
                "Purchase Item",
                "<color=red>Insufficient gold.</color>",
                OnPurchaseFail
            );
        }
    }

    private void PointerDown_GearDesc(GameObject targetObject)
    {
        MarketGearItem item = targetObject.GetComponent<MarketGearItem>();
        // The listing's market entry, then the item inside that entry.
        ShowGearInfo(item.GetDescriptionPosition(), item.item.item);
    }

    private void ButtonClick_BuyScroll(GameObject targetObject)
    {
        SkillScroll skillScroll = targetObject.GetComponent<MarketScrollItem>().item.item as SkillScroll;
        // A scroll's price comes from its skill info, not from the scroll.
        Skill.SkillInfo skillInfo = Singleton<SkillManager>.Instance.GetSkillInfo(skillScroll.GetSkillScrollId());
        if (Singleton<PlayerManager>.Instance.GetGold() >= skillInfo.GetPurchasePrice())
        {
            selectedSkillObject = targetObject;
            Skill.SkillInfo skillInfoToBeShown = Singleton<SkillManager>.Instance.GetSkillInfo(skillScroll.GetSkillScrollId());
            MessageBox.ShowMessageYesNo(
                menuControllerRef.canvasRef,
                "Prefabs/Ui/Repeated/MessageBoxYesNo",
                "Purchase Scroll",
                " Are you sure you want to buy <color=yellow>Skill Scroll (" + skillInfoToBeShown.GetSkillName() + ")</color>?",
                OnPurchaseScrollConfirm,
                OnPurchaseCancel
            );
        }
        else
        {
            MessageBox.ShowMessageOk(
                menuControllerRef.canvasRef,
                "Prefabs/Ui/Repeated/MessageBoxOk",
                "Purchase Scroll",
                "<color=red>Insufficient gold.</color>",
                OnPurchaseFail
            );
        }
    }

    private void PointerDown_ScrollDesc(GameObject targetObject)
    {
        ShowScrollDescription(targetObject);
        // Records the event system's current selection at the moment of the press.
        lastSelectedItemObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
    }

    private void PointerUp_ScrollDesc(GameObject targetObject)
    {
    }

    /// <summary>
    /// OK handler for the failure dialogs; it only closes the box.
    /// </summary>
    private void OnPurchaseFail(MessageEvent e)
    {
        MessageBox.Close();
    }

    private void OnPurchaseGearConfirm(MessageEvent e)
    {
        // Without a stored listing, the player gets a not-available notice instead of a purchase.
        if (selectedItemObject != null)
        {
            MarketData.MarketItem marketGearItem = selectedItemObject.GetComponent<MarketGearItem>().item;
            // Gold is charged and the item added and saved first; only then is the entry marked
            // Sold and its listing destroyed.
            BuyGear(marketGearItem.item as EquitableItem);

            MarkItemAsSold(marketGearItem);
            RemoveListingObject(selectedItemObject);

            // The confirm box is closed before the result box opens; the result box has no OK
            // handler.
            MessageBox.Close();
            MessageBox.ShowMessageOk(
                menuControllerRef.canvasRef,
                "Prefabs/Ui/Repeated/MessageBoxOk",
                "Purchase Item",
                "You have purchased <color=yellow>" + marketGearItem.item.GetItemName() + "</color>.",
                null
            );
        }
        else
        {
            MessageBox.Close();
            MessageBox.ShowMessageOk(
                menuControllerRef.canvasRef,
                "Prefabs/Ui/Repeated/MessageBoxOk",
                "Purchase Item",
                "This item is no longer available.",
                OnPurchaseFail
            );
        }
    }

    private void OnPurchaseScrollConfirm(MessageEvent e)
    {
        if (selectedSkillObject != null)
        {
            MarketData.MarketItem marketScrollItem = selectedSkillObject.GetComponent<MarketScrollItem>().item;
            BuyScroll(marketScrollItem.item as SkillScroll);

            MarkItemAsSold(marketScrollItem);
            RemoveListingObject(selectedSkillObject);

            MessageBox.Close();
            // The skill is looked up again from the scroll id to name it in the success message.
            Skill.SkillInfo skillInfo = Singleton<SkillManager>.Instance.GetSkillInfo((marketScrollItem.item as SkillScroll).GetSkillScrollId());
            MessageBox.ShowMessageOk(
                menuControllerRef.canvasRef,
                "Prefabs/Ui/Repeated/MessageBoxOk",
                "Purchase Scroll",
                "You have purchased <color=yellow>Skill Scroll (" + skillInfo.GetSkillName() + ")</color>.",
                null
            );
        }
        else
        {
            MessageBox.Close();
            MessageBox.ShowMessageOk(
                menuControllerRef.canvasRef,
                "Prefabs/Ui/Repeated/MessageBoxOk",
                "Purchase Scroll",
                "This scroll is no longer available.",
                OnPurchaseFail
            );
        }
    }

    private void OnPurchaseCancel(MessageEvent e)
    {
        MessageBox.Close();
    }

    private void BuyGear(EquitableItem item)
    {
        // Gold is not checked again here; the check happened when the dialog opened.
        Singleton<PlayerManager>.Instance.MinusGold(item.GetBuyingPrice());
        Singleton<PlayerManager>.Instance.AddItem(item);
        Singleton<PlayerManager>.Instance.SaveForPurchasingItem();
    }

    private void BuyScroll(SkillScroll scroll)
    {
        Skill.SkillInfo skillInfo = Singleton<SkillManager>.Instance.GetSkillInfo(scroll.GetSkillScrollId());
        Singleton<PlayerManager>.Instance.MinusGold(skillInfo.GetPurchasePrice());
        Singleton<PlayerManager>.Instance.AddSkillScroll(scroll);
        Singleton<PlayerManager>.Instance.SaveForPurchasingSkillScroll();
    }

    private void MarkItemAsSold(MarketData.MarketItem item)
    {
        // Sold entries are skipped by InvalidateGearList and InvalidateScrollList, and marketData
        // is saved at once so the stored stock shows the sale.
        item.status = MarketData.ItemStatus.Sold;
        Singleton<PlayerManager>.Instance.SaveMarketData(marketData);
    }

    private void RemoveListingObject(GameObject targetObject)
    {
        // The parent is captured first because it is still needed for resizing after the object is
        // detached.
        Transform parentTransform = targetObject.transform.parent;
        // Detaching before the deferred Destroy means the parent's childCount already excludes
        // this listing when the content is resized.
        targetObject.transform.SetParent(null);
        GameObject.Destroy(targetObject);
        InvalidateScrollContentSize(parentTransform.GetComponent<RectTransform>());
    }

    private void InvalidateScrollContentSize(RectTransform rectTransform)
    {
        GridLayoutGroup targetContentGridLayout = rectTransform.GetComponent<GridLayoutGroup>();
        float cellSizeY = targetContentGridLayout.cellSize.y;
        float spacingY = targetContentGridLayout.spacing.y;
        int paddingY = targetContentGridLayout.padding.vertical;
        int childCount = rectTransform.childCount;
        // Treats each child as its own row; 3 children, cell height 100, spacing 10 and vertical
        // padding 20 give 300 + 20 + 20 = 340.
        float itemHeight = cellSizeY * childCount + spacingY * (childCount - 1) + paddingY;

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, itemHeight);
    }

    private void ShowScrollDescription(GameObject targetObject)
    {
        // Closes the gear info box so only one popup is open.
        if (gearInfoBoxComponent.GetIsShowingInfo())
        {
            HideGearInfo();
        }

        MarketData.MarketItem marketItem = targetObject.GetComponent<MarketScrollItem>().item;
        SkillScroll skillScroll = marketItem.item as SkillScroll;
        Skill.SkillInfo skillInfo = Singleton<SkillManager>.Instance.GetSkillInfo(skillScroll.GetSkillScrollId());
        Sprite skillImage = Resources.Load<Sprite>(skillInfo.GetIconPath());
        string skillName = skillInfo.GetSkillName();
        string skillLv = "LV. " + skillScroll.GetSkillScrollLevel();
        string skillType = skillInfo.GetSkillType().Equals(SkillData.SkillTypes.ACTIVE) ? "ACTIVE" : "PASSIVE";
        string skillDesc = skillInfo.GetScrollDescription();
        // Active skills show the cooldown for the scroll's level; passive skills get an empty
        // string.
        string cooldown = (skillInfo.GetSkillType().Equals(SkillData.SkillTypes.ACTIVE)) ? "Cooldown " + skillInfo.GetUpgradeableData(skillScroll.GetSkillScrollLevel()).cooldown + " Turns" : string.Empty;
        scrollDesc.GetComponent<MarketScrollDesc>().SetInfo(skillImage, skillName, skillLv, skillType, skillDesc, cooldown);

        // Placed at the listing's world position, then x is overridden to a fixed anchored 53, so
        // only the vertical position follows the listing.
        scrollDesc.transform.position = targetObject.transform.position;
        scrollDesc.GetComponent<RectTransform>().anchoredPosition = new Vector2(53.0f, scrollDesc.GetComponent<RectTransform>().anchoredPosition.y);
        // The background is reset to the popup's anchor and then clamped so its y never exceeds
        // itemInfoBoxMaxPosY.
        scrollDescBackground.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        Vector3 bgPos = scrollDescBackground.transform.position;
        if (bgPos.y > itemInfoBoxMaxPosY.position.y)
        {
            bgPos.y = itemInfoBoxMaxPosY.position.y;
        }
        scrollDescBackground.transform.position = bgPos;

        scrollDesc.SetActive(true);
    }

    private void HideScrollDescription()
    {
        scrollDesc.SetActive(false);
    }

    public void ShowGearInfo(Vector3 infoPos, Item selectedItem)
    {
        if (scrollDesc.activeSelf)
        {
            HideScrollDescription();
        }

        if (gearInfoBoxComponent != null)
        {
            // Fallback bounds used when the scene references are unset.
            float posX = -Screen.width; // default
            float posY = Screen.height; // default
            if (gearInfoBoxMinPosX != null)
            {
                posX = gearInfoBoxMinPosX.position.x;
            }
            if (itemInfoBoxMaxPosY != null)
            {
                posY = itemInfoBoxMaxPosY.position.y;
            }
            gearInfoBoxComponent.ShowItemInfo(infoPos, selectedItem, posX, posY, false);
        }
    }

    public void HideGearInfo()
    {
        if (gearInfoBoxComponent != null)
        {
            gearInfoBoxComponent.HideItemInfo();
        }
    }
}
