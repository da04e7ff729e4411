/*
 * Shows one learned skill in the skill page list: its icon, weapon-type sprite, name, level and a
 * new marker. It lets the player pick the skill or upgrade it for gold and skill points. SkillPage
 * must call SetUp right after instantiating the panel, before Start configures the drag component
 * from the stored skill info. The selected state darkens the panel and disables dragging, so a
 * skill already in a slot cannot be dragged from the list again.
 */
using UnityEngine;
using UnityEngine.UI;
using Galretix.Framework.Util;

public class SkillPanel : MonoBehaviour
{
	// UI element reference
	public Transform iconContainerRef;
	public Text nameRef;
	public Text levelRef;
	public Text descriptionCurrentLevelRef;
	public Text descriptionNextLevelRef;
	public Button selectButtonRef;
	public Button upgradeButtonRef;
	public Image selectionRef;
	/// <summary>
	/// Scale applied to the skill icon added in SetUp.
	/// </summary>
	public float iconScale = 1;
	public GameObject iconObjectRef;
	public Image weaponTypeImageRef;

    // New Indicator
    public GameObject newIndicatorRef;

	/// <summary>
	/// Skill page's reference
	/// </summary>
	private SkillPage skillPageRef;

	/// <summary>
	/// Skill info which reference to current panel
	/// </summary>
	private Skill.SkillInfo selectedSkillInfo;

	/// <summary>
	/// Current status of panel
	/// </summary>
	private bool isSelected;

	/// <summary>
	/// Reference to floating icon. Used when dragging happened
	/// </summary>
	private GameObject floatingIcon;

	/// <summary>
	/// Set and cleared by StartMovingFloatingIcon and StopMovingFloatingIcon.
	/// </summary>
	private bool isFloatingIconMovable;
	private DraggableItem draggableItemComponent;

	void Awake()
	{
		isSelected = false;
		// The drag component is still null here, so only the overlay color changes.
		UpdateSelection();

		upgradeButtonRef.interactable = false;

		isFloatingIconMovable = false;
	}

	void Start()
	{
		// Add draggable effect to icon
		draggableItemComponent = selectButtonRef.GetComponent<DraggableItem>();
		// Unlike slot icons, a list icon gets false and no slot parameter, so a drag from the list
		// reports no slot.
		draggableItemComponent.SetUp(selectedSkillInfo.GetSkillId(), skillPageRef.transform, "Prefabs/Ui/Repeated/SkillIcon", selectedSkillInfo.GetIconPath(), false, null);
		UpdateDraggingComponent();
	}

	public void SetUp(SkillPage skillPageRef, Skill.SkillInfo selectedSkillInfo)
	{
		this.skillPageRef = skillPageRef;
		this.selectedSkillInfo = selectedSkillInfo;

		// Add skill icon
		GameObject skillIconObj = Singleton<DataManager>.Instance.GetSkillIcon(selectedSkillInfo.GetIconPath());
		skillIconObj.transform.SetParent(iconContainerRef, false);
		// Icon scaled by iconScale inside the icon container.
		skillIconObj.transform.localScale = Vector3.one * iconScale;

		// Set weapon type image
		weaponTypeImageRef.gameObject.SetActive(true);
		SkillData.SkillWeaponTypes weaponType = selectedSkillInfo.GetSkillWeaponType();
		// Sword, bow and staff get their own sprites; any other weapon type falls back to the
		// generic one.
		switch(weaponType)
		{
			case SkillData.SkillWeaponTypes.SWORD:
				weaponTypeImageRef.sprite = skillPageRef.GetSwordIconSprite();
				break;

			case SkillData.SkillWeaponTypes.BOW:
				weaponTypeImageRef.sprite = skillPageRef.GetBowIconSprite();
				break;

			case SkillData.SkillWeaponTypes.STAFF:
				weaponTypeImageRef.sprite = skillPageRef.GetStaffIconSprite();
				break;

			default:
				weaponTypeImageRef.sprite = skillPageRef.GetGenericIconSprite();
				break;
		}

		UpdateDescription();

		// Refresh panel
		RefreshPanel();

        // Check new indicator
        if(Singleton<PlayerManager>.Instance.IsInsideGainedSkillIdList(selectedSkillInfo.GetSkillId()))
        {
            newIndicatorRef.SetActive(true);
        }
        else
        {
            newIndicatorRef.SetActive(false);
        }
	}

	public void RefreshPanel()
	{
		PlayerManager.LearnedSkillData learnedSkill = Singleton<PlayerManager>.Instance.GetLearnedSkillData(selectedSkillInfo.GetSkillId());
		// The upgrade button needs enough skill points and a level below the maximum; gold is
		// checked only when it is clicked.
		if((Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().GetSkillPoint() >= selectedSkillInfo.GetSkillPoint())
			&& (learnedSkill.GetSkillLevel() < selectedSkillInfo.GetMaxLevel()))
		{
			upgradeButtonRef.interactable = true;
		}
		else
		{
			upgradeButtonRef.interactable = false;
		}
	}

	public void ClickOnSelectButton()
	{
		AudioManagementSystem.Instance.Play_UI_Select();
		skillPageRef.ShowSkillSelection(this);
	}

	public void ClickOnUpgradeButton()
	{
		AudioManagementSystem.Instance.Play_UI_Select();
		PlayerManager.LearnedSkillData _skillData = Singleton<PlayerManager>.Instance.GetLearnedSkillData(selectedSkillInfo.GetSkillId());
		int nextLevel = _skillData.GetSkillLevel() + 1;
		// Example: level 2 to 3 costs (3-1)*500 = 1000 gold.
		int price = (nextLevel - 1) * 500; // For level 0, price is zero.

		// With too few skill points the click only plays the sound.
		if(Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().GetSkillPoint() >= selectedSkillInfo.GetSkillPoint())
		{
			if (Singleton<PlayerManager>.Instance.GetGold() >= price)
			{
				MessageBox.ShowMessageYesNo(skillPageRef.GetCanvas(), "Prefabs/Ui/Repeated/MessageBoxYesNo", "Upgrade skill",
					"Do you want to upgrade <color=yellow>" + selectedSkillInfo.GetSkillName() + "</color> to <color=yellow>Level " + nextLevel + "</color> for <color=yellow>" + price + " gold</color> and <color=yellow> " + selectedSkillInfo.GetSkillPoint() + " </color> Skill Point?",
					(MessageEvent _event) =>
					{
						// The gold is deducted, and the success box shown, only when the level goes up.
						if(_skillData.UpgradeSkillLevel())
						{
							Singleton<PlayerManager>.Instance.MinusGold(price);
							Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().MinusSkillPoint(selectedSkillInfo.GetSkillPoint());
							skillPageRef.UpdateSkillPoint();
							skillPageRef.ShowSkillInformation(selectedSkillInfo);
							UpdateDescription();
							Singleton<PlayerManager>.Instance.SaveForUpgradingSkill();

							// Disable button if skill is level up
							if (_skillData.GetSkillLevel() >= selectedSkillInfo.GetMaxLevel())
							{
								// Reaching the maximum level disables further upgrades right away.
								upgradeButtonRef.interactable = false;
							}

							MessageBox.ShowMessageOk(skillPageRef.GetCanvas(), "Prefabs/Ui/Repeated/MessageBoxOk", "Upgrade skill", "<color=yellow>" + selectedSkillInfo.GetSkillName() + "</color> has been upgraded to <color=yellow>Level " + _skillData.GetSkillLevel() + "</color>.",
								(MessageEvent _event1) =>
								{
									MessageBox.Close();
								});
						}
					},
					null);
			}
			else
			{
				// With too little gold, a message gives the missing price and nothing changes.
				MessageBox.ShowMessageOk(skillPageRef.GetCanvas(), "Prefabs/Ui/Repeated/MessageBoxOk", "", "<color=red>Insufficient gold.</color> Upgrading <color=yellow>" + selectedSkillInfo.GetSkillName() + "</color> to <color=yellow>Level " + nextLevel + "</color> requires <color=red>" + price + "</color> gold.",
					(MessageEvent _event1) =>
					{
						MessageBox.Close();
					});
			}
		}
	}

	public void SetIsSelected(bool isSelected)
	{
		this.isSelected = isSelected;

		// Invoke calls UpdateSelection by name after 0.1 seconds, so renaming that method silently
		// stops the update.
		Invoke("UpdateSelection", 0.1f);
	}

	public void UpdateSelection()
	{
		float alpha;
		if(isSelected)
		{
			// Selected panels get a half-transparent black overlay; unselected panels get a fully
			// clear one.
			alpha = 0.5f;
		}
		else
		{
			alpha = 0;
		}
		selectionRef.color = new Color(0, 0, 0, alpha);
		UpdateDraggingComponent();
	}

	private void UpdateDraggingComponent()
	{
		// Null until Start runs, so earlier calls skip the drag change.
		if(draggableItemComponent != null)
		{
			if(isSelected)
			{
				// An equipped skill cannot be dragged from its list panel.
				draggableItemComponent.DisableDragging();
			}
			else
			{
				draggableItemComponent.EnableDragging();
			}
		}
	}

	public Skill.SkillInfo GetSelectedSkillInfo()
	{
		return selectedSkillInfo;
	}

	public void UpdateDescription()
	{
		PlayerManager.LearnedSkillData learnedSkillData = Singleton<PlayerManager>.Instance.GetLearnedSkillData(selectedSkillInfo.GetSkillId());

		// Skill name
		nameRef.text = selectedSkillInfo.GetSkillName();

		// Level
		levelRef.text = "LV. " + learnedSkillData.GetSkillLevel();
	}

	public void StartMovingFloatingIcon()
	{
		// Only this flag changes; nothing in this class reads it.
		isFloatingIconMovable = true;
	}

	public void StopMovingFloatingIcon()
	{
		isFloatingIconMovable = false;
	}
}
