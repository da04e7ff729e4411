/*
 * Shows one page of a dungeon zone's map, lets the player slide between connected pages, marks
 * which stages are open or done, and on a stage click opens a Yes/No box whose Yes builds the
 * dungeon data and starts the game. SetUp must run first; it stores the menu controller and loads
 * the selected page with no animation. GoToDungeonPage writes the page id into DataManager before
 * it spawns the map, because LevelButton.SetUp and the symbol passes read that selection back.
 * Arrows stay off while a page slides and are turned back on by OnDungeonPageChangeComplete. A
 * separate chain of LeanTween callbacks keeps the current-position button blinking until it is
 * hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;

public class DungeonZone : MonoBehaviour
{
	public Transform mapContainerRef;
	public GameObject mapIndicatorRef;
	public Transform mapStageContainerRef;
	public Transform availableLevelIndicatorContainerRef;
	public GameObject currentPositionIndicatorRef;
	public Button upArrowButtonRef;
	public Button downArrowButtonRef;
	public Button leftArrowButtonRef;
	public Button rightArrowButtonRef;
	public Button currentPositionButtonRef;
	public RectTransform currentPositionButtonBlinkingRef;
	public GameObject zoneTitle1;
	public GameObject zoneTitle2;
	
	/// <summary>
	/// Map shown now; when another page loads it becomes previousDungeonMapObject and is destroyed
	/// once it has slid out.
	/// </summary>
	private GameObject dungeonMapObject;
	/// <summary>
	/// Indicators spawned for the shown page only; created in Awake so GoToDungeonPage can hand
	/// them to the previous list.
	/// </summary>
	private List<GameObject> availableLevelIndicatorObjList;
	/// <summary>
	/// Taken from the DungeonMap component of the current prefab; a button's position in this list
	/// is its level index.
	/// </summary>
	private List<LevelButton> levelButtonList;
	
	/// <summary>
	/// Map sliding out during a transition; RemovePreviousMapObjects destroys it.
	/// </summary>
	private GameObject previousDungeonMapObject;
	private List<GameObject> previousAvailableLevelIndicatorObjList;
	
	private MenuController menuControllerRef;
	private GameDataManager.DungeonPageInfo currentDungeonPageInfo;
	/// <summary>
	/// Guards the blink loop: GoToDungeonPage only starts blinking when this is false, so a second
	/// loop is never chained on top of a running one.
	/// </summary>
	private bool isCurrentPositionButtonBlinking;
	/// <summary>
	/// uniqueIds of the pending delayed calls, kept so Hide can cancel a wait between fades;
	/// running alpha tweens are cancelled through the object instead.
	/// </summary>
	private int blinkingTweenId_1;
	private int blinkingTweenId_2;
	/// <summary>
	/// Stays -1 until SetUp; it is the page GoBackToStartingPage returns to and the page that gets
	/// the marker before any zone is completed.
	/// </summary>
	private int startingDungeonPageId = -1;
	
	/// <summary>
	/// NONE swaps the map at once; the other values slide the old and new maps in that direction.
	/// </summary>
	public enum TransitionDirections 
	{
		NONE,
		UP,
		DOWN,
		LEFT,
		RIGHT
	};
	
	void Awake()
	{
		availableLevelIndicatorObjList = new List<GameObject>();
		previousAvailableLevelIndicatorObjList = new List<GameObject>();
	}
	
	/// <summary>
	/// Zone ids other than 1 or 2 leave both titles as they were.
	/// </summary>
	public void SetUp(MenuController menuControllerRef) {
		
		this.menuControllerRef = menuControllerRef;
		
		startingDungeonPageId = DataManager.Instance.GetSelectedDungeonPageId();
		
		GoToDungeonPage(startingDungeonPageId);
		if(DataManager.Instance.GetSelectedZoneId() == 1)
		{
			zoneTitle1.SetActive(true);
			zoneTitle2.SetActive(false);
		}
		else if(DataManager.Instance.GetSelectedZoneId() == 2)
		{
			zoneTitle1.SetActive(false);
			zoneTitle2.SetActive(true);
		}
	}
	
	/// <summary>
	/// One cycle is a 0.5 s wait, a 1 s fade up to 0.8 alpha, a 0.2 s wait and a 1 s fade to 0, so
	/// it repeats every 2.7 s.
	/// </summary>
	public void ShowCurrentPositionButtonBlinking() {
		isCurrentPositionButtonBlinking = true;
		DelayToFadeInCurrentPositionButtonBlinking();
	}

	void DelayToFadeInCurrentPositionButtonBlinking() {
		blinkingTweenId_1 = LeanTween.delayedCall(0.5f, FadeInCurrentPositionButtonBlinking).uniqueId;
	}
	
	void FadeInCurrentPositionButtonBlinking() {
		if(currentPositionButtonBlinkingRef != null) {
			// Alpha is reset to 0 so every fade in starts from fully transparent.
			MyColor.ApplyImageColorWithAlpha(currentPositionButtonBlinkingRef.GetComponent<Image>(), 0f);
			LeanTween.alpha(currentPositionButtonBlinkingRef, 0.8f, 1f).setOnComplete(DelayToFadeOutCurrentPositionButtonBlinking);
		}
	}
	
	void DelayToFadeOutCurrentPositionButtonBlinking() {
		blinkingTweenId_2 = LeanTween.delayedCall(0.2f, FadeOutCurrentPositionButtonBlinking).uniqueId;
	}
	
	/// <summary>
	/// Its completion calls DelayToFadeInCurrentPositionButtonBlinking again, closing the loop; it
	/// stops only through HideCurrentPositionButtonBlinking or when the reference is null.
	/// </summary>
	void FadeOutCurrentPositionButtonBlinking() {
		if(currentPositionButtonBlinkingRef != null) {
			LeanTween.alpha(currentPositionButtonBlinkingRef, 0f, 1f).setOnComplete(DelayToFadeInCurrentPositionButtonBlinking);
		}
	}
	
	/// <summary>
	/// All three kinds of pending step are cancelled, then alpha is forced to 0 so the highlight
	/// does not freeze half visible.
	/// </summary>
	public void HideCurrentPositionButtonBlinking() {
		isCurrentPositionButtonBlinking = false;
		LeanTween.cancel(currentPositionButtonBlinkingRef.gameObject);
		LeanTween.cancel(blinkingTweenId_1);
		LeanTween.cancel(blinkingTweenId_2);
		MyColor.ApplyImageColorWithAlpha(currentPositionButtonBlinkingRef.GetComponent<Image>(), 0f);
	}
	
	/// <summary>
	/// Also called by the arrow handlers and GoBackToStartingPage; playClickSound is true only for
	/// those clicks.
	/// </summary>
	public void GoToDungeonPage(int dungeonPageId, TransitionDirections transitionDirection = TransitionDirections.NONE, bool playClickSound = false) {
		
		if(playClickSound == true) {
			AudioManagementSystem.Instance.Play_UI_Select();
		}
	
		// Compares only page ids: with last completed page 3, opening page 5 makes the button
		// clickable and blinking, and opening page 3 hides it.
		if(dungeonPageId != PlayerManager.Instance.GetLastCompletedDungeonPageId()) {
			currentPositionButtonRef.interactable = true;
			if(isCurrentPositionButtonBlinking == false) {
				ShowCurrentPositionButtonBlinking();
			}
		} else {
			currentPositionButtonRef.interactable = false;
			HideCurrentPositionButtonBlinking();
		}
		
		// Kept off for the whole transition so no second page change starts mid-slide;
		// OnDungeonPageChangeComplete sets them again.
		upArrowButtonRef.interactable = false;
		downArrowButtonRef.interactable = false;
		leftArrowButtonRef.interactable = false;
		rightArrowButtonRef.interactable = false;
		mapIndicatorRef.SetActive(false);
		
		// Must come before the next line, which reads page info for the selection just stored.
		DataManager.Instance.SetSelectedDungeonPageId(dungeonPageId);
		currentDungeonPageInfo = DataManager.Instance.GetCurrentSelectedDungeonPageInfo();
		
		// Clear preivous map data (for doing off-screen animatoin)
		if(dungeonMapObject != null) {
			// Only the latest previous map is kept; a map still sliding out is removed first, so
			// no older map is left behind.
			RemovePreviousMapObjects();
			previousDungeonMapObject = dungeonMapObject;
		}
		if(availableLevelIndicatorObjList != null) {
			// Indicators move into the previous list and availableLevelIndicatorObjList is
			// cleared, so it holds only the shown page's indicators.
			previousAvailableLevelIndicatorObjList.AddRange(availableLevelIndicatorObjList);
			availableLevelIndicatorObjList.Clear();
		}
		
		// Create a new map
		dungeonMapObject = Instantiate(Resources.Load(currentDungeonPageInfo.GetMapPrefabPath())) as GameObject;
		// worldPositionStays false keeps the prefab's local layout; the map then sits at a fixed
		// offset inside mapContainerRef.
		dungeonMapObject.transform.SetParent(mapContainerRef, false);
		dungeonMapObject.transform.localPosition = new Vector3(-375f, -103f, 00f);
		dungeonMapObject.transform.localScale = Vector3.one;
		levelButtonList = dungeonMapObject.GetComponent<DungeonMap>().levelButtonList;
		// Each button gets level = its index before SetUp, since SetUp uses level to look up its
		// stage info.
		PlayerManager.Instance.LevelButtonList = levelButtonList;
		for(int i = 0, n = levelButtonList.Count; i < n; i++) {
			LevelButton levelButton = levelButtonList[i];
			levelButton.level = i;
			levelButton.SetUp(this);
		}
		
		// Update available & completed stages
		UpdateAvailableLevelSymbols();
		UpdateCompletedLevelSymbols();
		
		// Transition Control
		float mapWidth = 886f;
		float mapHeight = 528f;
		
		Vector3 previousMapFinalPos = Vector3.zero;
		Vector3 newMapInitPos = Vector3.zero;
		float transitionDuration = 0f;
		
		switch(transitionDirection) {
		case TransitionDirections.NONE:
			
			RemovePreviousMapObjects();
			OnDungeonPageChangeComplete();
			
			break;
		// Example: the new map rests at (-375,-103), starts at (-375,425) and moves down, while
		// the old map moves to 528 below where it was.
		case TransitionDirections.UP:
			
			previousMapFinalPos = previousDungeonMapObject.transform.localPosition - new Vector3(0, mapHeight, 0);
			newMapInitPos = dungeonMapObject.transform.localPosition + new Vector3(0, mapHeight, 0);
			transitionDuration = 0.3f;
			
			break;
		case TransitionDirections.DOWN:
			
			previousMapFinalPos = previousDungeonMapObject.transform.localPosition + new Vector3(0, mapHeight, 0);
			newMapInitPos = dungeonMapObject.transform.localPosition - new Vector3(0, mapHeight, 0);
			transitionDuration = 0.3f;
			
			break;
		// LEFT brings the new map in from x = -1261 while the old one moves 886 to the right;
		// RIGHT mirrors this.
		case TransitionDirections.LEFT:
			
			previousMapFinalPos = previousDungeonMapObject.transform.localPosition + new Vector3(mapWidth, 0, 0);
			newMapInitPos = dungeonMapObject.transform.localPosition - new Vector3(mapWidth, 0, 0);
			transitionDuration = 0.4f;
			
			break;
		case TransitionDirections.RIGHT:
			
			previousMapFinalPos = previousDungeonMapObject.transform.localPosition - new Vector3(mapWidth, 0, 0);
			newMapInitPos = dungeonMapObject.transform.localPosition + new Vector3(mapWidth, 0, 0);
			transitionDuration = 0.4f;
			
			break;
		}
		
		if(transitionDirection != TransitionDirections.NONE) {
			
			// Resting spot is saved before the new map is moved off-screen, then tweened back to
			// it.
			Vector3 newMapFinalPos = dungeonMapObject.transform.localPosition;
			dungeonMapObject.transform.localPosition = newMapInitPos;
			
			// Both tweens share one duration; the old map is removed on one completion and arrows
			// return on the other.
			LeanTween.moveLocal(previousDungeonMapObject, previousMapFinalPos, transitionDuration).setOnComplete(RemovePreviousMapObjects);
			LeanTween.moveLocal(dungeonMapObject, newMapFinalPos, transitionDuration).setOnComplete(OnDungeonPageChangeComplete);
		}
	}
	
	/// <summary>
	/// An arrow is enabled only when the page info gives a neighbour id above 0 and PlayerManager
	/// reports that page available in this zone; 0 or negative means no neighbour.
	/// </summary>
	void OnDungeonPageChangeComplete() {
		
		int zoneId = DataManager.Instance.GetSelectedZoneId();
		int dungeonPageId = DataManager.Instance.GetSelectedDungeonPageId();
		
		// Check dungeon page connectivity
		bool isUpArrowInteractable = false;
		bool isDownArrowInteractable = false;
		bool isLeftArrowInteractable = false;
		bool isRightArrowInteractable = false;
		
		int unlockedPageIdForUp = currentDungeonPageInfo.GetUnlockedPageIdForUp();
		if(unlockedPageIdForUp > 0) {
			isUpArrowInteractable = PlayerManager.Instance.IsAvailableDungeonPage(zoneId, unlockedPageIdForUp);
		}
		int unlockedPageIdForDown = currentDungeonPageInfo.GetUnlockedPageIdForDown();
		if(unlockedPageIdForDown > 0) {
			isDownArrowInteractable = PlayerManager.Instance.IsAvailableDungeonPage(zoneId, unlockedPageIdForDown);
		}
		int unlockedPageIdForLeft = currentDungeonPageInfo.GetUnlockedPageIdForLeft();
		if(unlockedPageIdForLeft > 0) {
			isLeftArrowInteractable = PlayerManager.Instance.IsAvailableDungeonPage(zoneId, unlockedPageIdForLeft);
		}
		int unlockedPageIdForRight = currentDungeonPageInfo.GetUnlockedPageIdForRight();
		if(unlockedPageIdForRight > 0) {
			isRightArrowInteractable = PlayerManager.Instance.IsAvailableDungeonPage(zoneId, unlockedPageIdForRight);
		}
		
		upArrowButtonRef.interactable = isUpArrowInteractable;
		downArrowButtonRef.interactable = isDownArrowInteractable;
		leftArrowButtonRef.interactable = isLeftArrowInteractable;
		rightArrowButtonRef.interactable = isRightArrowInteractable;
		mapIndicatorRef.SetActive(true);
		
		// Check is current position indicator available
		bool isCurrentPositionAvailable = false;
		Vector3 targetPos = Vector3.zero;
		if(PlayerManager.Instance.GetLastCompletedZoneId() == -1) {
			if(DataManager.Instance.GetSelectedZoneId() == 1 && DataManager.Instance.GetSelectedDungeonPageId() == startingDungeonPageId && levelButtonList.Count > 0) {
				isCurrentPositionAvailable = true;
				targetPos = levelButtonList[0].transform.position;
			}
		} else {
			if(DataManager.Instance.GetSelectedZoneId() == PlayerManager.Instance.GetLastCompletedZoneId() && 
				DataManager.Instance.GetSelectedDungeonPageId() == PlayerManager.Instance.GetLastCompletedDungeonPageId()) {
				isCurrentPositionAvailable = true;
				int lastCompletedStageId = PlayerManager.Instance.GetLastCompletedStageIndex();
				if(lastCompletedStageId != -1) {
					targetPos = levelButtonList[lastCompletedStageId].transform.position;
				}
			}
		}
		if(isCurrentPositionAvailable == true) {
			currentPositionIndicatorRef.SetActive(true);
			currentPositionIndicatorRef.transform.position = targetPos;
		} else {
			currentPositionIndicatorRef.SetActive(false);
		}
	}
	
	/// <summary>
	/// Called by LevelButton clicks. The selection is stored before the box opens, so it is set
	/// even if the player answers No.
	/// </summary>
	public void OnLevelSelected(GameDataManager.StageInfo selectedStageInfo) {
		
		AudioManagementSystem.Instance.Play_UI_Select();
		
		DataManager.Instance.SetSelectedStageIndex(selectedStageInfo.GetStageIndex());
		PlayerManager.Instance.SetSelectedLevel(selectedStageInfo.GetStageIndex());
		
		PlayerManager.Instance.SetBossLevel(selectedStageInfo.GetIsBossStage());
		
		Dungeon.Mode mode = Dungeon.Mode.Normal;
		string modeStr = string.Empty;
		// Boss takes priority over tutorial; a tutorial stage runs as Training, anything else as
		// Normal.
		if(selectedStageInfo.GetIsBossStage()) {
			mode = Dungeon.Mode.Boss;
			modeStr = "The objective of this stage is to <color=yellow>kill the Boss</color>.";
		} else {
			if(selectedStageInfo.GetIsTutorialMode()) {
				mode = Dungeon.Mode.Training;
			} else {
				mode = Dungeon.Mode.Normal;
			}
			modeStr = "The objective of this stage is to <color=yellow>eliminate all the monsters</color>.";
		}
		
		string artifactInfoStr = string.Empty;
		// The artifact line appears only when the stage has a droppable artifact (id not -1) the
		// player does not yet have broken.
		if(selectedStageInfo.GetDroppableArtifactId() != -1 && PlayerManager.Instance.HaveBrokenArtifact(selectedStageInfo.GetDroppableArtifactId()) == false) {
			artifactInfoStr = "This <color=red>RED</color> stage indicates that monsters may drop an <color=yellow>Artifact</color>.";
		}
		
		MessageBox.ShowMessageYesNo(menuControllerRef.canvasRef, "Prefabs/Ui/Repeated/MessageBoxYesNo",
			"Stage", 
			"Do you want to search <color=yellow>" + selectedStageInfo.GetStageName() + "</color>? " + modeStr + " " + artifactInfoStr, 
			
			(e) => {
				// Yes handler; the trailing null means No only closes the box.
				MessageBox.Close();
				if (PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentStamina() < 0){
					return;
				}
				PlayerManager.Instance.GetCurrentCharacterStatus().MinusStamina(0);
				PlayerManager.Instance.SaveForEnteringDungeon();				
				DataManager.Instance.ResetGoal();
				Dungeon dungeon = new Dungeon(0,0,0,0,mode);

				int totalEnemyAmount = 0;
				// Random.Range with ints excludes the upper bound, so +1 makes the maximum
				// reachable: min 3, max 5 gives 3, 4 or 5.
				int monsterInitialAmount = UnityEngine.Random.Range(selectedStageInfo.GetMonsterInitialAmountMinimum(), selectedStageInfo.GetMonsterInitialAmountMaximum() + 1);
				int monsterTotalAmount = UnityEngine.Random.Range(selectedStageInfo.GetMonsterTotalAmountMinimum(), selectedStageInfo.GetMonsterTotalAmountMaximum() + 1);
				int trapAmount = selectedStageInfo.GetTrapAmount();
				Vector2 monsterDebutPosition = new Vector2();
				
				// Adjust value to make sure game logic is corrected
				if(monsterInitialAmount <= 0) {
					// Worked: a rolled initial 0 becomes 1; initial 8 against total 6 becomes 6.
					// The first branch wins, so with total 0 the initial count stays 1.
					monsterInitialAmount = 1;
				} else if(monsterInitialAmount > monsterTotalAmount) {
					monsterInitialAmount = monsterTotalAmount;
				}
				
				// A boss stage records one boss and ignores the monster rolls and traps; other
				// stages place traps and the initial enemies and record the rolled total.
				if(selectedStageInfo.GetIsBossStage()) {
					totalEnemyAmount = 1;
					dungeon.SetBosses(1);
					DataManager.Instance.SetTotalBosses(totalEnemyAmount);
					dungeon.Init(1, DataManager.Instance.GetSelectedZoneId());
					dungeon.GenerateBossesPos();
				} else {
					totalEnemyAmount = monsterTotalAmount;
					dungeon.SetTrap(trapAmount);
					dungeon.SetEnemies(monsterInitialAmount);
					DataManager.Instance.SetTotalEnemies(totalEnemyAmount);
					dungeon.Init(1, DataManager.Instance.GetSelectedZoneId());
					dungeon.GenerateEnemiesPos(monsterDebutPosition);
				}
				
				// The loadout and dungeon are copied into DataManager before StartGame so they are
				// in place when the game starts.
				DataManager.Instance.SetItemOwnedList(PlayerManager.Instance.GetItemList());
				DataManager.Instance.SetEquippedItemList(PlayerManager.Instance.GetPlayerEquipmentIdList());
				DataManager.Instance.SetSkillList(PlayerManager.Instance.GetEquippedSkillIdList());
				DataManager.Instance.SetCharacterLevel(PlayerManager.Instance.GetCurrentCharacterStatus().GetCharacterLevel());
				DataManager.Instance.SetDungeonData(dungeon, dungeon.GetDifficultyMode(), selectedStageInfo);
				DataManager.Instance.SetSpawnEnemies(true);
				
				menuControllerRef.StartGame();
			},
			
			null
		);
	}
	
	/// <summary>
	/// Spawns a blinking marker on a button; position is set after SetParent so it lands on the
	/// button's world position. BIG rooms get the big highlight, others the small one.
	/// </summary>
	public void ShowAvailableLevelIndicator(LevelButton levelButtonRef) {
	
		GameObject availableLevelIndicatorObj = Instantiate(Resources.Load("Prefabs/Ui/MapSelection/AvailableLevelIndicator")) as GameObject;
		availableLevelIndicatorObj.transform.SetParent(availableLevelIndicatorContainerRef, false);
		availableLevelIndicatorObj.transform.position = levelButtonRef.transform.position;
		
		AvailableLevelIndicator availableLevelIndicator = availableLevelIndicatorObj.GetComponent<AvailableLevelIndicator>();
		availableLevelIndicator.ShowIndicator(true);
		if(GameDataManager.Instance.GetSelectedStageInfo(DataManager.Instance.GetSelectedZoneId(), DataManager.Instance.GetSelectedDungeonPageId(), levelButtonRef.level).GetStageRoomType() == StageData.RoomType.BIG) {
			availableLevelIndicator.bigHighlightRef.SetActive(true);
			availableLevelIndicator.smallHighlightRef.SetActive(false);
		} else {
			availableLevelIndicator.bigHighlightRef.SetActive(false);
			availableLevelIndicator.smallHighlightRef.SetActive(true);
		}
		
		// Tracked so the next page change moves it to the previous list for removal.
		availableLevelIndicatorObjList.Add(availableLevelIndicatorObj);
	}
	
	/// <summary>
	/// Called before a new map is stored, for NONE transitions and when a slide-out ends; with
	/// nothing stored it only clears an empty list.
	/// </summary>
	public void RemovePreviousMapObjects() {
		
		if(previousDungeonMapObject != null) {
			Destroy(previousDungeonMapObject);
		}
		foreach(GameObject go in previousAvailableLevelIndicatorObjList) {
			Destroy(go);
		}
		previousAvailableLevelIndicatorObjList.Clear();
	}
	
	/// <summary>
	/// Affects only the shown page's indicators; previous-page ones are left to
	/// RemovePreviousMapObjects.
	/// </summary>
	public void RemoveAllAvailableLevelIndicators() {
		foreach(GameObject go in availableLevelIndicatorObjList) {
			Destroy(go);
		}
		availableLevelIndicatorObjList.Clear();
	}
	
	public void UpdateAvailableLevelSymbols() {
		
		int zoneId = DataManager.Instance.GetSelectedZoneId();
		int dungeonPageId = DataManager.Instance.GetSelectedDungeonPageId();
		List<PlayerManager.DungeonStageData> availableStageDataList = PlayerManager.Instance.GetAvailableStageDataList();
		
		// A stage counts only if it matches the selected zone and page and its index fits the
		// button list; larger indices are skipped.
		foreach(PlayerManager.DungeonStageData availableStageData in availableStageDataList) {
			if(availableStageData.GetZoneId() == zoneId &&
				availableStageData.GetDungeonPageId() == dungeonPageId &&
				availableStageData.GetStageIndex() < levelButtonList.Count) {
				
				LevelButton levelButton = levelButtonList[availableStageData.GetStageIndex()];
				levelButton.SetMapButtonActive(true);
				
				// Check if it's already in the completed stage list, don't need to give blinking
				if(PlayerManager.Instance.IsCompletedStageAdded(availableStageData) == false) {
						ShowAvailableLevelIndicator(levelButton);
				}
			}
		}
	}
	
	public void UpdateCompletedLevelSymbols() {
		
		int zoneId = DataManager.Instance.GetSelectedZoneId();
		int dungeonPageId = DataManager.Instance.GetSelectedDungeonPageId();
		List<PlayerManager.DungeonStageData> completedStageDataList = PlayerManager.Instance.GetCompletedStageDataList();
		
		// Same filter as the available pass; only the completed symbol is added here.
		foreach(PlayerManager.DungeonStageData completedStageData in completedStageDataList) {
			if(completedStageData.GetZoneId() == zoneId &&
				completedStageData.GetDungeonPageId() == dungeonPageId &&
				completedStageData.GetStageIndex() < levelButtonList.Count) {
				
				LevelButton levelButton = levelButtonList[completedStageData.GetStageIndex()];
				levelButton.ShowCompletedSymbol();
			}
		}
	}
	
	/// <summary>
	/// Each arrow passes the neighbour id from the current page info; the button is only clickable
	/// when that id is above 0 and available.
	/// </summary>
	public void ClickToPageUp() {
		
		GoToDungeonPage(currentDungeonPageInfo.GetUnlockedPageIdForUp(), TransitionDirections.UP, true);
	}
	
	public void ClickToPageDown() {
		
		GoToDungeonPage(currentDungeonPageInfo.GetUnlockedPageIdForDown(), TransitionDirections.DOWN, true);
	}
	
	public void ClickToPageLeft() {
		
		GoToDungeonPage(currentDungeonPageInfo.GetUnlockedPageIdForLeft(), TransitionDirections.LEFT, true);
	}
	
	public void ClickToPageRight() {
		
		GoToDungeonPage(currentDungeonPageInfo.GetUnlockedPageIdForRight(), TransitionDirections.RIGHT, true);
	}
	
	/// <summary>
	/// Returns to the page SetUp loaded, with no slide.
	/// </summary>
	public void GoBackToStartingPage() {
		
		GoToDungeonPage(startingDungeonPageId, TransitionDirections.NONE, true);
	}
}
