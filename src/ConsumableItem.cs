/*
 * Item subclass that adds only empty Start and Update methods.
 */
using UnityEngine;

public class ConsumableItem : Item {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
