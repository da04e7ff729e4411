using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small wrapper so other scripts can swap the icon and switch on its pointer hits.
/// </summary>
public class SkillIcon : MonoBehaviour {
	public Image iconImageRef;

	public void SetIconImage (Sprite iconSprite) {
		iconImageRef.sprite = iconSprite;
	}

	public void EnableIconRaycastTarget () {
		iconImageRef.raycastTarget = true;
	}
}
