using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Full-screen highlight for a restored artifact that any key press dismisses.
/// </summary>
public class HighLightItem : MonoBehaviour {
	public GameObject[] partialEffect;
	public Image highLightObj;
	public GameObject background;
	private bool isShowing;
	private int id;
	public Action callbackAction = null;

	void Awake () {
		isShowing = false;
		ShowAll (false);
	}


	public void Init (Sprite sprite, int id) {
		this.id = id;
		highLightObj.sprite = sprite;
		isShowing = true;
		ShowAll (true);
		callbackAction = null;
	}

	void Update () {

		if (Input.anyKeyDown && isShowing) {
			ShowAll (false);
			isShowing = false;
			// The artifact is marked restored when the highlight closes, before the callback runs.
			PlayerManager.Instance.RestoreSelectedArtifact(id);
			
		if (callbackAction != null) {
			callbackAction();	
		}
			
		}
	}

	public void ShowAll (bool show) {
		for (int i = 0; i < partialEffect.Length; ++i) {
			 partialEffect[i].SetActive(show);
		}
		highLightObj.gameObject.SetActive (show);
		background.SetActive (show);
	}

	public void SetCallback (Action trigger) {
		callbackAction = trigger;		
	}

	public bool GetIsShowing () {
		return isShowing;
	}

}
