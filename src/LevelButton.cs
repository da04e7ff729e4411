/*
 * One stage button on a dungeon map page. DungeonZone sets level and then calls SetUp, which finds
 * the stage info from the selected zone, page and level, finds child parts by name, routes clicks
 * to DungeonZone.OnLevelSelected and hides the button until marked available.
 */
using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;

public class LevelButton : MonoBehaviour
{
	public int level;
	public Image mapImageRef;
	public Image completedSymbolRef;
	public Text stageNameRef;
	public Button selectButtonRef;
	
	DungeonZone dungeonZoneRef;
	GameDataManager.StageInfo selectedStageInfo;
	
	/// <summary>
	/// Needs children named CompletedSymbol, StageName and SelectButton; Graphic is optional and
	/// the button's own Image is used without it.
	/// </summary>
	public void SetUp(DungeonZone dungeonZoneRef) {
		
		this.dungeonZoneRef = dungeonZoneRef;
		selectedStageInfo = GameDataManager.Instance.GetSelectedStageInfo(DataManager.Instance.GetSelectedZoneId(), DataManager.Instance.GetSelectedDungeonPageId(), level);
		
		if(transform.FindChild("Graphic") == null) {
			mapImageRef = gameObject.GetComponent<Image>();
		} else {
			mapImageRef = transform.FindChild("Graphic").GetComponent<Image>();
		}
		// Stages whose droppable artifact the player already has broken are drawn in dark grey
		// (0.2).
		if(PlayerManager.Instance.HaveBrokenArtifact(selectedStageInfo.GetDroppableArtifactId())) {
			mapImageRef.color = new Color(0.2f, 0.2f, 0.2f);
		}
		completedSymbolRef = transform.FindChild("CompletedSymbol").GetComponent<Image>();
		completedSymbolRef.GetComponent<RectTransform>().SetSize(new Vector2(90f, 90f));
		completedSymbolRef.raycastTarget = false;
		stageNameRef = transform.FindChild("StageName").GetComponent<Text>();
		stageNameRef.text = string.Empty;
		selectButtonRef = transform.FindChild("SelectButton").GetComponent<Button>();
		selectButtonRef.onClick.AddListener(ClickToSelectLevel);
		
		SetMapButtonActive(false);
	}
	
	public void ShowCompletedSymbol() {
		completedSymbolRef.enabled = true;
	}
	
	public void HideCompletedSymbol() {
		completedSymbolRef.enabled = false;
	}
	
	/// <summary>
	/// Deactivates the whole object, so a hidden button takes no clicks.
	/// </summary>
	public void SetMapButtonActive(bool _active) {
		this.gameObject.SetActive(_active);
	}
	
	public void ClickToSelectLevel() {
		
		// Null until SetUp, so clicks before it do nothing.
		if(dungeonZoneRef != null) {
			dungeonZoneRef.OnLevelSelected(selectedStageInfo);
		}
	}
	
	public int GetSelectedLevel() {
		return level;
	}
}
