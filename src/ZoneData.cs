/*
 * Serialized zone record with an id, a page count and a name.
 */
using UnityEngine;

public class ZoneData : ScriptableObject {
	public int zoneId;

	public int pageAmount;

	public string zoneName = string.Empty;
}
