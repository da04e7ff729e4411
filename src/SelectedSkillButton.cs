/*
 * Shows an icon for a skill chosen on the skill page; clicking it unmarks the matching skill panel
 * and asks the page to remove the skill.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedSkillButton : MonoBehaviour {
    private SkillPage skillPageRef;
    private Skill.SkillInfo selectedSkillInfo;
    private Image imageComponent;


    private void Awake() {
        imageComponent = this.GetComponent<Image>();
    }


    public void SetUp(SkillPage skillPageRef, Skill.SkillInfo selectedSkillInfo) {
        this.skillPageRef = skillPageRef;
        this.selectedSkillInfo = selectedSkillInfo;

        // Relies on Awake having cached the Image first; the icon path is loaded as a Resources
        // path.
        imageComponent.sprite = Resources.Load<Sprite>(selectedSkillInfo.GetIconPath());
    }

    public void ClickToRemove() {
        skillPageRef.GetSkillPanel(selectedSkillInfo).SetIsSelected(false);
        skillPageRef.RemoveSelectedSkillInfo(selectedSkillInfo);
    }
}
