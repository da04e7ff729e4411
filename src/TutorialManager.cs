/*
 * Runs a scripted tutorial conversation built from ConversationData assets. Setup loads one
 * conversation by id, spawns its panel and an arrow, and each click advances conversationIndex to
 * show the next instruction. While a panel exists, EventObject runs each frame and applies, once
 * per step, the named events of the upcoming instruction: it locks or unlocks ground, toggles UI
 * and subscribes one-shot handlers to GameManager and InputManager events. Those handlers call
 * Callback when the player makes the expected move, and Callback schedules the next
 * ShowConversation after that instruction's delay. Reaching the last instruction reports
 * completion, tears everything down through ResetConversation and invokes
 * conversationCompleteCallback.
 */
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using Galretix.Framework.Util;

public class TutorialManager : Singleton<TutorialManager> {

	public Canvas canvasRef;

	public static TutorialManager Instance { get; private set; }

	/// <summary>
	/// Filled in Start from every ConversationData asset under Resources Data/Conversation;
	/// GetConversation searches it in order.
	/// </summary>
	private ConversationData[] conversationDataList;
	/// <summary>
	/// -1 means nothing shown yet; ShowConversation increments before displaying, so the first step
	/// shows instruction 0, while EventObject and Callback read the instruction at
	/// conversationIndex + 1.
	/// </summary>
	private int conversationIndex = -1;
	private GameObject conversationObject;
	/// <summary>
	/// Arrow marker parked out of view at setup and later placed above the ground the player should
	/// tap.
	/// </summary>
	private GameObject conversationArrow;
	private List<ConversationData.Instruction> conversationList = new List<ConversationData.Instruction>();
	private TutorialPanel panel;
	private Text conversationText;

	private bool tutorialProgressing = false;
	/// <summary>
	/// Running sum of absolute distances reported through AccumulateDistant for the current
	/// instruction.
	/// </summary>
	private float accumulateDistant = 0;

	/// <summary>
	/// Set once EventObject has handled the next instruction's events and cleared by
	/// ShowConversation, so each instruction's events run once.
	/// </summary>
	private bool conversationProgress = false;

	/// <summary>
	/// Action points captured when the undo callback is registered; -1 when unset.
	/// </summary>
	private int stamina = -1;
	/// <summary>
	/// Hit threshold for AttackMonster: the first enemy must have been attacked more times than
	/// this.
	/// </summary>
	private int attackCount = -1;

	// get from data
	private uint weaponId;
	private uint skillId;

	private int currentConversationId = -1;

	/// <summary>
	/// Invoked when EventObject reaches the last instruction, after the reset has run.
	/// </summary>
	public Action conversationCompleteCallback;

	// Use this for initialization
	private void Awake()
	{
		// A second TutorialManager destroys its own GameObject, so the first one to wake stays in
		// Instance.
		if( Instance )
		{
			Destroy( gameObject );
			return;
		}
		Instance = this;
	}

	void Start () {
		// Setup and GetConversation depend on this load having already run in Start.
		conversationDataList = Resources.LoadAll<ConversationData>( "Data/Conversation" );
	}

	public ConversationData GetConversation( int id )
	{
		foreach ( ConversationData conversationData in conversationDataList )
		{
			if ( conversationData.conversationId == id )
			{
				return conversationData;
			}
		}
		// null when no loaded asset has the requested id.
		return null;
	}

	public void Setup( int id )
	{
		// Clears any previous conversation, its subscriptions and the DataManager lists before the
		// new one starts.
		ResetConversation();

		currentConversationId = id;

		ConversationData conversation = GetConversation( id );

		tutorialProgressing = true;
		conversationList = conversation.conversation;
		conversationObject = ( GameObject )Instantiate( Resources.Load( conversation.conversationPrefabPath ) );
		conversationObject.transform.SetParent( this.transform, false );
		panel = conversationObject.GetComponent<TutorialPanel>();
		// Passes the selected character id minus one, e.g. character id 1 gives 0.
		panel.Init( ( int )PlayerManager.Instance.GetCurrentSelectedCharacterId() - 1 );

		conversationArrow = ( GameObject )Instantiate( Resources.Load( "Prefabs/UI/Conversation/Arrow" ) );
		conversationArrow.transform.SetParent( panel.transform, false );
		// Parked far out of view until UnlockGround positions it.
		conversationArrow.transform.localPosition = new Vector3( 9999, 9999, 9999 );

		weaponId = conversation.weaponID;
		skillId = conversation.skillID;

		// Each talkNext click advances one instruction; the listener goes on the freshly
		// instantiated panel.
		panel.talkNext.onClick.AddListener( delegate(){ ShowConversation(); } );
	}

	private void Update()
	{
		if( panel != null )
		{
			EventObject();
		}
	}

	/// <summary>
	/// Advances only while the panel reports that it is showing text.
	/// </summary>
	public void ClickOnDarkLayer()
	{
		if( panel.GetIsShowing() )
		{
			ShowConversation();
		}
	}

	public void ShowConversation()
	{
		if( panel == null )
		{
			return;
		}

		// Past the last instruction: tear down and hand the turn back to the player.
		if( conversationIndex >= conversationList.Count )
		{
			ResetConversation();

			if( GameManager.Instance != null )
			{
				GameManager.Instance.StartPlayerTurn();
			}
		}
		else
		{
			// Incrementing first makes the index name the instruction about to be displayed.
			IncreaseConversationIndex();

			int moveIndex = -1;

			// Listed indices pass a moveIndex of 0 to 3 to the panel and all others pass -1; e.g.
			// index 13 gives 1 and index 38 gives 3.
			switch( conversationIndex )
			{
				case 9:
				case 21:
					moveIndex = 0;
					break;
				case 32:
				case 13:
				case 16:
				case 39:
					moveIndex = 1;
					break;
				case 27:
				case 28:
					moveIndex = 2;
					break;
				case 38:
					moveIndex = 3;
					break;
			}

			panel.DisplayConversation( conversationList[conversationIndex], moveIndex );
			// Clearing the flag lets the next Update run the following instruction's events.
			conversationProgress = false;
		}
	}

	public void ResetConversation()
	{
		if( panel != null )
		{
			panel.Reset();
		}

		ResetAccumulateDistant();

		Destroy( conversationObject );
		// Removes every handler EventObject may have added; in C#, removing a delegate that was
		// never added leaves the event unchanged.
		if( GameManager.Instance != null )
		{
			GameManager.Instance.GhostCompleteAction -= SelectGround;
			GameManager.Instance.PlayerSelectGroundAction -= AttackMonster;
			GameManager.Instance.PlayerSelectGroundAction -= SkillMonster;
			GameManager.Instance.PlayerSelectGroundAction -= ExecuteAction;
			GameManager.Instance.CompleteMissionAction -= CompleteMission;
		}
		if( InputManager.Instance != null )
		{
			InputManager.Instance.UndoCallback -= DeselectGround;
			InputManager.Instance.ExecuteCallback -= ExecuteTrigger;
		}
		// Returns to the pre-setup state, then replaces the equipped, skill and owned-item lists
		// in DataManager with empty ones.
		conversationIndex = -1;
		tutorialProgressing = false;
		conversationProgress = false;
		// Reset Data
		DataManager.Instance.SetEquippedItemList( new List<uint>() );
		DataManager.Instance.SetSkillList( new List<uint>() ); 
		DataManager.Instance.SetItemOwnedList( new List<Item> () );
	}

	public bool GetTutorialProgressing()
	{
		return tutorialProgressing;
	}

	/// <summary>
	/// Counts movement only while matchingIndex equals conversationIndex. When the total reaches
	/// the instruction's nonzero distant value, the tutorial continues and the total resets; e.g.
	/// distant 5 with moves of -2, 2 and 1.5 fires on the third call at 5.5. A distant of 0 never
	/// fires.
	/// </summary>
	public void AccumulateDistant( int matchingIndex, float distant )
	{
		if( matchingIndex != conversationIndex )
		{
			return;
		}

		accumulateDistant += Mathf.Abs( distant );
		if( accumulateDistant >= conversationList[conversationIndex].distant && conversationList[conversationIndex].distant != 0.0f && tutorialProgressing )
		{
			Callback();
			ResetAccumulateDistant();
		}
	}

	public void ResetAccumulateDistant()
	{
		accumulateDistant = 0.0f;
	}

	public void EventObject()
	{
		// Because this runs from Update, completion happens on the first frame the index reaches
		// the last instruction.
		if( conversationIndex == conversationList.Count - 1 )
		{
			AchievementManager.Instance.OnTutorialCompleted( currentConversationId );
			ResetConversation();

			if( conversationCompleteCallback != null )
			{
				conversationCompleteCallback();
			}
			return;
		}

		// Events come from the instruction that will be shown next; the flag blocks repeats until
		// ShowConversation clears it.
		if( conversationList.Count != 0 && conversationProgress == false )
		{
			conversationProgress = true;
			List<ConversationData.EventObject> eventObject = conversationList[conversationIndex + 1].eventObjects;
			for ( int i = 0; i < eventObject.Count; i++ )
			{
				// Names are matched exactly, and unknown names fall to default and are ignored.
				switch( eventObject[i].name )
				{
					case "DisableInput":

						GameUiManager.Instance.DisableExecuteButton();
						GameUiManager.Instance.DisableUndoActionButton();
						break;
					case "LockGround":
						GameManager.Instance.LockAllGround( false );
						// After all ground is locked, the arrow moves out of view.
						conversationArrow.transform.position = new Vector3( -100, 0, 0 );
						break;
					case "HidePath":
						GameManager.Instance.HidePaths( true, true );
						break;
					case "HideSkillPanel":
						GameUiManager.Instance.HideSkillPanel();
						break;
					case "FadeIn":
						fadeIn();
						break;
					case "EnablePlayerInput":
						GameManager.Instance.EnablePlayerAction();
						break;
					case "EnableExecuteButton":
						GameUiManager.Instance.EnableExecuteButton();
						break;
					case "EnableUndoButton":
						GameUiManager.Instance.EnableUndoActionButton();
						break;
					case "ShowPath":
						GameManager.Instance.ShowPaths();
						break;
					// The ShowMovePath and ShowAttackPath variants differ only in the grid offset
					// from the selected character and in the arrow height that UnlockGround uses.
					case "ShowMovePath":
						GameManager.Instance.ShowPaths();
						UnlockGround( new Vector2( -2, 0 ), false );
						break;
					case "ShowMovePath2":
						GameManager.Instance.ShowPaths();
						UnlockGround( new Vector2( 0, -1 ), false );
						break;
					case "ShowMovePath3":
						GameManager.Instance.ShowPaths();
						UnlockGround( new Vector2( -1, 0 ), false );
						break;
					case "ShowMovePath4":
						GameManager.Instance.ShowPaths();
						UnlockGround( new Vector2( 0, -2 ), false );
						break;
					case "ShowMovePath5":
						GameManager.Instance.ShowPaths();
						UnlockGround( new Vector2( 0, 1 ), false );
						break;
					case "ShowAttackPath":
						GameManager.Instance.ShowPaths();
						UnlockGround( new Vector2( -1, 0 ), true );
						break;
					case "ShowAttackPath2":
						GameManager.Instance.ShowPaths();
						UnlockGround( new Vector2( 0, -1 ), true );
						break;
					case "ShowAttackPath3":
						GameManager.Instance.ShowPaths();
						UnlockGround( new Vector2( -2, 0 ), true );
						break;
					case "ShowAttackPath4":
						GameManager.Instance.ShowPaths();
						UnlockGround( new Vector2( 0, 2 ), true );
						break;
					case "ShowSkillPanel":
						GameUiManager.Instance.ShowSkillPanel();
						break;
					// Continue advances without waiting for player input, after the next
					// instruction's delay.
					case "Continue":
						Callback();
						break;
					case "ShowHandZoom":
						panel.ShowHandZoomIndicator();
						break;
					case "ShowHandSwap":
						panel.ShowHandSwapIndicator();
						break;
					case "HideHandSwap":
						panel.DisplaySwapHandIndicator( false );
						break;
					case "AddSelectCallback":
						GameManager.Instance.GhostCompleteAction += SelectGround;
						break;
					case "AddUndoCallback":
						InputManager.Instance.UndoCallback += DeselectGround;
						// Captures current action points so DeselectGround can tell when an undo
						// has returned them.
						stamina = GameManager.Instance.GetSelectedCharacter().GetCurrentActionPoint();
						break;
					case "AddExecuteCallback":
						InputManager.Instance.ExecuteCallback += ExecuteTrigger;
						break;
					case "AddAttackCallback":
						// The three attack variants set how many hits must already have landed
						// before continuing: 0, 1 or 4.
						attackCount = 0;
						GameManager.Instance.PlayerSelectGroundAction += AttackMonster;
						break;
					case "AddAttackCallback2":
						attackCount = 1;
						GameManager.Instance.PlayerSelectGroundAction += AttackMonster;
						break;
					case "AddAttackCallback3":
						attackCount = 4;
						GameManager.Instance.PlayerSelectGroundAction += AttackMonster;
						break;
					case "AddSkillCallback":
						AddSelectSkillCallBack();
						GameManager.Instance.PlayerSelectGroundAction += SkillMonster;
						break;
					case "StartBattle":
						GameManager.Instance.PlayerSelectGroundAction += ExecuteAction;
						break;
					case "CompleteMission":
						GameManager.Instance.CompleteMissionAction += CompleteMission;
						break;
					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Fades screenfade to opaque black over one second and back once, then calls Callback, which
	/// hides it and schedules the next line.
	/// </summary>
	public void fadeIn()
	{
		panel.screenfade.gameObject.SetActive( true );
		LeanTween.color( panel.screenfade, new Color( 0, 0, 0, 1 ), 1f )
			.setLoopPingPong( 1 ).setEase( LeanTweenType.easeInOutSine ).setOnComplete( Callback );
	}

	/// <summary>
	/// Every trigger ends here. It hides screenfade if present and calls ShowConversation after the
	/// delay of the instruction at conversationIndex + 1, the one about to be shown.
	/// </summary>
	private void Callback()
	{
		if( panel.screenfade != null )
		{
			panel.screenfade.gameObject.SetActive( false );
		}
		LeanTween.delayedCall( conversationList[conversationIndex + 1].delay, ShowConversation );
	}

	private void IncreaseConversationIndex()
	{
		conversationIndex++;
	}

	/// <summary>
	/// Fires on the next ghost completion and then unsubscribes itself, so it advances only once.
	/// </summary>
	private void SelectGround()
	{
		Callback();
		GameManager.Instance.GhostCompleteAction -= SelectGround;
	}

	private void DeselectGround()
	{
		// Advances only when undo has raised action points above the captured value; e.g. with 2
		// captured, restoring 3 advances and restoring 2 does not.
		int currentStamina = GameManager.Instance.GetSelectedCharacter().GetCurrentActionPoint();
		if( currentStamina > stamina )
		{
			Callback();
			InputManager.Instance.UndoCallback -= DeselectGround;
			stamina = -1;
		}
	}

	private void ExecuteTrigger()
	{
		Callback();
		InputManager.Instance.ExecuteCallback -= ExecuteTrigger;
	}

	private void AttackMonster()
	{
		// With attackCount 1, the tutorial continues on the first enemy's second recorded hit;
		// paths are hidden on every call regardless.
		if( GameManager.Instance.GetEnemyCharacterList()[ 0 ].GetNumberOfBeingAttacked() > attackCount )
		{
			GameManager.Instance.LockAllGround( false );
			Callback();
			GameManager.Instance.PlayerSelectGroundAction -= AttackMonster;
		}
		GameManager.Instance.HidePaths( false, true );
	}

	private void AddSelectSkillCallBack()
	{
		// Subscribes SelectSkill to every skill button with a SkillButton component; SelectSkill
		// removes them all after the first click.
		foreach ( GameObject skillButton in GameUiManager.Instance.GetSkillButtonsList() )
		{
			SkillButton skill = skillButton.GetComponent<SkillButton>();
			if( skill != null )
			{
				skill.selectableButtonRef.pointerClickCallback += SelectSkill;
			}
		}
	}

	private void SelectSkill()
	{
		// Unlocks the tile one step along negative y from the selected character as the skill
		// target.
		UnlockGround( new Vector2( 0, -1 ), true );
		Callback();
		foreach ( GameObject skillButton in GameUiManager.Instance.GetSkillButtonsList() )
		{
			SkillButton skill = skillButton.GetComponent<SkillButton>();
			if( skill != null )
			{
				skill.selectableButtonRef.pointerClickCallback -= SelectSkill;
			}
		}
	}

	private void SkillMonster()
	{
		Callback();
		GameManager.Instance.PlayerSelectGroundAction -= SkillMonster;
		GameManager.Instance.HidePaths( false, true );
	}

	private void ExecuteAction()
	{
		// Continues only once InputManager reports that execution is in progress.
		if( InputManager.Instance.GetIsExecuting() )
		{
			Callback();
			GameManager.Instance.PlayerSelectGroundAction -= ExecuteAction;
		}
	}

	private void CompleteMission()
	{
		// Callback reads index + 1, so this schedules instruction Count - 2; e.g. with 40
		// instructions the index becomes 37 and instruction 38 is shown next.
		conversationIndex = conversationList.Count - 3;
		Callback();
	}

	/// <summary>
	/// Makes the ground at the selected character's TempGround plus the offset clickable and places
	/// the arrow 2.2 units above it for attacks or 1.2 for moves; e.g. TempGround (3,4) with offset
	/// (-2,0) unlocks (1,4).
	/// </summary>
	private void UnlockGround( Vector2 distant, bool attack )
	{
		Character character = GameManager.Instance.GetSelectedCharacter();
		Ground ground = GameManager.Instance.GetGround( character.TempGround.GetGroundPosition().GetX() + ( int )distant.x, character.TempGround.GetGroundPosition().GetY() + ( int )distant.y );
		ground.SetIsClickable( true );
		if( attack )
		{
			conversationArrow.transform.position = ground.transform.localPosition + new Vector3( 0, 2.2f, 0 );
		}
		else
		{
			conversationArrow.transform.position = ground.transform.localPosition + new Vector3( 0, 1.2f, 0 );
		}

		FloatingObject floatObject = conversationArrow.GetComponent<FloatingObject>();
		// Rebases the FloatingObject start position to the new spot, raised by its amplitude.
		floatObject.startPos = new Vector3( conversationArrow.transform.position.x, conversationArrow.transform.position.y + floatObject.amplitude, 
										conversationArrow.transform.position.z );
	}

	/// <summary>
	/// Builds a four-slot id list from the first owned item only, since the loop returns on its
	/// first pass. A bow fills slots 2 and 3 with its new item id, and any other item fills only
	/// slot 2; a null or empty owned list returns null.
	/// </summary>
	public List<uint> GetEquippedWeaponList()
	{
		List<Item> itemOwnedList = DataManager.Instance.GetItemOwnedList();

		if( itemOwnedList != null )
		{
			for ( int i = 0; i < itemOwnedList.Count; i++ )
			{
				EquitableItem eItem = itemOwnedList[i] as EquitableItem;
				if( itemOwnedList[i].GetInfo().GetItemType() == ItemData.ItemType.Bow )
				{
					return new List<uint>(){ 0, 0, eItem.GetNewItemId(), eItem.GetNewItemId() };
				}
				else
				{
					return new List<uint>(){ 0, 0, eItem.GetNewItemId(), 0 };
				}
			}
		}

		return null;
	}

	public List<Item> GetItemOwnedList()
	{
		// A weaponId of 0 gives null; otherwise one item is created from the conversation's weapon
		// id.
		if( weaponId == 0 )
		{
			return null;
		}

		return new List<Item>(){ ItemManager.Instance.CreateItem( ( int )weaponId, 0 ) };
	}

	public List<uint> GetSkillList()
	{
		// Always a single-entry list, even when skillId is 0.
		return new List<uint>(){ skillId };
	}

	public void SetConversationCompleteCallback( Action callback )
	{
		conversationCompleteCallback = callback;
	}

	public void ResetConversationCompleteCallback()
	{
		conversationCompleteCallback = null;
	}

	public int GetCurrentConversationId()
	{
		return currentConversationId;
	}
}
