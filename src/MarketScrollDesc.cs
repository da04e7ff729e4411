/*
 * Holds the image and text fields of the scroll description popup; MarketPage_v2 fills them all in
 * one SetInfo call before it activates the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketScrollDesc : MonoBehaviour
{
    [SerializeField]
    private Image skillImage;
    [SerializeField]
    private Text skillName;
    [SerializeField]
    private Text skillLevel;
    [SerializeField]
    private Text skillType;
    [SerializeField]
    private Text skillDesc;
    [SerializeField]
    private Text skillCooldown;

    /// <summary>
    /// Each argument is shown as given; the caller builds the level and cooldown text.
    /// </summary>
    public void SetInfo(Sprite skillImage, string skillName, string skillLevel, string skillType, string skillDesc, string skillCooldown)
    {
        this.skillImage.sprite = skillImage;
        this.skillName.text = skillName;
        this.skillLevel.text = skillLevel;
        this.skillType.text = skillType;
        this.skillDesc.text = skillDesc;
        this.skillCooldown.text = skillCooldown;
    }
}
