/*
 * Asset storing the nine slot-unlock prices, storage set size and initial set count.
 */
using UnityEngine;

public class GameData : ScriptableObject {
	public int[] unlockingSlotPrices = new int[9];

	public int sizeInStorageSet = 4;

	public int initialStorageSet = 3;
}
