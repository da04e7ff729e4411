using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flash on a skill button when its cooldown ends: shown at full alpha, then faded out once.
/// </summary>
public class SkillReadyIndicator : MonoBehaviour
{
    public Image flashImageRef;
    public float fadeDuration = 0.5f;

    public void Flash()
    {
        gameObject.SetActive(true);
        MyColor.ApplyImageColorWithAlpha(flashImageRef, 1.0f);

        LeanTween.alpha(flashImageRef.rectTransform, 0.0f, fadeDuration).setOnComplete(HideThisObject);
    }

    public void HideThisObject()
    {
        gameObject.SetActive(false);
    }
}
