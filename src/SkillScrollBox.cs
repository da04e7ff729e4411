/*
 * Lists the player's skill scrolls in a four-column grid and shows a popup for the clicked one,
 * with buttons to sell or learn it. Init builds the list through the base class's
 * CreateInventoryBox and makes dragging hide the popup. GenerateInfoBox creates the popup from a
 * prefab and wires both buttons to confirmation dialogs that update PlayerManager, save, and then
 * run the change callback. Update hides the popup on a later click elsewhere unless
 * isShowingMessageBox2 marks a dialog as open. skillInfoBoxComponent is set only in
 * GenerateInfoBox, which must therefore run before Update, InitSkilList or an item click use it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Galretix.Framework.Util;



public class SkillScrollBox : MenuPageWithInventoryBox 
{    
    public RectTransform itemContainerRef;    
    public RectTransform scrollableAreaRef;
    public MyDragHandler scrollsBoxScrollDrag;

    private InventoryPage inventoryPageRef;
    ItemInfoBox skillInfoBoxComponent;
    bool isShowingInfoAndMouseUp;	// after clicked item, then click on any other area > hide info
	/// <summary>
	/// Set while a sell or learn dialog is up, so Update does not hide the popup behind it; every
	/// dialog path clears it when its last box closes.
	/// </summary>
	bool isShowingMessageBox2;

    void Update()
    {
        // something is shown
		if (!isShowingInfoAndMouseUp) {
			
			// item is clicked 
			if(skillInfoBoxComponent.GetIsShowingInfo() && Input.GetMouseButtonUp(0))
			{
				// First phase: the mouse-up that ends the click which opened the popup arms the
				// hide check, so that same click cannot close it.
				isShowingInfoAndMouseUp = true;
			}	
		}	
		else if(Input.GetMouseButtonDown(0) && !isShowingMessageBox2)		
        {
            // The next press checks what the event system has selected; pressing an object tagged
            // ButtonObject or one holding a SelectableItem keeps the popup, anything else hides
            // it.
            GameObject selectedObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

            if (selectedObj == null || !selectedObj.CompareTag("ButtonObject"))
            {	
				// deselect any selectable item
				if (selectedObj == null || selectedObj.GetComponentInChildren<SelectableItem>() == null)
				{
                	HideItemInfo();
				}
            }
			
			// Any press disarms the check, so the popup must be showing and the mouse released
			// again before another press can hide it.
			isShowingInfoAndMouseUp = false;
        }
    }

    public void Init(MenuController menuControllerRef)
    {     
        // canvasRef is a base-class field; it is also passed to CreateInventoryBox when the items
        // are built.
        this.canvasRef = menuControllerRef.canvasRef; 
        InitSkilList();
        
        // this is to lock all the items when we are dragging the scrollbox. Otherwise TweenColor will
        // take over and won't restore back to normal (I'm not sure why)        
        scrollsBoxScrollDrag.onBeingDragCallback = HideItemInfo;
    }

    void InitSkilList()
    {
        // Existing entries are cleared first, so this method can rebuild the list; it passes
        // itself to CreateInventoryBox as a callback.
        DestroyAll();

        List<Item> skillScrollIdList = PlayerManager.Instance.GetSkillScrollIdList();

        int storageSize = PlayerManager.Instance.GetStorageSize();

        if(storageSize < skillScrollIdList.Count) storageSize = skillScrollIdList.Count;

        // Rows are the scroll count divided by four, rounded up, and the scroll area height is 98
        // per row plus the container's vertical offset, e.g. 9 scrolls give 3 rows and, with an
        // offset of -30, a height of 324; no scrolls leave only the offset.
        int rows = Mathf.CeilToInt(skillScrollIdList.Count / 4f);

        float height = (rows * 98) + Mathf.Abs(itemContainerRef.anchoredPosition.y);

        scrollableAreaRef.SetHeight(height);

        // item per row is fixed to 4 so the list doesn't take up too much screen real estate
        CreateInventoryBox(0, 4, skillScrollIdList, 
                           false, 7f, -57f, 98f, 98f, 
                           true, true, OnItemSetUp, -1, canvasRef,InitSkilList, false);

        // The popup is hidden after every rebuild, since the items it could point at have been
        // recreated.
        HideItemInfo();
    }

    /// <summary>
    /// Attaches a SelectableItem to each created item object; its pointer-down callback clears the
    /// scroll's new flag on first touch and toggles the popup.
    /// </summary>
    public void OnItemSetUp(GameObject itemObject, Item itemData)
    {
        Button itemButton = itemObject.GetComponent<Button>();

        SelectableItem itemComponent = itemObject.AddComponent<SelectableItem>();

        // set to be PointerDown because we don't want the info to hide if you're dragging the mouse around
        itemComponent.pointerDownCallback = () => 
        { 
            // handle updating of skill scroll new item indicator stuff here
            if (itemData is SkillScroll)
            {
                SkillScroll thisSkillScroll = itemData as SkillScroll;

                if (thisSkillScroll.GetIsNewItem())
                {
                    // The first press on a new scroll clears its flag, removes the indicator
                    // object if there is one, and saves the scroll data.
                    thisSkillScroll.SetIsNewItem (false);
                    GameObject newItemIndicatorObj = thisSkillScroll.GetNewItemIndicatorObj();

                    // handle destroying the new indicator image if it exists
                    if (newItemIndicatorObj != null) GameObject.Destroy (newItemIndicatorObj);

                    PlayerManager.Instance.SaveSkillScrollDatas();
                }
            }

            // Toggle: pressing a different item, or any item while the popup is hidden, shows it
            // at the mouse position converted to canvas space; pressing the shown item again hides
            // it and clears the selection.
            if(selectedItem != itemComponent || skillInfoBoxComponent.GetIsShowingInfo() == false)
            {
                Vector3 convertedPos = MyCollection.ConvertPosToCanvasPos(GetComponentInParent<Canvas>(), Input.mousePosition);
                ShowItemInfo(convertedPos, itemData);
                selectedItem = itemComponent;
            }     
            else
            {
                HideItemInfo();
                selectedItem = null;
            }
        };
    }
    /// <summary>
    /// Always asks for the layout with buttons; the bound transforms come from the base class and
    /// are read in world space.
    /// </summary>
    public override void ShowItemInfo(Vector3 infoPos, Item selectedItem)
    {       
        skillInfoBoxComponent.ShowItemInfo(infoPos, selectedItem, 
                                                  itemInfoBoxMinPosX.position.x, 
                                                  itemInfoBoxMaxPosY.position.y,
                                                  true);
    }

    public override void HideItemInfo()
    {
        skillInfoBoxComponent.HideItemInfo();
    }
    public override void GenerateInfoBox(Canvas canvas, bool isInfoBoxWithButtons, Action OnChange)
    {
        int sell = 0;

        // Loaded from Resources and parented without keeping world position, so the prefab's local
        // layout holds inside the container.
        GameObject skillInfoBoxGO = Instantiate(Resources.Load("Prefabs/Ui/Repeated/SkillInfoBox")) as GameObject;

        skillInfoBoxGO.transform.SetParent(itemInfoBoxContainerRef, false);

        skillInfoBoxComponent = skillInfoBoxGO.GetComponent<ItemInfoBox>();

        // sell is one local shared by every click of this button; each click overwrites it with
        // the current price before the dialog is built, and the confirm callback uses that value.
        skillInfoBoxComponent.sellButton.onClick.AddListener(() =>
        {                                   
            Item selectItem = skillInfoBoxComponent.GetSelectedItem();


            // Update sell for skill scroll
            TransactionManager.Instance.CheckHaveSelectedItem(selectItem);
            // The price comes from TransactionManager after the scroll is registered as its
            // selected item; ResetItem below runs as soon as the dialog is shown, not after the
            // player answers, so the price is captured here.
            sell = TransactionManager.Instance.GetSellingPrice();

            // get skill info for messages
            Skill.SkillInfo selectedSkillInfo = SkillManager.Instance.GetSkillInfo((selectItem as SkillScroll).GetSkillScrollId());


            isShowingMessageBox2 = true;
            MessageBox.ShowMessageYesNo(canvas, "Prefabs/Ui/Repeated/MessageBoxYesNo",
                                                "Sell Item",
                                                "Do you want to sell <color=yellow>Skill Scroll (" + selectedSkillInfo.GetSkillName() + ")</color> for <color=yellow>" + sell + " gold</color>?",
                                                (_event) => 
                                                {                                                        
                                                    // Confirm: the scroll is removed, its price added to
                                                    // gold, both saves run, and the popup is hidden
                                                    // before the result box; OnChange runs only once
                                                    // that box is closed.
                                                    PlayerManager.Instance.RemoveSkillScroll(selectItem);

                                                    PlayerManager.Instance.AddGold(sell);

                                                    PlayerManager.Instance.SaveForSellingItem();

                                                    PlayerManager.Instance.SaveSkillScrollDatas();

                                                    HideItemInfo();

                                                    MessageBox.ShowMessageOk(canvas, "Prefabs/Ui/Repeated/MessageBoxOk",
                                                                            "Sell Item",
                                                                            "<color=yellow>Skill Scroll (" + selectedSkillInfo.GetSkillName() + ")</color> has been sold.",
                                                                            (_event1) => 
                                                                            {
                                                                                 MessageBox.Close();
                                                                                isShowingMessageBox2 = false;

                                                                                // close up on details when it has been sold
                                                                                if(OnChange != null) OnChange();
                                                                            });
                                                }, 
                                                (_event) => {
                                                    isShowingMessageBox2 = false;
                                                });

            // Reset sell/repair for skill scroll
            TransactionManager.Instance.ResetItem();
        });


        // learn skill
        skillInfoBoxComponent.learnButton.onClick.AddListener(() =>
        {                                   
            Item selectItem = skillInfoBoxComponent.GetSelectedItem();
            uint skillId = (selectItem as SkillScroll).GetSkillScrollId();

            Skill.SkillInfo selectedSkillInfo = SkillManager.Instance.GetSkillInfo(skillId);

            // check if already learnt
            if(PlayerManager.Instance.IsLearnedSkill(skillId))
            {
                isShowingMessageBox2 = true;
                MessageBox.ShowMessageOk(canvas, "Prefabs/Ui/Repeated/MessageBoxOk",
                                                "Learn Skill",
                                                "You have already learned <color=yellow>" + selectedSkillInfo.GetSkillName() + "</color>.",
                                                (_event1) => 
                                                {
                                                     MessageBox.Close();
                                                    isShowingMessageBox2 = false;

                                                    HideItemInfo();
                                                    if(OnChange != null)OnChange();
                                                });
            }
            else
            {
                isShowingMessageBox2 = true;
                string skillString = "<color=yellow>" + selectedSkillInfo.GetSkillName() + 
                                        " (Level " + (selectItem as SkillScroll).GetSkillScrollLevel() + ")</color>";

                // Not enough gold shows only a notice; the popup stays open and nothing changes.
                if(PlayerManager.Instance.GetGold() < DataManager.LEARN_SKILL_COST)
                {
                    MessageBox.ShowMessageOk(canvas, "Prefabs/Ui/Repeated/MessageBoxOk",
                                                "Learn Skill",
                                                "<color=red>Insufficient gold.</color> Learning " + skillString + 
                                                " requires <color=red>" + DataManager.LEARN_SKILL_COST + "</color> gold.",
                                                (_event1) => 
                                                {
                                                    MessageBox.Close();
                                                    isShowingMessageBox2 = false;
                                                });
                }
                else
                {                
                    MessageBox.ShowMessageYesNo(canvas, "Prefabs/Ui/Repeated/MessageBoxYesNo",
                                                        "Learn Skill",
                                                        "Do you want to learn " + skillString + " for <color=yellow>" +
                                                        DataManager.LEARN_SKILL_COST +
                                                        "</color> gold? ",
                                                        (_event) => 
                                                        {                                               
                                                            // Confirm order: gold deducted, scroll removed,
                                                            // skill recorded as learned, player and scroll data
                                                            // saved, achievements notified, popup hidden, then
                                                            // the success box, whose OK runs OnChange.
                                                            PlayerManager.Instance.MinusGold(DataManager.LEARN_SKILL_COST);

                                                            PlayerManager.Instance.RemoveSkillScroll(selectItem);

                                                            // add one more after learning the skill
                                                            PlayerManager.Instance.AddLearnedSkillData(skillId);

                                                            PlayerManager.Instance.SaveForLearningSkill();

                                                            PlayerManager.Instance.SaveSkillScrollDatas();

                                                            // inform the skill learnt
                                                            AchievementManager.Instance.OnLearnedSkillUpdated();

                                                            HideItemInfo();
                                                                                            
                                                            MessageBox.ShowMessageOk(canvas, "Prefabs/Ui/Repeated/MessageBoxOk",
                                                                                    "Learn Skill",
                                                                                    "You have learned <color=yellow>" + selectedSkillInfo.GetSkillName() + "</color>.",
                                                                                    (_event1) => 
                                                                                    {
                                                                                        MessageBox.Close();
                                                                                        isShowingMessageBox2 = false;
                                                                                        // close up on details when it has been learnt
                                                                                        if(OnChange != null)OnChange();
                                                                                    });                                            
                                                        }, 
                                                        (_event) => 
                                                        {
                                                            // Declining leaves gold, scroll and popup as they
                                                            // were.
                                                            isShowingMessageBox2 = false;                                                                
                                                        });
                }
            }
        });
        
    }
}
