/*
 * Runs the main menu screen. It opens one page at a time by loading a prefab from Resources under
 * one of three page boards, then animates it in with LeanTween: boards 1 and 2 slide down, and
 * board 3 fades in as a CanvasGroup. Closing a page slides or fades it back and destroys it. While
 * any transition tween runs, isLoading makes every public navigation call return without effect.
 * The one-shot callback field chains a follow-up action after the next transition finishes, such
 * as opening the setting page once the current page or the map selection has closed. The
 * controller also handles the back key, moves the shared dark layer between containers, refreshes
 * warning bubbles after each close and sends page-duration analytics events.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Galretix.Framework.Util;

/// <summary>
/// Every public reference must be assigned in the Inspector; Start and the page openers use them
/// without null checks.
/// </summary>
public class MenuController:MonoBehaviour 
{
	#region Enumerators
	/// <summary>
	/// Names the board the open page sits on. ClosePage uses it to choose FadeOut for PAGE_BOARD_3
	/// and MoveUp for the others. NONE means no page is open.
	/// </summary>
	public enum PageTypes
	{
		NONE = 0,
		PAGE_BOARD_1,
		PAGE_BOARD_2,
		PAGE_BOARD_3,
	};

	/// <summary>
	/// Chooses which of three containers ShowDarkLayer puts the single dark layer object under.
	/// NONE only activates it where it already is.
	/// </summary>
	public enum DarkLayerTypes
	{
		NONE = 0,
		LAYER_1,
		LAYER_2,
		LAYER_3,
	};
	#endregion

	#region Fields
	public Canvas canvasRef;
	public ProfileMenu profileMenuRef;

	[Header("Page Board")]
	public GameObject pageBoardRef;
	public GameObject pageBoardRef2;
	/// <summary>
	/// Board 3 is faded through its CanvasGroup alpha instead of moved. Its blocksRaycasts is
	/// switched with the fade so it takes no touches while hidden.
	/// </summary>
	public CanvasGroup pageBoardRef3;
	public GameObject mapSelectionContainerRef;

	[Header("Menu Title")]
	public GameObject menuTitleRef;
	public Text menuTitleTextRef;

	[Header("Dark Layer")]
	public GameObject darkLayerRef;
	public Transform darkLayerContainerRef1;
	public Transform darkLayerContainerRef2;
	public Transform darkLayerContainerRef3;

	[Header("Instruction")]
	public TutorialPage tutorialPageRef;
	public Image bottomDarkLayerImageRef;
	public RectTransform closeInstructionRectRef;
	public RectTransform closeInstructionArrowRectRef1;
	public RectTransform closeInstructionArrowRectRef2;
	public Transform swipeUpMaxPosYRef;

	[Header("Misc")]
	public GameObject closeButtonObjectRef;

	[Header("Quest Board")]
	public Text achievementTitleRef;
	public Transform questContainerRef;

	[Header("Bubble Chat")]
	public GameObject warningForQuestRef;
	public GameObject warningForArmoryRef;
	public GameObject warningForTreasureRoomRef;
	public GameObject warningForTrainingHallRef;
	public GameObject warningForDungeonRef;
	public GameObject warningForMarketRef; 

	[Header("In-App Purchases Handler")]
	public IAPStoreHandler iapStoreHandlerRef;

	/// <summary>
	/// One-shot continuation. OnMoveDownComplete, OnMoveUpComplete or the map selection fade-out
	/// handler runs it once and then sets it to null.
	/// </summary>
	public Action callback;
	/// <summary>
	/// Called and cleared at the start of ClosePage, before the closing animation begins.
	/// </summary>
	public Action onClosingPageCallback;
	/// <summary>
	/// Analytics label of the page whose visit is being timed. When it is non-empty, ClosePage
	/// sends a duration event and then empties it.
	/// </summary>
	private string currentPageString = string.Empty;

	/// <summary>
	/// The single open page instance. When it is non-null, Escape closes the page instead of asking
	/// to quit. OnMoveUpComplete destroys it and sets it to null.
	/// </summary>
	private GameObject currentPage;
	/// <summary>
	/// Set when a transition tween starts and cleared in its completion handler. All page openers,
	/// MoveUp, MoveDown, FadeIn and FadeOut return early while it is true.
	/// </summary>
	private bool isLoading;
	/// <summary>
	/// Set by MoveDown and FadeIn, and reset to NONE by MoveUp and FadeOut.
	/// </summary>
	private PageTypes selectedPageType;
	private AudioManagementSystem audioSystem;

	/// <summary>
	/// True from GoToSettingPage until OnMoveUpComplete. While it is true, a second setting page is
	/// not opened and CheckPage does not close the current page.
	/// </summary>
	private bool showSettingPage;
	private bool isShowingMapSelection;
	/// <summary>
	/// Set by CheckPage when the setting page must wait for something else to close. It keeps the
	/// dark layer from being hidden during the wait.
	/// </summary>
	private bool isGoingToShowSettingPage;
	private MapSelection mapSelectionComponent;

	private RectTransform bottomDarkLayerRectTransform;
	/// <summary>
	/// The alpha the bottom image has in the editor. Start saves it before zeroing the image so
	/// ShowCloseInstruction can fade back to it.
	/// </summary>
	private float bottomDarkLayerAlpha;
	private bool isAbleToSwipeToClose;
    private float swipeUpMaxPosY;
	private float swipeFromTime;
	private float swipeFromPosY;
	private float minSwipeUpDistance;
	/// <summary>
	/// Made by GoToQuestPage and destroyed in OnMoveUpComplete, like achievementBoardComponent.
	/// </summary>
	private QuestBill questDescriptionComponent;
	private AchievementBoard achievementBoardComponent;
	/// <summary>
	/// Set while the quest description or achievement board overlay is shown, so Escape does
	/// nothing.
	/// </summary>
	private bool isBackButtonDisabled;
	#endregion

	#region MonoBehaviour Methods
	private void Awake()
	{
		// The controller instance may be missing, so the call is skipped when it is null.
		if (GooglePlayServiceController.Instance != null)
		{
			GooglePlayServiceController.Instance.SetFirstTimeDateTime();
		}

		mapSelectionComponent = null;
		isShowingMapSelection = false;
		isGoingToShowSettingPage = false;
		isAbleToSwipeToClose = false;
		isBackButtonDisabled = false;
    }
	
	private void Start () 
	{
		// Closes any message boxes that are still open before the menu sets itself up.
		MessageBox.CloseAll();

		// Restores normal time speed so anything driven by scaled time runs at normal rate.
		Time.timeScale = 1.0f;
		profileMenuRef.Initialize ();
        AchievementManager.Instance.RefreshAchievements();

        audioSystem = AudioManagementSystem.Instance;
        audioSystem.SetVolume(AudioChannel.BGM, 1.0f);
		// On the first menu entry, the flag is set and the StartingPage object is kept. On later
		// entries, that object is found by name and destroyed, and the dark layer is hidden.
		if (Singleton<DataManager>.Instance.GetIsTitlePageShown() == false)
		{
			Singleton<DataManager>.Instance.SetIsTitlePageShown(true);
		}
		else
		{
			GameObject startingPage = GameObject.Find("StartingPage");
			Destroy(startingPage);
			HideDarkLayer();
		}

		// The alpha must be read before the next line zeroes it. The close instruction widgets
		// start invisible and are faded in by ShowCloseInstruction.
		bottomDarkLayerRectTransform = bottomDarkLayerImageRef.GetComponent<RectTransform>();
		bottomDarkLayerAlpha = bottomDarkLayerImageRef.color.a;
		MyColor.ApplyImageColorWithAlpha(bottomDarkLayerImageRef, 0.0f);
		MyColor.ApplyTextColorWithAlpha(closeInstructionRectRef.GetComponent<Text>(), 0.0f);
		MyColor.ApplyImageColorWithAlpha(closeInstructionArrowRectRef1.GetComponent<Image>(), 0.0f);
		MyColor.ApplyImageColorWithAlpha(closeInstructionArrowRectRef2.GetComponent<Image>(), 0.0f);
        swipeUpMaxPosY = swipeUpMaxPosYRef.position.y + Screen.height * 0.5f;
		// A 50-unit distance in canvas space scaled to screen space. For example, a canvas scale
		// of 2 gives 100.
		minSwipeUpDistance = 50.0f * canvasRef.transform.localScale.y;
		// Hidden until a page finishes sliding in; OnMoveDownComplete shows it.
		closeButtonObjectRef.SetActive(false);

		// Quest Title
		uint currentAchievementId = Singleton<PlayerManager>.Instance.GetSelectedAchievementTitleId();
		// An id of 0 means no title is selected, so the label keeps its current text.
		if (currentAchievementId != 0)
		{
			achievementTitleRef.text = AchievementManager.Instance.GetAchievementInfo(currentAchievementId).GetAchievementTitle();
		}

        // The warnings are computed before GoToScene, which may open a page straight away.
        RefreshAllWarnings();
		GoToScene();
	}

    /// <summary>
    /// Each guard below returns before the key is read, so Escape is ignored while any of them
    /// holds.
    /// </summary>
    private void Update()
    {
		// Prevent other fail check points from displaying
		if (isBackButtonDisabled == true)
		{
			return;
		}

		// Prevent pressing back key when anything is on
		if (MessageBox.HasMessageBox() == true)
		{
			return;
		}

		// Prevent pressing back key when other modes are on
		if (Singleton<DataManager>.Instance.GetIsChallengeMode() == true)
		{
			return;
		}
		else if (Singleton<DataManager>.Instance.GetIsTutorialMode() == true)
		{
			return;
		}
		else if (Singleton<DataManager>.Instance.GetIsCutSceneMode() == true)
		{
			return;
		}
		else if (Singleton<DataManager>.Instance.GetOnChat() != -1)
		{
			// Any value other than -1 counts as a chat in progress.
			return;
		}

        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {  
			// Close page
			if (currentPage != null)
			{   
				// Escape during a transition is dropped, not queued.
				if (isLoading == false)
				{
					ClosePage();
				}
			}
			else
			{
				// With no page open, Escape asks whether to quit. Only the Yes handler is given;
				// No is passed as null.
				MessageBox.ShowMessageYesNo(	canvasRef, 
												"Prefabs/Ui/Repeated/MessageBoxYesNo",
												"Quit Game",
												"Are you sure you want to quit this game?",
												(_event) => 
												{
													MessageBox.Close(_event);
													Application.Quit();
												},
												null
				);
			}
        }
    }

	public void EnableBackButton()
	{
		isBackButtonDisabled = false;
	}

	public void DisableBackButton()
	{
		isBackButtonDisabled = true;
	}

	/// <summary>
	/// Decides which page opens when the menu scene starts. Challenge, tutorial, cut-scene and chat
	/// states all go straight to the tavern, and among them only tutorial mode triggers sign-in.
	/// Otherwise sign-in runs and at most one page opens, in this priority: treasure room, map
	/// selection, setting page.
	/// </summary>
	public void GoToScene()
    {
        // Prevent stop navigation during challenge/tutorial mode
		if (Singleton<DataManager>.Instance.GetIsChallengeMode() == true)
		{
			if (Singleton<DataManager>.Instance.GetIsTutorialMode() == true)
			{
				ProcessAutoGoogleSignIn();
			}

            GoToTavernPage();
			return;
		}
		else if (Singleton<DataManager>.Instance.GetIsTutorialMode() == true)
		{
			ProcessAutoGoogleSignIn();
			GoToTavernPage();
			return;
		}
		else if (Singleton<DataManager>.Instance.GetIsCutSceneMode() == true)
		{
			GoToTavernPage();
			return;
		}
		else if (Singleton<DataManager>.Instance.GetOnChat() != -1)
		{
			GoToTavernPage();
			return;
		}

		ProcessAutoGoogleSignIn();

		// The flag is cleared before the page opens, so the treasure room appears automatically
		// only once.
		if (Singleton<DataManager>.Instance.GetNeedToShowTreasureRoom() == true)
		{
			Singleton<PlayerManager>.Instance.SaveArtifactRestoreGuide();
			Singleton<DataManager>.Instance.SetNeedToShowTreasureRoom(false);
			GoToTreasureRoomPage();
        }
		else if (Singleton<DataManager>.Instance.GetNeedToShowMapSelection() == true)
		{
			// The map selection flag is not cleared here. ShowMapSelectionPage reads it to open
			// the last selected dungeon map instead of the world map.
			ShowMapSelectionPage();
		}
		else if (Singleton<DataManager>.Instance.GetOnSettingPage() == true)
		{
			// With no page open, CheckPage opens the setting page directly.
			CheckPage();
			Singleton<DataManager>.Instance.SetOnSettingPage(false);
		}
    }

	/// <summary>
	/// The first call sets the flag and starts an asynchronous sign-in. Later calls pass the
	/// current authentication state straight to the same completion handler.
	/// </summary>
	private void ProcessAutoGoogleSignIn()
	{
		if (Singleton<DataManager>.Instance.GetIsGoogleAutoSignInExecuted() == false)
		{
			Singleton<DataManager>.Instance.SetIsGoogleAutoSignInExecuted(true);

			// Auto sign in at first time
			GoogleAchievementManager.SignIn(OnGoogleSignInComplete);
		}
		else
		{
			OnGoogleSignInComplete(GoogleAchievementManager.IsUserAuthenticated());
		}
	}

	/// <summary>
	/// Achievement progress is pushed only when the user is signed in.
	/// </summary>
	private void OnGoogleSignInComplete(bool success)
	{
		if (success == true)
		{
			AchievementManager.Instance.UpdateAllAchievementProgress();
		}
	}

	// ------------------
	// Page
	// ------------------
	public void GoToArmoryPage()
	{
		if (isLoading == true)
		{
			return;
		}

		// Google Analytics
		GooglePlayServiceController.LastCheckPointTime = DateTime.UtcNow;
		currentPageString = "Armory";

		menuTitleTextRef.text = "ARMORY";
		audioSystem.Play_UI_Select();
		currentPage = Instantiate(Resources.Load("Prefabs/Ui/ArmoryPage/ArmoryPage")) as GameObject;
		currentPage.transform.SetParent(pageBoardRef.transform, false);
		currentPage.transform.localPosition = new Vector3(0.0f, -80.0f, 0.0f);
		// GetComponent must find the component on the prefab root, or SetUp throws.
		currentPage.GetComponent<InventoryPage>().SetUp(this);

		// Animation
		MoveDown(PageTypes.PAGE_BOARD_1);
	}
    
	public void GoToSkillCustomizationPage()
	{
		if (isLoading == true)
		{
			return;
		}

		// Google Analytics
		GooglePlayServiceController.LastCheckPointTime = DateTime.UtcNow;
		currentPageString = "Training Hall";

		menuTitleTextRef.text = "TRAINING HALL";
		audioSystem.Play_UI_Select();
		currentPage = Instantiate(Resources.Load("Prefabs/Ui/SkillCustomizationPage/SkillPage")) as GameObject;
		currentPage.transform.SetParent(pageBoardRef.transform, false);
		currentPage.transform.localPosition = new Vector3(0.0f, -80.0f, 0.0f);
		currentPage.GetComponent<SkillPage>().SetUp(this);

		// Animation
		MoveDown(PageTypes.PAGE_BOARD_1);
	}
    
    public void GoToMarketPage()
    {
        if (isLoading == true)
        {
            return;
        }

		// Google Analytics
		GooglePlayServiceController.LastCheckPointTime = DateTime.UtcNow;
		currentPageString = "Market";

        menuTitleTextRef.text = "MARKET";
        audioSystem.Play_UI_Select();
        // The prefab must carry a MarketPage_v2 component on its root.
        currentPage = Instantiate(Resources.Load("Prefabs/Ui/MarketPage/MarketPage_v3"))as GameObject;
        currentPage.transform.SetParent(pageBoardRef.transform, false);
        currentPage.transform.localPosition = new Vector3(0.0f, -80.0f, 0.0f);
        currentPage.GetComponent<MarketPage_v2>().SetUp(this);
        
		// Animation
        MoveDown(PageTypes.PAGE_BOARD_1);
    }

	public void GoToTreasureRoomPage()
	{
		if (isLoading == true)
		{
			return;
		}

		// Google Analytics
		GooglePlayServiceController.LastCheckPointTime = DateTime.UtcNow;
		currentPageString = "Treasure Room";

        menuTitleTextRef.text = "TREASURE ROOM";
		audioSystem.Play_UI_Select ();
		currentPage = Instantiate(Resources.Load("Prefabs/Ui/TreasureRoomPage/TreasureRoomPage")) as GameObject;
		currentPage.transform.SetParent(pageBoardRef.transform, false);
		currentPage.transform.localPosition = new Vector3(0.0f, -80.0f, 0.0f);
		currentPage.GetComponent<TreasureRoomPage>().SetUp(this);

		// Animation
		MoveDown(PageTypes.PAGE_BOARD_1);
	}

	/// <summary>
	/// Also creates the quest description and achievement board overlays. They start hidden under
	/// questContainerRef and are kept in fields for ShowQuestDescription and ShowAchievementBoard.
	/// The board itself goes on board 3 and fades in.
	/// </summary>
	public void GoToQuestPage()
	{
		if (isLoading == true)
		{
			return;
		}

		// Google Analytics
		GooglePlayServiceController.LastCheckPointTime = DateTime.UtcNow;
		currentPageString = "Quest Board & Achievement Board";

		menuTitleTextRef.text = "QUEST BOARD";
		audioSystem.Play_UI_Select ();

		// Quest description description
		GameObject questDescriptionObj = Instantiate(Resources.Load("Prefabs/Ui/QuestPage/QuestDescription")) as GameObject;
		questDescriptionObj.transform.SetParent(questContainerRef, false);
		questDescriptionComponent = questDescriptionObj.GetComponent<QuestBill>();
		questDescriptionObj.SetActive(false);

		// Achievement board
		GameObject achievementBoardObj = Instantiate(Resources.Load("Prefabs/Ui/QuestPage/AchievementBoard")) as GameObject;
		achievementBoardObj.transform.SetParent(questContainerRef, false);
		achievementBoardComponent = achievementBoardObj.GetComponent<AchievementBoard>();
		achievementBoardObj.SetActive(false);

		// Quest board
		currentPage = Instantiate(Resources.Load("Prefabs/Ui/QuestPage/QuestBoard")) as GameObject;
		currentPage.transform.SetParent(pageBoardRef3.transform, false);
		currentPage.transform.localPosition = new Vector3(0.0f, -10.0f, 0.0f);
		// The quest board gets ClosePage as its own close action.
		currentPage.GetComponent<QuestBoard>().SetUp(this, ClosePage);

		// Animation
		FadeIn(PageTypes.PAGE_BOARD_3);
	}

	/// <summary>
	/// Runs the checks done before entering the dungeon. An item count above the storage size stops
	/// entry and leads to the armory. Otherwise a warning about equipment may ask for confirmation
	/// first.
	/// </summary>
	public void GoToMapSelectionPage()
	{
		if (isLoading == true)
		{
			return;
		}

		audioSystem.Play_UI_Select();

		// The check is strictly greater, so a count equal to the storage size is allowed.
		if (Singleton<PlayerManager>.Instance.GetItemList().Count > Singleton<PlayerManager>.Instance.GetStorageSize())
		{
			MessageBox.ShowMessageOk(	canvasRef, 
				"Prefabs/Ui/Repeated/MessageBoxOk",
				"Item Overloaded",
				"You cannot enter the Dungeon because your items are more than your storage size. Please sell some items.",
				OnEnteringMapSelectionFailed
			);
			return;
		}

		// Decides where the No answer leads: 1 opens the armory, 2 opens the skill page. The order
		// of checks matters. For example, with no weapon but a skill equipped and no mismatch, the
		// third branch gives mode 1.
		int messageMode = 0;
		string description = string.Empty;
		if (Singleton<PlayerManager>.Instance.HasEquippedSkillUnMatchedWithWeapon())
		{
			description = "Some of your equipped skills cannot be used because they do not match with your weapon. Are you sure you want to continue?";
			messageMode = 2; // Skill message to restrict user go to skill page
		}
		else if (!Singleton<PlayerManager>.Instance.HasPlayerEquippedItem() && !Singleton<PlayerManager>.Instance.HasEquippedSkill()) 
		{
			description = "Entering the Dungeon without any weapon and skill is very dangerous. Are you sure you want to do so?";
			messageMode = 1; // Prevent going to Dungeon without any item
		}
		else if (!Singleton<PlayerManager>.Instance.HasPlayerEquippedItem())
		{
			description = "Entering the Dungeon without any weapon is very dangerous. Are you sure you want to do so?";
			messageMode = 1; // Item message to restrict user go to armory page
		}
		else if (!Singleton<PlayerManager>.Instance.HasEquippedSkill())
		{
			description = "Entering the Dungeon without any skill is very dangerous. Are you sure you want to do so?";
			messageMode = 2; // Skill message to restrict user go to skill page
		}

		// An empty description means every check passed, so the page opens without a prompt.
		if (description != string.Empty)
		{
			// Yes goes to ShowMapSelectionPage, which closes the box with the event it receives.
			// No opens the chosen page and then closes the box.
			MessageBox.ShowMessageYesNo(	canvasRef, 
				"Prefabs/Ui/Repeated/MessageBoxYesNo",
				"Warning",
				description,
				ShowMapSelectionPage,
				(_event) => 
				{
					if (messageMode == 1)
					{
						GoToArmoryPage();
					}
					else if (messageMode == 2)
					{
						GoToSkillCustomizationPage();
					}
					MessageBox.Close(_event);
				}
			);
		}
		else
		{
			ShowMapSelectionPage();
		}
    }

	/// <summary>
	/// Chains the PageScroll stages together. FadeInPage leads to OpenPage, which leads to the
	/// world map or the last dungeon map. On closing, the MapSelection close calls ClosePage, then
	/// FadeOutPage, then the final handler that destroys the object. All callbacks are registered
	/// before FadeInPage starts.
	/// </summary>
	private void ShowMapSelectionPage(MessageEvent _event = null)
	{
		// Google Analytics
		GooglePlayServiceController.LastCheckPointTime = DateTime.UtcNow;
		currentPageString = "Map Selection";

		isShowingMapSelection = true;
		ShowDarkLayer(DarkLayerTypes.LAYER_1);

		GameObject mapSelectionUiObj = Instantiate(Resources.Load("Prefabs/Ui/MapSelection/MapSelection_v2")) as GameObject;
		mapSelectionUiObj.transform.SetParent(mapSelectionContainerRef.transform, false);
		mapSelectionUiObj.transform.localPosition = new Vector3(-510.0f, 10.0f, 0.0f);
		PageScroll mapSelectionPageScroll = mapSelectionUiObj.GetComponent<PageScroll>();
		mapSelectionComponent = mapSelectionUiObj.GetComponent<MapSelection>();

		mapSelectionPageScroll.SetOnFadingInCompleteCallback(mapSelectionPageScroll.OpenPage);

		// The flag set by GoToScene picks the last selected dungeon map instead of the world map.
		if (Singleton<DataManager>.Instance.GetNeedToShowMapSelection() == false)
		{
			mapSelectionPageScroll.SetOnOpeningPageCompleteCallback(mapSelectionComponent.ShowWorldMap);
		}
		else
		{
			mapSelectionPageScroll.SetOnOpeningPageCompleteCallback(mapSelectionComponent.ShowLastSelectedDungeonMap);
		}

		mapSelectionPageScroll.SetOnClosingPageCompleteCallback(mapSelectionPageScroll.FadeOutPage);
		mapSelectionPageScroll.SetOnFadingOutCompleteCallback(() =>
			{
				mapSelectionPageScroll = null;
				Destroy(mapSelectionUiObj);
				isShowingMapSelection = false;

				Resources.UnloadUnusedAssets();
				RefreshAllWarnings();

				// When CheckPage has deferred the setting page, the dark layer stays up for the
				// callback that opens it.
				if (isGoingToShowSettingPage == false)
				{
					HideDarkLayer();
				}

                if(callback != null)
                {
                    callback();
                    callback = null;
                }
			}
		);

		mapSelectionComponent.SetOnClosingPageCallback(mapSelectionPageScroll.ClosePage);

		mapSelectionComponent.SetUp(this);
		mapSelectionPageScroll.FadeInPage();

		// The event is null when the method is called directly instead of from the Yes button.
		if(_event != null)
		{
			MessageBox.Close(_event);
		}
    }

	private void OnEnteringMapSelectionFailed(MessageEvent _event)
	{
		// Closes with no argument, then sends the player to the armory.
		MessageBox.Close();
		GoToArmoryPage();
    }

	// Check page to show when clicking setting button when a page is shown
	public void CheckPage()
	{
		bool goToSettingPage = true;

		if (currentPage != null)
		{	
			// Check page show
			if (showSettingPage == false)
			{
				goToSettingPage = false; // Do not go to setting pag when close page first

				callback = GoToSettingPage;
				ClosePage();

				// Set after ClosePage because ClosePage only starts a tween. The flag is read
				// later in OnMoveUpComplete.
				isGoingToShowSettingPage = true;
			}
		}
		else if (isShowingMapSelection == true && mapSelectionComponent != null)
		{
			goToSettingPage = false; // Do not go to setting pag when close page first

			callback = GoToSettingPage;
			mapSelectionComponent.ForceToCloseAll();

			isGoingToShowSettingPage = true;
		}

		if (goToSettingPage == true)
		{
			GoToSettingPage();
		}
	}

	public void GoToSettingPage()
	{
		if (isLoading == true)
		{
			return;
		}

		if (showSettingPage == true) 
		{
			return;
		}

		// Cleared because the deferred open this flag waited for is happening now.
		isGoingToShowSettingPage = false;
		audioSystem.Play_UI_Select();
		currentPage = Instantiate(Resources.Load("Prefabs/Ui/SettingPage/SettingPage")) as GameObject;
		currentPage.transform.SetParent(pageBoardRef2.transform, false);
        currentPage.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		SettingPage settingPageComponent = currentPage.GetComponent<SettingPage>();

		// Unlike the other openers, a missing component is tolerated and SetUp is skipped.
		if (settingPageComponent != null)
		{
			settingPageComponent.SetUp(this);
		}

		// Animation
		MoveDown(PageTypes.PAGE_BOARD_2);
		// Set after the slide starts. It stays true until OnMoveUpComplete.
		showSettingPage = true;
	}

	/// <summary>
	/// Opens on board 3 with a fade like the quest board, and gets ClosePage as its close action.
	/// </summary>
	public void GoToTavernPage()
	{
		if (isLoading == true)
		{
			return;
		}

		// Google Analytics
		GooglePlayServiceController.LastCheckPointTime = DateTime.UtcNow;
		currentPageString = "Tavern";

		menuTitleTextRef.text = "Tavern";
		audioSystem.Play_UI_Select();
		currentPage = Instantiate(Resources.Load("Prefabs/Ui/TavernPage/TavernPage")) as GameObject;
		currentPage.transform.SetParent(pageBoardRef3.transform, false);
		currentPage.transform.localPosition = new Vector3(0.0f, -10.0f, 0.0f);
        TavernPage tavernPageComponent = currentPage.GetComponent<TavernPage>();
		tavernPageComponent.SetUp(this, ClosePage);

		// Animation
		FadeIn(PageTypes.PAGE_BOARD_3);
	}

	// ------------------
	// Animation
	// ------------------
	private void ShowCloseInstruction()
	{
		// Fades the bottom image back to its editor alpha and the text and arrows to full opacity
		// over 0.5 seconds.
		LeanTween.alpha(bottomDarkLayerRectTransform, 	bottomDarkLayerAlpha, 	0.5f);
		LeanTween.alphaText(closeInstructionRectRef, 	1.0f, 					0.5f);
		LeanTween.alpha(closeInstructionArrowRectRef1, 	1.0f, 					0.5f);
		LeanTween.alpha(closeInstructionArrowRectRef2,	1.0f, 					0.5f);
	}

	private void HideCloseInstruction()
	{
		LeanTween.alpha(bottomDarkLayerRectTransform, 	0.0f, 					0.5f);
		LeanTween.alphaText(closeInstructionRectRef, 	0.0f, 					0.5f);
		LeanTween.alpha(closeInstructionArrowRectRef1, 	0.0f, 					0.5f);
		LeanTween.alpha(closeInstructionArrowRectRef2,	0.0f, 					0.5f);
	}

	/// <summary>
	/// Slides board 1 or board 2 up and off over 0.6 seconds, with OnMoveUpComplete on that board's
	/// tween. Only board 1 also moves the menu title back up. isLoading is set at once and cleared
	/// by the completion handler.
	/// </summary>
	public void MoveUp(PageTypes pageType)
	{
		if (isLoading == true)
		{
			return;
		}

		// Animation
		if (pageType == PageTypes.PAGE_BOARD_1)
		{
			LeanTween.moveLocalY(pageBoardRef, 760.0f, 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnMoveUpComplete);
			LeanTween.moveLocalY(menuTitleRef, 380.0f, 0.6f).setEase(LeanTweenType.easeInOutQuad);
		}
		else if (pageType == PageTypes.PAGE_BOARD_2)
		{
			LeanTween.moveLocalY(pageBoardRef2, 900.0f, 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnMoveUpComplete);
		}

		selectedPageType = PageTypes.NONE;
		isLoading = true;
		AudioManagementSystem.Instance.Play_UI_Transition_Up();

		// Menu Instruction
		HideCloseInstruction();
	}

	/// <summary>
	/// Puts the dark layer in container 2, then drops the board with a bounce over 1 second: board
	/// 1 to y 10 with the title to y 265, board 2 to y 150.
	/// </summary>
	public void MoveDown(PageTypes pageType)
	{
		if (isLoading == true)
		{
			return;
		}

		// Animation
		ShowDarkLayer(DarkLayerTypes.LAYER_2);
		if (pageType == PageTypes.PAGE_BOARD_1)
		{
			LeanTween.moveLocalY(pageBoardRef, 10.0f, 1.0f).setEase(LeanTweenType.easeOutBounce).setOnComplete(OnMoveDownComplete);
			LeanTween.moveLocalY(menuTitleRef, 265.0f, 0.6f).setEase(LeanTweenType.easeOutQuad);
		}
		else if (pageType == PageTypes.PAGE_BOARD_2) 
		{
			LeanTween.moveLocalY(pageBoardRef2, 150.0f, 1.0f).setEase(LeanTweenType.easeOutBounce).setOnComplete(OnMoveDownComplete);
		}

		selectedPageType = pageType;
		isLoading = true;
		AudioManagementSystem.Instance.Play_UI_Transition_Down();
		ShowCloseInstruction();
	}

	/// <summary>
	/// Shared close handler for MoveUp and FadeOut. It destroys the page and any quest overlays,
	/// frees unused assets, refreshes warnings and resets the flags. It then sets the dark layer
	/// and runs the callback at most once.
	/// </summary>
	public void OnMoveUpComplete(object obj)
	{
		closeButtonObjectRef.SetActive(false);

		if (questDescriptionComponent != null)
		{
			Destroy(questDescriptionComponent.gameObject);
			questDescriptionComponent = null;
		}

		if (achievementBoardComponent != null)
		{
			Destroy(achievementBoardComponent.gameObject);
			achievementBoardComponent = null;
		}

		if (currentPage != null)
		{
			Destroy(currentPage);
			currentPage = null;
		}

		Resources.UnloadUnusedAssets();
		RefreshAllWarnings();

		// Cleared before the callback runs, so a navigation call inside it, such as
		// GoToSettingPage, is not ignored.
		isLoading = false;
		showSettingPage = false;

		// Prevent double callback raised
		bool raiseCallback = true;

		// With no setting page pending, the layer is hidden, or returned to container 1 if map
		// selection is still open underneath.
		if (isGoingToShowSettingPage == false)
		{
			if (isShowingMapSelection == false)
			{
				HideDarkLayer();
			}
			else
			{
				ShowDarkLayer(DarkLayerTypes.LAYER_1);
			}
		}
		else
		{
			// A page was closed over map selection to reach the setting page. Map selection is
			// closed next and its fade-out handler runs the callback, so it is not run here as
			// well.
			if (isShowingMapSelection == true && mapSelectionComponent != null)
			{
				mapSelectionComponent.ClickToClosePage();
				raiseCallback = false; // Prevent double callback raised
			}
		}

		if (raiseCallback == true && callback != null)
		{
			callback();
			callback = null;
		}
	}

	/// <summary>
	/// Fade-in or slide-down finished. Clearing isLoading first lets the callback navigate.
	/// </summary>
	public void OnMoveDownComplete(object obj)
	{
		isLoading = false;
		closeButtonObjectRef.SetActive(true);

		if (callback != null)
		{
			callback();
			callback = null;
		}
	}

	/// <summary>
	/// Board 3 version of MoveDown. Raycasts are enabled before the fade so the page takes input as
	/// it appears. The stored page type later makes ClosePage choose FadeOut.
	/// </summary>
	public void FadeIn(PageTypes pageType)
	{
		if (isLoading == true)
		{
			return;
		}
		
		ShowDarkLayer(DarkLayerTypes.LAYER_2);
		pageBoardRef3.blocksRaycasts = true;
		LeanTween.alphaCanvas(pageBoardRef3, 1.0f, 0.5f).setOnComplete(OnMoveDownComplete);
		LeanTween.moveLocalY(menuTitleRef, 265.0f, 0.6f).setEase(LeanTweenType.easeOutQuad);

		selectedPageType = pageType;
		isLoading = true;

		AudioManagementSystem.Instance.Play_UI_Transition_Down();
		ShowCloseInstruction();
	}

	public void FadeOut()
	{
		if (isLoading == true)
		{
			return;
		}
		
		// Turned off at once so the fading board takes no further touches.
		pageBoardRef3.blocksRaycasts = false;
		LeanTween.alphaCanvas(pageBoardRef3, 0.0f, 0.5f).setOnComplete(OnMoveUpComplete);
		LeanTween.moveLocalY(menuTitleRef, 380.0f, 0.6f).setEase(LeanTweenType.easeInOutQuad);

		selectedPageType = PageTypes.NONE;
		isLoading = true;
		AudioManagementSystem.Instance.Play_UI_Transition_Down();

		HideCloseInstruction();
	}

	/// <summary>
	/// Reports the visit time, runs and clears the closing hook, then starts the close animation
	/// that matches the board.
	/// </summary>
	public void ClosePage()
	{
		// Google Analytics
		if (!string.IsNullOrEmpty(currentPageString))
		{
			// The difference is measured from the checkpoint set when the page opened. The long
			// cast drops any fraction, so 12.9 becomes 12.
			double timeDifference = GooglePlayServiceController.Instance.GetTimeDifference(DateTime.UtcNow, GooglePlayServiceController.LastCheckPointTime);
			GooglePlayServiceController.LastCheckPointTime = DateTime.UtcNow;
			GooglePlayServiceController.Instance.GATrackEvent(	"Duration", 
				"Scene Duration", 
				"Duration at " + currentPageString + " (in Seconds)", 
				(long)timeDifference
			);
			currentPageString = string.Empty;
		}

		audioSystem.Play_UI_Select();

		if (onClosingPageCallback != null)
		{
			onClosingPageCallback();
		}
		onClosingPageCallback = null;

		if (selectedPageType == PageTypes.PAGE_BOARD_3)
		{
			FadeOut();
		}
		else
		{
			MoveUp(selectedPageType);
		}
	}

	/// <summary>
	/// Lets other code hold or release the navigation guard. Transition completion handlers also
	/// overwrite it.
	/// </summary>
	public void SetIsLoading(bool isLoading)
	{
		this.isLoading = isLoading;
	}

	public bool GetIsLoading()
	{
		return isLoading;
	}

	// ------------------
	// Dark Layer
	// ------------------
	public void ShowDarkLayer(DarkLayerTypes layerType)
	{
		if (layerType == DarkLayerTypes.LAYER_1)
		{
			darkLayerRef.transform.SetParent(darkLayerContainerRef1);
		}
		else if (layerType == DarkLayerTypes.LAYER_2)
		{
			darkLayerRef.transform.SetParent(darkLayerContainerRef2);
		}
		else if (layerType == DarkLayerTypes.LAYER_3)
		{
			darkLayerRef.transform.SetParent(darkLayerContainerRef3);
		}

		darkLayerRef.SetActive(true);
		MyColor.ApplyImageColorWithAlpha(darkLayerRef.GetComponent<Image>(), 0.6863f);
	}

	public void HideDarkLayer()
	{
		darkLayerRef.SetActive(false);
	}

	/// <summary>
	/// Listeners and timer callbacks are cleared before the scene is replaced.
	/// </summary>
	public void StartGame()
	{
		profileMenuRef.RemoveListeners();
		Singleton<TimerManager>.Instance.ClearAllCallbacks();
		audioSystem.Play_UI_Select ();
		Application.LoadLevel("LoadingToGameScene");
	}

	public void ClickToDeleteProgress()
	{
        // Wipes every saved PlayerPrefs key. The restart is called by method name with Invoke, so
        // the string must match ResetGame.
        PlayerPrefs.DeleteAll();
		Invoke("ResetGame", 0.1f);
	}

	public void ResetGame()
	{
        Application.LoadLevel("StartingScene");
	}

	// ------------------
	// Quest Description
	// ------------------
	public void ShowQuestDescription(QuestBoard selectedQuestBoard, uint id)
	{
		QuestManager.QuestData questData = QuestManager.Instance.GetQuestData(id);
		if (questData != null)
		{
			DisableBackButton();
			questDescriptionComponent.SetUp(selectedQuestBoard, questData, true, this);
		}
	}

	public void HideQuestDescription()
	{
		EnableBackButton();
		questDescriptionComponent.CloseDescriptionMenu();
		questDescriptionComponent.ShowDescriptionMenu(false);
	}

	// ------------------
	// Achievement
	// ------------------
	public void ShowAchievementBoard(QuestBoard questBoardRef)
	{
		DisableBackButton();
		achievementBoardComponent.ShowBoard(this, questBoardRef);
	}

	public void HideAchievementBoard()
	{
		EnableBackButton();
		achievementBoardComponent.HideBoard();
	}

	// ------------------
	// Warning
	// ------------------
	public void RefreshAllWarnings()
	{
		RefreshQuestWarning();
		RefreshArmoryWarning();
		RefreshTreasureRoomWarning();
		RefreshTrainingHallWarning();
		RefreshDungeonWarning();
		RefreshMarketWarning();
	}

	public void RefreshQuestWarning()
	{
		// The quest bubble shows if any of the three conditions holds.
		if (PlayerManager.Instance.HasCompletedQuest() || 
			PlayerManager.Instance.HasNewUnlockedAchievement() ||
			TimerManager.Instance.GetNeedToShowQuestRefresh())
		{
			warningForQuestRef.SetActive(true);
		}
		else
		{
			warningForQuestRef.SetActive(false);
		}
	}

	public void RefreshArmoryWarning()
	{
		// The armory bubble covers both newly gained items and new skill scrolls.
		if (PlayerManager.Instance.HasGainedItemId() || PlayerManager.Instance.HasNewSkillScroll())
		{
			warningForArmoryRef.SetActive(true);
		}
		else
		{
			warningForArmoryRef.SetActive(false);
		}
	}

	public void RefreshTreasureRoomWarning()
	{
		if (PlayerManager.Instance.HasGainedBrokenArtifactId())
		{
			warningForTreasureRoomRef.SetActive(true);
		}
		else
		{
			warningForTreasureRoomRef.SetActive(false);
		}
	}

	public void RefreshTrainingHallWarning()
	{
		if (PlayerManager.Instance.HasGainedSkillId())
		{
			warningForTrainingHallRef.SetActive(true);
		}
		else
		{
			warningForTrainingHallRef.SetActive(false);
		}
	}

	public void RefreshDungeonWarning()
	{
		if (PlayerManager.Instance.HasNewUnlockedDungeonZone())
		{
			warningForDungeonRef.SetActive(true);
		}
		else
		{
			warningForDungeonRef.SetActive(false);
		}
	}

	public void RefreshMarketWarning()
	{
		if (PlayerManager.Instance.HasNewItemInMarket())
		{
			warningForMarketRef.SetActive(true);
		}
		else
		{
			warningForMarketRef.SetActive(false);
		}
	}

	/// <summary>
	/// Returns null when no page is open.
	/// </summary>
	public GameObject GetCurrentPage()
	{
		return currentPage;
	}
	
	// ------------------
	// In-App Purchases
	// ------------------
	public void ClickToPurchaseAdsRemoval(Action<bool> onPurchaseCallback)
	{	
		iapStoreHandlerRef.PurchaseAdsRemoval(onPurchaseCallback);
	}

	public void ClickToRestoreInAppPurchases(Action<bool> onRestoreCallback)
	{	
		iapStoreHandlerRef.RestoreInAppPurchases(onRestoreCallback);
	}

	#endregion
}
