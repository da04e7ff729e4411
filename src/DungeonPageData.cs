using UnityEngine;

/// <summary>
/// One dungeon map page with an unlock rule for each of its four neighbours.
/// </summary>
public class DungeonPageData : ScriptableObject {
	[System.Serializable]
	public class PageUnlockData {
		// Index of stage to be completed, represents by Stage(rowIndex)(colIndex), where colIndex is 0 for 1st stage, 1 for 2nd stage and 2 for boss stage.
		// rowIndex is an integer starts at 0.
		public int stageIndexToComplete = 0;
		// Page id, that gets unlocked.
		public int unlockedPageId = 0;
		// Stage index, that gets unlocked.
		public int unlockedStageIndex = 0;
	}

	public int pageId;

	/// <summary>
	/// Each direction holds its own stage and target page, so a page can open different neighbours
	/// after different stages.
	/// </summary>
	public PageUnlockData unlockDataForUp;

	public PageUnlockData unlockDataForDown;

	public PageUnlockData unlockDataForLeft;

	public PageUnlockData unlockDataForRight;

	public string mapPrefabPath = string.Empty;
}
