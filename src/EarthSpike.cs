/*
 * Holds serialized GameObject references in nested arrays, three of three by default.
 */
using UnityEngine;

public class EarthSpike : MonoBehaviour {
	public ObjectArray[] objectReferenceList = new ObjectArray[3];

	[System.Serializable]
	public class ObjectArray{
		public GameObject[] objectList = new GameObject[3];
	}
}
