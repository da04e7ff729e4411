/*
 * Builds the treasure room screen from two columns: restoration panels for unrestored artifacts
 * and trophy panels, one per artifact group. SetUp must run first, because it stores the menu
 * controller and builds the trophy list before the restore list. When a restoration panel reports
 * an id, that panel is removed and the id is queued. SetupPopoutTrophy then shows a popup for the
 * front id, and its callback ShowRestoredTrophy lights that trophy, recounts and saves progress,
 * and may announce a new dungeon zone or fade out to unlock story content.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Galretix.Framework.Util;

public class TreasureRoomPage : MonoBehaviour
{
	public Transform availableRestoreListRef;
	public Transform trophyGroupListRef;
	public Transform restoreScrollAreaRef;
	public Transform trophyScrollAreaRef;
	public HighLightItem restoreComplete;

	public GameObject restorePanelRef;
	public GameObject[] trophyPanelRef;

	MenuController menuController;
	RectTransform availableScrollAreaTransformRestore;
	RectTransform availableScrollAreaTransformTrophy;
	RectTransform screenfadeRef;
	List<RestorationPanel> restorePanelComponent;
	List<TrophiesPanel> trophyPanelComponent;
	/// <summary>
	/// Queue of ids restored on this page that still await their popup and glow; index 0 is handled
	/// first.
	/// </summary>
	List<int> restoredItemId = new List<int>();
	/// <summary>
	/// Set once a queued trophy has been lit; only then does CheckForUnlockingStoryScenes act.
	/// </summary>
	bool currentRestoredArtifact;
	/// <summary>
	/// Sum of restored ids over all trophy panels, recomputed by DisplayRestoredGroupTrophy and
	/// passed to the story unlock check.
	/// </summary>
	int totalRestoredArtifact;

	public float timeDelayToShowTrophy = 0.2f;

	public void SetUp( MenuController menuControllerRef )
	{
		menuController = menuControllerRef;
		InitTrophylist();
		// The trophy list must exist before DisplayRestoredGroupTrophy walks it.
		InitRestorelist();
		DisplayRestoredGroupTrophy();
	}

	#region Setup lists
	public void InitRestorelist()
	{
		availableScrollAreaTransformRestore = restoreScrollAreaRef.GetComponent<RectTransform>();

		restorePanelComponent = new List<RestorationPanel>();

		List<ArtifactGroup.Artifact> sortList = PlayerManager.Instance.BrokenArtifactList;
		// Sorts PlayerManager's own list in place, with the most restored parts first.
		sortList.Sort( SortList );
		int count = sortList.Count;
		for( int i = 0; i < count; i++ )
		{
			if( !sortList[i].GetIsArtifactRestored() )
			{
				GameObject obj = Instantiate(restorePanelRef) as GameObject;
				obj.transform.SetParent(restoreScrollAreaRef, false);
				RestorationPanel rest = obj.GetComponent<RestorationPanel>();
				// TriggerCallBack lets the panel report its artifact id once restoration is done.
				rest.RestoreSetup( menuController.canvasRef, sortList[i], TriggerCallBack );
				restorePanelComponent.Add( rest );
			}
		}

		RefreshRestoredList();
	}

	public void InitTrophylist()
	{
		trophyPanelComponent = new List<TrophiesPanel>();

		availableScrollAreaTransformTrophy = trophyScrollAreaRef.GetComponent<RectTransform>();

		List<ArtifactGroup> groupList = ArtifactManager.Instance.GetArtifactGroupList();

		int count = groupList.Count;
		RectTransform trophyPanelRectArea = new RectTransform();

		for( int i = 0; i < count; i++ )
		{
			GameObject obj;

			// The first two groups use the first prefab and every later group uses the second.
			if(i < 2)
				obj = Instantiate(trophyPanelRef[0]) as GameObject;
			else
				obj = Instantiate(trophyPanelRef[1]) as GameObject;

			trophyPanelRectArea = obj.GetComponent<RectTransform>();

			// Centres the column on the scroll area: with 3 groups of height 100, offset is 100
			// and the panels sit at 100, 0 and -100.
			float offset = trophyPanelRectArea.GetHeight() *.5f *(count-1);

			trophyPanelRectArea.SetParent(trophyScrollAreaRef, false);
			trophyPanelRectArea.anchoredPosition = new Vector3(0, offset + -i * trophyPanelRectArea.GetHeight() );

			TrophiesPanel trophyPanelComponent = obj.GetComponent<TrophiesPanel>();
			trophyPanelComponent.TrophiesSetup( groupList[i] );

			this.trophyPanelComponent.Add( trophyPanelComponent );
		}

		// Content height is the group count times the last panel's height.
		availableScrollAreaTransformTrophy.SetHeight( trophyPanelRectArea.GetHeight() * count );
		availableScrollAreaTransformTrophy.transform.localPosition = new Vector3(0, availableScrollAreaTransformTrophy.rect.yMin);
	}
	#endregion
	#region Setup trophy display and funciton

	private void ShowRestoredTrophy()
	{
		for( int i = 0; i < trophyPanelComponent.Count; i++ )
		{
			// Stops once the queue is empty.
			if( restoredItemId.Count == 0 ) break;

			// Looks for the panel whose group contains the front queued id; a null result means
			// another group holds it.
			GameObject artifactInGroup = trophyPanelComponent[i].GetArtifactObject( restoredItemId[0] );

			if( artifactInGroup != null )
			{
				trophyPanelComponent[i].ShowGlowingTrophy(restoredItemId[0]);
				restoredItemId.RemoveAt(0);
				currentRestoredArtifact = true;
				break;
			}
		}
		// Refreshes the counts and saves, then chains the popup for the next queued id, if any.
		DisplayRestoredGroupTrophy();
		SetupPopoutTrophy();

	}

	void SetupPopoutTrophy()
	{
		if( restoredItemId.Count == 0 )
			return;

		// While a popup is showing, nothing is done; its callback ShowRestoredTrophy calls this
		// again later.
		if(!restoreComplete.GetIsShowing())
		{
			for( int i = 0; i < trophyPanelComponent.Count; i++ )
			{
				TrophiesPanel.trophy trophy = trophyPanelComponent[i].GetTrophyData(restoredItemId[0]);

				if( trophy != null )
				{
					restoreComplete.Init( trophy.artifact.sprite, trophy.GetArtifactId() );
					restoreComplete.SetCallback( ShowRestoredTrophy );

					// Scrolls the trophy column to the owning panel, i panel heights (using the
					// first panel's height) above -540.
					availableScrollAreaTransformTrophy.anchoredPosition = new Vector2(0, -540 + trophyPanelComponent[0].gameObject.GetComponent<RectTransform>().GetHeight() * i);

					break;
				}
			}
		}
	}

	public void DisplayRestoredGroupTrophy()
	{
		// Reset before summing so that repeated calls don't double-count.
		totalRestoredArtifact = 0;
		for( int i = 0; i < trophyPanelComponent.Count; i++ )
		{
			trophyPanelComponent[i].ShowRestoredTrophy();
			totalRestoredArtifact += trophyPanelComponent[i].GetRestoredArtifactList().Count;

		}

		PlayerManager.Instance.CheckGroupCollectionCompelte();
		PlayerManager.Instance.SaveBrokenArtifactDatas();
		RefreshRestoredList();

		AchievementManager.Instance.OnArtifactSetUpdated();

		var zoneDict = GameDataManager.Instance.GetZoneInfoDictionary();
		// -1 means no zone was newly unlocked; otherwise the zone name is read at zoneIndex + 1.
		int zoneIndex = PlayerManager.Instance.UpdateUnlockedDungeonZoneStatusList();

		if(zoneIndex != -1)
		{
			string title = "New Dungeon";
			string content = string.Format("You have unlocked new dungeon zone (<color=yellow>{0}</color>) in the Dungeon.",zoneDict[zoneIndex + 1].GetZoneName());

			// The story check is deferred until the player dismisses the message box.
			MessageBox.ShowMessageOk(menuController.canvasRef, "Prefabs/Ui/Repeated/MessageBoxOk", title, content, CheckForUnlockingStoryScenes );
		}
		else
		{
			CheckForUnlockingStoryScenes();
		}
	}

	void CheckForUnlockingStoryScenes( MessageEvent _event = null )
	{
		if(currentRestoredArtifact)
		{
			int whichScene = 0;

			// On success, whichScene holds the value that the fade passes on to UnlockStoryScenes.
			if(PlayerManager.Instance.UnlockStoryScene( totalRestoredArtifact, out whichScene ))
			{
				menuController.ShowDarkLayer( MenuController.DarkLayerTypes.LAYER_3 );
				//setup screenfade
				screenfadeRef = menuController.darkLayerContainerRef3.GetChild(0).GetComponent<RectTransform>();
				screenfadeRef.GetComponent<Image>().color = new Color(0,0,0, 0);

				// Fades the overlay from clear to black over one second, then hands whichScene to
				// UnlockStoryScenes.
				LeanTween.color(screenfadeRef, new Color(0,0,0,1),1.0f).setOnComplete(UnlockStoryScenes, whichScene);
			}
		}
	}

	void TriggerCallBack( int id )
	{
		for( int i = 0; i < restorePanelComponent.Count; i++ )
		{
			if( id == restorePanelComponent[i].GetArtifactId() )
			{
				// Only ids not yet recorded as restored are queued, and only then is their panel
				// destroyed and dropped from the list.
				if(!PlayerManager.Instance.CheckSelectedArtifactRestored( id ))
				{
					restoredItemId.Add(id);
					Destroy(restorePanelComponent[i].gameObject);
					restorePanelComponent.Remove( restorePanelComponent[i] );

				}
			}

		}
		// Runs after timeDelayToShowTrophy seconds, whether or not anything was queued.
		Invoke("SetupPopoutTrophy", timeDelayToShowTrophy);
	}

	void RefreshRestoredList()
	{
		RectTransform rect = new RectTransform();

		// With no panels left, the scroll area height is 1.
		float height = 1;

		if(restorePanelComponent.Count != 0 )
		{
			for( int i = 0; i < restorePanelComponent.Count; i++ )
			{
				rect = restorePanelComponent[i].GetComponent<RectTransform>();

				// Same centring as the trophy column: count 3 with height 80 places the panels at
				// 80, 0 and -80.
				rect.anchoredPosition = new Vector3(0, rect.GetHeight() / 2 * (restorePanelComponent.Count - 1) + -i * rect.GetHeight() );
			}
			height = rect.GetHeight() * restorePanelComponent.Count;

		}

		availableScrollAreaTransformRestore.SetHeight(height);

		// A top pivot makes the area grow downward from its top edge.
		availableScrollAreaTransformRestore.pivot = new Vector2(0.5f, 1);
	}

	private int SortList( ArtifactGroup.Artifact x, ArtifactGroup.Artifact y )
	{
		// Comparing y to x gives descending order by restored parts.
		return y.GetCurrentRestoreParts().CompareTo( x.GetCurrentRestoreParts() );

	}
	#endregion

	#region Setup story scene display and function

	void UnlockStoryScenes(object artifactSetComplete)
	{
		// setOnComplete passes whichScene as a boxed object, so it is unboxed back to int here.
		int unlockScenes = (int)artifactSetComplete;


		if(unlockScenes == 0 || unlockScenes == DataManager.Instance.GetUnlockStoryIndex())
		{
			// there's no new unseen story scene to unlock, or new story will be unlocked
			DataManager.Instance.UnlockStory();
			// Sets the menu controller's callback to the tavern page before the page is closed.
			menuController.callback = menuController.GoToTavernPage;
			menuController.ClosePage();
		}
		else
		{
			DataManager.Instance.UnlockScene(unlockScenes);
		}
	}
	#endregion
}
