/*
 * Runs one unit on a square grid in a turn-based battle, driving its stats, movement, AI, combat,
 * animation and sound, plus nested helper types for progression (CharacterStatus), grid
 * coordinates (UnitPosition), step-by-step paths (MoveData) and attack requests (AttackData).
 * Awake builds the collections, then SetUp must run before anything else, since it fills stats,
 * component references and the animation table. Stats are layered: base, items and artifacts form
 * basicStats, and skill and buff modifiers from OnEventHappened form dynamicStats on top. Movement
 * goes through ProcessMove, which moves one cell per coroutine run and calls itself again from the
 * tween's completion until the MoveData path ends, then fires the MoveData callback. Occupancy is
 * shared with the other units through the GameManager's ground grid, which ChangeGround keeps in
 * step with CurrentGround.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base unit behaviour. ProcessAttack, GetCurrentActionPoint and the skill-cast animation hooks are
/// empty or constant here, so a unit placed on the grid is expected to be a derived class that
/// supplies them.
/// </summary>
public class Character : MonoBehaviour {

	/// <summary>
	/// Footprint size: GetOccupiedGroundPositionList covers a square of side 2*bodyRadius-1 cells,
	/// so 1 means one cell and 2 means a 3x3 block. GetCurrentStats also uses it as the attack
	/// range of melee units, and FindShortestPathToTarget only checks attack-range goals when it is
	/// at most 1.
	/// </summary>
	public int bodyRadius = 1;

	public GameObject characterGraphicRef;

	public Transform arrowSpawnPointRef;
	public Transform arcaneFlashSpawnPointRef;
	public Transform spellSpawnPointRef;
	public Transform hitEffectPointRef;
	public Transform topBuffEffectPointRef;

	public Transform effectContainerRef;

	public GameObject shadowRef;

	public SkinnedMeshRenderer characterRendererRef;

	/// <summary>
	/// ApplyMaterialToCharacter copies these into the renderer's slots by index, so no array may be
	/// longer than the renderer's own materials array. Slots past the array's length keep their
	/// current material.
	/// </summary>
	public Material[] normalMaterialsRef;
	public Material[] transparentMaterialsRef;
	public Material[] highlightMaterialsRef;

	/// <summary>
	/// Cached in SetUp and rotated by SetFacingAngle, so SetFacingAngle needs SetUp to have run
	/// first.
	/// </summary>
	private Transform characterGraphicTransform;

	protected CharacterInfo basicInfo;

	protected int characterLevel;

	/// <summary>
	/// basicStats is baseStats plus itemStats and artifactStats (each unless ignored), and
	/// currentStats is basicStats plus dynamicStats. dynamicStats is replaced only when
	/// OnEventHappened runs with updateCurrentStats set.
	/// </summary>
	protected CharacterStats baseStats;
	protected CharacterStats itemStats;
	protected CharacterStats artifactStats;
	protected CharacterStats dynamicStats;

	/// <summary>
	/// Recomputed only by UpdateBasicStats; changing any of the four layers above has no effect
	/// until that runs.
	/// </summary>
	protected CharacterStats basicStats;
	protected CharacterStats currentStats;

	/// <summary>
	/// Kept within 0 and the current max hitpoint by SetCurrentHitpoint, and shifted by
	/// UpdateCurrentStats whenever the max changes.
	/// </summary>
	protected int currentHitpoint;
	/// <summary>
	/// Reset to 0 at the start of every OnEventHappened pass; written through SetSkillDamage.
	/// </summary>
	protected int skillDamage;

	protected List<Skill> skillList;
	protected List<Item> itemList;
	protected List<Buff> buffList;

	protected bool isPlayer;

	/// <summary>
	/// The cell the unit really stands on (the centre of its footprint). ChangeGround is the only
	/// code here that also moves occupancy, so assign through ChangeGround rather than the property
	/// when occupancy matters.
	/// </summary>
	protected Ground currentGround;
	/// <summary>
	/// Planning position for a player unit. While InputManager is not executing, facing, targeting
	/// and area queries measure from here instead of CurrentGround.
	/// </summary>
	protected Ground tempGround;

	protected FacingAngles facingAngle;

	protected bool isDead;
	
	// Moving List
	protected List<UnitPosition> moveDirectionList;
	/// <summary>
	/// Cells of the player's drawn path. AddPath refuses a ground already in the stack, and
	/// RemovePathTo pops back to a chosen ground.
	/// </summary>
	protected Stack<Ground> pathHistory;
	/// <summary>
	/// Selected grounds in selection order without duplicates; GetLastSelectedGround reads the
	/// second-to-last entry.
	/// </summary>
	protected List<Ground> selectedGroundList;

	// Attack List
	protected List<Character> selectedAttackTargetList;
	/// <summary>
	/// Filled by ViewPaths with opposing units' cells, each added once;
	/// ClearCurrentAttackableGroundList unmarks and empties it.
	/// </summary>
	protected List<Ground> currentAttackableGroundList;

	// Death Ground
	private Ground lastGroundUponDeath;

	// Weapon
	protected WeaponIndexes currentWeaponIndex;

	// movementUnitTime is set to the time for actual individual moving step to the next Grid
	private float movementUnitTime;

	/// <summary>
	/// AI chase target. ProcessMoveWithAI chases it while it is set and alive, and patrols
	/// otherwise.
	/// </summary>
	private Character chasingTarget;
	/// <summary>
	/// Turns left before the chase target is dropped. OnOneTurnPassed counts it down only while it
	/// is above 0, so a target set with duration 0 stays until RemoveChasingTarget or
	/// UpdateChasingTarget clears it.
	/// </summary>
	private int chasingTimer;

	/// <summary>
	/// Every ground whose path fields FindShortestPathToTarget wrote, kept so they can be reset
	/// afterwards. It must be created before that method runs, because the method adds to it.
	/// </summary>
	private List<Ground> pathFindingGroundList;

	// Statuses
	private bool isMoveEnabled;
	private bool isAttackEnabled;
	private bool isSkillEnabled;
	private bool isStunned;
	private bool isConfusing;
	private bool isInvisible;
	
	// Idle status
	private bool isIdle;

	// Defence
	private bool isDefenceIgnored;
    private bool isCounteringAttack;
    private bool isCounteringAttackDisabled;
	
	private bool isWeaponBroken;
	
	/// <summary>
	/// Read only inside UpdateBasicStats, so changing either flag needs a following
	/// UpdateBasicStats to take effect.
	/// </summary>
	private bool isItemStatsIgnored;
	private bool isArtifactStatsIgnored;

	// Delegate Stuff
	private Action<object> onDelayActionCallback;
	/// <summary>
	/// One callback and one parameter are held. Calling DelayAction again before the delay ends
	/// replaces both, and each still-pending invoke then runs the latest pair.
	/// </summary>
	private object onDelayActionParameter;

	// Components
	private CharacterControllerScript characterControllerComponent;
	private Animator characterAnimatorComponent;

	// Animations
	private bool isPlayingWalkingAnimation;
	/// <summary>
	/// Gates the 0.2 second pause before the first step of a move. PlayWalkingAnimation clears it
	/// and RunProcessingMove sets it after the pause.
	/// </summary>
	private bool hasStartedWalking;
	/// <summary>
	/// 1 or 2 while one of the two attack clips plays, 0 after any other animation call.
	/// </summary>
	private int attackingAnimationType;

	/// <summary>
	/// Prefix for animator state names, set from the equipped weapon for players only. For example
	/// "Sword" turns "Idle" into "Sword_Idle"; when it is empty the bare action name is used.
	/// </summary>
	private string weaponAnimatorName = string.Empty;
	private string idleAnimationName = string.Empty;
	private string alternativeIdleAnimationName = string.Empty;
	
	/// <summary>
	/// Per-clip timing data chosen in SetUp by character type; it stays empty for types the switch
	/// does not list.
	/// </summary>
	private List<DataManager.AnimationData> animationDataList;

	// Alternative idle animation
	public float alternativeIdlePoseBaseInterval = 8f;
	/// <summary>
	/// The wait before each alternative idle pose is base + Random.value * extra, so with 8 and 5
	/// it falls between 8 and 13 seconds.
	/// </summary>
	public float alternativeIdlePoseExtraInterval = 5f;
	private float currentAlternativeIdleInterval;

	// Weapons
	private GameObject weaponObject;
	/// <summary>
	/// Player weapon and shield instances. OnItemsChanged destroys both and attaches new ones each
	/// time the equipment changes.
	/// </summary>
	private GameObject shieldObject;

	// Display Values
	private int displayLevel;
	/// <summary>
	/// Copies of the current stat values, refreshed at the end of every UpdateCurrentStats.
	/// </summary>
	private int displayHitpoint;
	private int displayActionPoint;
	private int displayAttackDamage;
	private int displayAttackRange;
	private int displayAttackCost;
	private int displayDefense;
	private int displayHit;
	private int displayDodge;
	private int displayCritical;
	private int displayBlock;

	// Variables for references
	public Ground CurrentGround
	{
		get
		{
			return currentGround;
		}
		set
		{
			currentGround = value;
		}
	}

	public Ground TempGround
	{
		get
		{
			return tempGround;
		}
		set
		{
			tempGround = value;
		}
	}

	// Mono Methods
	void Awake ()
	{
		// Created here rather than in SetUp so the lists exist before any other method touches
		// them.
		skillList = new List<Skill>();
		itemList = new List<Item>();
		buffList = new List<Buff>();

		pathHistory = new Stack<Ground>();
		selectedGroundList = new List<Ground>();
	
		selectedAttackTargetList = new List<Character>();
		currentAttackableGroundList = new List<Ground>();

		isIdle = false;
		isDead = false;

		// Add 4 directions to the path list
		moveDirectionList = new List<UnitPosition>();
		// Neighbour order used by RecurMove, RecurArea and FindShortestPathToTarget: +y, +x, -y,
		// -x. In this grid +y is DOWN (see UnitPosition.Down), so the first neighbour tried is the
		// one below.
		moveDirectionList.Add(new UnitPosition(0, 1));
		moveDirectionList.Add(new UnitPosition(1, 0));
		moveDirectionList.Add(new UnitPosition(0, -1));
		moveDirectionList.Add(new UnitPosition(-1, 0));

		animationDataList = new List<DataManager.AnimationData>();
	}
	
	// Use this for initialization
	void Start ()
	{
		// Starts the idle pose loop. The first trigger fires after at least
		// alternativeIdlePoseBaseInterval seconds and reads characterAnimatorComponent, which
		// SetUp assigns.
		WaitToPlayAlternativeIdleAnimation();
	}

	// Waiting the time until playing alternative idle animation
	public void WaitToPlayAlternativeIdleAnimation()
	{
		// Cancelling first keeps at most one pending invoke, so calling this repeatedly restarts
		// the countdown instead of stacking triggers.
		CancelPlayingAlternativeIdleAnimation();
		ResetCurrentAlternativeIdleInterval();

		Invoke("PlayAlternativeIdleAnimation", currentAlternativeIdleInterval);
	}

	private void PlayAlternativeIdleAnimation()
	{
		// Fires the animator trigger and then schedules the next one with a fresh random interval,
		// which makes the loop repeat until CancelPlayingAlternativeIdleAnimation runs.
		characterAnimatorComponent.SetTrigger("PlayAlternativeIdle");
		WaitToPlayAlternativeIdleAnimation();
	}

	public void CancelPlayingAlternativeIdleAnimation()
	{
		CancelInvoke("PlayAlternativeIdleAnimation");
	}

	private void ResetCurrentAlternativeIdleInterval()
	{
		// Example: base 8, extra 5, Random.value 0.4 gives 8 + 0.4 * 5 = 10 seconds.
		currentAlternativeIdleInterval = alternativeIdlePoseBaseInterval + UnityEngine.Random.value * alternativeIdlePoseExtraInterval;
	}

    /// <summary>
    /// Prepares the unit for battle. Order matters: stats are built before hitpoints, skills are
    /// added before the ON_SETUP event so their modifiers land in dynamicStats, and the hitpoint is
    /// then set to the resulting max. selectedSkillIdList may be null, in which case the unit gets
    /// no skills.
    /// </summary>
    public virtual void SetUp(CharacterInfo selectedCharacterInfo, CharacterStats selectedCharacterStats, bool isPlayer, int characterLevel, FacingAngles facingAngle, List<uint> selectedSkillIdList = null)
    {
		// Set Faction
		this.isPlayer = isPlayer;

		// Set Level
		this.characterLevel = characterLevel;

		// Set Basic Info
		this.basicInfo = selectedCharacterInfo;

		// Set Stats
		this.baseStats = selectedCharacterStats;

		// Fresh layers for every SetUp, so calling SetUp again does not keep modifiers from an
		// earlier battle.
		itemStats = new CharacterStats();
		dynamicStats = new CharacterStats();

		// Get total stats from the artifacts along with their certain levels
		artifactStats = new CharacterStats();

		// Only player units take artifact stats; other units keep the empty CharacterStats made
		// just above.
		if (isPlayer)
		{
			artifactStats = PlayerManager.Instance.GetArtifactCompleteStats();
		}

		// Setup Prefab Handlers
		GameObject thisCharacter = this.gameObject;
		thisCharacter.name = "Character: " + this.basicInfo.GetCharacterName();
		thisCharacter.transform.localPosition = Vector3.zero;

		characterControllerComponent = thisCharacter.GetComponentInChildren<CharacterControllerScript>();
		characterGraphicTransform = characterGraphicRef.transform;

		characterAnimatorComponent = thisCharacter.GetComponentInChildren<Animator>();
		
		// On the first SetUp currentStats is still null, so UpdateCurrentStats treats the old max
		// as 0: with a new max of 120 the hitpoint becomes 0 + 120 = 120. The UpdateBasicStats
		// call after it then sees an unchanged max and adds 0.
		OnItemsChanged();
		UpdateBasicStats();

		// Ids of 0 are skipped. Each skill class is resolved by name through reflection and built
		// from its SkillInfo; its level is read from PlayerManager's learned data whatever the
		// unit's faction.
		if (selectedSkillIdList != null)
		{
			// Set Skill List
			foreach (uint skillId in selectedSkillIdList)
			{
				if (skillId != 0)
				{
					Skill.SkillInfo ownedSkillInfo = SkillManager.Instance.GetSkillInfo(skillId);
	
					Skill instance = Activator.CreateInstance(Type.GetType(ownedSkillInfo.GetSkillClass()), ownedSkillInfo) as Skill;
					instance.SetLevel(PlayerManager.Instance.GetLearnedSkillData(skillId).GetSkillLevel());
					instance.Initialize(true);
	
					AddSkill(instance);
				}
			}
		}

		// Raised with updateCurrentStats true, so the skill and buff modifiers from this pass
		// replace dynamicStats before the hitpoint is set to max below.
		OnEventHappened(GameEvent.EventTypes.ON_SETUP, true);

		// Set Facing Angle
		SetFacingAngle(facingAngle);

		// Set Current Stats
		SetCurrentHitpoint(GetCurrentStats().GetHitpoint()); // Max hitpoint

		// Reset All Statuses
		ResetAllStatuses();
		
		// Boss and tutorial melee types reuse the melee monster table. Any type not listed keeps
		// the previous list (empty after Awake), and GetCurrentAttackAnimationHitTime then returns
		// -1.
		switch (basicInfo.GetCharacterType())
		{
			case CharacterData.CharacterTypes.MALE_PLAYER:
				animationDataList = DataManager.Instance.GetMaleCharacterAnimationDataList();
				break;

			case CharacterData.CharacterTypes.FEMALE_PLAYER:
				animationDataList = DataManager.Instance.GetFemaleCharacterAnimationDataList();
				break;

			case CharacterData.CharacterTypes.MELEE_ENEMY:
				animationDataList = DataManager.Instance.GetMeleeMonsterAnimationDataList();
				break;

			case CharacterData.CharacterTypes.RANGED_ENEMY:
				animationDataList = DataManager.Instance.GetRangedMonsterAnimationDataList();
				break;
			
			case CharacterData.CharacterTypes.MELEE_ENEMY_BOSS:
				animationDataList = DataManager.Instance.GetMeleeMonsterAnimationDataList();
				break;
			
			case CharacterData.CharacterTypes.MELEE_ENEMY_FOR_TUTORIAL:
				animationDataList = DataManager.Instance.GetMeleeMonsterAnimationDataList();
				break;
		}

		isDefenceIgnored = false;
		isCounteringAttack = false;
		isCounteringAttackDisabled = false;
		isWeaponBroken = false;

		// A fresh SetUp always starts without a chase target.
		chasingTarget = null;
		chasingTimer = 0;

		// Set moving speed
		movementUnitTime = selectedCharacterInfo.GetMovementUnitTime();

		// Set animation flags as default
		isPlayingWalkingAnimation = false;
		hasStartedWalking = false;
		
		// Play Idle animation
		PlayIdleAnimation();
	}

	/// <summary>
	/// Example: with weaponAnimatorName "Bow", "Run" becomes "Bow_Run". Non-player units never set
	/// a prefix here, so they use bare names.
	/// </summary>
	private string GetAnimationName(string actionName)
	{
		string name = string.Empty;

        if (weaponAnimatorName == string.Empty)
        {
            name = actionName;
        }
        else
        {
            name = weaponAnimatorName + "_" + actionName;
        }

		return name;
	}

	/// <summary>
	/// Matches the layer-0 state by name against the animation table and asks that entry for the
	/// hit frame time; the first match wins.
	/// </summary>
	public float GetCurrentAttackAnimationHitTime(bool isPrimaryHitFrame = true)
	{
        AnimatorStateInfo currentStateInfo = characterAnimatorComponent.GetCurrentAnimatorStateInfo(0);
		
		foreach (DataManager.AnimationData animationData in animationDataList)
		{
			if (currentStateInfo.IsName(animationData.GetAnimationName()))
			{
				return animationData.GetHitFrameTime(currentStateInfo, isPrimaryHitFrame);
			}
		}
		
		// -1 means no table entry matches the current state, so callers must treat a negative
		// value as no hit time.
		return -1f;
	}

	/// <summary>
	/// Looping actions cross-fade over 0.3 seconds; one-shot actions restart from time 0 on layer
	/// 0. Nothing plays when no Animator was found.
	/// </summary>
	public void PlayAnimation(string actionName, bool isLoop = false)
    {
		if (characterAnimatorComponent != null)
		{
			string animationName = GetAnimationName(actionName);

			if (isLoop)
			{
				characterAnimatorComponent.CrossFade(animationName, 0.3f);
			}
			else
			{
				characterAnimatorComponent.Play(animationName, 0, 0f);
			}
		}
	}

	/// <summary>
	/// Set from outside; RunCounteringAttack polls it and waits until it turns true before striking
	/// back.
	/// </summary>
	public void SetIsIdle(bool isIdle){
		this.isIdle = isIdle;
	}

	public bool GetIsIdle(){
		return isIdle;
	}

	public string GetIdleAnimationName()
	{
		return idleAnimationName;
	}

	public string GetAlternativeIdleAnimationName()
	{
		return alternativeIdleAnimationName;
	}

	public void PlayWalkingSound()
	{
		if (!GetIsPlayer())
		{
			AudioManagementSystem.Instance.Play_Monster_Walk();
		}
		else
		{
			AudioManagementSystem.Instance.Play_Monster_Walk();
		}
	}
	
	/// <summary>
	/// Player sounds follow the equipped weapon; a player with WeaponIndexes.NONE plays nothing.
	/// </summary>
	public void PlayAttackingSound()
	{
		if (!GetIsPlayer())
		{
			AudioManagementSystem.Instance.Play_Monster_Punch();
		}
		else
		{
			if (currentWeaponIndex == WeaponIndexes.SWORD)
			{
				AudioManagementSystem.Instance.Play_Hero_SwordAttack();
			}
			else if (currentWeaponIndex == WeaponIndexes.BOW)
			{
				AudioManagementSystem.Instance.Play_Hero_BowAttack();
			}
			else if (currentWeaponIndex == WeaponIndexes.STAFF)
			{
				AudioManagementSystem.Instance.Play_Hero_StaffAttack();
			}
		}
	}
	
	public void PlayInjuredSound()
	{
		if (!GetIsPlayer())
		{
			AudioManagementSystem.Instance.Play_Monster_Hit();
		}
		else
		{
			AudioManagementSystem.Instance.Play_Hero_Hit();
		}
	}
	
	public void PlayDefendSound()
	{
		AudioManagementSystem.Instance.Play_Hero_Defense();
	}

	public void PlayDyingSound()
	{
		AudioManagementSystem.Instance.Play_Monster_Die();
	}
	
	/// <summary>
	/// Clears the walking and attack markers and restarts the alternative idle countdown, so the
	/// alternative pose never fires in the middle of another action that was started through this
	/// method.
	/// </summary>
	public void PlayIdleAnimation()
	{
		isPlayingWalkingAnimation = false;
		attackingAnimationType = 0;

		PlayAnimation("Idle", false);
		WaitToPlayAlternativeIdleAnimation();
	}
	
	/// <summary>
	/// Clearing hasStartedWalking makes the next RunProcessingMove step wait 0.2 seconds before the
	/// first tween.
	/// </summary>
	public void PlayWalkingAnimation()
	{
		isPlayingWalkingAnimation = true;
		hasStartedWalking = false;
		attackingAnimationType = 0;

		PlayAnimation("Run", false);
	}

	/// <summary>
	/// Picks either attack clip with equal chance; GetAttackingAnimationType then reports 1 or 2.
	/// </summary>
	public void PlayAttackingAnimation()
	{
		if (UnityEngine.Random.value < 0.5f)
            PlayAttackOneAnimation();
		else
            PlayAttackTwoAnimation();
	}

	public void PlayAttackOneAnimation()
	{
		isPlayingWalkingAnimation = false;
		attackingAnimationType = 1;

		PlayAnimation("Attack_1", false);
	}
	
	public void PlayAttackTwoAnimation()
	{
		isPlayingWalkingAnimation = false;
		attackingAnimationType = 2;

		PlayAnimation("Attack_2", false);
	}
	
	public void PlaySkillAnimation()
	{
		isPlayingWalkingAnimation = false;
		attackingAnimationType = 0;

		PlayAnimation("Skill", false);
	}
	
	public void PlayCastingSkillAnimation()
	{
		isPlayingWalkingAnimation = false;
		attackingAnimationType = 0;

		PlayAnimation("Spell", false);
	}
	
	public void PlayInjuringAnimation()
	{
		isPlayingWalkingAnimation = false;
		attackingAnimationType = 0;

		PlayAnimation("Injured", false);
	}
	
	public void PlayDefendingAnimation()
	{
		isPlayingWalkingAnimation = false;
		attackingAnimationType = 0;
		
		PlayAnimation("Defend", false);
	}
	
	public void PlayDyingAnimation()
	{
		isPlayingWalkingAnimation = false;
		attackingAnimationType = 0;
		
		PlayAnimation("Die", false);
	}
	
	public bool GetIsPlayingWalkingAnimation()
	{
		return isPlayingWalkingAnimation;
	}

	public int GetAttackingAnimationType()
	{
		return attackingAnimationType;
	}

	/// <summary>
	/// Length of whatever state layer 0 is in now, which may still be the previous clip if the new
	/// state has not started yet.
	/// </summary>
	public float GetCurrentAnimationClipLength()
	{
		return characterAnimatorComponent.GetCurrentAnimatorStateInfo(0).length;
	}

	/// <summary>
	/// Scans every clip of the controller; if several share the name the last one wins. Returns 0
	/// when there is no Animator or no clip with that name.
	/// </summary>
	private float GetAnimationClipLength(string animationClipName)
	{
		float returnValue = 0f;

		if (characterAnimatorComponent != null)
		{
			RuntimeAnimatorController animatorController = characterAnimatorComponent.runtimeAnimatorController;
			for (int i = 0; i < animatorController.animationClips.Length; i++)
			{
				if (animatorController.animationClips[i].name == animationClipName)
				{
					returnValue = animatorController.animationClips[i].length;
				}
			}
		}

		return returnValue;
	}

	/// <summary>
	/// Measures from TempGround for a planning player and from CurrentGround otherwise. The axis
	/// with the larger distance decides, and ties go to the horizontal axis. Example: from (2,2) to
	/// (3,0), dx = 1 and dy = -2, so |dy| wins and a negative dy gives UP. From (2,2) to (3,3) it
	/// is a tie and gives RIGHT; the same cell gives LEFT.
	/// </summary>
	public FacingAngles GetFacingAngleToTargetPosition(UnitPosition facingPosition)
	{
		UnitPosition thisPosition = null;
		if (GetIsPlayer())
		{
			if (!InputManager.Instance.GetIsExecuting())
			{
				thisPosition = TempGround.GetGroundPosition();
			}
			else
			{
				thisPosition = CurrentGround.GetGroundPosition();
			}
		}
		else
		{
			thisPosition = CurrentGround.GetGroundPosition();
		}

		int xDistance = facingPosition.GetX() - thisPosition.GetX();
		int yDistance = facingPosition.GetY() - thisPosition.GetY();

		// y grows downward on this grid, so a negative y distance means the target is UP.
		if (Mathf.Abs(yDistance) > Mathf.Abs(xDistance))
		{
			if (yDistance < 0)
			{
				return FacingAngles.UP;
			}
			else
			{
				return FacingAngles.DOWN;
			}
		}
		else
		{
			if (xDistance > 0)
			{
				return FacingAngles.RIGHT;
			}
			else
			{
				return FacingAngles.LEFT;
			}
		}
	}

	public void UpdateFacingAngles(UnitPosition facingPosition)
	{
		SetFacingAngle(GetFacingAngleToTargetPosition(facingPosition));
	}

	/// <summary>
	/// Turns an angle into a one-cell step using the same axes as UnitPosition.Up/Down/Left/Right.
	/// </summary>
	public UnitPosition ConvertFacingAngleToUnitPosition(FacingAngles facingAngle)
	{
		if (facingAngle == FacingAngles.UP)
		{
			return new UnitPosition(0, -1);
		}

		if (facingAngle == FacingAngles.DOWN)
		{
			return new UnitPosition(0, 1);
		}

		if (facingAngle == FacingAngles.LEFT)
		{
			return new UnitPosition(-1, 0);
		}

		if (facingAngle == FacingAngles.RIGHT)
		{
			return new UnitPosition(1, 0);
		}

		// NONE maps to a zero step, which callers compare as no direction.
		return new UnitPosition(0, 0);
	}

	/// <summary>
	/// Planning view for the unit standing on tempGround. It asks GameManager for paths toward the
	/// four map edges in the same row and column. When the action points cover the attack cost, it
	/// also marks every cell of each opposing unit within attack range as attackable.
	/// </summary>
	public void ViewPaths()
	{
		Vector2 vector2a = new Vector2(tempGround.GetGroundPosition().GetX(), tempGround.GetGroundPosition().GetY());

		// The second argument is the edge cell in the same column (y = 0 and y = height - 1) or
		// the same row (x = 0 and x = width - 1).
		GameManager.Instance.CalculatePaths(tempGround.GetGroundPosition(), new UnitPosition(tempGround.GetGroundPosition().GetX(), 0), this);
		GameManager.Instance.CalculatePaths(tempGround.GetGroundPosition(), new UnitPosition(tempGround.GetGroundPosition().GetX(), GameManager.Instance.GetMapHeight() - 1), this);

		GameManager.Instance.CalculatePaths(tempGround.GetGroundPosition(), new UnitPosition(0, tempGround.GetGroundPosition().GetY()), this);
		GameManager.Instance.CalculatePaths(tempGround.GetGroundPosition(), new UnitPosition(GameManager.Instance.GetMapWidth() - 1, tempGround.GetGroundPosition().GetY()), this);

		// In the base class GetCurrentActionPoint returns 0, so this only passes there when the
		// attack cost is 0 or less.
		if (GetCurrentActionPoint() >= GetCurrentStats().GetAttackCost())
		{
			List<Ground> groundList = GetAttackableGroundList();
			foreach (Ground ground in groundList)
			{
				Character currentOccupier = ground.GetOccupier();
				// Only units of the other faction count; a bigger unit's whole footprint is
				// marked, not just the cell found in range.
				if (currentOccupier != null && currentOccupier.GetIsPlayer() != isPlayer)
				{
					List<Ground> occupiedGroundList = currentOccupier.GetOccupiedGroundList();
					foreach (Ground occupiedGround in occupiedGroundList)
					{
						// The Contains check keeps a cell shared by several lookups from being
						// added twice.
						if (!currentAttackableGroundList.Contains(occupiedGround))
						{
							occupiedGround.SetIsAttackable(true);
							currentAttackableGroundList.Add(occupiedGround);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the step coroutine by name. Each completed step calls this again, so a path of n
	/// cells runs the coroutine n times.
	/// </summary>
	public virtual void ProcessMove(object moveDataObject)
	{
		StartCoroutine("RunProcessingMove", moveDataObject);
	}

	/// <summary>
	/// Moves one cell per run. It first decides whether the move ends here (last index, ended flag,
	/// or a piercing stop); if not, it gives OnCharacterMove two chances to take over, tweens to
	/// the next cell, and on arrival updates occupancy, runs the trap check and either continues or
	/// finishes.
	/// </summary>
	IEnumerator RunProcessingMove(object moveDataObject)
	{
		MoveData moveDataComponent = moveDataObject as MoveData;

		// A unit that died mid-move finishes at once: the callback runs and the path highlight is
		// cleared without any further steps.
		if (GetIsDead())
		{
			// Zoom out if zooming in is still running
			if (GameManager.Instance.gameViewCameraRef.GetIsZoomingIn())
			{
				GameManager.Instance.gameViewCameraRef.ZoomOutToNormal();
			}

			moveDataComponent.ProcessCallbackFunction();

			for (int i = 0; i < moveDataComponent.GetSelectedPath().Count; i++)
			{
				UnitPosition pos = moveDataComponent.GetSelectedPath()[i];
				GameManager.Instance.GetGround(pos.GetX(), pos.GetY()).SetIsSelectable(false);
			}

			yield break;
		}

		// currentPos is not read below; the step works from nextPos and the index in
		// moveDataComponent.
		UnitPosition currentPos = moveDataComponent.GetCurrentPosition();
		UnitPosition nextPos = moveDataComponent.GetNextPosition();
		
		// Piercing movement: check if the next position is occupied by an enemy
        bool isMoveEnded = false;

		// IsLastPosition is true when moveIndex is Count - 1, so a path holding only the start
		// cell ends at once and still fires the callback.
		if (moveDataComponent.IsLastPosition() || moveDataComponent.GetIsMoveEnded())
		{
			isMoveEnded = true;
		}
		else if (GetCurrentStats().GetAttackRange() == 0)
		{
			// Piercing units (attack range 0) stop before a non-player unit that cannot be passed:
			// for example moving right from (1,1), with a non-player at (2,1) and a wall or any
			// unit at (3,1), the move ends at (1,1). An off-map cell beyond does not stop the
			// move.
			UnitPosition moveDir = moveDataComponent.GetNextDirection();

			Ground nextGround = GameManager.Instance.GetGround(nextPos.GetX(), nextPos.GetY());
			if (nextGround != null)
			{
				Character nextGroundOccupier = nextGround.GetOccupier();
				// The check is whether the occupier is a non-player unit, not whether it belongs
				// to the other faction.
				if (nextGroundOccupier != null && !nextGroundOccupier.GetIsPlayer())
				{
					// Ground after the next position
					UnitPosition nextNextPos = nextPos + moveDir;

					Ground nextNextGround = GameManager.Instance.GetGround(nextNextPos.GetX(), nextNextPos.GetY());
					if (nextNextGround != null)
					{
						// Blocked terrain or any occupier beyond the unit ends the move.
						if (nextNextGround.GetIsBlocked() || nextNextGround.GetOccupier() != null)
						{
							// Just stop on the next position
							isMoveEnded = true;
						}
					}
				}
			}
		}

		// Ending clears the path highlight, plays RunEnd if the walk loop was still playing, and
		// runs the callback exactly once for this MoveData.
		if (isMoveEnded)
		{
			// Rest selected path
			for (int i = 0; i < moveDataComponent.GetSelectedPath().Count; i++)
			{
				UnitPosition pos = moveDataComponent.GetSelectedPath()[i];
				GameManager.Instance.GetGround(pos.GetX(), pos.GetY()).SetIsSelectable(false);
			}

			if (isPlayingWalkingAnimation)
			{
				characterAnimatorComponent.Play(GetAnimationName("RunEnd"));
				isPlayingWalkingAnimation = false;
			}

			moveDataComponent.ProcessCallbackFunction();
		}
		else
		{
			// Pass 0 drops running smoke behind the unit using the facing before this step; pass 1
			// turns toward nextPos. OnCharacterMove is asked after each pass, and a true answer
			// leaves this coroutine without moving or calling the MoveData callback.
			for (int i = 0; i <= 1; i++)
			{
				if (i == 1)
				{
					UpdateFacingAngles(nextPos);
				}
				else
				{
					GameObject runningSmokeObj = Instantiate(GameManager.Instance.GetRunningSmokeReferenceObject()) as GameObject;
					runningSmokeObj.transform.position = this.transform.position;

					// Rotating the smoke by the graphic's yaw plus 180 degrees points it opposite
					// to where the unit currently faces.
					runningSmokeObj.transform.eulerAngles = new Vector3(0f, characterGraphicRef.transform.eulerAngles.y + 180f, 0f);
				}

				if (OnCharacterMove(moveDataObject))
				{
					yield break;
				}
			}

			// Make a slight delay before walking
			if (!hasStartedWalking)
			{
				// Only before the first step after PlayWalkingAnimation; later steps start
				// straight away.
				yield return new WaitForSeconds(0.2f);

				hasStartedWalking = true;
			}
			
			float movingTime = movementUnitTime;
			LeanTweenType movingEaseType = LeanTweenType.linear;

			// Set speed to the last if there's less than one movement unit to the target position
			if (moveDataComponent.GetNextPosition() == moveDataComponent.GetLastPosition())
			{
				// GetNextPosition and GetLastPosition hand out elements of the same list, so the
				// reference comparison above holds exactly when the next index is the last one.
				// The final step then takes twice as long with an ease-out, for example 0.25 s
				// becomes 0.5 s, and RunEnd starts during it.
				movingTime = movementUnitTime * 2;
				movingEaseType = LeanTweenType.easeOutCirc;

				if (isPlayingWalkingAnimation)
				{
					characterAnimatorComponent.Play(GetAnimationName("RunEnd"));
				}
			}

			// The index moves forward before the tween, so GetCurrentPosition now names the
			// destination cell. Occupancy still stays on the old cells until the tween completes.
			moveDataComponent.SetMoveIndex(moveDataComponent.GetMoveIndex() + 1);
			UnitPosition selectedPos = moveDataComponent.GetCurrentPosition();
            Ground selectedGround = GameManager.Instance.GetGround(selectedPos.GetX(), selectedPos.GetY());

            // Tweens to half a unit above the ground's position. The MoveData travels as the
            // completion parameter, and every step's completion leads to either another
            // ProcessMove or the final callback.
            LeanTween.move(this.gameObject, selectedGround.transform.position + (Vector3.up * 0.5f), movingTime).setOnComplete(delegate (object moveDataParam)
            {
                // Runs before ChangeGround, so an override still sees the previous CurrentGround.
                OnCharacterMoveComplete();

                MoveData _moveData = moveDataParam as MoveData;

                UnitPosition _selectedPos = _moveData.GetCurrentPosition();
                Ground _selectedGround = GameManager.Instance.GetGround(_selectedPos.GetX(), _selectedPos.GetY());
                // Occupancy moves only after arrival: the old footprint is released and the new
                // one claimed here.
                ChangeGround(_selectedGround);

                // A false answer (a trap reported the unit dead) stops the path, clears the
                // highlight and fires the callback after one second.
                if (OnCharacterEnterGround())
				{
					ProcessMove(moveDataParam);
				}
				else
				{
					// Close path selection
					for (int i = 0; i < moveDataComponent.GetSelectedPath().Count; i++)
					{
						UnitPosition pos = moveDataComponent.GetSelectedPath()[i];
						GameManager.Instance.GetGround(pos.GetX(), pos.GetY()).SetIsSelectable(false);
					}

					// Give a little time to see the ground disappearing animation
					LeanTween.delayedCall(1f, delegate ()
					{
						_moveData.ProcessCallbackFunction();
					});
				}

            }, moveDataComponent).setEase(movingEaseType);
		}
	}

	/// <summary>
	/// AI movement entry point. callbackFunction goes into the MoveData and runs when the move
	/// ends.
	/// </summary>
	public void ProcessMoveWithAI(Action callbackFunction)
	{
		// Drops an invisible chase target first, so invisibility makes the unit fall back to
		// patrolling.
		UpdateChasingTarget();


		// A dead or absent target sends the unit on patrol instead of chasing.
		if (chasingTarget == null || chasingTarget.GetIsDead())
		{
			ProcessAiMoveToPatrol(callbackFunction);
		}
		else
		{
			ProcessAiMoveToChaseTarget(callbackFunction);
		}
	}

	/// <summary>
	/// Builds a random walk of up to one cell per action point, then runs it through ProcessMove.
	/// After a successful step it prefers the same direction again; failed candidates are removed
	/// one by one, and the walk stops when none are left.
	/// </summary>
	private void ProcessAiMoveToPatrol(Action callbackFunction)
	{
		List<UnitPosition> selectedPath = new List<UnitPosition>();

		List<UnitPosition> posList = new List<UnitPosition>();
		UnitPosition currentPos = CurrentGround.GetGroundPosition();

		// The path starts with the current cell, so with moves disabled or nothing free the path
		// has one entry and ProcessMove ends it at once.
		selectedPath.Add(currentPos);

		// Example with 3 action points at (2,2): a random pick of (1,0) reaches (3,2) and spends 1
		// point. The next round tries (1,0) again toward (4,2); if that is blocked, it picks at
		// random from the three other directions. (-1,0) is refused because (2,2) is already on
		// the path.
		if (GetIsMoveEnabled())
		{
			// Path history for not to return to already moved direction
			UnitPosition previousDirection = null;

			// Whether the direction list needs to be reset
			bool isNotFinalPositionInSight = true;
			
			// Until used up all the action points
			int remainingActionPoint = GetCurrentActionPoint();

			// The loop ends because every failing round removes a candidate from posList, and an
			// empty posList sets the points to 0.
			while (remainingActionPoint > 0)
			{
				UnitPosition selectedDir = null;

				// Reset direction list after a successful step
				if (isNotFinalPositionInSight)
				{
					// Reset direction list
					posList = new List<UnitPosition>();
					posList.Add(new UnitPosition(0, 1));
					posList.Add(new UnitPosition(1, 0));
					posList.Add(new UnitPosition(0, -1));
					posList.Add(new UnitPosition(-1, 0));

					// Left false until the next successful step, so failed rounds keep shrinking
					// the same candidate list instead of refilling it.
					isNotFinalPositionInSight = false;

					// Remove the direction if the character has been moved for the direction before
					if (previousDirection != null)
					{
						// Keep going straight: the previous direction becomes this round's choice
						// and leaves the candidate list, so it is tried only once per round of
						// candidates.
						selectedDir = previousDirection;
						// previousDirection is always one of the four directions just added, so
						// the index found here is never -1.
						posList.RemoveAt(UnitPosition.GetIndexOfFirstSameValue(posList, previousDirection));
					}
				}
				
				// Head for the facing direction if a target is in sight
				List<Ground> attackableGroundList = GetTargetingGroundList(basicInfo.GetSightRange(), true);

				// If a visible unit of the other faction is within sight range in the current
				// facing direction, and that direction is still a candidate, the step heads that
				// way. The facing does not change while planning, so every round checks the same
				// ray.
				foreach (Ground attackableGround in attackableGroundList)
				{
					Character attackTarget = attackableGround.GetOccupier();

					// The sight range comes from basicInfo, not the stats, and the check uses only
					// the facing ray.
					if (attackTarget != null && !attackTarget.GetIsInvisible() && attackTarget.GetIsPlayer() != GetIsPlayer() && UnitPosition.IsInsideList(posList, ConvertFacingAngleToUnitPosition(facingAngle)))
					{
						selectedDir = ConvertFacingAngleToUnitPosition(facingAngle);
					}
				}

				// Candidates are removed whether or not they work out, so each direction is tried
				// at most once per candidate round.
				if (posList.Count > 0)
				{
					// The direction to head for may be predetermined
					if (selectedDir == null)
					{
						int randomNo = UnityEngine.Random.Range(0, posList.Count);
						selectedDir = posList[randomNo];

						// Remove selected direction
						posList.RemoveAt(randomNo);
					}
					else
					{
						// A preset direction may already be out of posList (the repeated previous
						// direction), hence the >= 0 guard.
						int selectedIndex = UnitPosition.GetIndexOfFirstSameValue(posList, selectedDir);
						if (selectedIndex >= 0)
						{
							posList.RemoveAt(selectedIndex);
						}
					}

					// Check selected spot
					bool isAvailableSpace = false;
					// currentPos tracks the planned end of the path, not the unit's real cell.
					UnitPosition selectedPos = currentPos + selectedDir;

					// Cells already on the planned path are never entered twice.
					if (!UnitPosition.IsInsideList(selectedPath, selectedPos))
					{
						Ground selectedGround = GameManager.Instance.GetGround(selectedPos.GetX(), selectedPos.GetY());
						if (selectedGround != null)
						{
							if (IsAbleToFitInGround(selectedGround))
							{
								Character opponent = selectedGround.GetOccupier();

								// Beyond the footprint check, the cell must be empty, the unit
								// itself, or a visible unit of the other faction.
								if (opponent == null || opponent == this || (opponent.GetIsPlayer() != this.isPlayer && !opponent.GetIsInvisible()))
								{
									isAvailableSpace = true;
								}
							}
						}

						if (isAvailableSpace)
						{
							selectedPath.Add(selectedPos);

							currentPos = selectedPos;
							previousDirection = selectedDir;

							// Reset all status for the next movement
							isNotFinalPositionInSight = true;

							remainingActionPoint--;
						}
					}
				}
				else
				{
					// No candidates left: end planning with whatever path has been built.
					remainingActionPoint = 0;
				}
			}
		}

		if (GameManager.Instance.gameViewCameraRef.GetIsZoomingIn())
		{
			GameManager.Instance.gameViewCameraRef.ZoomOutToNormal();
		}

		// Starts the walk loop and footstep sound even when the path has no step beyond the start.
		if (!GetIsPlayingWalkingAnimation())
		{
			PlayWalkingAnimation();
			PlayWalkingSound();
		}

		// Starts at index 0, the current cell.
		ProcessMove(new MoveData(selectedPath, 0, callbackFunction));
	}

	/// <summary>
	/// Plans a path toward the chase target with FindShortestPathToTarget, retries ignoring units
	/// when the first search fails, cuts the route to the action points and stops before the first
	/// cell held by a blocking unit.
	/// </summary>
	private void ProcessAiMoveToChaseTarget(Action callbackFunction)
	{
		List<UnitPosition> selectedPath = new List<UnitPosition>();
		selectedPath.Add(CurrentGround.GetGroundPosition());

		if (GetIsMoveEnabled())
		{
			// Path finding references
			pathFindingGroundList = new List<Ground>();
			bool isPathDiscovered = false;

			// The target's CurrentGround is the goal; FindShortestPathToTarget writes the back
			// link into it once it is reached.
			Ground targetGround = chasingTarget.CurrentGround;

			// pathFindingGroundList was made just above, so every ground touched here can be reset
			// afterwards.
			FindShortestPathToTarget(CurrentGround, 0, targetGround);
			Ground finalDestinationGround = targetGround;

			// Failed to find a path -> Try find a path ignoring characters
			if (finalDestinationGround.GetPrevGround() == null)
			{
				// Reset path parameters for new path finding
				foreach (Ground groundForPath in pathFindingGroundList)
				{
					groundForPath.ResetPathFinding();
				}

				// The second search lets the route run through occupied cells; the occupier check
				// further down still cuts the path short.
				FindShortestPathToTarget(CurrentGround, 0, targetGround, true);
			}
			
			// True when a usable path has been found. It turns false when the back links do not lead
			// to the current ground.
			isPathDiscovered = true;
			// Filled by walking back links from the goal, so it comes out goal-first and is
			// reversed below.
			List<Ground> groundsToMove = new List<Ground>();

			// Path has been found, Select grounds for movement
			if (finalDestinationGround.GetPrevGround() != null)
			{
				// The first entry is the target's own ground, so after Reverse it is the last cell
				// of the route.
				while (finalDestinationGround != CurrentGround)
				{
					groundsToMove.Add(finalDestinationGround);
					finalDestinationGround = finalDestinationGround.GetPrevGround();

					if (finalDestinationGround == null)
					{
						isPathDiscovered = false;
						break;
					}
				}

				if (isPathDiscovered)
				{
					// After reversing, index 0 is the cell next to the unit and the last index is
					// the goal.
					groundsToMove.Reverse();
				}
			}
			else
			{
				isPathDiscovered = false;
			}

			// If path is available, Choose action points amount of grounds closest to the ground which the character is standing on
			if (isPathDiscovered)
			{
				// Example: 6 cells on the route and 4 action points keep the first 4 cells.
				int maxGroundToMove = groundsToMove.Count;
				int actionPoint = GetCurrentActionPoint();

				if (actionPoint < maxGroundToMove)
				{
					maxGroundToMove = actionPoint;
				}

				// Choose action points amount of grounds
				groundsToMove = groundsToMove.GetRange(0, maxGroundToMove);

				// Stops at the first cell whose occupier is another visible unit of the same
				// faction (unless confused) or any invisible unit; empty cells, the unit itself
				// and visible opponents pass.
				for (int i = 0; i < groundsToMove.Count; i++)
				{
					Ground ground = groundsToMove[i];
	
					Character currentOccupier = ground.GetOccupier();
	
                    if (currentOccupier == null || ((currentOccupier == this || currentOccupier.GetIsPlayer() != isPlayer || isConfusing) && !currentOccupier.GetIsInvisible()))
                    {
						selectedPath.Add(ground.GetGroundPosition());
					}
					else
					{
						// An occupier disturbs the path
						break;
					}
				}
			}

			// Clears the path fields written by the search so the next search starts from clean
			// grounds.
			foreach (Ground groundForPath in pathFindingGroundList)
			{
				groundForPath.ResetPathFinding();
			}
		}

		if (GameManager.Instance.gameViewCameraRef.GetIsZoomingIn())
		{
			GameManager.Instance.gameViewCameraRef.ZoomOutToNormal();
		}
		
		// Process move only if there's at least one path except the start position
		if (selectedPath.Count > 1)
		{
			// The walk animation and sound start only when there is a step to take; ProcessMove
			// still runs, so a one-cell path still fires the callback.
			if (!GetIsPlayingWalkingAnimation())
			{
				PlayWalkingAnimation();
				PlayWalkingSound();
			}
		}

		ProcessMove(new MoveData(selectedPath, 0, callbackFunction));
	}

	/// <summary>
	/// Finds units the AI could hit now. The returned list is never null. True means at least one
	/// target was found, and then the path highlight of moveDataComponent (if given) is cleared.
	/// </summary>
	public bool ProcessAiAttack(out List<Character> attackableTargetList, MoveData moveDataComponent = null)
	{
		// A unit that cannot attack returns false with an empty list.
		attackableTargetList = new List<Character>();

		if (!GetIsAttackEnabled())
		{
			return false;
		}

		// 1. Check if there's an enemy nearby
		List<Ground> attackableGroundListForBody = GetAttackableGroundList(false);
		// Starts from the ray in the facing direction; the two side cells are added when they
		// appear in the all-direction list (on the map, and not walled off).
		List<Ground> attackableGroundList = GetAttackableGroundList(true);
		UnitPosition currentPosition = CurrentGround.GetGroundPosition();

		// Example facing UP at (4,4) with range 1: (4,3) comes from the facing ray, and (3,4) and
		// (5,4) are added when listed. With NONE no side cells are added.
		switch (facingAngle)
		{
			case FacingAngles.UP:
			case FacingAngles.DOWN:
				Ground leftGround = GameManager.Instance.GetGround(currentPosition + UnitPosition.Left, true);
				Ground rightGround = GameManager.Instance.GetGround(currentPosition + UnitPosition.Right, true);

				if (attackableGroundListForBody.Contains(leftGround))
				{
					attackableGroundList.Add(leftGround);
				}

				if (attackableGroundListForBody.Contains(rightGround))
				{
					attackableGroundList.Add(rightGround);
				}
				break;

			case FacingAngles.LEFT:
			case FacingAngles.RIGHT:
				Ground upGround = GameManager.Instance.GetGround(currentPosition + UnitPosition.Up, true);
				Ground downGround = GameManager.Instance.GetGround(currentPosition + UnitPosition.Down, true);

				if (attackableGroundListForBody.Contains(upGround))
				{
					attackableGroundList.Add(upGround);
				}

				if (attackableGroundListForBody.Contains(downGround))
				{
					attackableGroundList.Add(downGround);
				}
				break;
		}

		// A unit counts if it is not this unit, belongs to the other faction (any faction while
		// confused) and is visible. A unit covering several listed cells is added once per cell.
		foreach (Ground attackableGround in attackableGroundList)
		{
			Character attackTarget = attackableGround.GetOccupier();
			if (attackTarget != null && attackTarget != this)
			{
				if (attackTarget.GetIsPlayer() != isPlayer || isConfusing)
				{
					if (!attackTarget.GetIsInvisible())
					{
						attackableTargetList.Add(attackTarget);
					}
				}
			}
		}

		// The path highlight is cleared only when there is something to attack.
		if (attackableTargetList.Count > 0)
		{
			if (moveDataComponent != null)
			{
				for (int i = 0; i < moveDataComponent.GetSelectedPath().Count; i++)
				{
					UnitPosition pos = moveDataComponent.GetSelectedPath()[i];
					GameManager.Instance.GetGround(pos.GetX(), pos.GetY()).SetIsSelectable(false);
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Enumerates walks of exactly remainingDistance steps from currentPos and stores in pathList
	/// those ending on an unoccupied cell. A cell reached in fewer steps by a stored path blocks
	/// the longer walk, and stored paths that reach the cell in more steps are removed.
	/// </summary>
	protected void RecurMove(UnitPosition currentPos, int remainingDistance, List<UnitPosition> posList, ref List<List<UnitPosition>> pathList)
	{
		// At the end of the walk only the last cell's occupier decides; posList must hold at least
		// one position and its ground must exist.
		if (remainingDistance == 0)
		{
			UnitPosition lastPos = posList[posList.Count - 1];
			Ground groundAtLastPos = GameManager.Instance.GetGround(lastPos.GetX(), lastPos.GetY());
			
			if (groundAtLastPos.GetOccupier() == null)
			{
				pathList.Add(posList);
			}

			return;
		}

		// Each new position's distance is one more than the current one, so distances count steps
		// only from a start whose distance was set; a fresh UnitPosition starts at -1.
		foreach (UnitPosition moveDir in moveDirectionList)
		{
			UnitPosition selectedPos = currentPos + moveDir;

			// Increase distance because the movement makes character go one step forward
			selectedPos.SetDistance(currentPos.GetDistance() + 1);

			// A walk never crosses itself.
			if (!UnitPosition.IsInsideList(posList, selectedPos))
			{
				// To make a character stop when he is able to move further
				List<List<UnitPosition>> pathListToDelete = new List<List<UnitPosition>>();
				bool isBetterPathAvailable = false;

				// Example: if a stored path reaches (3,2) at distance 2 and this walk reaches it
				// at 3, the walk stops; if the stored one reached it at 4, that path is deleted.
				foreach (List<UnitPosition> path in pathList)
				{
                    UnitPosition samePos = UnitPosition.GetSamePosition(path, selectedPos);
					if (samePos != null)
					{
                        int samePosDistance = samePos.GetDistance();
						if (samePosDistance < selectedPos.GetDistance())
						{
							isBetterPathAvailable = true;
							break;
						}
						else if (samePosDistance > selectedPos.GetDistance())
						{
							pathListToDelete.Add(path);
						}
					}
				}

				// Removed after the scan so pathList is not changed while it is being enumerated.
				foreach (List<UnitPosition> pathToDelete in pathListToDelete)
				{
					pathList.Remove(pathToDelete);
				}

				if (!isBetterPathAvailable)
				{
                    Ground groundAtSelectedPos = GameManager.Instance.GetGround(selectedPos.GetX(), selectedPos.GetY());
                    if (groundAtSelectedPos != null)
					{
						Character occupier = groundAtSelectedPos.GetOccupier();

						// Allow to pass through a friend
						if (IsAbleToFitInGround(groundAtSelectedPos))
						{
							// The walk can pass through cells held by a visible player unit,
							// whatever this unit's own faction.
							if (occupier == null || (occupier.GetIsPlayer() && !occupier.GetIsInvisible()))
							{
								// Each branch gets its own copy of the walk, so sibling branches
								// do not share or change each other's lists.
								List<UnitPosition> newPosList = new List<UnitPosition>();
								foreach (UnitPosition pos in posList)
								{
									newPosList.Add(pos);
								}

								newPosList.Add(selectedPos);

								RecurMove(selectedPos, remainingDistance - 1, newPosList, ref pathList);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// True when every footprint cell at targetGround is on the map, not blocked, and not held by
	/// another unit of the same faction (same-faction units do not count while confused). Opponents
	/// and this unit itself never fail the check here.
	/// </summary>
	private bool IsAbleToFitInGround(Ground targetGround)
	{
		List<Ground> occupiedGroundList = GetOccupiedGroundList(targetGround);
		foreach (Ground groundForOccupation in occupiedGroundList)
		{
            // Not Inside the map
            if (groundForOccupation == null)
            {
                return false;
            }

			// If any conflicts with BLOCK
			if (groundForOccupation.GetIsBlocked())
			{
				return false;
			}

			// If there's no conflict with Block but another character exists
			Character found = groundForOccupation.GetOccupier();
			// Example: a player unit of bodyRadius 2 moving onto (5,5) checks the 9 cells from
			// (4,4) to (6,6); any other player unit in them fails the check unless this unit is
			// confused.
			if (found != null && found != this && (found.GetIsPlayer() == isPlayer && !isConfusing))
			{
				return false;
			}
		}

		return true;
	}
	
	public List<Ground> GetOccupiedGroundList()
	{
		return GetOccupiedGroundList(CurrentGround);
	}

	/// <summary>
	/// The list keeps the footprint's order and holds null for footprint cells off the map.
	/// </summary>
	public List<Ground> GetOccupiedGroundList(Ground targetGround)
	{
		List<Ground> occupiedGroundList = new List<Ground>();

		List<UnitPosition> posList = GetOccupiedGroundPositionList(targetGround.GetGroundPosition());
		foreach (UnitPosition selectedPos in posList)
		{
			Ground selectedGround = GameManager.Instance.GetGround(selectedPos.GetX(), selectedPos.GetY());
			occupiedGroundList.Add(selectedGround);
		}

		return occupiedGroundList;
	}

	public List<UnitPosition> GetOccupiedGroundPositionList()
	{
		return GetOccupiedGroundPositionList(CurrentGround.GetGroundPosition());
	}

	/// <summary>
	/// Example: bodyRadius 2 at (5,5) gives extra 1 and 9 positions, x from 4 to 6 and y from 4 to
	/// 6 with y varying fastest. bodyRadius 1 gives just (5,5), and bodyRadius 0 gives an empty
	/// list.
	/// </summary>
	public List<UnitPosition> GetOccupiedGroundPositionList(UnitPosition targetGroundPosition)
	{
		List<UnitPosition> posList = new List<UnitPosition>();

		int xStart = targetGroundPosition.GetX();
		int yStart = targetGroundPosition.GetY();

		// Cells reach this far from the centre on each axis.
		int extra = bodyRadius - 1;

		for (int i = xStart - extra; i <= xStart + extra; i++)
		{
			for (int j = yStart - extra; j <= yStart + extra; j++)
			{
				posList.Add(new UnitPosition(i, j));
			}
		}

		return posList;
	}

	/// <summary>
	/// Empty in the base class; RunCounteringAttack calls it, so a counterattack does nothing
	/// unless a derived class overrides it.
	/// </summary>
	public virtual void ProcessAttack(AttackData attackDataComponent)
	{
	}

	/// <summary>
	/// Turns toward a random neighbour of the centre cell that is on the map and not blocked;
	/// occupants are ignored. If all four are blocked the facing is left unchanged.
	/// </summary>
	public void FaceToRandomUnblockedAngle()
	{
		UnitPosition currentPos = CurrentGround.GetGroundPosition();

		List<UnitPosition> moveDirectionList = new List<UnitPosition>();
		moveDirectionList.Add(new UnitPosition(0, 1));
		moveDirectionList.Add(new UnitPosition(1, 0));
		moveDirectionList.Add(new UnitPosition(0, -1));
		moveDirectionList.Add(new UnitPosition(-1, 0));

		List<FacingAngles> unblockedAngleList = new List<FacingAngles>();

		// Indexes follow the local list: 0 is +y (DOWN), 1 is +x (RIGHT), 2 is -y (UP) and 3 is -x
		// (LEFT).
		for (int i = 0; i < moveDirectionList.Count; i++)
		{
			UnitPosition moveDir = moveDirectionList[i];

			Ground selectedGround = GameManager.Instance.GetGround(currentPos.GetX() + moveDir.GetX(), currentPos.GetY() + moveDir.GetY());
			if (selectedGround != null && !selectedGround.GetIsBlocked())
			{
				switch (i)
				{
					case 0:
						unblockedAngleList.Add(FacingAngles.DOWN);
						break;

					case 1:
						unblockedAngleList.Add(FacingAngles.RIGHT);
						break;

					case 2:
						unblockedAngleList.Add(FacingAngles.UP);
						break;

					case 3:
						unblockedAngleList.Add(FacingAngles.LEFT);
						break;
				}
			}
		}

		if (unblockedAngleList.Count > 0)
		{
			SetFacingAngle(unblockedAngleList[UnityEngine.Random.Range(0, unblockedAngleList.Count)]);
		}
	}

	/// <summary>
	/// The sign of each axis difference, so diagonals are possible: from (1,1) to (4,0) the result
	/// is (1,-1), and equal positions give (0,0).
	/// </summary>
	protected UnitPosition GetDirection(UnitPosition fromPos, UnitPosition toPos)
	{
		UnitPosition dir = new UnitPosition(0, 0);

		if (toPos.GetX() > fromPos.GetX())
		{
			dir.SetX(1);
		}
		else if (toPos.GetX() < fromPos.GetX())
		{
			dir.SetX(-1);
		}

		if (toPos.GetY() > fromPos.GetY())
		{
			dir.SetY(1);
		}
		else if (toPos.GetY() < fromPos.GetY())
		{
			dir.SetY(-1);
		}

		return dir;
	}
	
	public void Attack(Character target)
    {
        // Reset the target's defence ignoring before initiating an attack
        target.SetIsDefenceIgnored(false);

        // The event data carries the target to the attacker's skills and buffs during ON_ATTACK.
        GameEvent.EventData eventData = new GameEvent.EventData();
        eventData.SetAttackTarget(target);

		// Recalculate damage
		CharacterStats alteredStats = OnEventHappened(GameEvent.EventTypes.ON_ATTACK, false, ref eventData);

        // Check for critical hit
        if (MyMath.HitChance(GetCurrentStats().GetCriticalSuccessRate()) == true)
        {
            // A critical hit adds 1.0 to whatever multiplier the event data holds and marks the
            // hit as critical for the damage text.
            eventData.SetDamageMultiplier(eventData.GetDamageMultiplier() + 1f);
            eventData.SetIsCriticalHit(true);
        }

        // Check for backstab hit
        if (target.GetFacingAngle() == this.GetFacingAngle())
        {
            // Facing the same way as the target means striking from behind, which adds 0.5 more;
            // critical and rear hits stack.
            eventData.SetDamageMultiplier(eventData.GetDamageMultiplier() + 0.5f);
        }

		// Damage comes from basicStats plus this event's modifiers, not from currentStats, and is
		// sent as a physical attack so the target can dodge.
		target.TakeDamage(alteredStats.GetAttackDamage(), this, true, false, eventData.GetIsCriticalHit(), eventData.GetDamageMultiplier());
	}

    /// <summary>
    /// Applies one hit. True means damage was dealt; false means the unit was already dead or
    /// dodged. Order: face the attacker, physical events and dodge, defence, block, multiplier,
    /// ON_TAKING_DAMAGE, reduction, at least 1 damage, then hitpoints, feedback and death.
    /// </summary>
    public virtual bool TakeDamage(int damage, Character attacker = null, bool isPhysicalAttack = false, bool isPureDamage = false, bool isCriticalHit = false, float criticalHitDamageMultiplier = 1f)
    {
		if (this == null)
		{
			return false;
		}
        // If the character is dead, don't give additional damage
        if (isDead == true)
        {
            return false;
        }

        // Stays false on a dodge, so callers can tell a miss from a hit.
        bool returnValue = false;

        // Turn facing angle against the unit if it's attacked from the back at a certain condition
        if (attacker != null)
        {
            // An attacker outside the current facing turns the unit toward it, and that turn
            // disables countering for this unit.
            UnitPosition attackerPosition = attacker.CurrentGround.GetGroundPosition();
            FacingAngles currentAngle = GetFacingAngleToTargetPosition(attackerPosition);

            // The facing origin for a planning player is TempGround, while the attacker is always
            // measured from its CurrentGround.
            if (this.GetFacingAngle() != currentAngle)
            {
                this.SetFacingAngle(currentAngle);
                this.SetIsCounteringAttackDisabled(true);
            }
        }
        
        GameEvent.EventData eventData = new GameEvent.EventData();
		eventData.SetAttacker(attacker);
		eventData.SetCurrentDamage(damage);

		// Only physical attacks raise ON_BEING_ATTACKED and can be dodged. The dodge roll reads
		// the attacker's hit stat, so a physical attack needs a non-null attacker.
		if (isPhysicalAttack)
		{
			OnEventHappened(GameEvent.EventTypes.ON_BEING_ATTACKED, false, ref eventData);
			
			// No dodging while being stunned
			if (!GetIsStunned())
            {
                // Check for dodging hit
                if (MyMath.HitChance(GetCurrentStats().GetDodgingSuccessRate(attacker.GetCurrentStats().GetHit())) == true)
                {
                    // A dodge skips all damage, turns the result into a miss text, and still
                    // allows the counterattack check below.
                    eventData.SetIsAvoidingDamage(true);
                }
            }
		}

		// The miss text is parented to the effect container one unit up and plays its particle
		// systems.
		if (eventData.GetIsAvoidingDamage())
		{
			// Spawn MissText
			GameObject missText = Instantiate(GameManager.Instance.GetTextMissReferenceObject()) as GameObject;
			missText.transform.SetParent(effectContainerRef, false);
            missText.transform.localPosition = new Vector3(0f, 1f, 0f);

			ParticleSystemHandler.PlayAllParticleSystems(missText);
		}
		else
		{
			// Pure damage skips defence, block and the reduction step; only the multiplier and the
			// 1-damage floor apply to it.
			bool isBlocking = false;

			// Check for blocking hit
			if (!isPureDamage)
			{
                // Ignore the enemy defense if the attack is a surprise || Reduce effect of defense
                if (!isDefenceIgnored)
                {
					// Example: 20 damage against 5 defence leaves 15; a critical multiplier of 1.5
					// then gives RoundToInt(22.5) = 22, since Mathf.RoundToInt rounds halves to
					// even.
					eventData.SetCurrentDamage(eventData.GetCurrentDamage() - GetCurrentStats().GetDefense());
                }

                // Check for fence hit
                if (MyMath.HitChance(GetCurrentStats().GetBlockingSuccessRate()) == true)
                {
					// A block adds a 50% reduction rate to the event data; GetDamageAfterReduction
					// applies it after ON_TAKING_DAMAGE, and the defend animation plays instead of
					// the injured one.
					eventData.AddDamageReductionRate(0.50f);
					isBlocking = true;
                }
			}

			// Apply the critical hit after any certain process
			eventData.SetCurrentDamage(Mathf.RoundToInt(eventData.GetCurrentDamage() * criticalHitDamageMultiplier));

			// Hit effects only appear when there is an attacker; they follow this unit and are
			// destroyed after 2 seconds.
			if (attacker != null)
			{
				// Spawn hit effect
				GameObject hitEffect = Instantiate(GameManager.Instance.GetHitEffectReferenceObject()) as GameObject;
				hitEffect.transform.SetParent(this.transform);
				hitEffect.transform.position = hitEffectPointRef.position;

				Destroy(hitEffect, 2f);
			}

			// The event handlers may still change the current damage before the reduction is
			// applied.
			CharacterStats alteredStats = OnEventHappened(GameEvent.EventTypes.ON_TAKING_DAMAGE, false, ref eventData);

			// Total reduced damage
			int totalDamage = eventData.GetCurrentDamage();

            // Negative values are possible before this point, for example 3 damage against 5
            // defence gives -2, and the floor below then turns it into 1.
            if (!isPureDamage)
            {
                // Reduce actual damage by damage reduction rate
                totalDamage = Mathf.RoundToInt(eventData.GetDamageAfterReduction(eventData.GetCurrentDamage()));
            }

            // Prevent dealing 0 damage
            if (totalDamage < 1)
            {
                // Every hit that is not dodged deals at least 1 damage.
                totalDamage = 1;
            }

			// Flag as this character has been attacked at least once
			returnValue = true;
			
			GameManager.Instance.gameViewCameraRef.ShakeCamera();
			
			// Deal with damage
			SetCurrentHitpoint(currentHitpoint - totalDamage);
			// GameManager is told after the hitpoint has dropped, so it sees the new value.
			GameManager.Instance.OnCharacterBeingAttacked(this);

			if (isBlocking)
			{
				// Play Defend animation
				PlayDefendingAnimation();
				PlayDefendSound();
			}
			else
			{
				// Play Injure animation
				PlayInjuringAnimation();
				PlayInjuredSound();
			}

			// Show Damage
			if (!isCriticalHit)
			{
				// Normal damage pops for 0.4 seconds; critical damage gets a "!" suffix, a 1
				// second hold and a particle effect.
				ShowPopUpText(totalDamage.ToString(), 0.4f);
			}
			else
			{
				ShowPopUpText(totalDamage.ToString() + "!", 1f, true);
			}
			
			// Death
			if (GetCurrentHitpoint() <= 0)
			{
				// Die runs when the clamped hitpoint reaches 0, so it hides the unit and frees its
				// ground within this call.
				Die();
			}
		}

        // A counterattack needs an ON_BEING_ATTACKED or ON_TAKING_DAMAGE handler to have set the
        // countering flag in the event data, and countering must not have been disabled, for
        // example by the turn above.
        if (!this.GetIsCounteringAttackDisabled() && eventData.GetIsCounteringAttack())
        {
            SetIsCounteringAttack(true);
            StartCoroutine("RunCounteringAttack", attacker);
        }

        // Defence ignoring lasts for a single hit, whatever the outcome.
        SetIsDefenceIgnored(false);

        return returnValue;
    }

    /// <summary>
    /// Strikes back once the unit is idle again. The attacker is marked as unable to counter first,
    /// so the counterattack cannot start a chain of counters.
    /// </summary>
    IEnumerator RunCounteringAttack(Character target)
    {
        // Waits at least one frame so the injured or defend animation started in TakeDamage has
        // begun.
        yield return null;
        while (!GetIsIdle())
            yield return null;

        // The target here is the original attacker.
        target.SetIsCounteringAttackDisabled(true);
        ProcessAttack(new AttackData(target));
    }

	/// <summary>
	/// Marks the unit dead and frees its ground before hiding. The ground it died on is kept so a
	/// revive can put it back there. A hidden unit's GameObject is destroyed after 5 seconds unless
	/// a revive comes before then.
	/// </summary>
	public virtual void Die(bool needToHide = true)
	{
		// Marked dead first, so TakeDamage ignores further hits during the rest of this call.
		isDead = true;

		lastGroundUponDeath = CurrentGround;
		// Cleared before ChangeGround(null), because CurrentGround is null afterwards.
		CurrentGround.SetIsMarkedAsCastTarget(false);
        // Releases every footprint cell and clears their attack-target marks.
        ChangeGround(null);

        effectContainerRef.gameObject.SetActive(false);
        shadowRef.SetActive(false);

        PlayDyingSound();

        // With needToHide false the graphic stays visible and the object is not destroyed.
        if (needToHide)
		{
			characterGraphicRef.SetActive(false);
			Invoke("OnBeingDestroyed", 5f);
		}
	}

	/// <summary>
	/// Undoes Die: cancels the pending destroy, shows the graphic, effects and shadow again and
	/// sets the hitpoint (clamped to the max). If Die never ran, the saved ground is null and the
	/// unit stays off the grid.
	/// </summary>
	public virtual void ReviveCharacter(int revivingHitpoint)
	{
		isDead = false;
		// Stops the 5 second destroy scheduled by Die.
		CancelInvoke("OnBeingDestroyed");

		characterGraphicRef.SetActive(true);

        effectContainerRef.gameObject.SetActive(true);
        shadowRef.SetActive(true);

        // Set before re-placing the unit; the value is clamped to the current max.
        SetCurrentHitpoint(revivingHitpoint);
		// ChangeGround marks the saved footprint as occupied by this unit without checking what
		// stands there now.
		ChangeGround(lastGroundUponDeath);
	}

	protected virtual void OnBeingDestroyed()
	{
		Destroy(this.gameObject);
	}

	public bool GetIsPlayer()
	{
		return isPlayer;
	}

	/// <summary>
	/// Maps UP to yaw 0, RIGHT to 90, DOWN to 180 and LEFT to 270; NONE leaves yaw 0 like UP. Only
	/// the graphic child turns, so position tweens on the root are unaffected.
	/// </summary>
	public virtual void SetFacingAngle(FacingAngles facingAngle)
	{
		this.facingAngle = facingAngle;
		float yAngle = 0f;

		switch (facingAngle)
		{
			case FacingAngles.LEFT:
				yAngle = 270f;
				break;

			case FacingAngles.RIGHT:
				yAngle = 90f;
				break;

			case FacingAngles.UP:
				yAngle = 0f;
				break;

			case FacingAngles.DOWN:
				yAngle = 180f;
				break;
		}

		// Sets world Euler angles, replacing any yaw the graphic had before.
		characterGraphicTransform.eulerAngles = new Vector3(0f, yAngle, 0f);
	}
	
	public FacingAngles GetFacingAngle()
	{
		return facingAngle;
	}

	public bool GetIsDead()
	{
		return isDead;
	}

	/// <summary>
	/// Raises the level only; no stat or hitpoint is recomputed here.
	/// </summary>
	public void UpgradeCharacterLevel()
	{
		characterLevel++;
	}
	
	// Skill
	public void AddSkill(Skill _skill)
	{
		_skill.SetOwner(this);

		skillList.Add(_skill);
	}
	
	/// <summary>
	/// First skill with the id, or null if none.
	/// </summary>
	public Skill GetSkill(uint skillId)
	{
		foreach (Skill skill in skillList)
		{
			if (skill.GetInfo().GetSkillId() == skillId)
			{
				return skill;
			}
		}

		return null;
	}

	public List<Skill> GetSkillList()
	{
		return skillList;
	}

	/// <summary>
	/// Only records the skill as selected in GameManager when the current action points cover its
	/// cost; in the base class the points are 0, so only free skills pass.
	/// </summary>
	public bool ChooseSkill(Skill selectedSkill)
	{
		if (GetCurrentActionPoint() >= selectedSkill.GetCurrentUpgradeableData().actionPointCost)
		{
			GameManager.Instance.SetCurrentSelectedSkill(selectedSkill);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Marks the skill used, refreshes its button and queues it on TempGround, the planning cell,
	/// then refreshes that cell's highlight.
	/// </summary>
	public bool UseSkill(Skill selectedSkill)
	{
		if (GetCurrentActionPoint() >= selectedSkill.GetCurrentUpgradeableData().actionPointCost)
		{
			selectedSkill.SetIsUsed(true);
			GameUiManager.Instance.UpdateSkillButtonsWithCondition(GameUiManager.Instance.GetSkillButton(selectedSkill.GetInfo().GetSkillId()));

			// The action is stored on the cell so it runs there during execution, and RemovePathTo
			// clears it again through ClearActionDataList.
			TempGround.AddActionData(new Ground.ActionSkillData(selectedSkill));
			TempGround.UpdateGroundHighlight();

			return true;
		}
		
		return false;
	}

	public void CancelSkill(uint skillId)
	{
		Skill skill = GetSkill(skillId);
		if (skill != null)
		{
			skill.SetIsUsed(false);
		}
	}

	public void CancelSkill(Skill selectedSkill)
	{
		selectedSkill.SetIsUsed(false);
	}

	public void CancelAllSkills()
	{
		foreach (Skill skill in skillList)
		{
			skill.SetIsUsed(false);
		}
	}

	public bool HasActivatedSkill()
	{
		foreach (Skill skill in skillList)
		{
			if (skill.GetIsUsed())
			{
				return true;
			}
		}

		return false;
	}

	// Item
	public void AddItem(Item _item)
	{
	}

	// Buff
	public void AddBuff(Buff _buff)
	{
		// A non-stackable buff first removes every existing buff of the same runtime type, with
		// their removal hooks, before it is added.
		if (!_buff.GetIsStackable())
		{
			RemoveBuff(_buff.GetType());
		}

		buffList.Add(_buff);
		_buff.SetOwner(this);
	}

	/// <summary>
	/// Removes the buff from the list, then runs its removal hook and clears its owner; the hook
	/// and owner reset run even if the buff was not in the list.
	/// </summary>
	public void RemoveBuff(Buff _buff)
	{
		// Removes the first occurrence only.
		buffList.Remove(_buff);

		_buff.OnBeingRemoved();
		_buff.SetOwner(null);
	}

	/// <summary>
	/// Matches the exact runtime type, so subclasses of buffType are not removed.
	/// </summary>
	public void RemoveBuff(Type buffType)
	{
		List<Buff> buffListToRemove = new List<Buff>();

		foreach (Buff buff in buffList)
		{
			if (buff.GetType() == buffType)
			{
				buffListToRemove.Add(buff);
			}
		}

		// Removed in a second loop so buffList is not changed while it is being enumerated.
		foreach (Buff buff in buffListToRemove)
		{
			RemoveBuff(buff);
		}
	}

	/// <summary>
	/// Enumerates the live list, so an Execute that adds or removes buffs makes the enumeration
	/// throw; OnOneTurnPassed avoids this by iterating a copy.
	/// </summary>
	public void ProcessAllBuffs()
	{
		foreach (Buff _buff in buffList)
		{
			_buff.Execute();
		}
	}

	// Path Selection
	public Stack<Ground> GetPathHistory()
	{
		return pathHistory;
	}

	public int GetPathHistoryCount()
	{
		return pathHistory.Count;
	}

	/// <summary>
	/// Pushes and marks the ground used only if it is not already in the path; false means it was
	/// already there.
	/// </summary>
	public bool AddPath(Ground _ground)
	{
		if (!pathHistory.Contains(_ground))
		{
			pathHistory.Push(_ground);
			_ground.SetIsUsed(true);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Resets every path ground and empties both the stack and the selection list.
	/// </summary>
	public void RemoveEntirePath()
	{
		foreach (Ground ground in pathHistory)
		{
			ground.Reset();
		}

		pathHistory.Clear();
		selectedGroundList.Clear();
	}

	public void RemovePreviousPath()
	{
		RemovePathTo(pathHistory.Peek());
	}

	/// <summary>
	/// Pops until selectedGround is on top; selectedGround itself stays. Each popped cell loses its
	/// selectable and used marks, this unit's queued actions and its selection entry.
	/// selectedGround must be in the stack, otherwise Peek eventually runs on an empty stack and
	/// throws.
	/// </summary>
	public void RemovePathTo(Ground selectedGround)
	{
		Ground ground;

		// Reading the top before the comparison means an already matching top pops nothing.
		while ((ground = pathHistory.Peek()) != selectedGround)
		{
			ground.SetIsSelectable(false);
			ground.SetIsUsed(false);

			ground.ClearActionDataList(this);
			ground.UpdateGroundHighlight();

			if (selectedGroundList.Contains(ground))
			{
				selectedGroundList.Remove(ground);
			}

			pathHistory.Pop();
		}
	}

	public void AddSelectedGround(Ground selectedGround)
	{
		if (!selectedGroundList.Contains(selectedGround))
		{
			selectedGroundList.Add(selectedGround);
		}
	}

	/// <summary>
	/// With [A, B, C] this returns B; with fewer than two entries it returns null.
	/// </summary>
	public Ground GetLastSelectedGround()
	{
		if (selectedGroundList.Count > 1)
		{
			return selectedGroundList[selectedGroundList.Count - 2];
		}

		return null;
	}

	public List<Ground> GetSelectedGroundList()
	{
		return selectedGroundList;
	}

	/// <summary>
	/// Moves occupancy: frees the old footprint and clears its attack-target marks, then claims the
	/// new footprint. A null target only frees.
	/// </summary>
	public void ChangeGround(Ground targetGround)
	{
		if (CurrentGround != null)
        {
			List<Ground> occupiedGroundList = GetOccupiedGroundList();

			foreach (Ground occupiedGround in occupiedGroundList)
			{
				occupiedGround.SetNoOccupier();
				occupiedGround.SetIsMarkedAsAttackTarget(false);
			}
        }

        // The new footprint is computed from the new CurrentGround, so bodyRadius must not change
        // between the two halves.
        CurrentGround = targetGround;

		if (CurrentGround != null)
		{
			List<Ground> occupiedGroundList = GetOccupiedGroundList();

			foreach (Ground occupiedGround in occupiedGroundList)
			{
				occupiedGround.SetOccupier(this);
			}
		}
	}

	public virtual List<Ground> GetAttackableGroundList()
	{
		return GetAttackableGroundList(false, false);
	}

	/// <summary>
	/// Uses the current attack range, which is bodyRadius for melee units because of
	/// GetCurrentStats.
	/// </summary>
	public virtual List<Ground> GetAttackableGroundList(bool onlyForFacingAngle, bool canPassThroughWall = false)
	{
		return GetTargetingGroundList(GetCurrentStats().GetAttackRange(), onlyForFacingAngle, canPassThroughWall);
	}

	public List<Ground> GetAttackableGroundList(UnitPosition fromPos, bool onlyForFacingAngle, bool canPassThroughWall = false)
	{
		return GetTargetingGroundList(fromPos, GetCurrentStats().GetAttackRange(), onlyForFacingAngle, canPassThroughWall);
	}

	public virtual List<Ground> GetSeeableGroundList()
	{
		return new List<Ground>();
	}

	/// <summary>
	/// A false flag becomes FacingAngles.NONE, which the final overload reads as all four
	/// directions.
	/// </summary>
	public List<Ground> GetTargetingGroundList(int targetingRange, bool onlyForFacingAngle = false, bool canPassThroughWall = false)
	{
		return GetTargetingGroundList(targetingRange, onlyForFacingAngle ? GetFacingAngle() : FacingAngles.NONE, canPassThroughWall);
	}

	public List<Ground> GetTargetingGroundList(UnitPosition fromPos, int targetingRange, bool onlyForFacingAngle = false, bool canPassThroughWall = false)
	{
		return GetTargetingGroundList(fromPos, targetingRange, onlyForFacingAngle ? GetFacingAngle() : FacingAngles.NONE, canPassThroughWall);
	}

	/// <summary>
	/// Same origin rule as GetFacingAngleToTargetPosition: TempGround for a planning player,
	/// CurrentGround otherwise.
	/// </summary>
	public List<Ground> GetTargetingGroundList(int targetingRange, FacingAngles selectedAngle, bool canPassThroughWall = false)
	{
		UnitPosition fromPos = null;
		if (GetIsPlayer())
		{
			if (!InputManager.Instance.GetIsExecuting())
			{
				fromPos = TempGround.GetGroundPosition();
			}
			else
			{
				fromPos = CurrentGround.GetGroundPosition();
			}
		}
		else
		{
			fromPos = CurrentGround.GetGroundPosition();
		}

		return GetTargetingGroundList(fromPos, targetingRange, selectedAngle, canPassThroughWall);
	}

	/// <summary>
	/// Casts straight rays in the selected direction (all four for NONE), excluding the start cell.
	/// A ray stops before an off-map cell or a blocked cell that is not penetrable (unless
	/// canPassThroughWall); blocked penetrable cells are included and the ray goes on. Occupants
	/// never stop a ray.
	/// </summary>
	public List<Ground> GetTargetingGroundList(UnitPosition fromPos, int targetingRange, FacingAngles selectedAngle, bool canPassThroughWall = false)
	{
		List<Ground> targetingGroundList = new List<Ground>();

		int xStart = fromPos.GetX();
		int yStart = fromPos.GetY();
		Ground whileTargetingGround = null;

		// Not to include casting character's grid cell
		if (selectedAngle == FacingAngles.NONE || selectedAngle == FacingAngles.UP)
		{
			// Example from (3,3) with range 2 facing UP: (3,2) then (3,1); if (3,2) is a wall the
			// list is empty. A range of 0 or less gives no cells.
			for (int i = 1; i <= targetingRange; i++)
			{
				whileTargetingGround = GameManager.Instance.GetGround(xStart, yStart - i);
				
				// Off-map cells end the ray even when walls are ignored.
				if (whileTargetingGround == null || (!canPassThroughWall && whileTargetingGround.GetIsBlocked() && !whileTargetingGround.GetIsPenetrable()))
				{
					break;
				}

				targetingGroundList.Add(whileTargetingGround);
			}
		}

		if (selectedAngle == FacingAngles.NONE || selectedAngle == FacingAngles.DOWN)
		{
			for (int i = 1; i <= targetingRange; i++)
			{
				whileTargetingGround = GameManager.Instance.GetGround(xStart, yStart + i);
				
				if (whileTargetingGround == null || (!canPassThroughWall && whileTargetingGround.GetIsBlocked() && !whileTargetingGround.GetIsPenetrable()))
				{
					break;
				}

				targetingGroundList.Add(whileTargetingGround);
			}
		}

		if (selectedAngle == FacingAngles.NONE || selectedAngle == FacingAngles.LEFT)
		{
			for (int i = 1; i <= targetingRange; i++)
			{
				whileTargetingGround = GameManager.Instance.GetGround(xStart - i, yStart);
				
				if (whileTargetingGround == null || (!canPassThroughWall && whileTargetingGround.GetIsBlocked() && !whileTargetingGround.GetIsPenetrable()))
				{
					break;
				}

				targetingGroundList.Add(whileTargetingGround);
			}
		}

		if (selectedAngle == FacingAngles.NONE || selectedAngle == FacingAngles.RIGHT)
		{
			for (int i = 1; i <= targetingRange; i++)
			{
				whileTargetingGround = GameManager.Instance.GetGround(xStart + i, yStart);
				
				if (whileTargetingGround == null || (!canPassThroughWall && whileTargetingGround.GetIsBlocked() && !whileTargetingGround.GetIsPenetrable()))
				{
					break;
				}

				targetingGroundList.Add(whileTargetingGround);
			}
		}

		return targetingGroundList;
	}

	/// <summary>
	/// Collects cells within targetingRange steps of the origin (through walls only if
	/// ignoreWalls), then drops the origin unless includeCasterPosition and drops occupied cells
	/// unless includeCharacterPosition. The unit's own cell is occupied, so excluding occupied
	/// cells also excludes it.
	/// </summary>
	public List<Ground> GetTargetingAreaGroundList(int targetingRange, bool includeCasterPosition, bool includeCharacterPosition, bool ignoreWalls)
	{
		List<Ground> selectedGroundList = new List<Ground>();

		UnitPosition selectedPosition = null;
		if (GetIsPlayer())
		{
			if (!InputManager.Instance.GetIsExecuting())
			{
				selectedPosition = TempGround.GetGroundPosition();
			}
			else
			{
				selectedPosition = CurrentGround.GetGroundPosition();
			}
		}
		else
		{
			selectedPosition = CurrentGround.GetGroundPosition();
		}

		List<UnitPosition> posList = new List<UnitPosition>();

		// Get a list for the area
		RecurArea(selectedPosition, targetingRange, ref posList, ignoreWalls);

		// Filter the list to meet the requirement
		foreach (UnitPosition pos in posList)
		{
			// The origin only appears in posList when a walk returns to it, which needs a range of
			// at least 2; with range 1 it is never included, even with includeCasterPosition.
			bool inTargetingRange = true;

			// Check if the character's grid should be included
			if (!includeCasterPosition && pos.GetX() == selectedPosition.GetX() && pos.GetY() == selectedPosition.GetY())
			{
				inTargetingRange = false;
			}

			Ground ground = GameManager.Instance.GetGround(pos.GetX(), pos.GetY());
			// Occupants of any faction, including this unit, are filtered out.
			if (!includeCharacterPosition && ground.GetOccupier() != null)
			{
				inTargetingRange = false;
			}

			if (inTargetingRange)
			{
				selectedGroundList.Add(ground);
			}
		}

		return selectedGroundList;
	}

	/// <summary>
	/// Adds every cell reachable in up to remainingDistance steps, each once. It recurses into
	/// every neighbour on every walk, even cells already listed, so the work grows roughly as 4 to
	/// the power of the range.
	/// </summary>
	protected void RecurArea(UnitPosition currentPos, int remainingDistance, ref List<UnitPosition> posList, bool ignoreWalls)
	{
		if (remainingDistance == 0)
			return;

		foreach (UnitPosition moveDir in moveDirectionList)
		{
			UnitPosition selectedPos = currentPos + moveDir;
			Ground selectedGround = GameManager.Instance.GetGround(selectedPos.GetX(), selectedPos.GetY());
			
			if (selectedGround != null)
			{
				if (ignoreWalls || !selectedGround.GetIsBlocked())
				{
					if (!UnitPosition.IsInsideList(posList, selectedPos))
					{
						posList.Add(selectedPos);
					}

					// Recursion continues through listed cells as well, because a shorter walk may
					// reach cells a longer one could not.
					RecurArea(selectedPos, remainingDistance - 1, ref posList, ignoreWalls);
				}
			}
		}
	}

	// Attack
	public void AddSelectedAttackTarget(Character selectedAttackTarget)
	{
		// Duplicates are allowed; RemoveSelectedAttackTarget removes one occurrence at a time.
		selectedAttackTargetList.Add(selectedAttackTarget);
	}

	public void RemoveSelectedAttackTarget(Character selectedAttackTarget)
	{
		selectedAttackTargetList.Remove(selectedAttackTarget);
	}

	public void ClearSelectedAttackTarget()
	{
		selectedAttackTargetList.Clear();
	}
	
	public List<Character> GetSelectedAttackTargetList()
	{
		return selectedAttackTargetList;
	}

	public List<Ground> GetCurrentAttackableGroundList()
	{
		return currentAttackableGroundList;
	}

	/// <summary>
	/// Unmarks every cell before emptying the list so no stale attackable highlight remains.
	/// </summary>
	public void ClearCurrentAttackableGroundList()
	{
		foreach (Ground attackableGround in currentAttackableGroundList)
		{
			attackableGround.SetIsAttackable(false);
		}

		currentAttackableGroundList.Clear();
	}
	
	// AI Stuff
	public void SetIsMoveEnabled(bool isMoveEnabled)
	{
		this.isMoveEnabled = isMoveEnabled;
	}

	public bool GetIsMoveEnabled()
	{
		return isMoveEnabled;
	}

	public void SetIsAttackEnabled(bool isAttackEnabled)
	{
		this.isAttackEnabled = isAttackEnabled;
	}

	public bool GetIsAttackEnabled()
	{
		return isAttackEnabled;
	}

	public void SetIsSkillEnabled(bool isSkillEnabled)
	{
		this.isSkillEnabled = isSkillEnabled;
	}

	public bool GetIsSkillEnabled()
	{
		return isSkillEnabled;
	}

	/// <summary>
	/// Stunning turns off moving, attacking and skills, but clearing the stun turns none of them
	/// back on; ResetAllStatuses does that.
	/// </summary>
	public virtual void SetIsStunned(bool isStunned)
	{
		this.isStunned = isStunned;

		// The check reads the field just written, so only a true value disables the actions.
		if (this.isStunned)
		{
			SetIsMoveEnabled(false);
			SetIsAttackEnabled(false);
			SetIsSkillEnabled(false);
		}
	}

	public bool GetIsStunned()
	{
		return isStunned;
	}

	public void SetIsConfusing(bool isConfusing)
	{
		this.isConfusing = isConfusing;
	}

	public bool GetIsConfusing()
	{
		return isConfusing;
	}

	public void SetIsInvisible(bool isInvisible)
	{
		this.isInvisible = isInvisible;
	}

	public bool GetIsInvisible()
	{
		return isInvisible;
	}

    public void SetIsDefenceIgnored(bool isDefenceIgnored)
    {
        this.isDefenceIgnored = isDefenceIgnored;
    }

    public bool GetIsDefenceIgnored()
    {
        return isDefenceIgnored;
    }

    public void SetIsCounteringAttack(bool isCounteringAttack)
    {
        this.isCounteringAttack = isCounteringAttack;
    }

    public bool GetIsCounteringAttack()
    {
        return isCounteringAttack;
    }

    public void SetIsCounteringAttackDisabled(bool isCounteringAttackDisabled)
    {
        this.isCounteringAttackDisabled = isCounteringAttackDisabled;
    }

    public bool GetIsCounteringAttackDisabled()
    {
        return isCounteringAttackDisabled;
    }

	public void SetIsWeaponBroken(bool isWeaponBroken)
	{
		this.isWeaponBroken = isWeaponBroken;
	}

	public bool GetIsWeaponBroken()
	{
		return isWeaponBroken;
	}

	public void SetIsItemStatsIgnored(bool isItemStatsIgnored)
	{
		this.isItemStatsIgnored = isItemStatsIgnored;
	}

	public bool GetIsItemStatsIgnored()
	{
		return isItemStatsIgnored;
	}

    public void SetIsArtifactStatsIgnored(bool isArtifactStatsIgnored)
    {
        this.isArtifactStatsIgnored = isArtifactStatsIgnored;
    }

    public bool GetIsArtifactStatsIgnored()
    {
        return isArtifactStatsIgnored;
    }

	// Reset All Statuses
	public void ResetAllStatuses()
	{
		// Enables come first and SetIsStunned(false) does not disable anything, so all three
		// actions end up enabled. The defence, counter and weapon flags are not reset here; SetUp
		// resets them itself.
		SetIsMoveEnabled(true);
		SetIsAttackEnabled(true);
		SetIsSkillEnabled(true);
		SetIsStunned(false);
		SetIsConfusing(false);
		SetIsInvisible(false);
	}

	// Status Controls
	public bool OnSkillClicked(uint skillId)
	{
		// Passes the click to the first skill with that id that is not cooling down; returns false
		// if there is none.
		foreach (Skill skill in skillList)
		{
			if (skill.GetInfo().GetSkillId() == skillId && !skill.IsCoolingDown())
			{
				return skill.OnSkillClicked();
			}
		}

		return false;
	}

	public bool OnGroundSelected(Ground targetGround)
	{
		return true;
	}
	
	/// <summary>
	/// Per-turn tick: skills, then buffs, then the chase timer.
	/// </summary>
	public virtual void OnOneTurnPassed()
	{
		foreach (Skill skill in skillList)
		{
			skill.OnOneTurnPassed();
		}

		if (buffList.Count > 0)
		{	
			// Buffs run from a copy, so a buff can remove itself or others during its turn
			// callback without breaking the loop.
			Buff[] buffCollection = new Buff[buffList.Count];
			buffList.CopyTo(buffCollection);

			foreach (Buff buff in buffCollection)
			{
				buff.OnOneTurnPassed();
			}
		}

		// Lost track of the chasing target
		if (chasingTimer > 0)
		{
			// Example: SetChasingTarget(t) sets 3; after three turns the timer reaches 0 and the
			// target is dropped.
			chasingTimer--;

			if (chasingTimer == 0)
			{
				chasingTarget = null;
			}
		}
	}

	/// <summary>
	/// Hook asked twice before each step; returning true makes RunProcessingMove leave the step
	/// without moving or calling the MoveData callback.
	/// </summary>
	public virtual bool OnCharacterMove(object moveDataObject)
	{
		return false;
	}

	public virtual void OnCharacterMoveComplete()
	{
	}

	/// <summary>
	/// Runs after ChangeGround, so currentGround is already the new cell. False stops the move, as
	/// when a trap's Execute returns true.
	/// </summary>
	public virtual bool OnCharacterEnterGround()
	{
		// Reads the field directly; the value is the same as CurrentGround.
		Trap targetTrap = currentGround.GetTrap();

		// Character died as soon as it entered the ground
		if (targetTrap != null && targetTrap.Execute(this))
		{
			return false;
		}

		return true;
	}

	// Generic function for delaying
	public void DelayAction(Action<object> onCompleteCallback, float delay, object actionParameter = null)
	{
		// The parameter is passed to the callback when the delay has passed; see the field notes
		// for repeated calls.
		onDelayActionCallback = onCompleteCallback;
		onDelayActionParameter = actionParameter;

		Invoke("OnDelayActionComplete", delay);
	}

	/// <summary>
	/// Nothing runs if the callback was null.
	/// </summary>
	private void OnDelayActionComplete()
	{
		if (onDelayActionCallback != null)
		{
			onDelayActionCallback(onDelayActionParameter);
		}
	}
	
	/// <summary>
	/// Rebuilds itemStats from the equipment and, for players, swaps the weapon and shield models
	/// and sets the animation prefix, weapon index and attack type. Then it refreshes stats and
	/// caches the idle names. Non-player units only get empty item stats and refreshed names.
	/// </summary>
	public void OnItemsChanged()
	{
		// Get item stats from the equipped items
		itemStats = new CharacterStats();
		
		// Everything weapon-related is cleared first so equipment that was removed leaves nothing
		// behind.
		if (GetIsPlayer())
		{
			weaponAnimatorName = string.Empty;
			currentWeaponIndex = WeaponIndexes.NONE;
			basicInfo.SetAttackType(CharacterData.AttackTypes.NONE);
			
			// Remove weapons
			if (weaponObject != null)
			{
				Destroy(weaponObject);
				weaponObject = null;
			}

			if (shieldObject != null)
			{
				Destroy(shieldObject);
				shieldObject = null;
			}
			
			// Only an id equal to the previously applied one is skipped, so [16, 16, 10] applies
			// 16 once and 10 once, while [16, 10, 16] applies 16 twice. Ids with no owned item
			// change nothing and do not count as applied.
			bool isEmpty = true;
			uint compareItemId = 0;

			List<uint> equippedItemList = DataManager.Instance.GetEquippedItemList();
			foreach (uint itemId in equippedItemList)
			{
				if (isEmpty || itemId != compareItemId)
				{
					EquitableItem _item = DataManager.Instance.GetItemOwned(itemId);

					if (_item != null)
					{
						// Attach weapons
						if (characterControllerComponent != null)
						{
							// Each group of item ids maps to a weapon family: the sword ids set
							// MELEE, so range becomes bodyRadius, while the bow and staff ids set
							// RANGED, so range comes from stats. The shield ids only attach to the
							// left hand. Other ids attach nothing but still add their stats.
							switch (_item.GetInfo().GetItemId())
							{
								// Swords
								case 16:
								case 17:
								case 18:
									weaponObject = characterControllerComponent.AttachWeaponToRightHand(_item.GetInfo().GetPrefabPath());
									weaponAnimatorName = "Sword";
									currentWeaponIndex = WeaponIndexes.SWORD;
									basicInfo.SetAttackType(CharacterData.AttackTypes.MELEE);
									break;
								
								// Bows
								case 4:
								case 5:
								case 6:
								case 19:
									weaponObject = characterControllerComponent.AttachWeaponToRightHand(_item.GetInfo().GetPrefabPath());
									weaponAnimatorName = "Bow";
									currentWeaponIndex = WeaponIndexes.BOW;
									basicInfo.SetAttackType(CharacterData.AttackTypes.RANGED);
									break;
								
								// Staffs
								case 13:
								case 14:
								case 15:
									weaponObject = characterControllerComponent.AttachWeaponToRightHand(_item.GetInfo().GetPrefabPath());
									weaponAnimatorName = "Staff";
									currentWeaponIndex = WeaponIndexes.STAFF;
									basicInfo.SetAttackType(CharacterData.AttackTypes.RANGED);
									break;
								
								// Shields
								case 10:
								case 11:
								case 12:
									shieldObject = characterControllerComponent.AttachWeaponToLeftHand(_item.GetInfo().GetPrefabPath());
									break;
							}
						}

						// Stats are added even when no model could be attached.
						_item.ModifyStats(ref itemStats);

						isEmpty = false;
						compareItemId = itemId;
					}
				}
			}

			// No weapon -> Attach the initial weapon
			if (currentWeaponIndex == WeaponIndexes.NONE)
			{
				// Default sword
				string defaultPrefabPath = ItemManager.Instance.GetItemInfo(16).GetPrefabPath();
				// With no weapon equipped, the model of item 16 is attached as a sword and the
				// unit is treated as melee; no stats are added for it.
				weaponObject = characterControllerComponent.AttachWeaponToRightHand(defaultPrefabPath);
				weaponAnimatorName = "Sword";
				currentWeaponIndex = WeaponIndexes.SWORD;
				basicInfo.SetAttackType(CharacterData.AttackTypes.MELEE);
			}
			
			if (characterControllerComponent != null)
			{
				characterControllerComponent.ShowWeaponTrail();				
			}
		}

		// Runs for every unit, so the max-hitpoint change from new equipment moves the current
		// hitpoint by the same amount.
		UpdateBasicStats();
		
		// Cache the animation names for additional performance
		idleAnimationName = GetAnimationName("Idle");
        // Cached after the prefix is final, so GetIdleAnimationName matches the equipped weapon.
        alternativeIdleAnimationName = GetAnimationName("Idle_2");
	}

	/// <summary>
	/// Convenience overload with fresh event data that the caller never sees.
	/// </summary>
	public CharacterStats OnEventHappened(GameEvent.EventTypes eventType, bool updateCurrentStats)
	{
		GameEvent.EventData statusData = new GameEvent.EventData();

		return OnEventHappened(eventType, updateCurrentStats, ref statusData);
	}
                
	/// <summary>
	/// Lets every skill and then every buff add to a fresh set of modifiers and to the shared event
	/// data. Buffs whose timer has reached 0 are then removed. With updateCurrentStats the
	/// modifiers become dynamicStats and the current stats are returned; otherwise basicStats plus
	/// the modifiers are returned and dynamicStats is left alone.
	/// </summary>
	public CharacterStats OnEventHappened(GameEvent.EventTypes eventType, bool updateCurrentStats, ref GameEvent.EventData statusData)
	{
		// Every pass starts from zero skill damage.
		skillDamage = 0;
		CharacterStats alteredStats = new CharacterStats();

		foreach (Skill skill in skillList)
		{
			skill.OnEventHappened(eventType, ref alteredStats, ref statusData);
		}

		// Every buff is collected, and the timer check runs after the loop so removal does not
		// change buffList while it is being enumerated.
		List<Buff> expiredBuffList = new List<Buff>();

		foreach (Buff buff in buffList)
		{
			buff.OnEventHappened(eventType, ref alteredStats, ref statusData);
			expiredBuffList.Add(buff);
		}

		// Removal goes through each buff's RemoveThisBuff after all buffs have handled the event.
		foreach (Buff buff in expiredBuffList)
		{
			if (buff.GetBuffTimer() <= 0)
			{
				buff.RemoveThisBuff();
			}
		}

		// Replacing dynamicStats drops modifiers from earlier passes, so only this pass's
		// modifiers stay in effect.
		if (updateCurrentStats)
		{
			dynamicStats = alteredStats;
			UpdateCurrentStats();

			return GetCurrentStats();
		}

		// This result leaves out dynamicStats, so modifiers stored by earlier ON_SETUP-style
		// passes are not part of it.
		return basicStats + alteredStats;
	}

	public int GetCharacterLevel()
	{
		return characterLevel;
	}

	public CharacterInfo GetBasicInfo()
	{
		return basicInfo;
	}

	/// <summary>
	/// Example: base attack 10, items +4, artifacts +2 gives 16; with item stats ignored it gives
	/// 12.
	/// </summary>
	public void UpdateBasicStats()
	{
		basicStats = baseStats;

		// Add item stats if not ignored
		if (!isItemStatsIgnored)
		{
			basicStats = basicStats + itemStats;
		}

		// Add artifact stats if not ignored
		if (!isArtifactStatsIgnored)
		{
			basicStats = basicStats + artifactStats;
		}

		UpdateCurrentStats();
	}

	public CharacterStats GetBasicStats()
	{
		return basicStats;
	}

	/// <summary>
	/// Rebuilds currentStats and shifts the current hitpoint by the change in max. Example: max 100
	/// to 120 with 70 current gives 90; max 120 to 100 with 110 current gives 90. A drop below 0 is
	/// clamped to 0 without calling Die.
	/// </summary>
	public void UpdateCurrentStats()
	{
		int oldMaxHitpoint = 0;
		CharacterStats oldStats = GetCurrentStats();

		if (oldStats != null)
		{
			oldMaxHitpoint = oldStats.GetHitpoint();
		}
		
		// dynamicStats must already exist, so this depends on SetUp having created it.
		currentStats = basicStats + dynamicStats;

		CharacterStats newStats = GetCurrentStats();
		int newMaxHitpoint = newStats.GetHitpoint();

		// On the very first call the old max is 0, so the whole new max is added.
		int modifiedHitpoint = newMaxHitpoint - oldMaxHitpoint;
		SetCurrentHitpoint(GetCurrentHitpoint() + modifiedHitpoint);
		
		// Display Values
		displayLevel = characterLevel;
		displayHitpoint = currentStats.GetHitpoint();
		displayActionPoint = currentStats.GetActionPoint();
		displayAttackDamage = currentStats.GetAttackDamage();
		displayAttackRange = currentStats.GetAttackRange();
		displayAttackCost = currentStats.GetAttackCost();
		displayDefense = currentStats.GetDefense();
		displayHit = currentStats.GetHit();
		displayDodge = currentStats.GetDodge();
		displayCritical = currentStats.GetCritical();
		displayBlock = currentStats.GetBlock();
	}
	
	/// <summary>
	/// Returns a copy, so changing the result never changes the unit; null until the first
	/// UpdateCurrentStats.
	/// </summary>
	public CharacterStats GetCurrentStats()
	{
		if (currentStats == null)
		{
			return null;
		}

		// Clone for sending data not to be modified
		CharacterStats returnStats = new CharacterStats(currentStats);

		// Melee units always report bodyRadius as attack range, whatever the stats say.
		if (basicInfo.GetAttackType() == CharacterData.AttackTypes.MELEE)
		{
			// Set Attack Range to the body radius if Melee character
			returnStats.SetAttackRange(bodyRadius);
		}

		return returnStats;
	}
	
	/// <summary>
	/// Clamps into 0..max; the result is true when the max is above 0. currentStats must exist,
	/// since the max is read from it.
	/// </summary>
	public virtual bool SetCurrentHitpoint(int amount)
	{
		currentHitpoint = amount;

		if (currentHitpoint < 0)
		{
			currentHitpoint = 0;
		}

		int maxHitpoint = GetCurrentStats().GetHitpoint();
		if (currentHitpoint > maxHitpoint)
		{
			currentHitpoint = maxHitpoint;
		}

		// The result says nothing about whether the unit is alive; only the max is checked.
		if (maxHitpoint > 0)
		{
			return true;
		}

		return false;
	}
	
	public int GetCurrentHitpoint()
	{
		return currentHitpoint;
	}

	/// <summary>
	/// Always 0 here, so in the base class patrols stop at once, chases are cut to zero cells and
	/// ViewPaths only lets free attacks pass.
	/// </summary>
	public virtual int GetCurrentActionPoint()
	{
		return 0;
	}

	/// <summary>
	/// Example: range 3 gives "3 units", 1 gives "Melee" (every melee unit with bodyRadius 1), 0
	/// gives "Piercing" and a negative range gives an empty string.
	/// </summary>
	public string GetCurrentAttackType()
	{
		int attackRange = GetCurrentStats().GetAttackRange();

		if (attackRange > 1)
		{
			return attackRange + " units";
		}
		else if (attackRange == 1)
		{
			return "Melee";
		}
		else if (attackRange == 0)
		{
			return "Piercing";
		}

		return string.Empty;
	}

	public void SetSkillDamage(int skillDamage)
	{
		this.skillDamage = skillDamage;
	}

	public int GetSkillDamage()
	{
		return skillDamage;
	}

	public int GetBodyRadius()
	{
		return bodyRadius;
	}

	/// <summary>
	/// Text placed slightly above and in front of the unit and tilted 45 degrees; it rises linearly
	/// by floatingHeight over the duration and is destroyed at the end.
	/// </summary>
	public void ShowFloatingText(string displayText, float floatingHeight, float duration = 1f)
	{
		GameObject floatingTextObject = Instantiate(GameManager.Instance.GetDamageTextReferenceObject()) as GameObject;
		floatingTextObject.name = "FloatingText";

		TextMesh floatingTextMesh = floatingTextObject.GetComponent<TextMesh>();
		floatingTextMesh.text = displayText;

		floatingTextObject.transform.position = this.transform.position + new Vector3(0.45f, 1.25f, 0.4f);
		floatingTextObject.transform.localEulerAngles = new Vector3(45f, 45f, 0f);

		// The text object is passed as the completion parameter, and the callback destroys it.
		LeanTween.moveY(floatingTextObject, floatingTextObject.transform.position.y + floatingHeight, duration).setEase(LeanTweenType.linear).setOnComplete(delegate (object paramObj)
        {
            Destroy(paramObj as GameObject);
        }).setOnCompleteParam(floatingTextObject);
	}
	
	/// <summary>
	/// Pop-up damage text. A normal hit scales from 0 to full size over the duration; a critical
	/// hit shows full size at once with particles and a shake and holds for the duration. Both then
	/// fade out over 0.2 seconds and are destroyed.
	/// </summary>
	public void ShowPopUpText(string displayText, float duration = 1f, bool isCritical = false)
	{
		GameObject floatingTextObject = Instantiate(GameManager.Instance.GetDamageTextReferenceObject()) as GameObject;
		floatingTextObject.name = "FloatingText";
		
		TextMesh floatingTextMesh = floatingTextObject.GetComponent<TextMesh>();
		floatingTextMesh.text = displayText;
		
		floatingTextObject.transform.position = this.transform.position + new Vector3(0.45f, 1.25f, 0.4f);
		floatingTextObject.transform.localEulerAngles = new Vector3(45f, 45f, 0f);
		
		// The critical particle effect sits half a unit above the top buff point, under the effect
		// container.
		if (isCritical)
		{
			GameObject criticalEffect = Instantiate(GameManager.Instance.GetCriticalEffectReferenceObject()) as GameObject;
			criticalEffect.transform.SetParent(effectContainerRef, false);
			criticalEffect.transform.position = topBuffEffectPointRef.position + new Vector3(0f, 0.5f, 0f);

			ParticleSystemHandler.PlayAllParticleSystems(criticalEffect);

            floatingTextObject.GetComponent<CameraShake>().Shake();
            
            // The fade changes only the alpha and keeps the text's colour.
            LeanTween.delayedCall(duration, delegate ()
            {
                LeanTween.value(floatingTextObject, 1f, 0f, 0.2f).setOnUpdate(delegate (float alphaValue)
                {
                    Color originalColor = floatingTextMesh.color;
                    originalColor.a = alphaValue;
                    floatingTextMesh.color = originalColor;
                }).setOnComplete(delegate ()
                {
                    Destroy(floatingTextObject);
                });
            });
		}
		else
		{
            // Starting from zero scale is what makes the text pop in.
            floatingTextObject.transform.localScale = Vector3.zero;
            LeanTween.scale(floatingTextObject, Vector3.one, duration).setEase(LeanTweenType.easeInOutExpo).setOnComplete(delegate ()
            {
                LeanTween.value(floatingTextObject, 1f, 0f, 0.2f).setOnUpdate(delegate (float alphaValue)
                {
                    Color originalColor = floatingTextMesh.color;
                    originalColor.a = alphaValue;
                    floatingTextMesh.color = originalColor;
                }).setOnComplete(delegate ()
                {
                    Destroy(floatingTextObject);
                });
            });
		}
	}

	// AI Stuff
	public void SetChasingTarget(Character chasingTarget, int chasingDuration = 3)
	{
		// Defaults to 3 turns; see chasingTimer for how 0 behaves.
		this.chasingTarget = chasingTarget;
		chasingTimer = chasingDuration;
	}

	public Character GetChasingTarget()
	{
		return chasingTarget;
	}

	public void RemoveChasingTarget()
	{
		chasingTarget = null;
		chasingTimer = 0;
	}

	/// <summary>
	/// Only invisibility drops the target here; death is checked in ProcessMoveWithAI.
	/// </summary>
	public void UpdateChasingTarget()
	{
		if (chasingTarget != null && chasingTarget.GetIsInvisible())
		{
			RemoveChasingTarget();
		}
	}

	// Path Finding
	public void FindShortestPathToTarget(Ground currentGround, int distance, Ground targetGround, bool ignoreCharacter = false)
	{
		// Depth-first search with relaxation. Each reached ground stores the ground it came from
		// and that ground's step count, and is entered again only when reached with a smaller
		// count. The goal counts as reached when it lies in this unit's footprint, or, for units
		// of bodyRadius 1 or less, within attack range.
		List<Ground> occupiedGroundList = GetOccupiedGroundList(currentGround);
		
		// Step 1: Found a path, Fill in the path speculation
		if (occupiedGroundList.Contains(targetGround))
		{
            // Standing on the goal itself writes nothing, which leaves the goal's back link null.
            if (currentGround != targetGround)
            {
				if (targetGround.GetPrevGround() == null || distance < targetGround.GetPathDistance())
				{
					targetGround.SetPath(currentGround, distance);
					pathFindingGroundList.Add(targetGround);
				}
			}

			return;
		}

		// Only for melee character -> Step1': Can attack to any direction, Fill in the path speculation
		if (bodyRadius <= 1)
		{
			// The goal's back link then points at a cell from which it can be attacked, not at a
			// cell next to it.
			List<Ground> attackableGroundList = GetAttackableGroundList(currentGround.GetGroundPosition(), false);

			if (attackableGroundList.Contains(targetGround))
			{
                if (currentGround != targetGround)
                {
                    if (targetGround.GetPrevGround() == null || distance < targetGround.GetPathDistance())
					{
						targetGround.SetPath(currentGround, distance);
						pathFindingGroundList.Add(targetGround);
					}
				}

				return;
			}
		}

		// Step 2: No path found, Check any blockage for further move
		foreach (UnitPosition movingDir in moveDirectionList)
		{
			UnitPosition foundPosition = (currentGround.GetGroundPosition() + movingDir);
			Ground foundGround = GameManager.Instance.GetGround(foundPosition.GetX(), foundPosition.GetY());
			
			// Step 3: If not inside the moving map
			if (foundGround != null)
			{
				// Step 5: If it is the shortest path, Continue the process
				if (foundGround.GetPrevGround() == null || distance < foundGround.GetPathDistance())
				{
					// The occupier check sits inside the footprint test: with ignoreCharacter,
					// only terrain and same-faction units in the footprint still stop the search.
					Character occupier = foundGround.GetOccupier();

					// Step 4: If it is not occupied or occupied by myself, Continue the process
					if (IsAbleToFitInGround(foundGround))
					{
						if (ignoreCharacter || occupier == null || occupier == this)
						{
							// Every ground written here goes into pathFindingGroundList so
							// ProcessAiMoveToChaseTarget can reset it afterwards.
							foundGround.SetPath(currentGround, distance);

							pathFindingGroundList.Add(foundGround);
							FindShortestPathToTarget(foundGround, distance + 1, targetGround, ignoreCharacter);
						}
					}
				}
			}
		}
	}

	public void ApplyNormalMaterialToCharacter()
	{
		ApplyMaterialToCharacter(normalMaterialsRef);
	}

	public void ApplyTransparentMaterialToCharacter()
	{
		ApplyMaterialToCharacter(transparentMaterialsRef);
	}

	public void ApplyHighlightMaterialToCharacter()
	{
		ApplyMaterialToCharacter(highlightMaterialsRef);
	}

	/// <summary>
	/// Overwrites the renderer's first selectedMaterials.Length slots with the given materials.
	/// Nothing happens when the renderer or the array is missing.
	/// </summary>
	private void ApplyMaterialToCharacter(Material[] selectedMaterials)
	{
		// Replace the material for indication
		if (characterRendererRef != null && selectedMaterials != null)
		{
			// The getter hands back a copy of the array, so the edited array has to be assigned
			// back.
			Material[] calculatedMaterials = characterRendererRef.materials;
			for (int j = 0; j < selectedMaterials.Length; j++)
			{
				calculatedMaterials[j] = selectedMaterials[j];
			}
			
			// Assigning back is what makes the new materials show.
			characterRendererRef.materials = calculatedMaterials;
		}
	}

	/// <summary>
	/// In the base class it yields one frame and does nothing else.
	/// </summary>
	public virtual IEnumerator WaitForRangedAttackAnimation(Character attackTarget)
	{
		yield return null;
	}

	/// <summary>
	/// The base versions do nothing, including never calling animationCompleteCallback, so callers
	/// waiting on the callback rely on an override.
	/// </summary>
	public virtual void PlayAnimationToCastSkill(Action animationCompleteCallback, UnitPosition facingPosition = null)
	{
	}

	public virtual void PlaySkillAnimationToCastSkill(Action animationCompleteCallback, UnitPosition facingPosition = null)
	{
	}

	public virtual void PlayAttackTwoAnimationToCastSkill(Action animationCompleteCallback, UnitPosition facingPosition = null)
	{
	}

	/// <summary>
	/// NONE also means all four directions in GetTargetingGroundList.
	/// </summary>
	public enum FacingAngles
    {
        NONE,
		UP,
		DOWN,
		LEFT,
		RIGHT
	}

	public enum WeaponIndexes
	{
		NONE,
		SWORD,
		BOW,
		STAFF
	}

	/// <summary>
	/// Progression data per character, separate from the battle unit: level, stamina, experience
	/// and skill points, with callbacks fired on level, stamina and experience changes. Max stamina
	/// and max experience are derived from the level by UpdateStatus.
	/// </summary>
	public class CharacterStatus
	{
		private uint characterId;

		private int characterLevel;

		private int maxStamina;
		private int currentStamina;

		private int maxExperience;
		private int currentExperience;

		private int skillPoint;

		private CharacterInfo selectedCharacterInfo;

		private Action<CharacterStatus> onLevelUpdatedCallback;
		private Action<CharacterStatus> onStaminaUpdatedCallback;
		private Action<CharacterStatus> onExperienceUpdatedCallback;
		
		/// <summary>
		/// Starts with full stamina, zero experience and as many skill points as the level.
		/// </summary>
		public CharacterStatus(uint characterId, int characterLevel)
		{
			this.characterId = characterId;
			this.characterLevel = characterLevel;

			// Clone the original CharacterInfo for reference changes
			selectedCharacterInfo = CharacterManager.Instance.GetCharacterInfo(characterId).Clone();

			UpdateStatus();

			currentStamina = maxStamina;
			currentExperience = 0;

			// Example: a character created at level 3 starts with 3 skill points.
			skillPoint = characterLevel;
		}
		
		/// <summary>
		/// Sets the level first (recomputing maxima and firing the level callback), then stores
		/// stamina, experience and skill points as given, with no clamping or level-up check, and
		/// fires the stamina and experience callbacks.
		/// </summary>
		public void SetUp(int characterLevel, int currentStamina, int currentExperience, int skillPoint)
		{
			SetCharacterLevel(characterLevel);

			this.currentStamina = currentStamina;
			this.currentExperience = currentExperience;
			
			this.skillPoint = skillPoint;

			if (onStaminaUpdatedCallback != null)
			{
				onStaminaUpdatedCallback(this);
			}

			if (onExperienceUpdatedCallback != null)
			{
				onExperienceUpdatedCallback(this);
			}
		}
		
		public uint GetCharacterId()
		{
			return characterId;
		}
		
		public void SetCharacterLevel(int characterLevel)
		{
			this.characterLevel = characterLevel;

			UpdateStatus();

			if (onLevelUpdatedCallback != null)
			{
				onLevelUpdatedCallback(this);
			}
		}

		public int GetCharacterLevel()
		{
			return characterLevel;
		}

		/// <summary>
		/// Levels up while the experience reaches the current max, adding one skill point each
		/// time. Experience is not spent; maxExperience is cumulative. Example with base 100 and
		/// multiplier 1.5: 300 experience at level 1 passes 100 and then 250 and stops at level 3
		/// (max 475), with 2 new points.
		/// </summary>
		public bool UpdateCharacterLevel()
		{
			bool isLevelUpdated = false;

			// Each SetCharacterLevel fires the level callback, so a multi-level jump notifies once
			// per level.
			while (currentExperience >= maxExperience)
			{
				SetCharacterLevel(characterLevel + 1);
				UpdateStatus();

				SetSkillPoint(skillPoint + 1);

				isLevelUpdated = true;
			}

			return isLevelUpdated;
		}

		/// <summary>
		/// Example: base stamina 50, 5 per level, level 4 gives 50 + 3 * 5 = 65. Current stamina is
		/// not reduced if the new max is lower.
		/// </summary>
		public void UpdateStatus()
		{
			maxStamina = selectedCharacterInfo.GetBaseStamina() + (characterLevel - 1) * selectedCharacterInfo.GetStaminaPerLevel();
			maxExperience = CalculateMaxExperience(characterLevel);
		}
		
		public int GetMaxStamina()
		{
			return maxStamina;
		}
		
		/// <summary>
		/// Only the upper bound is enforced, so MinusStamina can take stamina below 0.
		/// </summary>
		public void SetCurrentStamina(int stamina)
		{
			currentStamina = stamina;
			if (currentStamina > maxStamina)
			{
				currentStamina = maxStamina;
			}

			if (onStaminaUpdatedCallback != null)
			{
				onStaminaUpdatedCallback(this);
			}
		}
		
		public void AddStamina(int amount)
		{
			SetCurrentStamina(GetCurrentStamina() + amount);
		}
		
		public void MinusStamina(int amount)
		{
			SetCurrentStamina(GetCurrentStamina() - amount);
		}
		
		public int GetCurrentStamina()
		{
			return currentStamina;
		}

		public int GetMaxExperience()
		{
			return maxExperience;
		}

		/// <summary>
		/// Adds growing increments: each level's increment is the previous one times the
		/// multiplier, rounded up. Example with base 100 and 1.5: level 1 gives 100, level 2 gives
		/// 100 + 150 = 250, level 3 gives 250 + 225 = 475.
		/// </summary>
		public int CalculateMaxExperience(int selectedLevel)
		{
			int calculatedExperience = selectedCharacterInfo.GetBaseExperience();
			
			if (selectedLevel > 1)
			{
				int baseExperience = selectedCharacterInfo.GetBaseExperience();
				
				for (int i = 1; i < selectedLevel; i++)
				{
                    baseExperience = Mathf.CeilToInt(baseExperience * selectedCharacterInfo.GetExperienceMultiplier());
					calculatedExperience += baseExperience;
				}
			}

			return calculatedExperience;
		}

		/// <summary>
		/// Stores the value, levels up if allowed, notifies listeners and saves through
		/// PlayerManager on every call; returns whether the level rose.
		/// </summary>
		public bool SetCurrentExperience(int experience, bool isAbleToUpLevel)
		{
			bool isLevelUpdated = false;

			currentExperience = experience;

			if (isAbleToUpLevel)
			{
				isLevelUpdated = UpdateCharacterLevel();
			}
			
			if (onExperienceUpdatedCallback != null)
			{
				onExperienceUpdatedCallback(this);
			}

			// The save runs even when nothing else changed.
			PlayerManager.Instance.SaveForGainingExperience();
			return isLevelUpdated;
		}

		public bool AddExperience(int amount, bool isAbleToUpLevel)
		{
			return SetCurrentExperience(GetCurrentExperience() + amount, isAbleToUpLevel);
		}
		
		public int GetCurrentExperience()
		{
			return currentExperience;
		}

		public CharacterStats GetCurrentCharacterStats()
		{
			return GetCurrentCharacterStats(characterLevel);
		}

		/// <summary>
		/// Stats grow linearly: level 1 gives the base stats, and level n adds (n - 1) times the
		/// per-level stats.
		/// </summary>
		public CharacterStats GetCurrentCharacterStats(int level)
		{
			return new CharacterStats(selectedCharacterInfo.GetBaseStats()) + (level - 1) * new CharacterStatsPerLevel(selectedCharacterInfo.GetStatsPerLevel());
		}

		public CharacterInfo GetSelectedCharacterInfo()
		{
			return selectedCharacterInfo;
		}

		public void SetSkillPoint(int skillPoint)
		{
			this.skillPoint = skillPoint;
		}

		/// <summary>
		/// Spends points only when enough are left; otherwise nothing changes and false is
		/// returned.
		/// </summary>
		public bool MinusSkillPoint(int amount)
		{
			if (skillPoint >= amount)
			{
				SetSkillPoint(GetSkillPoint() - amount);
				return true;
			}

			return false;
		}

		public int GetSkillPoint()
		{
			return skillPoint;
		}

		/// <summary>
		/// Callbacks are multicast, so each added listener must be removed with the same delegate.
		/// </summary>
		public void AddOnLevelUpdatedCallback(Action<CharacterStatus> callbackFunction)
		{
			onLevelUpdatedCallback += callbackFunction;
		}

		public void RemoveOnLevelUpdatedCallback(Action<CharacterStatus> callbackFunction)
		{
			onLevelUpdatedCallback -= callbackFunction;
		}

		public void AddOnStaminaUpdatedCallback(Action<CharacterStatus> callbackFunction)
		{
			onStaminaUpdatedCallback += callbackFunction;
		}

		public void RemoveOnStaminaUpdatedCallback(Action<CharacterStatus> callbackFunction)
		{
			onStaminaUpdatedCallback -= callbackFunction;
		}

		public void AddOnExperienceUpdatedCallback(Action<CharacterStatus> callbackFunction)
		{
			onExperienceUpdatedCallback += callbackFunction;
		}

		public void RemoveOnExperienceUpdatedCallback(Action<CharacterStatus> callbackFunction)
		{
			onExperienceUpdatedCallback -= callbackFunction;
		}
	}

	/// <summary>
	/// Mutable grid coordinate: x grows to the right and y grows downward (Up is (0,-1)). There is
	/// no == overload, so == compares references, while Equals and the static helpers compare
	/// coordinates only.
	/// </summary>
	public class UnitPosition
	{
		private int _x;
		private int _y;

		/// <summary>
		/// Step count used by RecurMove; -1 means unset, and every new instance, including operator
		/// results, starts at -1.
		/// </summary>
		private int distance;

		public UnitPosition(int x, int y)
        {
            _x = x;
            _y = y;

			distance = -1;
        }

		public int GetX()
		{
			return _x;
		}

		public int GetY()
		{
			return _y;
		}

		public void SetX(int value)
		{
			_x = value;
		}

		public void SetY(int value)
		{
			_y = value;
		}

		public void SetDistance(int distance)
		{
			this.distance = distance;
		}

		public int GetDistance()
		{
			return distance;
		}

		/// <summary>
		/// Compares x and y only, ignoring distance.
		/// </summary>
		public bool Equals(UnitPosition pos)
		{
			return pos.GetX() == this._x && pos.GetY() == this._y;
		}

        /// <summary>
        /// The static helpers match by coordinates, so a copy of a position counts as inside the
        /// list.
        /// </summary>
        public static bool IsInsideList(List<UnitPosition> posList, UnitPosition targetPos)
        {
            foreach (UnitPosition selectedPos in posList)
            {
                if (targetPos.GetX() == selectedPos.GetX() && targetPos.GetY() == selectedPos.GetY())
                {
                    return true;
                }
            }

            return false;
        }

        public static UnitPosition GetSamePosition(List<UnitPosition> posList, UnitPosition targetPos)
        {
            foreach (UnitPosition selectedPos in posList)
            {
                if (targetPos.GetX() == selectedPos.GetX() && targetPos.GetY() == selectedPos.GetY())
                {
                    return selectedPos;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns -1 when absent, which callers must check before RemoveAt.
        /// </summary>
        public static int GetIndexOfFirstSameValue(List<UnitPosition> posList, UnitPosition targetPos)
        {
            int index = 0;

            foreach (UnitPosition selectedPos in posList)
            {
                if (targetPos.GetX() == selectedPos.GetX() && targetPos.GetY() == selectedPos.GetY())
                {
                    return index;
                }

				index++;
            }

            return -1;
        }

		/// <summary>
		/// Each access makes a new instance, so changing the result never changes the direction.
		/// </summary>
		public static UnitPosition Up
		{
			get
			{
				return new UnitPosition(0, -1);
			}
		}

		public static UnitPosition Down
		{
			get
			{
				return new UnitPosition(0, 1);
			}
		}
		
		public static UnitPosition Left
		{
			get
			{
				return new UnitPosition(-1, 0);
			}
		}

		public static UnitPosition Right
		{
			get
			{
				return new UnitPosition(1, 0);
			}
		}

		/// <summary>
		/// Example: (1,2) and (4,0) are 3 + 2 = 5 apart.
		/// </summary>
		public static int GetDistanceBetweenTwoPositions(UnitPosition position1, UnitPosition position2)
		{
            int xDistance = Mathf.Abs(position2.GetX() - position1.GetX());
            int yDistance = Mathf.Abs(position2.GetY() - position1.GetY());

			// Manhattan Distance
            return xDistance + yDistance;
		}
		
        /// <summary>
        /// Produces a new instance with distance -1; the operands are left unchanged.
        /// </summary>
        public static UnitPosition operator + (UnitPosition position1, UnitPosition position2)
		{
			return new UnitPosition(position1.GetX() + position2.GetX(), position1.GetY() + position2.GetY());
		}
		
        public static UnitPosition operator - (UnitPosition position1, UnitPosition position2)
		{
			return new UnitPosition(position1.GetX() - position2.GetX(), position1.GetY() - position2.GetY());
		}

		public static UnitPosition operator * (UnitPosition _position, int multiplier)
		{
			return new UnitPosition(_position.GetX() * multiplier, _position.GetY() * multiplier);
		}
	}

	/// <summary>
	/// Cursor over a planned path. Index 0 is the starting cell and moveIndex is the cell the unit
	/// has reached; RunProcessingMove advances it one step per tween.
	/// </summary>
	public class MoveData
	{
		private List<UnitPosition> selectedPath;
		/// <summary>
		/// Points at the cell the unit is on or, during a tween, the cell it is moving to.
		/// </summary>
		private int moveIndex;
		/// <summary>
		/// May be null; ProcessCallbackFunction then does nothing. It can be called more than once.
		/// </summary>
		private Action callbackFunction;

		// General purpose for the beginning movement to detect any collisions
		private bool hasDoneAttackDuringConfusion;
		/// <summary>
		/// Set through EndTheEntireMove; RunProcessingMove then ends the move at its next check.
		/// </summary>
		private bool isMoveEnded;

		public MoveData(List<UnitPosition> selectedPath, int moveIndex, Action callbackFunction)
		{
			this.selectedPath = selectedPath;
			this.moveIndex = moveIndex;
			this.callbackFunction = callbackFunction;

			hasDoneAttackDuringConfusion = false;
			isMoveEnded = false;
		}
		
		public List<UnitPosition> GetSelectedPath()
		{
			return selectedPath;
		}

		public void SetMoveIndex(int moveIndex)
		{
			this.moveIndex = moveIndex;
		}
		
		public void EndTheEntireMove()
		{
			isMoveEnded = true;
		}
		
		public bool GetIsMoveEnded()
		{
			return isMoveEnded;
		}

		public int GetMoveIndex()
		{
			return moveIndex;
		}
		
		public void ProcessCallbackFunction()
		{
			if (callbackFunction != null)
			{
				callbackFunction();
			}
		}

		/// <summary>
		/// Example: a path of 4 cells is at its second-to-last position when moveIndex is 2.
		/// </summary>
		public bool IsSecondLastPosition()
		{
			if (moveIndex == selectedPath.Count - 2)
			{
				return true;
			}

			return false;
		}
		
		public bool IsLastPosition()
		{
			if (moveIndex == selectedPath.Count - 1)
            {
                return true;
            }

            return false;
		}

		/// <summary>
		/// selectedPath[moveIndex]; an empty path or an index past the end throws here.
		/// </summary>
		public UnitPosition GetCurrentPosition()
		{
			return selectedPath[moveIndex];
		}

        // Returns the previous current path position
        public UnitPosition GetPreviousPosition()
        {
            if (moveIndex > 0)
            {
                return selectedPath[moveIndex - 1];
            }

            return null;
        }

        /// <summary>
        /// Null at the last position, so callers must handle the end of the path.
        /// </summary>
        public UnitPosition GetNextPosition()
        {
            if (moveIndex < selectedPath.Count - 1)
            {
                return selectedPath[moveIndex + 1];
            }

            return null;
        }

		public UnitPosition GetLastPosition()
		{
			return selectedPath[selectedPath.Count - 1];
		}

		/// <summary>
		/// Example: previous (1,3) and current (2,3) give (1,0); null at index 0.
		/// </summary>
		public UnitPosition GetCurrentDirection()
		{
			UnitPosition prevPos = GetPreviousPosition();

			if (prevPos != null)
			{
				return GetCurrentPosition() - prevPos;
			}

			return null;
		}

		/// <summary>
		/// Example: current (2,3) and next (2,2) give (0,-1), one step UP; null at the end.
		/// </summary>
		public UnitPosition GetNextDirection()
		{
			UnitPosition nextPos = GetNextPosition();

			if (nextPos != null)
			{
				return nextPos - GetCurrentPosition();
			}

			return null;
		}

        public void SetHasDoneAttackDuringConfusion(bool hasDoneAttackDuringConfusion)
        {
            this.hasDoneAttackDuringConfusion = hasDoneAttackDuringConfusion;
        }

        public bool GetHasDoneAttackDuringConfusion()
        {
            return hasDoneAttackDuringConfusion;
        }
	}

	/// <summary>
	/// Attack request: a target, optional move data and a delay in seconds; the target is what
	/// RunCounteringAttack passes on.
	/// </summary>
	public class AttackData
	{
		private Character attackTarget;
		private MoveData moveDataComponent;
		private float attackDelay;	// Ranged attack needs a delay for the arrow shooting animation

		// Only for AI
		public AttackData(Character attackTarget, float attackDelay = 0f)
		{
			this.attackTarget = attackTarget;
			this.moveDataComponent = null;

			this.attackDelay = attackDelay;
		}

		/// <summary>
		/// Carries the MoveData so the attack can relate to the move it came from; the other
		/// constructor leaves it null.
		/// </summary>
		public AttackData(Character attackTarget, MoveData moveDataComponent, float attackDelay = 0f)
		{
			this.attackTarget = attackTarget;
			this.moveDataComponent = moveDataComponent;

			this.attackDelay = attackDelay;
		}

		public Character GetAttackTarget()
		{
			return attackTarget;
		}
		
		public MoveData GetMoveData()
		{
			return moveDataComponent;
		}

		public float GetAttackDelay()
		{
			return attackDelay;
		}
	}
}
