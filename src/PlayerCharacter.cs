/*
 * Drives the player's step-by-step movement and combat. ProcessMove runs once per path step. It
 * either hands off to a coroutine that calls ProcessMove again when the animations settle, or it
 * finishes by falling through to the base step. Hand-offs cover being attacked on the current
 * ground, a queued ranged attack or skill, and a random attack while confused; a melee hit on an
 * occupier starts its attack and still falls through. Attacks wait for the animation's hit time,
 * fly a projectile for bow and staff, and wait for both sides to go idle before the camera leaves
 * the attack scene. Death calls for challenge completion or mission failure one second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Galretix.Framework.Util;

public class PlayerCharacter : Character {
	public CharacterControllerScript characterControlllerScriptRef;
	public System.Action moveToComplete;
	/// <summary>
	/// Destination set by MoveTo. Update slides the player toward it at 10 units per second,
	/// separately from ProcessMove.
	/// </summary>
	Vector3 destination;
	bool haveDestination = false;

	void Update(){
		if (haveDestination == true) {
			transform.position = Vector3.MoveTowards (transform.position, destination, 10 * Time.deltaTime);

			// MoveTowards lands exactly on the destination, so this equality holds on the arrival
			// frame. moveToComplete then fires once and movement stops.
			if (transform.position.Equals (destination)) {
				this.moveToComplete ();
				haveDestination = false;
			}
		}
	}

	public void MoveTo(Vector3 _destination){
		haveDestination = true;
		// Height is fixed at 0.5, whatever y is passed in.
		this.destination = new Vector3(_destination.x, 0.5f, _destination.z);
	}

	public void StopMove(){
		haveDestination = false;
	}

	static Dictionary<string, int> nb;

	public override void ProcessMove (object moveDataObject)
	{
		if (GetIsDead ()) {
			return;
		}

		if (GameManager.Instance.GetIsGameEnded ()) {
			return;
		}

		MoveData moveData = moveDataObject as MoveData;

		if (!GetIsConfusing ()) 
		{
			UnitPosition currentUnitPosition = moveData.GetCurrentPosition ();

			currentGround = GameManager.Instance.GetGround (currentUnitPosition.GetX (), currentUnitPosition.GetY ());

			// An invisible player neither stops for the ground's attackers nor draws its observers
			// into chasing.
			if (!GetIsInvisible ()) {
				// Attackers on this ground act first. If the player survives, RunBeingAttacked
				// calls ProcessMove again with the same data once they are done.
				if (currentGround.HasAttackers ()) {
					PlayIdleAnimation ();
					StartCoroutine ("RunBeingAttacked", moveDataObject);
					return;
				}

				List<Character> observerList = currentGround.GetObserverList ();

				foreach (EnemyCharacter observerCharacter in observerList) {
					observerCharacter.SetChasingTarget (this, 3);
				}
			}
				
			Ground.ActionData actionData = null;

			// Pulls queued actions off the ground until one can be carried out or none are left.
			// An attack whose checks fail, or a skill entry with no skill, is dropped and the next
			// action is tried.
			do {
				actionData = CurrentGround.GetNextActionData ();

				if (actionData != null) {
					if (actionData.GetActionType () == Ground.ActionData.ActionType.ATTACK) {
						// This path serves ranged attackers only (range above 0); melee is handled
						// after the loop.
						if (GetCurrentStats ().GetAttackRange () > 0) {
							Character attackTarget = actionData.GetTargetCharacter ();

							if (attackTarget != null && !attackTarget.GetIsDead ()
							    && !GetIsWeaponBroken()
							    && (actionData as Ground.ActionAttackData).IsTargetInAttackableGroundList (attackTarget)) {
								AttackData attackData = new AttackData (attackTarget, moveData, 0.25f);

								if (attackTarget is EnemyCharacter) {
									EnemyCharacter enemyCharacter = attackTarget as EnemyCharacter;
									// The enemy's being-attacked count is lowered by one as this
									// attack is used up.
									enemyCharacter.SetNumberOfBeingAttacked (enemyCharacter.GetNumberOfBeingAttacked () - 1);
								}

								ProcessAttack (attackData);
								return;
							}
						}
					} else if (actionData.GetActionType () == Ground.ActionData.ActionType.SKILL) {
						Skill selectedSkill = actionData.GetSelectedSkill ();

						if (selectedSkill != null) {
							OnEventHappened (GameEvent.EventTypes.ON_CASTING_SPELL, false);
							selectedSkill.ResetCooldown ();

							// WaitForAllIdleAnimationComplete is passed as the skill's
							// continuation. Once every character is idle, it resumes ProcessMove
							// with the same move data.
							selectedSkill.Execute (new Skill.SkillExecutionData (WaitForAllIdleAnimationComplete, moveDataObject));

							return;
						}
					}
				}
			} while (actionData != null);

			if (!moveData.IsLastPosition () && !GetIsPlayingWalkingAnimation ()) {
				PlayWalkingAnimation ();
				PlayWalkingSound ();
			}

			// Melee attacks a living non-player occupying the current ground in place. No moveData
			// is passed, and the same call goes on into base.ProcessMove.
			if (GetCurrentStats ().GetAttackRange () == 0) {
				Character meleeAttackTarget = CurrentGround.GetOccupier ();

				if (meleeAttackTarget != null && !meleeAttackTarget.GetIsPlayer ()
					&& !meleeAttackTarget.GetIsDead ()) {
					AttackData attackData = new AttackData (meleeAttackTarget, 0f);

					ProcessAttack (attackData);
				}
			}
		}  
		else if (!moveData.GetHasDoneAttackDuringConfusion ()) 
		{
			List<Character> characterList;
			if (ProcessAiAttack (out characterList, moveData) 
				&& characterList.Count > 0) 
			{
				moveData.SetHasDoneAttackDuringConfusion (true);
				moveData.EndTheEntireMove ();

				// Random.Range with ints excludes the upper bound, so each listed character is
				// equally likely.
				Character attackTarget = characterList [Random.Range (0, characterList.Count)];
				AttackData attackData = new AttackData (attackTarget, moveData, 0f);
				ProcessAttack (attackData);

				return;
			}
		} 
		else {
			moveData.SetHasDoneAttackDuringConfusion (false);
		}

		base.ProcessMove (moveDataObject);
	}

	void WaitForAllIdleAnimationComplete(object paramObject){
		StartCoroutine("RunWaitingForAllIdleAnimationComplete", paramObject);
	}

	/// <summary>
	/// Yields before the first check, so resuming always takes at least one frame. After that it
	/// polls each frame until the player and every enemy are idle.
	/// </summary>
	IEnumerator RunWaitingForAllIdleAnimationComplete(object paramObject)
	{
		bool isAllIdle = true;

		do {
			yield return null;

			isAllIdle = true;
			if (!GetIsIdle ()) {
				isAllIdle = false;
			}

			if (isAllIdle) {
				List<EnemyCharacter> enemyList = GameManager.Instance.GetEnemyCharacterList ();

				foreach (EnemyCharacter _enemy in enemyList) {
					if (!_enemy.GetIsIdle ()) {
						isAllIdle = false;
						break;
					}
				}
			}
		} while (!isAllIdle);

		ProcessMove (paramObject);
	}

	/// <summary>
	/// Restarting by name keeps only one RunAttacking running for this character.
	/// </summary>
	public override void ProcessAttack (AttackData attackDataComponent)
	{
		StopCoroutine ("RunAttacking");
		StartCoroutine ("RunAttacking", attackDataComponent);
	}

	public override bool TakeDamage (int damage, Character attacker=null, bool isPhysicalAttack=false, bool isPureDamage=false, 
		bool isCriticalHit=false, float criticalHitDamageMultiplier=1) 
	{
		// Unity's overloaded equality makes this true for a destroyed component that a late hit
		// still reaches.
		if (this == null)
			return false;

		if (GetIsDead ()) {
			return false;
		}

		bool isDamaged = false;

		// Item durability drops only when the base call reports damage. If the items change as a
		// result, the broken-weapon sound plays and the items are refreshed.
		if (base.TakeDamage (damage, attacker, isPhysicalAttack, isPureDamage, isCriticalHit, criticalHitDamageMultiplier)) {
			bool isItemChanged = PlayerManager.Instance.DecreaseItemDurability (false, true);

			if (isItemChanged) {
				AudioManagementSystem.Instance.Play_Hero_WeaponBroken ();
				OnItemsChanged ();
			}
			isDamaged = true;
		}

		// Reached by every living target, whether damaged or not.
		SetIsCounteringAttackDisabled (false);

		return isDamaged;
	}

	public override void Die (bool needToHide=true)
	{
		HideEquipmentHolders ();
		// The weapon holders are hidden and base Die gets false. The outcome is decided one second
		// later in OnBeingDestroyed.
		base.Die (false);

		Invoke ("OnBeingDestroyed", 1.0f);
	}

	public override void ReviveCharacter (int revivingHitpoint)
	{
		base.ReviveCharacter (revivingHitpoint);
		ShowEquipmentHolders ();
	}

	public void ShowEquipmentHolders()
	{
		characterControlllerScriptRef.leftWeaponHolderRef.gameObject.SetActive (true);
		characterControlllerScriptRef.rightWeaponHolderRef.gameObject.SetActive (true);
	}

	public void HideEquipmentHolders()
	{
		characterControlllerScriptRef.leftWeaponHolderRef.gameObject.SetActive (false);
		characterControlllerScriptRef.rightWeaponHolderRef.gameObject.SetActive (false);
	}

	protected override void OnBeingDestroyed ()
	{
		DataManager dataManger = Singleton<DataManager>.Instance;

		// In challenge mode the player's death ends the challenge; otherwise the mission fails.
		if (dataManger.GetIsChallengeMode ()) {
			GameManager.Instance.CallToChallengeComplete ();
			return;
		}
			
		GameManager.Instance.CallToMissionFailed ();
	}

	IEnumerator RunBeingAttacked (object moveDataObject)
	{
		// A copy is walked, as a counter that kills an attacker takes it off this list (OnEnemyKilled).
		foreach (Character attacker in new List<Character> (currentGround.GetAttackerList())) {

			// Dead or disabled attackers are skipped with no animation or wait.
			if (attacker != null && !attacker.GetIsDead () && attacker.GetIsAttackEnabled ()) {

				CancelPlayingAlternativeIdleAnimation ();
				PlayIdleAnimation ();
				GameManager.Instance.gameViewCameraRef.FocusToAttackScene (attacker.transform.position, transform.position);
				attacker.PlayAttackingAnimation ();
				attacker.PlayAttackingSound ();

				float previousTime = Time.time;
				yield return null;
				float timeOffset = Time.time - previousTime;
				// The frame spent starting the animation is subtracted from the hit time. A
				// 0.5-second hit time after a 0.02-second frame waits 0.48 seconds, and a result
				// of zero or less skips the wait.
				float hitTime = attacker.GetCurrentAttackAnimationHitTime (true) - timeOffset;

				if (hitTime > 0) {
					yield return new WaitForSeconds (hitTime);
				}

				if (attacker.GetBasicInfo ().GetAttackType () == CharacterData.AttackTypes.RANGED) {
					yield return StartCoroutine (attacker.WaitForRangedAttackAnimation (this));
				}

				attacker.Attack (this);

				yield return null;

				// Waits for the player to finish reacting, including any counter, and then for the
				// attacker, before the next attacker starts.
				while (!GetIsIdle () || GetIsCounteringAttack ()) {
					yield return null;
				}

				yield return null;

				while (!attacker.GetIsIdle ()) {
					yield return null;
				}
			}
		}

		// If the player died, the sequence stops here: the attacker list is kept and the camera
		// stays on the attack scene.
		if (!(GetIsDead ())) {
			CurrentGround.ClearAttackerList ();
			GameManager.Instance.gameViewCameraRef.StopFocusingAttackScene ();
			ProcessMove (moveDataObject);
		}
	}

	IEnumerator RunAttacking (object attackDataObject)
	{
		AttackData attackDataComponent = attackDataObject as AttackData;
		Character selectedAttackTarget = attackDataComponent.GetAttackTarget ();

		selectedAttackTarget.CancelPlayingAlternativeIdleAnimation ();
		selectedAttackTarget.PlayIdleAnimation ();
		GameManager.Instance.gameViewCameraRef.FocusToAttackScene (transform.position, selectedAttackTarget.transform.position);

		// Turns to face the target's ground before the swing.
		SetFacingAngle (GetFacingAngleToTargetPosition (attackDataComponent.GetAttackTarget ().CurrentGround.GetGroundPosition ()));

		PlayAttackingAnimation ();
		PlayAttackingSound ();

		GameEvent.EventData statusData = new GameEvent.EventData ();
		statusData.SetAttackTarget (selectedAttackTarget);
		OnEventHappened (GameEvent.EventTypes.ON_ATTACK, false, ref statusData);

		float previousTime = Time.time;
		yield return null;
		float timeOffset = Time.time - previousTime;
		float hitTime = GetCurrentAttackAnimationHitTime (true) - timeOffset;

		if (hitTime > 0) {
			yield return new WaitForSeconds (hitTime);
		}
		// A sword hit applies damage at the hit time. A bow or staff first flies a projectile to
		// the target's current position and applies damage on arrival. Travel takes 0.05 seconds
		// per unit for arrows and 0.12 for the flash, so 10 units take 0.5 or 1.2 seconds.
		if (currentWeaponIndex == WeaponIndexes.SWORD) {
			StartCoroutine ("RunAttacking2", attackDataObject);
		} else if (currentWeaponIndex == WeaponIndexes.BOW) {
			GameObject arrowObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Props/Arrow"));
			arrowObj.transform.position = arrowSpawnPointRef.position;
			arrowObj.transform.LookAt (selectedAttackTarget.transform.position);

			float arrowDistance = Vector3.Distance (arrowObj.transform.position, selectedAttackTarget.transform.position);

			float arrowTravelTime = arrowDistance * 0.05f;

			// The attack data reaches the completion handler as its parameter, and RunAttacking2
			// starts on arrival.
			LeanTween.move (arrowObj, selectedAttackTarget.transform.position, arrowTravelTime).setOnComplete ((object paramObj) => {
				Destroy (arrowObj);
				StartCoroutine ("RunAttacking2", paramObj);
			}).setOnCompleteParam (attackDataObject);
		} else if (currentWeaponIndex == WeaponIndexes.STAFF) {
			GameObject arcaneFlashObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Props/ArcaneFlash"));
			arcaneFlashObj.transform.position = arcaneFlashSpawnPointRef.position;
			arcaneFlashObj.transform.LookAt (selectedAttackTarget.transform.position);

			float arcaneFlashDistance = Vector3.Distance (arcaneFlashObj.transform.position, selectedAttackTarget.transform.position);

			float arcaneFlashTravelTime = arcaneFlashDistance * 0.12f;

			LeanTween.move (arcaneFlashObj, selectedAttackTarget.transform.position, arcaneFlashTravelTime).setOnComplete ((object paramObj) => {
				Destroy (arcaneFlashObj);
				StartCoroutine ("RunAttacking2", paramObj);
			}).setOnCompleteParam (attackDataObject);
		}
	}

	IEnumerator RunAttacking2 (object attackDataObject)
	{
		AttackData attackDataComponent = attackDataObject as AttackData;
		Character selectedAttackTarget = attackDataComponent.GetAttackTarget ();

		Attack (selectedAttackTarget);
		yield return null;

		// If the weapon breaks during the player's own attack, the broken flag is set, which
		// blocks later queued ranged attacks, and the player goes back to idle.
		bool isItemChanged = PlayerManager.Instance.DecreaseItemDurability (true, false);

		if (isItemChanged) {
			AudioManagementSystem.Instance.Play_Hero_WeaponBroken ();
			SetIsWeaponBroken (true);
			OnItemsChanged ();

			PlayIdleAnimation ();
		}

		yield return null;

		// A killed target gets a fixed one-second pause. A living target is waited on until it is
		// idle and done countering, with a spare frame after each wait.
		if (selectedAttackTarget.GetIsDead ()) {
			yield return new WaitForSeconds (1.0f);
		} else {
			while (!selectedAttackTarget.GetIsIdle ()) {
				yield return null;
			}

			yield return null;

			while (selectedAttackTarget.GetIsCounteringAttack ()) {
				yield return null;
			}

			yield return null;
		}

		while (!GetIsIdle ()) {
			yield return null;
		}

		// The counter state is cleared here so it doesn't carry into the next step.
		if (GetIsCounteringAttack ()) {
			SetIsCounteringAttack (false);
		}

		GameManager.Instance.gameViewCameraRef.StopFocusingAttackScene ();

		MoveData moveDataComponent = attackDataComponent.GetMoveData ();
		// If move data is present, the move continues with it.
		if (moveDataComponent != null) {
			ProcessMove (moveDataComponent);
		}
	}

	public override void PlayAnimationToCastSkill (System.Action animationCompleteCallback, UnitPosition facingPosition=null)
	{
		StartCoroutine (RunPlayingAnimationToCastSkill (animationCompleteCallback, facingPosition));
	}

	IEnumerator RunPlayingAnimationToCastSkill (System.Action animationCompleteCallback, UnitPosition facingPosition=null)
	{
		if (facingPosition != null) {
			SetFacingAngle (GetFacingAngleToTargetPosition (facingPosition));
		}

		// The casting effect is parented to the player just above its feet. The callback runs at
		// the animation's hit time, not when the animation ends.
		GameObject castingEffectObj = (GameObject)Instantiate (Resources.Load ("ParticleEffects/CastingEffect"));
		castingEffectObj.transform.SetParent (transform);
		castingEffectObj.transform.localPosition = new Vector3 (0.0f, 0.01f, 0);

		PlayCastingSkillAnimation ();

		float previousTime = Time.time;
		yield return null;
		float timeOffset = Time.time - previousTime;
		float hitTime = GetCurrentAttackAnimationHitTime (true) - timeOffset;

		if (hitTime > 0) {
			yield return new WaitForSeconds (hitTime);
		}

		if (animationCompleteCallback != null) {
			animationCompleteCallback ();
		}
	}

	public override void PlaySkillAnimationToCastSkill (System.Action animationCompleteCallback, UnitPosition facingPosition=null)
	{
		StartCoroutine (RunPlayingSelectedAnimationToCastSkill ("Skill", animationCompleteCallback, facingPosition));
	}

	public override void PlayAttackTwoAnimationToCastSkill (System.Action animationCompleteCallback, UnitPosition facingPosition=null)
	{
		StartCoroutine (RunPlayingSelectedAnimationToCastSkill ("Attack_2", animationCompleteCallback, facingPosition));
	}

	IEnumerator RunPlayingSelectedAnimationToCastSkill (string actionName, System.Action animationCompleteCallback, UnitPosition facingPosition=null)
	{
		if (facingPosition != null) {
			SetFacingAngle (GetFacingAngleToTargetPosition (facingPosition));
		}

		// An actionName other than these two plays no animation but still waits for the current
		// hit time.
		switch (actionName) {
		case "Attack_2":
			PlayAttackTwoAnimation ();
			break;

		case "Skill":
			PlaySkillAnimation ();
			break;
		}

		float previousTime = Time.time;
		yield return null;
		float timeOffset = Time.time - previousTime;
		float hitTime = GetCurrentAttackAnimationHitTime (true) - timeOffset;

		if (hitTime > 0) {
			yield return new WaitForSeconds (hitTime);
		}

		if (animationCompleteCallback != null) {
			animationCompleteCallback ();
		}
	}

	/// <summary>
	/// Remaining points are the base action points plus one, minus each pathHistory entry, the cost
	/// of each used skill, and the attack cost for each selected target. For example, 5 points, 3
	/// path entries, one used skill costing 1 and 2 targets at cost 1 give 5 + 1 - 3 - 1 - 2 = 0.
	/// </summary>
	public override int GetCurrentActionPoint ()
	{
		int totalSkillActionPointUsed = 0;

		foreach (Skill skillComponent in skillList) {
			if (skillComponent.GetIsUsed ()) {
				totalSkillActionPointUsed += skillComponent.GetCurrentUpgradeableData ().actionPointCost;
			}
		}

		totalSkillActionPointUsed += (GetSelectedAttackTargetList ().Count * GetCurrentStats ().GetAttackCost ());

		return GetCurrentStats ().GetActionPoint () + 1 - pathHistory.Count - totalSkillActionPointUsed;
	}
}
