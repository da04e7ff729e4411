/*
 * Drives the skill customization screen: it lists the player's learned skills under an active or a
 * passive tab, shows the chosen skill's details, and lets skills be dragged into equipment slots.
 * Awake loads sprites and records layout sizes. Start unlocks slots by character level, restores
 * the equipped skills and builds the active tab. selectedSkillInfoList mirrors the slots by
 * position, with slot ID n at index n-1, and the page passes its changes to PlayerManager.
 * SkillPanel instances call back into this page for selection, sprites and refreshes. Equipping a
 * skill also stops the hand hint that EquipSkillIndicator animates toward the first slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Galretix.Framework.Util;

public class SkillPage : MonoBehaviour
{
	// UI element reference
	public ScrollRect scrollRectRef;
	/// <summary>
	/// Parent of the generated skill panels; RefreshPage resizes its RectTransform to fit them.
	/// </summary>
	public Transform availableSkillListRef;
	/// <summary>
	/// Prefab cloned once per listed skill in RefreshPage.
	/// </summary>
	public GameObject skillPanelRef;
	public Transform selectedSkillListRef;
	public GameObject selectedSkillRef;
    public Text skillPointRef;

	/// <summary>
	/// Start treats list position i as the slot that opens at level i*5, and SwapSlotList and
	/// InitEquippedSkill also index slots by list position.
	/// </summary>
	public List<Slot> slotRefList;

	// Description text
	public Text skillNameRef;
	public Text skillDescriptionRef1;
	public Text skillDescriptionRef2;

	// Tab reference
	public GameObject activeTabUnselectedRef;
	public GameObject activeTabSelectedRef;

	public GameObject passiveTabUnselectedRef;
	public GameObject passiveTabSelectedRef;

	public Transform titleSeparatorRef;
	/// <summary>
	/// A single frame that ShowSkillSelection moves onto whichever panel is chosen.
	/// </summary>
	public GameObject selectionFrameRef;

	public Transform selectionFrameContainerRef;

	public GameObject handIndicator;
	/// <summary>
	/// LeanTween id of the looping hand tween, kept so EquipSkillAndAddToList can cancel it.
	/// </summary>
	private int	  handIndicatorId;

	// Setting variables
	//----------------------------------
	public int maximumSelectedSkills = 5;
	public float itemHeight = 120;
	public float listOffset = 20;

	// Parameter variables
	private List<Skill.SkillInfo> selectedSkillInfoList;
	/// <summary>
	/// Holds only the panels of the current tab and is rebuilt on each RefreshPage.
	/// </summary>
	private List<SkillPanel> skillPanelList;

	private RectTransform availableSkillListTransform;
	/// <summary>
	/// Floor for the list height, taken from the height set in the scene before any resizing.
	/// </summary>
	private float minListHeight;
	/// <summary>
	/// Set when a skill is dropped back onto its own slot, so the RemoveSelectedSkill call that
	/// follows the drag is skipped once.
	/// </summary>
	private bool reequip;

	// Skill Icon Sprite
	private Sprite swordIconSprite;
	private Sprite bowIconSprite;
	private Sprite staffIconSprite;
	private Sprite genericIconSprite;

	// Filter variables
	private SkillData.SkillTypes currentSelectedType;

	// Skill list variables
	private List<Skill.SkillInfo> activeSkillInfoList;
	/// <summary>
	/// Both lists are filled once in Start and reused by RefreshPage on every tab switch.
	/// </summary>
	private List<Skill.SkillInfo> passiveSkillInfoList;

	// Menu controller's reference
	private MenuController menuControllerRef;

	void Awake()
	{
        // Initialize parameter
		selectedSkillInfoList = new List<Skill.SkillInfo>();
		skillPanelList = new List<SkillPanel>();
		availableSkillListTransform = availableSkillListRef.GetComponent<RectTransform>();
		// Read here, before RefreshPage changes the height, so the designed height stays the
		// minimum.
		minListHeight = availableSkillListTransform.GetHeight();

		// Reset description
		skillNameRef.text = string.Empty;
		skillDescriptionRef1.text = string.Empty;
		skillDescriptionRef2.text = string.Empty;

		reequip = false;

		// Skill icon
		swordIconSprite = Resources.Load<Sprite>("Images/WeaponTypes/PM_UI_Skill_Sword_Icon");
		bowIconSprite = Resources.Load<Sprite>("Images/WeaponTypes/PM_UI_Skill_Bow_Icon");
		staffIconSprite = Resources.Load<Sprite>("Images/WeaponTypes/PM_UI_Skill_Staff_Icon");
		genericIconSprite = Resources.Load<Sprite>("Images/WeaponTypes/PM_UI_Skill_Generic_Icon");
		// Hidden until ShowSkillSelection places it on a panel.
		selectionFrameRef.SetActive(false);
	}

	void Start()
	{
        // Check the slot should be locked or not
        int characterLevel = Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().GetCharacterLevel();
        // Integer division: level 12 gives 2, so slots 0, 1 and 2 open and slot 3 reads "LV. 15".
        int numOfPanelsToOpen = characterLevel/5;

        int numOfSlots = slotRefList.Count;
		for(int i=0; i<numOfSlots; i++)
		{
			Slot slot = slotRefList[i];

			if(i <= numOfPanelsToOpen)
			{
				slot.lockRef.SetActive(false);
				slot.slotText.enabled = true;
				// Only unlocked slots are given an equip action; locked slots keep their lock and
				// show the level that opens them.
				slot.equipAction = EquipSkillAndAddToList;
            }
            else
            {
                slot.lockRef.transform.FindChild("Text").GetComponent<Text>().text = "LV. " + (i*5);
            }
		}

		// Initialize player's currently equipped skills
		InitEquippedSkill();

		// Filter the skill list between active and passive
		List<PlayerManager.LearnedSkillData> learnedSkillDataList = Singleton<PlayerManager>.Instance.GetLearnedSkillDataList();
		// Types other than ACTIVE and PASSIVE go into neither list and never appear on the page.
		activeSkillInfoList = new List<Skill.SkillInfo>();
		passiveSkillInfoList = new List<Skill.SkillInfo>();
		foreach(PlayerManager.LearnedSkillData skillData in learnedSkillDataList)
		{
			Skill.SkillInfo skillInfo = Singleton<SkillManager>.Instance.GetSkillInfo(skillData.GetSkillId());
			if(skillInfo.GetSkillType() == SkillData.SkillTypes.ACTIVE)
			{
				activeSkillInfoList.Add(skillInfo);
			}
			else if(skillInfo.GetSkillType() == SkillData.SkillTypes.PASSIVE)
			{
				passiveSkillInfoList.Add(skillInfo);
			}
		}

		// Panels are built only after the equipped list is filled, so RefreshPage can mark
		// equipped skills with Contains; the UpdateSkillPanelSelection calls in InitEquippedSkill
		// run while skillPanelList is still empty.
		ClickToSelectActiveTab();
	}

	public void SetUp(MenuController menuControllerRef)
	{
		this.menuControllerRef = menuControllerRef;
		// The menu controller invokes this callback to start the hand animation.
		this.menuControllerRef.callback = EquipSkillIndicator;

		if(Singleton<DataManager>.Instance.GetShowSkillIndicator())
		{
			// The hand is toggled when the page closes only while the hint flag is on; equipping a
			// skill clears this callback.
			this.menuControllerRef.onClosingPageCallback = new System.Action(ShowEquipSkillIndicator);
		}
	}

	public void InitEquippedSkill()
	{
        // Add null into list for reserving the list
        selectedSkillInfoList = new List<Skill.SkillInfo>();
        // Reserves one null entry per slot, so later code can write by index instead of appending.
        for(int i=0; i<5; i++)
        {
            selectedSkillInfoList.Add(null);
        }

        int slotId = 0;
        List<uint> skillIdList = Singleton<PlayerManager>.Instance.GetEquippedSkillIdList();
        // Iterates a copy, so the loop does not depend on the player's list staying unchanged
        // while skills are equipped.
        uint[] skillIdListLocal = new uint[skillIdList.Count];
        skillIdList.CopyTo(skillIdListLocal);

        foreach(uint skillId in skillIdListLocal)
        {
            // Equip skill
            EquipSkill(slotRefList[slotId].slotID, skillId);

            // Add selected skill in list
            selectedSkillInfoList[slotId] = Singleton<SkillManager>.Instance.GetSkillInfo(skillId);

            // Update skill panel image
            UpdateSkillPanelSelection(skillId);

            // The k-th equipped ID goes to list position k, so its slot and index match; more IDs
            // than slots or than five entries would index past the end.
            slotId++;
        }

		// Show skill point
		UpdateSkillPoint();
	}

	/// <summary>
	/// Equips the skill.
	/// </summary>
	/// <returns><c>true</c>, if skill was equipped, <c>false</c> otherwise.</returns>
	/// <param name="slotId">Slot identifier.</param>
	/// <param name="skillId">Skill identifier.</param>
	private bool EquipSkill(int slotId, uint skillId)
	{
		// Preparing data
		Slot slotRef = GetSlot(slotId);
		// When no info is found, nothing is created and the method returns false.
		Skill.SkillInfo selectedSkillInfo = Singleton<SkillManager>.Instance.GetSkillInfo(skillId);
		GameObject slotObj = slotRef.gameObject;

		// Add skill icon to slot
		if(selectedSkillInfo != null)
		{
			// Add icon to skill slot
			GameObject skillIconObj = Singleton<DataManager>.Instance.GetSkillIcon(selectedSkillInfo.GetIconPath());
			// Parenting with worldPositionStays false keeps the icon's local layout, which is then
			// set explicitly.
			skillIconObj.transform.SetParent(slotObj.transform, false);
			skillIconObj.transform.localPosition = new Vector3(0, 1, 0);
			skillIconObj.transform.localScale = Vector3.one;

			// Enable raycast target of icon
			SkillIcon skillIcon = skillIconObj.GetComponent<SkillIcon>();
			skillIcon.EnableIconRaycastTarget();

			// Check skill is match with weapon or not
			if(!Singleton<PlayerManager>.Instance.IsSkillMatchedWithWeapon(skillId))
			{
				// A skill that does not match the weapon is tinted gray (120 of 255 per channel)
				// and given a warning marker.
				skillIcon.iconImageRef.color = new Color(120f/255, 120f/255, 120f/255);

				GameObject indicatorObj = Instantiate(Resources.Load("Prefabs/Ui/SkillCustomizationPage/SkillWarningIndicator")) as GameObject;
				indicatorObj.transform.SetParent(skillIcon.iconImageRef.transform, false);
			}
            // Add button component
            Button button = skillIconObj.AddComponent<Button>();
            button.targetGraphic = skillIcon.iconImageRef;
            button.onClick.AddListener(()=>{
				// Looks up the panel in the current tab only: a skill from the other tab gets no
				// frame, but its details are still shown.
				SkillPanel skillPanelRef = GetSkillPanel(selectedSkillInfo);
				if(skillPanelRef != null)
				{
					ShowSkillSelection(skillPanelRef);
				}
				else
				{
					HideCurrentSkillSelection();
					ShowSkillInformation(selectedSkillInfo);
				}
            });

			// Add draggable component
			DraggableItem draggableItem = skillIconObj.AddComponent<DraggableItem>();
			// The slot ID travels as the drag parameter and comes back as paramObj to
			// RemoveSelectedSkill when the drag stops.
			draggableItem.SetUp(skillId, transform, "Prefabs/Ui/Repeated/SkillIcon", selectedSkillInfo.GetIconPath(), true, slotId);
			draggableItem.stopDraggingCallback = RemoveSelectedSkill;
			slotRef.SetIsOccupied(true);

			return true;
		}
		return false;
	}

	public Slot GetSlot(int slotId)
	{
		foreach(Slot slot in slotRefList)
		{
			if(slot.slotID == slotId)
			{
				return slot;
			}
		}
		// Returns null when no slot has this ID; callers here dereference the result without
		// checking.
		return null;
	}

	/// <summary>
	/// Runs when a skill is dropped on an unlocked slot. An occupied slot has three cases: the
	/// skill sits in another slot (swap), it sits in this slot (re-equip), or it is not equipped
	/// (the old skill is removed and its icon destroyed). A new icon is then created and the list
	/// entry written.
	/// </summary>
	private void EquipSkillAndAddToList(int slotId, uint skillId)
	{
		// Check slot is occupied or not
		Slot slot = GetSlot(slotId);
		// A return of 0 means the slot's list entry is empty.
		uint skillIdBaseOnSlot = GetSkillIdBaseOnSlot(slotId);
		int index = -1;

		if(slot.GetIsOccupied())
		{
			if(CheckSkillInSlotList(skillId, out index))
			{
				// Check is reequip or not
				if(skillId != skillIdBaseOnSlot)
				{
					// Example: A in slot 1 (index 0) and B in slot 3 (index 2); dropping A on slot
					// 3 gives SwapSlotList(0, 2), so B's icon moves to slot 1 and A is then
					// equipped in slot 3.
					SwapSlotList(index, slotId - 1);
				}
				else // Is re-equip
				{
					// The same skill was dropped on its own slot, so the next drag-stop removal
					// must be ignored.
					reequip = true;
				}
			}
			else
			{
				// Remove equiped skill
				RemoveSelectedSkill(skillIdBaseOnSlot, slotId);

				// Destroy currently equiped skill
				Destroy(slot.GetComponentInChildren<SkillIcon>().gameObject);
			}
		}

		// Cancel indicator animation
		Singleton<DataManager>.Instance.SetShowSkillIndicator(false);
        // Equipping ends the tutorial hint for good: the flag is cleared, the tween is cancelled
        // and the close callback is dropped; the skill is then recorded at index slotId-1.
        LeanTween.cancel(handIndicatorId, true);
		menuControllerRef.onClosingPageCallback = null;

		// Equip skill
		EquipSkill(slotId, skillId);

		// Record it in list
		AddSelectedSkillInfo(slotId - 1, Singleton<SkillManager>.Instance.GetSkillInfo(skillId));
	}

	private uint GetSkillIdBaseOnSlot(int slotId)
	{
		// Slot IDs are 1-based here: slot ID 1 reads index 0.
		Skill.SkillInfo skillInfo = selectedSkillInfoList[slotId-1];

		if(skillInfo != null)
		{
			return skillInfo.GetSkillId();
		}

		return 0;
	}

	private bool CheckSkillInSlotList(uint skillId, out int index)
	{
		// Stays -1 when the skill is not in any slot.
		index = -1;
		for(int i=0; i<selectedSkillInfoList.Count; i++)
		{
			if(selectedSkillInfoList[i] != null && selectedSkillInfoList[i].GetSkillId() == skillId)
			{
				index = i;
				return true;
			}
		}
		return false;
	}

	private void SwapSlotList(int current, int select)
	{
		// Swaps two list entries by index, moves the icon that was in the select slot to the
		// current slot, and applies the same swap in PlayerManager.
		Skill.SkillInfo skillInfo = selectedSkillInfoList[current];
		selectedSkillInfoList[current] = selectedSkillInfoList[select];
		selectedSkillInfoList[select] = skillInfo;

		DraggableItem draggableItem = slotRefList[select].GetComponentInChildren<DraggableItem>();
		// Index plus one converts back to a slot ID, so a later drag from that icon reports its
		// new slot.
		draggableItem.SetParamObj(current + 1);
		draggableItem.transform.SetParent(slotRefList[current].transform, false);

		Singleton<PlayerManager>.Instance.SwapEquippedSkill(current, select);
	}

	public void RemoveSelectedSkill(uint skillId, object paramObj)
	{
		// The drag parameter is the boxed slot ID set in EquipSkill.
		int slotId = (int) paramObj;
		Skill.SkillInfo skillInfo = selectedSkillInfoList[slotId-1];
		if(reequip)
		{
			// Consumes the flag set by a re-equip so that skill stays in its slot.
			reequip = false;
			return;
		}

		// Compare skill id again incase requip skill.
		// It might occur when user already change skill before this function was called.
		if(skillInfo != null && skillInfo.GetSkillId() == skillId)
		{
			// Clears the entry only if it still holds the dragged skill, so a slot that has
			// already taken another skill keeps it.
			RemoveSelectedSkillInfo(slotId-1, skillInfo);

			// Set slot occupied status to false
			Slot slotRef = GetSlot(slotId);
			slotRef.SetIsOccupied(false);
		}
	}

	public void UpdateSkillPanelSelection(uint skillId)
	{
		// Decide state of Skill Panel
		bool isSelected = false;
		// First checks whether the skill is in any slot, then applies that state to the first
		// matching panel of the current tab.
		foreach(Skill.SkillInfo skillInfo in selectedSkillInfoList)
		{
			// Found skill is selected
			if(skillInfo != null && skillInfo.GetSkillId() == skillId)
			{
				isSelected = true;
				break;
			}
		}

		// Change state of Skill Panel
		foreach(SkillPanel skillPanel in skillPanelList)
		{
			if(skillPanel.GetSelectedSkillInfo().GetSkillId() == skillId)
			{
				skillPanel.SetIsSelected(isSelected);
				break;
			}
		}
	}

	public void RefreshPage()
	{
		// The frame may sit under a panel about to be destroyed; moving it back first keeps it
		// from being destroyed with that panel.
		selectionFrameRef.transform.SetParent(selectionFrameContainerRef);

		// Get learned skill from player manager
		List<PlayerManager.LearnedSkillData> learnedSkillDataList = Singleton<PlayerManager>.Instance.GetLearnedSkillDataList();

		// Clear previous skill panels
		foreach(SkillPanel skillPanelRef in skillPanelList)
		{
			Destroy(skillPanelRef.gameObject);
		}
		skillPanelList.Clear();

		// Select filter
		List<Skill.SkillInfo> skillInfoList = new List<Skill.SkillInfo>();

		if(currentSelectedType == SkillData.SkillTypes.ACTIVE)
		{
			// The tab's list is used directly; any other type leaves the empty list, giving no
			// panels.
			skillInfoList = activeSkillInfoList;
		}
		else if(currentSelectedType == SkillData.SkillTypes.PASSIVE)
		{
			skillInfoList = passiveSkillInfoList;
		}

		// Set Available Skill Height
		float currentListHeight = itemHeight*skillInfoList.Count + listOffset*2 - 10;
		if(currentListHeight < minListHeight)
		{
			currentListHeight = minListHeight;
		}
		availableSkillListTransform.SetHeight(currentListHeight);

		// Calculate item y position
		float offsetFromTop = currentListHeight * 0.5f - 50 - listOffset;

		// Generate skill panel
		int itemCount = 0;
		foreach(Skill.SkillInfo skillInfo in skillInfoList)
		{
			// Add skill panel
			GameObject skillPanelObj = Instantiate(skillPanelRef) as GameObject;
			skillPanelObj.transform.SetParent(availableSkillListRef, false);
			skillPanelObj.transform.localScale = Vector3.one;
			skillPanelObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, offsetFromTop - itemCount * itemHeight, 0);

			SkillPanel skillPanel = skillPanelObj.GetComponent<SkillPanel>();
			skillPanel.SetUp(this, skillInfo);

			// Mark skill as selected skill
			if(selectedSkillInfoList.Contains(skillInfo))
			{
				skillPanel.SetIsSelected(true);
			}

			// Add in list for future reference
			skillPanelList.Add(skillPanel);
			itemCount++;
		}

		// A value of 1 scrolls the list back to the top.
		scrollRectRef.verticalNormalizedPosition = 1;

		// Show selected skill by default
		if(skillPanelList.Count > 0)
		{
			// Selecting the first panel also shows its details and clears its new marker.
			ShowSkillSelection(skillPanelList[0]);
		}
		else
		{
			HideCurrentSkillSelection();
		}
	}

	public void AddSelectedSkillInfo(int slot, Skill.SkillInfo selectedSkillInfo)
	{
		// Overwrites the entry at a 0-based index and records the equip in PlayerManager before
		// refreshing the panel state.
		selectedSkillInfoList[slot] = selectedSkillInfo;
		Singleton<PlayerManager>.Instance.AddEquippedSkill(slot, selectedSkillInfo.GetSkillId());

		// Save hand indicator status to local
		Singleton<PlayerManager>.Instance.SaveHandIndicatorGuide();

		UpdateSkillPanelSelection(selectedSkillInfo.GetSkillId());
	}

	public void AddSelectedSkillInfo(Skill.SkillInfo selectedSkillInfo)
	{
		// Appends only while the count is below the maximum; with the five reserved entries from
		// InitEquippedSkill the count is already five.
		if(selectedSkillInfoList.Count < maximumSelectedSkills)
		{
			selectedSkillInfoList.Add(selectedSkillInfo);
			Singleton<PlayerManager>.Instance.AddEquippedSkill(selectedSkillInfo.GetSkillId());

            UpdateSkillPanelSelection(selectedSkillInfo.GetSkillId());
		}
    }
    
	public void RemoveSelectedSkillInfo(int slot, Skill.SkillInfo selectedSkillInfo)
	{
		// Nulls the entry rather than removing it, so later slots keep their indexes.
		selectedSkillInfoList[slot] = null;
		Singleton<PlayerManager>.Instance.RemoveEquippedSkill(slot);

		UpdateSkillPanelSelection(selectedSkillInfo.GetSkillId());
	}

	public void RemoveSelectedSkillInfo(Skill.SkillInfo selectedSkillInfo)
	{
		// Remove shifts later entries down, unlike the indexed overload.
		selectedSkillInfoList.Remove(selectedSkillInfo);
		Singleton<PlayerManager>.Instance.RemoveEquippedSkill(selectedSkillInfo.GetSkillId());

        UpdateSkillPanelSelection(selectedSkillInfo.GetSkillId());
	}

	public SkillPanel GetSkillPanel(Skill.SkillInfo selectedSkillInfo)
	{
		foreach(SkillPanel skillPanel in skillPanelList)
		{
			// Matches by reference against each panel's skill info.
			if(skillPanel.GetSelectedSkillInfo() == selectedSkillInfo)
			{
				return skillPanel;
			}
		}
		return null;
	}

	public int GetNumberOfSelectedSkills()
	{
		// Counts all entries, reserved null entries included.
		return selectedSkillInfoList.Count;
	}

	public bool IsAbleToAddSkill()
	{
		if(GetNumberOfSelectedSkills() < maximumSelectedSkills)
		{
			return true;
		}
		return false;
	}

	public void UpdateSkillPoint()
	{
		// Refreshes the skill point label, then lets each panel recheck whether its upgrade button
		// should be enabled.
		skillPointRef.text = Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().GetSkillPoint().ToString();
		foreach(SkillPanel skillPanel in skillPanelList)
		{
			skillPanel.RefreshPanel();
		}
	}

	public void ShowSkillSelection(SkillPanel selectedSkillPanel)
	{
		selectionFrameRef.SetActive(true);
		// Parenting with worldPositionStays false makes the local offset and scale below relative
		// to the chosen panel.
		selectionFrameRef.transform.SetParent(selectedSkillPanel.transform, false);
		selectionFrameRef.transform.localPosition = new Vector3(0, 3, 0);
		selectionFrameRef.transform.localScale = Vector3.one;

		// The hand hint starts from the frame's position on the selected panel, so the tween runs
		// from that skill to the slot.
		handIndicator.transform.position = selectionFrameRef.transform.position;

		Skill.SkillInfo skillInfo = selectedSkillPanel.GetSelectedSkillInfo();
		ShowSkillInformation(skillInfo);
		selectionFrameRef.GetComponent<Image>().enabled = true;

        // Reset new indicator
        uint skillId = skillInfo.GetSkillId();
        // Viewing a newly gained skill clears its new marker and saves the updated list.
        if(Singleton<PlayerManager>.Instance.IsInsideGainedSkillIdList(skillId))
        {
            selectedSkillPanel.newIndicatorRef.SetActive(false);
            Singleton<PlayerManager>.Instance.RemoveGainedSkillId(skillId);
            Singleton<PlayerManager>.Instance.SaveGainedSkillIds();
        }
	}

	public void HideCurrentSkillSelection()
	{
		selectionFrameRef.SetActive(false);
	}

	public void ShowSkillInformation(Skill.SkillInfo selectedSkillInfo)
	{
		skillNameRef.text = selectedSkillInfo.GetSkillName();

		PlayerManager.LearnedSkillData learnedSkillData = Singleton<PlayerManager>.Instance.GetLearnedSkillData(selectedSkillInfo.GetSkillId());
		// Any type other than ACTIVE is labelled PASSIVE.
		string skillTypeText = "Behavior: <color=#ffffff>" + ((selectedSkillInfo.GetSkillType() == SkillData.SkillTypes.ACTIVE) ? "ACTIVE" : "PASSIVE") + "</color>\n";

		// The first text shows the current level; only active skills add cooldown and casting
		// range lines.
		int currentLevel = learnedSkillData.GetSkillLevel();
		string currentLevelDescription = selectedSkillInfo.GetDescription(currentLevel);
		SkillData.UpgradeableSkillData currentUpgradeableSkillData = selectedSkillInfo.GetUpgradeableData(currentLevel);
		string cooldownDescription = string.Empty;
		string castingRangeDescription = string.Empty;
		if(selectedSkillInfo.GetSkillType() == SkillData.SkillTypes.ACTIVE)
		{
			cooldownDescription = "\nCooldown Time: <color=#ffffff>" + currentUpgradeableSkillData.cooldown + "</color>";
			castingRangeDescription = "\nCasting Range: <color=#ffffff>" + currentUpgradeableSkillData.castingRange + "</color>";
		}
		skillDescriptionRef1.text = skillTypeText + currentLevelDescription + cooldownDescription + castingRangeDescription;

		int nextLevel = learnedSkillData.GetSkillLevel()+1;
		// Example: at level 2 of 3 the second text shows level 3; at level 3 it shows MAX LEVEL.
		if(learnedSkillData.GetSkillLevel() < selectedSkillInfo.GetMaxLevel())
		{
			string nextLevelDescription = selectedSkillInfo.GetDescription(nextLevel);
			SkillData.UpgradeableSkillData nextUpgradeableSkillData = selectedSkillInfo.GetUpgradeableData(nextLevel);
			string cooldownDescription1 = string.Empty;
			string castingRangeDescription1 = string.Empty;
			if(selectedSkillInfo.GetSkillType() == SkillData.SkillTypes.ACTIVE)
			{
				cooldownDescription1 = "\nCooldown Time: <color=#ffffff>" + nextUpgradeableSkillData.cooldown + "</color>";
				castingRangeDescription1 = "\nCasting Range: <color=#ffffff>" + nextUpgradeableSkillData.castingRange + "</color>";
			}
			skillDescriptionRef2.text = skillTypeText + nextLevelDescription + cooldownDescription1 + castingRangeDescription1;
		}
		else
		{
			skillDescriptionRef2.text = "\n<size=24>MAX LEVEL</size>";
		}
	}

	public void ShowDraggingSkill(uint itemId)
	{
		// Highlights the dragged skill's panel when it is in the current tab; otherwise the
		// selection is left unchanged.
		SkillPanel skillPanelRef = GetSkillPanel(Singleton<SkillManager>.Instance.GetSkillInfo(itemId));
		if(skillPanelRef != null)
		{
			ShowSkillSelection(skillPanelRef);
		}
	}

    public Canvas GetCanvas()
    {
        // The canvas that SkillPanel uses to host its message boxes.
        return menuControllerRef.canvasRef;
    }

	public void ClickToSelectActiveTab()
	{
		activeTabUnselectedRef.SetActive(false);
		activeTabSelectedRef.SetActive(true);

		passiveTabUnselectedRef.SetActive(true);
		passiveTabSelectedRef.SetActive(false);

		// The separator is mirrored on x for the passive tab and restored here.
		titleSeparatorRef.localScale = new Vector3(1, 1, 1);
		currentSelectedType = SkillData.SkillTypes.ACTIVE;
		RefreshPage();
	}

	public void ClickToSelectPassiveTab()
	{
		activeTabUnselectedRef.SetActive(true);
		activeTabSelectedRef.SetActive(false);

		passiveTabUnselectedRef.SetActive(false);
		passiveTabSelectedRef.SetActive(true);

		titleSeparatorRef.localScale = new Vector3(-1, 1, 1);
		currentSelectedType = SkillData.SkillTypes.PASSIVE;
		RefreshPage();
	}

	// Skill Icon Sprite
	public Sprite GetSwordIconSprite()
	{
		// Sprites loaded in Awake and read by each SkillPanel to show its weapon type.
		return swordIconSprite;
	}

	public Sprite GetBowIconSprite()
	{
		return bowIconSprite;
	}

	public Sprite GetStaffIconSprite()
	{
		return staffIconSprite;
	}

	public Sprite GetGenericIconSprite()
	{
		return genericIconSprite;
	}

	public void EquipSkillIndicator()
	{
		if(Singleton<DataManager>.Instance.GetShowSkillIndicator())
		{
			// Moves the hand from its set position to the first slot over 1.5 seconds and restarts
			// it each cycle; the uniqueId is kept for cancelling.
			handIndicatorId =
                LeanTween.move(handIndicator, (Vector2)slotRefList[0].transform.position, 1.5f).setOnStart(ShowEquipSkillIndicator).setOnComplete(ShowEquipSkillIndicator).setLoopClamp().uniqueId;
                // ShowEquipSkillIndicator is a hack to jump tween from target to start.
		}
	}

	private void ShowEquipSkillIndicator()
	{
		// Each call flips visibility, so paired calls show and hide the hand.
		handIndicator.SetActive(!handIndicator.activeSelf);
	}
}
