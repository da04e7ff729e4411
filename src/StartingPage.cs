using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Title overlay that slides away on a click and then removes itself.
/// </summary>
public class StartingPage : MonoBehaviour {
	public MenuController menuControllerRef;
	public Button buttonRef;

	public void Start () {
		// Keeps the button off for half a second after the page appears.
		Invoke ("EnableClicking", 0.5f);
	}

	public void EnableClicking () {
		buttonRef.interactable = true;
	}

    public void MoveUp() {
		// Blocks a second click from starting a second tween.
		buttonRef.interactable = false;
		AudioManagementSystem.Instance.Play_UI_Select();
		menuControllerRef.SetIsLoading(true);
        LeanTween.moveLocalY(this.gameObject, 760, 0.6f).setEase(LeanTweenType.easeInCirc).setOnComplete(OnMoveUpComplete);
    }

    public void OnMoveUpComplete(object obj) {
		menuControllerRef.HideDarkLayer();
		menuControllerRef.SetIsLoading(false);
        // Loading is cleared before the page is destroyed, so the menu stays usable.
        Destroy(this.gameObject);
    }
}
