using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-battle pop-up with a skill's name, its description for the current level and one warning
/// line, shown while a skill button is held down.
/// </summary>
public class SkillDescriptionBox : MonoBehaviour
{
    public Text nameRef;
    public Text descriptionRef;
    public Text warningRef;

    public void Show(Skill selectedSkill, string warning)
    {
        nameRef.text = selectedSkill.GetInfo().GetSkillName();
        descriptionRef.text = selectedSkill.GetSkillDescription();
        warningRef.text = warning;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
