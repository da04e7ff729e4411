/*
 * At start, moves this object's Renderer onto the sorting layer named in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeSortingLayer : MonoBehaviour {
	public string selectedLayerName;

	// Use this for initialization
	void Start () {
		this.GetComponent<Renderer>().sortingLayerName = selectedLayerName;
	}

}
