/*
 * Keeps this GameObject alive across scene loads once its Start runs.
 */
using UnityEngine;

public class DoNotDestroy : MonoBehaviour {

	void Start () {
		DontDestroyOnLoad (this.gameObject);

	}
	
}
