/*
 * Runs one slot on the in-game skill bar. SetUp fills the icon, background, cooldown and level for
 * one Skill, and wires a SelectableItem's press, release and click callbacks to showing the
 * description box, hiding it and selecting the skill. Two flags, isEnabled and isMeetingCondition,
 * decide whether clicks are acted on, and both are shown through one dark layer. GameUiManager
 * remembers the single highlighted button. UpdateCooldown flashes the ready indicator once each
 * time an active skill leaves cooldown.
 */
using UnityEngine;
using UnityEngine.UI;
using Galretix.Framework.Util;

public class SkillButton : MonoBehaviour {
	
	public Transform iconRef;
	public GameObject cooldownFrameRef;
	public Text cooldownRef;
	public Text levelRef;
	public GameObject activeBackgroundRef;
	public GameObject passiveBackgroundRef;
	public GameObject darkLayerRef;
	public Button upgradeButtonRef;
	public SelectableItem selectableButtonRef;
	public GameObject selectedHighlightRef;
	public SkillReadyIndicator skillReadyIndicatorRef;

    private Skill selectedSkill;
	private uint skillId;
	private bool isEnabled;
	/// <summary>
	/// A disabled button shows the dark layer regardless of this flag; only an enabled button uses
	/// it to show or hide that layer.
	/// </summary>
	private bool isMeetingCondition;
	
	// For dark layer, only show the first warning purposefully
	private string warningMessage1;
	
	// For description box
	private string warningMessage2;
	
	
	/// <summary>
	/// Set once the ready flash has played and cleared whenever the skill is cooling down again, so
	/// each cooldown ends with at most one flash.
	/// </summary>
	private bool hasShownFlashing;
	
	/// <summary>
	/// Cached in Awake for positioning the description box.
	/// </summary>
	private Transform thisTransform;
	
	private SkillDescriptionBox skillDescriptionBoxComponent;

    private void Awake() {
        thisTransform = this.transform;
    }

    public void SetUp(Skill selectedSkill, string iconPath, int cooldown, int level, SkillDescriptionBox descriptionBox) {
		this.selectedSkill = selectedSkill;
		// Every later InputManager call from this button uses this id.
		this.skillId = selectedSkill.GetInfo().GetSkillId();

		//Icon
		GameObject icon = Singleton<DataManager>.Instance.GetSkillIcon(iconPath);
		icon.transform.SetParent(iconRef, false);
		
		
		if (selectedSkill.GetInfo().GetSkillType() == SkillData.SkillTypes.ACTIVE) {
			activeBackgroundRef.SetActive(true);
			passiveBackgroundRef.SetActive(false);
		} else if (selectedSkill.GetInfo().GetSkillType() == SkillData.SkillTypes.PASSIVE) {
			activeBackgroundRef.SetActive(false);
			passiveBackgroundRef.SetActive(true);
			
			float val = (208f / 255f);
			// Passive icons are dimmed to 208/255, about 0.82, on each colour channel.
			icon.GetComponent<SkillIcon>().iconImageRef.color = new Color(val, val, val, 1f);
		}
		
		
		cooldownRef.text = (cooldown == 0) ? string.Empty : cooldown.ToString();
		// For active skills UpdateCooldown replaces this text with the live counter or clears it.
		UpdateCooldown();
		
		//Level 
		levelRef.text = "Lv " + level.ToString();
		
		skillDescriptionBoxComponent = descriptionBox;
		
		HideSelectedHighlight();
		// A newly set-up button starts unhighlighted and without the ready indicator.
		skillReadyIndicatorRef.HideThisObject();
		
		selectableButtonRef.pointerDownCallback = new System.Action(ShowDescriptionBox);
		selectableButtonRef.pointerUpCallback = new System.Action(HideDescriptionBox);
		selectableButtonRef.pointerClickCallback = new System.Action(ClickOnSkillButton);
		
		
		// A fresh button is enabled but not meeting its condition, so clicks are ignored until
		// SetIsMeetingCondition(true) is called.
		isEnabled = true;
		isMeetingCondition = false;
		
		warningMessage1 = string.Empty;
		warningMessage2 = string.Empty;
		
		hasShownFlashing = false;
		
	}

	public void ClickOnSkillButton() {
		if (isEnabled == false) {
			return;
		}
		
		if (isMeetingCondition == false) {
			return;
		}
		
		// Clicking the skill that is already current does nothing.
		if (selectedSkill == GameManager.Instance.GetCurrentSelectedSkill())
			return;

		//Only active skill can be pressed
		if (selectedSkill.GetInfo().GetSkillType() == SkillData.SkillTypes.ACTIVE) {
			// A true result means InputManager deselected the skill instead of selecting it.
			bool hasDeselected = InputManager.Instance.ClickOnSkill(this.skillId);
			
			
			if (hasDeselected == false) {
                if(GameUiManager.Instance.GetSelectedSkillButton() != null) {
                    // Hiding the old button sets GameUiManager's selected button to null, so it
                    // must run before ShowSelectedHighlight registers this one.
                    GameUiManager.Instance.GetSelectedSkillButton().HideSelectedHighlight();
                }
				ShowSelectedHighlight();
			} else {
                HideSelectedHighlight();
            }
		} 
	}
	
	public void ClickOnUpgradeButton() {
		InputManager.Instance.UpgradeSkill(this.skillId);
		
		//If it is the current clicked skill, need to redo the logic
		if (GameUiManager.Instance.GetSelectedSkillId() == skillId) {
            // The return value is not used here, so the highlight is left as it was.
            InputManager.Instance.ClickOnSkill(this.skillId);
        }
			
	}
	
	public void UpdateCooldown() {
		if (selectedSkill.GetInfo().GetSkillType() == SkillData.SkillTypes.ACTIVE) {
		
            if (selectedSkill.IsCoolingDown()) {
                cooldownFrameRef.SetActive(true);
                cooldownRef.text = selectedSkill.GetCurrentCooldownCounter().ToString();
                hasShownFlashing = false;
            } else {
				cooldownRef.text = string.Empty;
				cooldownFrameRef.SetActive(false);
				
				// A disabled button skips the flash and keeps the flag false, so it can still
				// flash on a later update once enabled.
				if (isEnabled == true && hasShownFlashing == false) {
					ShowReadyFlash();
					hasShownFlashing = true;
				}
            }
			
		} else if (selectedSkill.GetInfo().GetSkillType() == SkillData.SkillTypes.PASSIVE) {
			cooldownFrameRef.SetActive(false);
            
		}
		
	}
	
	public void UpdateSkillLevel(Skill selectedSkill) {
		levelRef.text = "Lv " + selectedSkill.GetLevel().ToString();
	}

    public void EnableUpgradeButton() {
        upgradeButtonRef.interactable = true;
    }
	
	public void DisableUpgradeButton() {
		upgradeButtonRef.interactable = false;
	}
	
	public void ShowDescriptionBox() {
		string warning = string.Empty;

		// The dark-layer warning takes precedence; the description-box warning shows only when the
		// first one is empty.
		if (warningMessage1 != string.Empty) {
			warning = warningMessage1;
		} else if (warningMessage2 != string.Empty) {
			warning = warningMessage2;
		}
			
		skillDescriptionBoxComponent.Show(selectedSkill, warning);
		// Offset 68 right and 110 up from this button, in the same local coordinates as this
		// button's position.
		skillDescriptionBoxComponent.transform.localPosition = thisTransform.localPosition + new Vector3(68f, 110f, 0f);
	}
	
	public void HideDescriptionBox() {
		skillDescriptionBoxComponent.Hide();
	}
	
	public void ShowSelectedHighlight() {
        selectedHighlightRef.SetActive(true);
        GameUiManager.Instance.SetSelectedSkillButton(this);
	}
	
	public void HideSelectedHighlight() {
        selectedHighlightRef.SetActive(false);
        // Clears the registered selection even if another button is the one registered.
        GameUiManager.Instance.SetSelectedSkillButton(null);
	}
	
	public void ShowReadyFlash() {
		skillReadyIndicatorRef.Flash();
	}
	
	//For setting enable flag
	public void SetIsEnabled(bool isEnabled) {
	
		this.isEnabled = isEnabled;
		// Disabling always shows the dark layer; enabling hides it even if the condition is unmet,
		// until SetIsMeetingCondition runs again.
		darkLayerRef.SetActive(isEnabled == false);
	}
	
	public bool GetIsEnabled() {
		return isEnabled;
	}
	
	public void SetIsMeetingCondition(bool isMeetingCondition) {
		this.isMeetingCondition = isMeetingCondition;
	
		if (isEnabled == true) {
			darkLayerRef.SetActive(isMeetingCondition == false);
		}
		
	
	}
	
	public bool GetIsMeetingCondition() {
		return isMeetingCondition;
	}
	
	public Skill GetSelectedSkill() {
		return selectedSkill;
	}
	
	//For dark layer, only show the first warning purposefully
	public void SetWarningMessage1(string warningMessage) {
		this.warningMessage1 = warningMessage;
	}
	
	public void SetNoWarningMessage1() {
		this.warningMessage1 = string.Empty;
	}
	
	public string GetWarningMessage1() {
		return this.warningMessage1;
	}
	
	//For description box
	public void SetWarningMessage2(string warningMessage) {
		this.warningMessage2 = warningMessage;
	}
	
	public void SetNoWarningMessage2() {
		this.warningMessage2 = string.Empty;
	}
	
	public string GetWarningMessage2() {
		return this.warningMessage2;
	}
	
}
