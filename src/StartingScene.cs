using UnityEngine;
using Galretix.Framework.Util;

public class StartingScene : MonoBehaviour {

	 /// <summary>
	 /// Clears any "Managers" object left over from an earlier session before a new start.
	 /// </summary>
	 void Start () {
		GameObject managers = GameObject.Find("Managers");
		if (managers != null) {
			Destroy (managers);
		}
	 }

	public void ClickToNewGame () {
		// A new game wipes every saved PlayerPrefs key, not only progress.
		PlayerPrefs.DeleteAll();
		StartGame ();
	}

	public void ClickToContinueGame () {
		StartGame ();
	}

	private void StartGame () {
		Application.LoadLevel ("Init");
	}
}
