/*
 * Holds a public, Unity-serialized list of level button references.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonMap : MonoBehaviour {

	public List<LevelButton> levelButtonList;
}
