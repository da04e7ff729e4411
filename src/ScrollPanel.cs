/*
 * Shows one skill's icon and name as an entry in the scroll page's list. SetUp must run before any
 * click, because the click handlers and SetIsSelected call back into the stored page and skill
 * info. Selecting the panel makes the page deselect the previous one, then fills the page's
 * description with the skill's requirements and text.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Galretix.Framework.Util;

public class ScrollPanel : MonoBehaviour {
    
    public Transform iconContainerRef;
    public Text titleRef;
    public GameObject selectionRef;

    private ScrollPage scrollPageRef;
    private Skill.SkillInfo selectedSkillInfo;
    private bool isSelected;
    
    private void Awake() {
        isSelected = false;
        // Starts with the selection marker hidden.
        UpdateSelection();
    }
    
    public void SetUp(ScrollPage scrollPageRef, Skill.SkillInfo selectedSkillInfo) {
        this.scrollPageRef = scrollPageRef;
        this.selectedSkillInfo = selectedSkillInfo;
        //Icon
        GameObject icon = Singleton<DataManager>.Instance.GetSkillIcon(selectedSkillInfo.GetIconPath());
        // Passing false keeps the icon's local layout rather than its world position.
        icon.transform.SetParent(iconContainerRef, false);
        
        titleRef.text = selectedSkillInfo.GetSkillName();
    }

    public void ClickOnSelectButton() {
        AudioManagementSystem.Instance.Play_UI_Select ();
        // SetSelectedScrollPanel calls SetIsSelected(true) on this panel, which writes this
        // skill's description into the page.
        scrollPageRef.SetSelectedScrollPanel(this);
        scrollPageRef.SetSelectedSkillId(selectedSkillInfo.GetSkillId());
    }

    public void ClickOnLearnButton() {
        AudioManagementSystem.Instance.Play_UI_Select ();
        scrollPageRef.LearnSkill(selectedSkillInfo.GetSkillId());
        // Only the selected panel's skill id is cleared, so a later rebuild does not try to select
        // a skill that is no longer listed.
        if (scrollPageRef.GetSelectedScrollPanel()==this) {
            scrollPageRef.SetSelectedScrollPanel(null);
            scrollPageRef.SetNoSelectedSkillId();
        }
        Destroy (gameObject);
    }
    
    public void SetIsSelected(bool isSelected) {
        this.isSelected = isSelected;
        
        UpdateSelection();
        if (isSelected) {
            //General Description
            List<SkillData.SkillRequirement> skillRequirementList = selectedSkillInfo.GetSkillRequirementList();
            string requirementSkill = string.Empty;

            if (skillRequirementList.Count>0) {
                // For example, one requirement gives "Requirement:" followed by a line such as
                // "Name (Lv 3)", with the name looked up by id through SkillManager.
                requirementSkill += "\n\nRequirement:";

                foreach (SkillData.SkillRequirement skillRequirement in skillRequirementList) {
                    requirementSkill += ("\n" + Singleton<SkillManager>.Instance.GetSkillInfo(skillRequirement.skillId).GetSkillName() + 
                        " (Lv " + skillRequirement.skillLevel + ")");
                }
            }


            // With no requirements the description text starts with two line breaks before the
            // skill's description for argument 1.
            scrollPageRef.UpdateDescription("- " + selectedSkillInfo.GetSkillName() + " -", requirementSkill + "\n\n" + selectedSkillInfo.GetDescription(1));

        }
    }
    
    public void UpdateSelection() {
        selectionRef.SetActive(isSelected);
    }
    
    public Skill.SkillInfo GetSelectedSkillInfo() {
        return this.selectedSkillInfo;
    }
}
