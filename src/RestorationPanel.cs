using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Shop row that pays gold to finish an artifact's restore, and shows a timer while one runs.
/// </summary>
public class RestorationPanel : MonoBehaviour {

	public Image displayArtifactRef;
	public Image displayArtifactShadowRef;
	public Image disaplayProgress;
	public Text displayName;
	public Text displayAmount;
	public Text displayPrice;
	public Text displayDiscription;
	public Text displayTimeProgress;
	public Button restoreBtn;
	public Button sellBtn;
	public GameObject newIndicatorRef;
	private GameObject artifactIcon;

	private bool isRestoring;

	private ArtifactGroup.Artifact artifact;
	private ArtifactData.ArtifactInfo artifactInfo;
	public Action<int> restoreComplete;
	private Canvas canvasComponent;

	public void RestoreSetup (Canvas canvas, ArtifactGroup.Artifact artifactData, Action<int> callback) {
		this.canvasComponent = canvas;
		this.artifact = artifactData;

		artifactInfo = ArtifactManager.Instance.GetArtifactData(artifact.GetInfo().GetItemId());

		displayArtifactRef.sprite = Resources.Load<Sprite>(artifactData.GetInfo().GetIconPath());
		displayArtifactShadowRef.sprite = Resources.Load<Sprite>(artifactData.GetInfo().GetIconShadowPath());
		displayName.text = artifactData.GetInfo().GetItemName();
		displayPrice.text = artifactInfo.artifactRestorePrice.ToString();

		displayTimeProgress.transform.parent.gameObject.SetActive(false);
		// The button stays off until enough parts are collected.
		if (artifact.GetCurrentRestoreParts() < artifactInfo.artifactRestoreParts) {
			restoreBtn.interactable = false;	
		}

		// already restored
		if (artifact.GetIsArtifactRestored()) {
			restoreBtn.gameObject.SetActive(false);
		} else {
			restoreBtn.gameObject.SetActive(true);	
		}


		// Adds a new listener on every setup call, so a reused panel opens the box once per
		// listener.
		restoreBtn.onClick.AddListener (() => {ShowMessageBox(canvas);});

		// Resumes a countdown that is still stored for this artifact id.
		if (TimerManager.Instance.CheckIsRestoring (GetArtifactId().ToString ())) {
			StartArtifactRestoration();
		}
		restoreComplete = callback;

		if (PlayerManager.Instance.IsInsideGainedBrokenArtifactIdList (GetArtifactId ())) {
			newIndicatorRef.SetActive (true);
		} else {
			newIndicatorRef.SetActive (false);
		}
	}

	public int GetArtifactId () {
		return artifact.GetInfo().GetItemId();
	}

	public int GetGroupId () {
		return artifact.GetGroupId();	
	}

	public int GetCollectedAmount () {
		return artifact.GetCurrentRestoreParts();	
	}

	public void StartArtifactRestoration() {
		TimerManager.Instance.InitRestorationTimer(System.DateTime.UtcNow, artifact.GetCurrentRestoreTime(), GetArtifactId().ToString(), true);
		restoreBtn.gameObject.SetActive(false);
		displayTimeProgress.transform.parent.gameObject.SetActive(true);
		isRestoring = true;
	}

	public void CompleteArtifactRestoration () {
		if (restoreComplete != null) {
			restoreComplete(GetArtifactId());
		}
		restoreBtn.gameObject.SetActive(false);
		displayTimeProgress.transform.parent.gameObject.SetActive(false);
		TimerManager.Instance.RemoveRestoredArtifact();
		isRestoring = false;
	}

	void Update() {
		if (isRestoring) {
			TimeSpan restoringTime = TimerManager.Instance.GetDistanceToNextRestorationTimeSpan(GetArtifactId().ToString());
			if (restoringTime.TotalSeconds > 0) {
				int restoreTime = ArtifactManager.Instance.GetArtifactData(artifact.GetInfo().GetItemId()).artifactRestoreTime;
				// Example: 30 s left of a 120 s restore gives alpha 0.75.
				float restoreProgress = 1.0f - ((float)restoringTime.TotalSeconds / restoreTime);
				displayTimeProgress.text = MyTime.ConvertMillisecondsToTimeFormat((long)restoringTime.TotalMilliseconds, true, true, false);
				displayArtifactRef.color = new Color(1, 1, 1, restoreProgress);
			} else {
				CompleteArtifactRestoration();
			}
		}
	}

	private void ShowMessageBox (Canvas canvas) {
		ClickToRemoveNewIndicator ();
		if (PlayerManager.Instance.GetGold() >= artifactInfo.artifactRestorePrice) {
			MessageBox.ShowMessageYesNo (canvas,"Prefabs/Ui/Repeated/MessageBoxYesNo","Restore Artifact", "Are you sure you want to restore <color=yellow>" + artifact.GetInfo().GetItemName() + "</color> for <color=yellow>" + artifactInfo.artifactRestorePrice + " gold</color>?",
			(MessageEvent _event) => {
				CompleteArtifactRestoration();
				// Spends only the required parts, so any extra parts stay.
				artifact.SetCurrentRestoreParts(artifact.GetCurrentRestoreParts() - artifactInfo.artifactRestoreParts);
				PlayerManager.Instance.MinusGold(artifactInfo.artifactRestorePrice);
				PlayerManager.Instance.SavePlayerInfo();
				MessageBox.Close();
			}
			, (MessageEvent _event) => {
				MessageBox.Close();
			});
		} else {
			MessageBox.ShowMessageOk(canvas,"Prefabs/Ui/Repeated/MessageBoxOk","Restore Artifact","It will cost <color=red>" + artifactInfo.artifactRestorePrice + " gold</color>" +
			                         " to restore <color=yellow>" + artifact.GetInfo().GetItemName() + "</color>. <color=red>Unfortunately you do not have enough gold.</color>",
			                         (MessageEvent _event) => {
				MessageBox.Close();			
			});
		}
	}

	public void ClickToRemoveNewIndicator () {
		newIndicatorRef.SetActive (false);
		// Opening the restore prompt also clears this artifact's "new" mark and saves that.
		PlayerManager.Instance.RemoveGainedBrokenArtifactId (artifactInfo.artifactId);
		PlayerManager.Instance.SaveGainedBrokenArtifactIds ();
	}
}
