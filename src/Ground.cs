/*
 * A map tile component that keeps its grid position, room index, occupier, trap, pathfinding
 * back-link, lists of attackers and observers, a queue of ActionData and a set of flags. Init must
 * run after Awake, which caches the transform that the highlight builders read. Init creates the
 * lists and then calls Reset to clear them and the flags. Most flag setters call
 * UpdateGroundHighlight, which creates or destroys one highlight GameObject per flag so the
 * visuals follow the flags. RemoveActionData undoes the bookkeeping a queued action left on its
 * target, its attacker, the skill button and the enemy counters.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Ground : MonoBehaviour
{
	/*======================================================================*/
	// Variables
	/*======================================================================*/
	// Private
	//===========================
	// Characteristics
	//===========================
	Character.UnitPosition groundPosition;
	/// <summary>
	/// UpdateGroundHighlight reads these flags. The setters for isClickable, isBlocked and
	/// isPenetrable only store the value, while every other flag setter refreshes the highlights
	/// right away.
	/// </summary>
	bool isClickable;
	bool isSelectable;
	bool isAttackable;
	bool isCastable;
	bool isBlocked;
	bool isUsed;
	bool isPenetrable;
	bool isMarkedAsAttackTarget;
	bool isMarkedAsCastTarget;
	bool isMarkedAsCastGround;
	bool isMarkedAsAttackRange;
	bool isMarkedAsSightRange;
	bool isMarkedAsPositionMarker;

	// Occupier
	Character occupier;

	// Attacker list
	List<Character> attackerList;

	// Observer list
	List<Character> observerList;

	// Activated skill list
	List<Skill> activatedSkillList;

	// Action data list
	List<ActionData> actionDataList;

	// Room index
	int roomIndex;

	// Pathfinding
	Ground prevGround;
	/// <summary>
	/// Set together with prevGround by SetPath and zeroed by ResetPathFinding. Following
	/// GetPrevGround from tile to tile walks back along whatever path was last recorded.
	/// </summary>
	int pathDistance;

	// Dungeon ref
	Dungeon dungeonRef;

	// Transform
	Transform thisTransform;

	// Highlights
	GameObject actionHighlightObj;
	/// <summary>
	/// Each highlight object is non-null only while its condition in UpdateGroundHighlight holds.
	/// It is created when first needed and destroyed and nulled when the condition clears, and the
	/// null checks stop duplicates from being spawned.
	/// </summary>
	GameObject castableHighlightObj;
	GameObject attackableHighlightObj;
	GameObject attackTargetHighlightObj;
	GameObject castTargetHighlightObj;
	GameObject usedHighlightObj;
	GameObject selectableHighlightObj;
	GameObject warningHighlightObj;
	GameObject attackRangeHighlightObj;
	GameObject sightRangeHighlightObj;
	GameObject positionMarkerHighlightObj;

	// Traps
	Trap trap;

	/*======================================================================*/
	// Functions
	/*======================================================================*/
	void Awake()
	{
		// The Create*Highlight methods position their objects from thisTransform, so they rely on
		// Awake having run first.
		thisTransform = transform;
	}

	public void Init(Dungeon _dungeon, int _x, int _y)
	{
		dungeonRef = _dungeon;

		occupier = null;
		attackerList = new List<Character>();
		observerList = new List<Character>();
		activatedSkillList = new List<Skill>();

		actionDataList = new List<ActionData>();

		roomIndex = _dungeon.GetRoomId(_x, _y);

		groundPosition = new Character.UnitPosition(_x, _y);

		dungeonRef.CreateMap(this, _x, _y, GameManager.Instance.mapContainerRef);

		// Reset must come after the lists are created because it clears them, and through
		// ClearHighlight it calls UpdateGroundHighlight, which reads actionDataList and
		// attackerList.
		Reset();
	}

	public Character.UnitPosition GetGroundPosition()
	{
		return groundPosition;
	}

	/// <summary>
	/// Reconciles every highlight with the current state in a fixed order. Each section creates its
	/// object only when the object is null and destroys it only when it exists, so repeated calls
	/// do not stack objects.
	/// </summary>
	public void UpdateGroundHighlight()
	{
		// True when any queued action is a SKILL. It turns on the action outline below and
		// suppresses the grey used outline.
		bool hasSkillAction = false;
		if(actionDataList.Count > 0)
		{
			foreach(ActionData actionData in actionDataList)
			{
				if(actionData.GetActionType() == Ground.ActionData.ActionType.SKILL)
				{
					hasSkillAction = true;
					break;
				}
			}
		}

		// Loop through all the active highlights so we can update

		/* ACTION HIGHLIGHT */
		if(hasSkillAction)
		{
			if(actionHighlightObj == null)
			{
				actionHighlightObj = CreateOutlineHighlight(new Color(1, 0.75f, 0));
			}
		}
		else
		{
			if(actionHighlightObj != null)
			{
				Destroy(actionHighlightObj);
				actionHighlightObj = null;
			}
		}

		/* CASTABLE HIGHLIGHT */
		if(GetIsMarkedAsCastTarget() == false && GetIsMarkedAsCastGround() == false && GetIsCastable())
		{
			if(castableHighlightObj == null)
			{
				if(dungeonRef.GetDungeonId() == 2)
				{
					castableHighlightObj = CreateSelectionHighlight(new Color(1, 0.8f, 0));
				}
				else
				{
					castableHighlightObj = CreateSelectionHighlight(new Color(1, 0.75f, 0));
				}
			}
		}
		else
		{
			if(castableHighlightObj != null)
			{
				Destroy(castableHighlightObj);
				castableHighlightObj = null;
			}
		}

		/* ATTACKABLE HIGHLIGHT */
		if(GetIsAttackable())
		{
			if(attackableHighlightObj == null)
			{
				if(dungeonRef.GetDungeonId() == 2)
				{
					attackableHighlightObj = CreateSelectionHighlight(new Color(1, 0.81f, 0));
				}
				else
				{
					attackableHighlightObj = CreateSelectionHighlight(new Color(1, 0.75f, 0));
				}
			}
		}
		else
		{
			if(attackableHighlightObj != null)
			{
				Destroy(attackableHighlightObj);
				attackableHighlightObj = null;
			}
		}

		/* ENEMY ATTACK TARGET HIGHLIGHT */
		if(GetIsMarkedAsAttackTarget())
		{
			if(attackTargetHighlightObj == null)
			{
				attackTargetHighlightObj = CreateAttackTargetHighlight(new Color(0.9569f, 0.0353f, 0.0353f, 0.4706f));

				// Scales the marker from the occupier's body radius, so an occupier must be
				// present whenever this flag is set. For example, a radius of 0.5 gives a scale of
				// 0.65 on x and y.
				float size = occupier.GetBodyRadius() * 1.3f;
				attackTargetHighlightObj.transform.localScale = new Vector3(size, size, 1);
			}
		}
		else
		{
			if(attackTargetHighlightObj != null)
			{
				Destroy(attackTargetHighlightObj);
				attackTargetHighlightObj = null;
			}
		}

		/* ENEMY CAST TARGET HIGHLIGHT */
		if(GetIsMarkedAsCastTarget())
		{
			if (castTargetHighlightObj == null)
			{
				castTargetHighlightObj = CreateOutlineHighlight(new Color(1, 0.75f, 0));
			}
		}
		else if(GetIsMarkedAsCastGround())
		{
			if (castTargetHighlightObj == null)
			{
				castTargetHighlightObj = CreateOutlineHighlight(new Color(1, 0.75f, 0));
			}
		}
		else
		{
			if(castTargetHighlightObj != null)
			{
				Destroy(castTargetHighlightObj);
				castTargetHighlightObj = null;
			}
		}

		/* USED HIGHLIGHT */
		if(GetIsUsed())
		{
			// Attack warning positions
			if(HasAttackers() || (trap != null && 
				(trap.GetEffectObjectRef() == null || trap.GetEffectObjectRef().GetOwner().GetIsPlayer() == false)))
			{
				// Applies when the used tile has attackers, or holds a trap whose effect object is
				// missing or owned by a non-player. Alert icons are shown only when the outline is
				// first created, not on every refresh.
				if(warningHighlightObj == null)
				{
					warningHighlightObj = CreateOutlineHighlight(new Color(0.8235f, 0.2196f, 0.2196f, 0.7725f));

					// If warning highlight, show alert icons on all enemy attackers
					if(attackerList.Count > 0)
					{
						foreach(Character attacker in attackerList)
						{
							if(attacker is EnemyCharacter)
							{
								(attacker as EnemyCharacter).ShowAlertIcon();
							}
						}
					}
				}
			}

			// Other used positions
			else
			{
				// The grey used outline is skipped while a skill action is queued, leaving only
				// the skill action outline on the tile.
				if(hasSkillAction == false)
				{
					if(usedHighlightObj == null)
					{
						usedHighlightObj = CreateOutlineHighlight(new Color(0.6039f, 0.6039f, 0.6039f));
					}
				}
			}

			// For range zero skill, always mark itself to allow selection
			if(GameManager.Instance.GetSelectedCharacter().GetCurrentStats().GetAttackRange() == 0 && GetOccupier() != null &&
				GetOccupier().GetIsPlayer() == false && GetIsMarkedAsAttackTarget() == false)
			{
				// Reached only while the tile is used, holds a non-player occupier and the
				// selected character's attack range is 0, and it needs a selected character to
				// exist. The setter clears isAttackable and calls this method again. Because the
				// flag is now true, that nested call creates the target marker without recursing
				// further.
				SetIsMarkedAsAttackTarget(true);
			}
		}
		else
		{
			// Clear used highlight
			if(usedHighlightObj != null)
			{
				Destroy(usedHighlightObj);
				usedHighlightObj = null;
			}

			// Clear attack warning highlight
			if(warningHighlightObj != null)
			{
				// Enemy alert icons are hidden only when a warning outline existed, mirroring the
				// ShowAlertIcon calls made when it was created.
				Destroy(warningHighlightObj);
				warningHighlightObj = null;

				// If warning highlight, hide alert icons on all enemy attackers
				if(attackerList.Count > 0)
				{
					foreach(Character attacker in attackerList)
					{
						if(attacker is EnemyCharacter)
						{
							(attacker as EnemyCharacter).HideAlertIcon();
						}
					}
				}
			}
		}

		/* SELECTABLE HIGHLIGHT */
		if(GetIsSelectable())
		{
			if(selectableHighlightObj == null)
			{
				selectableHighlightObj = CreateSelectionHighlight(new Color(0.2667f, 0.7412f, 0.3254f));
			}
		}
		else
		{
			if(selectableHighlightObj != null)
			{
				Destroy(selectableHighlightObj);
				selectableHighlightObj = null;
			}
		}

		/* ATTACK RANGE HIGHLIGHT */
		if(isMarkedAsAttackRange)
		{
			if(attackRangeHighlightObj == null)
			{
				attackRangeHighlightObj = CreateOutlineHighlight(new Color(0.8745f, 0.2f, 0.1529f));
			}
		}
		else
		{
			if(attackRangeHighlightObj != null)
			{
				Destroy(attackRangeHighlightObj);
				attackRangeHighlightObj = null;
			}
		}

		/* SIGHT RANGE HIGHLIGHT */
		if(isMarkedAsSightRange)
		{
			if(sightRangeHighlightObj == null)
			{
				// The sight range and position marker highlights use translucent solid fills
				// rather than outlines or blinking selections.
				sightRangeHighlightObj = CreateSolidHighlight(new Color(0.9922f, 0.3137f, 0.1608f, 0.2863f));
			}
		}
		else
		{
			if(sightRangeHighlightObj != null)
			{
				Destroy(sightRangeHighlightObj);
				sightRangeHighlightObj = null;
			}
		}

		/* POSITION MARKER HIGHLIGHT */
		if(isMarkedAsPositionMarker)
		{
			if(positionMarkerHighlightObj == null)
			{
				positionMarkerHighlightObj = CreateSolidHighlight(new Color(0.6f, 0.6f, 0.6f, 0.2863f));
			}
		}
		else
		{
			if(positionMarkerHighlightObj != null)
			{
				Destroy(positionMarkerHighlightObj);
				positionMarkerHighlightObj = null;
			}
		}
	}

	/// <summary>
	/// Loads the prefab from Resources on each call and places it 0.51 above the tile, so a tile at
	/// (3, 0, 5) gives (3, 0.51, 5), then tints the sprite. The caller keeps the returned object
	/// and must Destroy it.
	/// </summary>
	public GameObject CreateSolidHighlight(Color highlightColor)
	{
		GameObject solidHighlightObj = Instantiate(Resources.Load("Prefabs/Ui/InGame/SolidHighlight")) as GameObject;
		solidHighlightObj.transform.position = thisTransform.position + new Vector3(0, 0.51f, 0);
		solidHighlightObj.GetComponent<SpriteRenderer>().color = highlightColor;

		return solidHighlightObj;
	}

	public GameObject CreateSelectionHighlight(Color highlightColor)
	{
		GameObject selectionHighlightObj = Instantiate(Resources.Load("Prefabs/Ui/InGame/SelectionHighlight")) as GameObject;
		selectionHighlightObj.transform.position = thisTransform.position + new Vector3(0, 0.51f, 0);
		selectionHighlightObj.GetComponent<SpriteRenderer>().color = highlightColor;
		// Unlike the other builders, this one also starts the SelectionBlinking component on the
		// new object.
		selectionHighlightObj.GetComponent<SelectionBlinking>().Run();

		return selectionHighlightObj;
	}

	public GameObject CreateOutlineHighlight(Color highlightColor)
	{
		GameObject outlineHighlightObj = Instantiate(Resources.Load("Prefabs/Ui/InGame/OutlineHighlight")) as GameObject;
		outlineHighlightObj.transform.position = thisTransform.position + new Vector3(0, 0.51f, 0);
		outlineHighlightObj.GetComponent<SpriteRenderer>().color = highlightColor;

		return outlineHighlightObj;
	}

	public GameObject CreateAttackTargetHighlight(Color highlightColor)
	{
		GameObject targetHighlightObj = Instantiate(Resources.Load("Prefabs/Ui/InGame/AttackTargetHighlight")) as GameObject;
		// Placed 0.01 higher than the other highlights, which all use 0.51.
		targetHighlightObj.transform.position = thisTransform.position + new Vector3(0, 0.52f, 0);
		targetHighlightObj.GetComponent<SpriteRenderer>().color = highlightColor;

		return targetHighlightObj;
	}

	public void SetOccupier(Character occupier)
	{
		// Only stores the reference. The tile's highlights are not refreshed here.
		this.occupier = occupier;
	}

	public void SetNoOccupier()
	{
		occupier = null;
	}

	public Character GetOccupier()
	{
		return occupier;
	}

	public void AddAttacker(Character attacker)
	{
		// Ignores duplicates, so each attacker appears at most once. RemoveAttacker removes that
		// single entry and does nothing if it is absent.
		if(attackerList.Contains(attacker) == false)
		{
			attackerList.Add(attacker);
		}
	}

	public void RemoveAttacker(Character attacker)
	{
		attackerList.Remove(attacker);
	}

	public List<Character> GetAttackerList()
	{
		// Returns the live list, so callers that change it change this tile's attackers.
		return attackerList;
	}

	public void ClearAttackerList()
	{
		attackerList.Clear();
	}

	public bool HasAttackers()
	{
		if(attackerList.Count > 0)
		{
			return true;
		}

		return false;
	}

	public void AddObserver(Character observer)
	{
		// Observers follow the same no-duplicate rule as attackers and never affect the
		// highlights.
		if(observerList.Contains(observer) == false)
		{
			observerList.Add(observer);
		}
	}

	public void RemoveObserver(Character observer)
	{
		observerList.Remove(observer);
	}

	public List<Character> GetObserverList()
	{
		return observerList;
	}

	public void ClearObserverList()
	{
		observerList.Clear();
	}

	public void ResetPathFinding()
	{
		prevGround = null;
		pathDistance = 0;
	}

	public void SetPath(Ground _prevGround, int _pathDistance)
	{
		prevGround = _prevGround;
		pathDistance = _pathDistance;
	}

	public Ground GetPrevGround()
	{
		return prevGround;
	}

	public int GetPathDistance()
	{
		return pathDistance;
	}

	/* Action data */
	public void Reset()
	{
		// Action data is cleared with no attacker, so RemoveActionData only unmarks living targets
		// and leaves attacker, skill button and enemy counters untouched.
		ClearAttackerList();
		ClearObserverList();
		ClearActionDataList();
		ClearHighlight();
	}

	public void ClearHighlight()
	{
		// Clears the selection, attack, cast and used flags, but leaves the attack range, sight
		// range and position marker flags set. Each setter refreshes the highlights, and the final
		// call refreshes them once more.
		SetIsSelectable(false);
		SetIsAttackable(false);
		SetIsCastable(false);
		SetIsMarkedAsAttackTarget(false);
		SetIsMarkedAsCastTarget(false);
		SetIsMarkedAsCastGround(false);
		SetIsUsed(false);

		UpdateGroundHighlight();
	}

	public void SetIsBlocked(bool isBlocked)
	{
		this.isBlocked = isBlocked;
	}

	public bool GetIsBlocked()
	{
		return isBlocked;
	}

	public void SetIsPenetrable(bool isPenetrable)
	{
		this.isPenetrable = isPenetrable;
	}

	public bool GetIsPenetrable()
	{
		return isPenetrable;
	}

	public void SetIsSelectable(bool isSelectable)
	{
		this.isSelectable = isSelectable;

		UpdateGroundHighlight();
	}

	public bool GetIsSelectable()
	{
		return isSelectable;
	}

	public void SetIsAttackable(bool isAttackable)
	{
		this.isAttackable = isAttackable;

		UpdateGroundHighlight();
	}

	public bool GetIsAttackable()
	{
		return isAttackable;
	}

	public void SetIsCastable(bool isCastable)
	{
		this.isCastable = isCastable;

		UpdateGroundHighlight();
	}

	public bool GetIsCastable()
	{
		return isCastable;
	}

	public void SetIsUsed(bool isUsed)
	{
		this.isUsed = isUsed;

		UpdateGroundHighlight();
	}

	public bool GetIsUsed()
	{
		return isUsed;
	}

	public void AddActionData(ActionData _actionData)
	{
		// Appends to the end. GetNextActionData takes from the front, and
		// RemoveLastAddedActionData takes from the end.
		actionDataList.Add(_actionData);
	}

	/*
	needToRemoveFromList 	- Optional - true for removing last added action data, false otherwise
	*/
	public void RemoveActionData(ActionData _actionData, Character attacker = null, bool needToRemoveFromList = false)
	{
		// Undoes the effects of one queued action. Without an attacker, only a living target's
		// attack mark is cleared. With a living attacker, the method also drops that target from
		// the attacker, lowers enemy counters, re-enables the skill button and cancels the skill.
		// It also refreshes this tile's highlights.
		Character targetCharacter = _actionData.GetTargetCharacter();
		Skill selectedSkill = _actionData.GetSelectedSkill();

		// Atack action cancellation
		if(targetCharacter != null && targetCharacter.GetIsDead() == false)
		{
			// Clears the mark on the ground the target currently stands on, which may be a
			// different tile from this one.
			targetCharacter.CurrentGround.SetIsMarkedAsAttackTarget(false);
		}

		// Skill action cancellation
		if(attacker != null && attacker.GetIsDead() == false)
		{
			// If target to revert is an enemy enmemy, need to revert enemy attack state and number of being attacked data
			if(targetCharacter != null && targetCharacter.GetIsDead() == false)
			{
				attacker.RemoveSelectedAttackTarget(targetCharacter);

				if(targetCharacter is EnemyCharacter)
				{
					EnemyCharacter enemyCharacter = targetCharacter as EnemyCharacter;
					// Lowers the enemy's being-attacked count by one for each removal. Removing
					// the same action twice lowers it twice.
					enemyCharacter.SetNumberOfBeingAttacked(enemyCharacter.GetNumberOfBeingAttacked() - 1);
				}
			}

			if(selectedSkill != null)
			{
				GameUiManager.Instance.GetSkillButton(selectedSkill.GetInfo().GetSkillId()).SetIsEnabled(true);

				if(selectedSkill is CastableSkill)
				{
					CastableSkill castableSkill = selectedSkill as CastableSkill;

					// Every enemy in the castable skill's target list has its being-cast count
					// lowered by one.
					foreach(Character target in castableSkill.GetTargetCharacterList())
					{
						if(target is EnemyCharacter)
						{
							EnemyCharacter enemyCharacter = target as EnemyCharacter;
							enemyCharacter.SetNumberOfBeingCasted(enemyCharacter.GetNumberOfBeingCasted() - 1);
						}
					}
				}

				attacker.CancelSkill(selectedSkill);
			}
		}

		// If action data is to be removed from the list, search the object and remove it
		if(needToRemoveFromList)
		{
			// ClearActionDataList passes false because it is iterating this list, and removing an
			// item inside that foreach would throw an InvalidOperationException. It clears the
			// list afterwards instead.
			actionDataList.Remove(_actionData);
		}

		UpdateGroundHighlight();
	}

	public void RemoveLastAddedActionData(Character attacker = null)
	{
		if(actionDataList.Count > 0)
		{
			// An empty list does nothing. Otherwise the newest action is undone and removed, so
			// repeated calls unwind the actions in reverse order of addition.
			RemoveActionData(actionDataList[actionDataList.Count-1], attacker, true);
		}
	}

	public void ClearActionDataList(Character attacker = null)
	{
		foreach(ActionData actionData in actionDataList)
		{
			RemoveActionData(actionData, attacker);
		}

		actionDataList.Clear();
	}

	public List<ActionData> GetActionDataList()
	{
		return actionDataList;
	}

	public int GetActionDataListLength()
	{
		return actionDataList.Count;
	}

	/// <summary>
	/// Pops the oldest action, first in first out, and returns null when the list is empty.
	/// </summary>
	public ActionData GetNextActionData()
	{
		ActionData actionData = null;

		if(actionDataList.Count > 0)
		{
			actionData = actionDataList[0];
			actionDataList.RemoveAt(0);	// Will need to pop to check for other actions (eg. push effects triggering other push effects)
		}

		return actionData;
	}

	public void SetIsMarkedAsAttackTarget(bool isMarkedAsAttackTarget)
	{
		this.isMarkedAsAttackTarget = isMarkedAsAttackTarget;
		// Setting the attack target flag either way also clears isAttackable, so the attackable
		// highlight is removed by the refresh that follows.
		isAttackable = false;

		UpdateGroundHighlight();
	}

	public bool GetIsMarkedAsAttackTarget()
	{
		return isMarkedAsAttackTarget;
	}

	public void SetIsMarkedAsCastTarget(bool isMarkedAsCastTarget)
	{
		this.isMarkedAsCastTarget = isMarkedAsCastTarget;
		// Both cast-mark setters clear isCastable, so a cast-marked tile loses its castable
		// highlight.
		isCastable = false;

		UpdateGroundHighlight();
	}

	public bool GetIsMarkedAsCastTarget()
	{
		return isMarkedAsCastTarget;
	}

	public void SetIsMarkedAsCastGround(bool isMarkedAsCastGround)
	{
		this.isMarkedAsCastGround = isMarkedAsCastGround;
		isCastable = false;

		UpdateGroundHighlight();
	}

	public bool GetIsMarkedAsCastGround()
	{
		return isMarkedAsCastGround;
	}

	public void SetIsMarkedAsAttackRange(bool isMarkedAsAttackRange)
	{
		this.isMarkedAsAttackRange = isMarkedAsAttackRange;

		UpdateGroundHighlight();
	}

	public bool GetIsMarkedAsAttackRange()
	{
		return isMarkedAsAttackRange;
	}

	public void SetIsMarkedAsSightRange(bool isMarkedAsSightRange)
	{
		this.isMarkedAsSightRange = isMarkedAsSightRange;

		UpdateGroundHighlight();
	}

	public bool GetIsMarkedAsSightRange()
	{
		return isMarkedAsSightRange;
	}

	public void SetIsMarkedAsPositionMarker(bool isMarkedAsPositionMarker)
	{
		this.isMarkedAsPositionMarker = isMarkedAsPositionMarker;

		UpdateGroundHighlight();
	}

	public bool GetIsMarkedAsPositionMarker()
	{
		return isMarkedAsPositionMarker;
	}

	public int GetRoomIndex()
	{
		return roomIndex;
	}

	/***********************
	TRAPS
	***********************/
	public Trap GetTrap()
	{
		return trap;
	}

	public void SetTrap(Trap _trap)
	{
		trap = _trap;
	}

	public void RemoveTrap()
	{
		// Calls DestroyTrap on the stored trap, so a trap must be present; callers can check
		// GetTrap first.
		trap.DestroyTrap();
		trap = null;
	}

	public void SetIsClickable(bool isClickable)
	{
		// Only stored and returned. No highlight depends on it.
		this.isClickable = isClickable;
	}

	public bool GetIsClickable()
	{
		return isClickable;
	}
}
