/*
 * Drives an AI-controlled enemy on the tile grid, building on Character. SetUp creates the enemy's
 * HUD and the per-enemy lists, so it must run before any HUD, attack-ground or observe-ground
 * method is used. ProcessEnemyMove starts a turn by resetting the spent action points and picking
 * chase targets, then hands control to ProcessMoveWithAI. Each move step comes back through
 * ProcessMove or OnCharacterMove, where ProcessEnemyAttack can end the move and start the
 * RunEnemyAttacking coroutine, which calls the move's callback when it finishes. TakeDamage either
 * turns the enemy toward its attacker or starts the same coroutine as a free counterattack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class EnemyCharacter : Character {
    public Transform hudContainerRef;
    public Transform rangedLeftHandHolderRef;
    public Transform rangedRightHandHolderRef;

    public string monsterDeadEffectPath;

    /// <summary>
    /// Stored together with nextPosition by SetTarget.
    /// </summary>
    private Character.UnitPosition targetPosition;
    private Character.UnitPosition nextPosition;

    /// <summary>
    /// Action points spent since ProcessEnemyMove last reset it to zero. Each finished move step
    /// adds one, and each paid attack adds the attack cost. GetCurrentActionPoint subtracts this
    /// from the stat value.
    /// </summary>
    private int usedActionPoint = 0;

    private int inventoryGold;

    /// <summary>
    /// Grounds on which this enemy is registered as an attacker or an observer. The Clear methods
    /// remove this enemy from each ground before emptying the list, so no ground keeps a reference
    /// to it afterwards.
    /// </summary>
    private List<Ground> currentAttackGroundList;
    private List<Ground> currentObserveGroundList;

    private EnemyHUD enemyHudComponent;

    /// <summary>
    /// Number of ShowAlertIcon calls not yet matched by HideAlertIcon. The icon stays on screen
    /// until this count drops to zero or below.
    /// </summary>
    private int alertIndex = 0;

    /// <summary>
    /// Loaded once in SetUp from monsterDeadEffectPath and instantiated on each Die.
    /// </summary>
    private UnityEngine.Object monsterDeadEffectReferenceObject;

    /// <summary>
    /// Creates the HUD before base.SetUp runs, and reads carrying gold only after base.SetUp.
    /// Allocating both ground lists here means the Add and Clear methods fail if SetUp has not run.
    /// </summary>
    public override void SetUp (CharacterInfo selectedCharacterInfo, CharacterStats selectedCharacterStats, bool isPlayer, int characterLevel, FacingAngles facingAngle, List<uint> selectedSkillIdList = null) {
        currentAttackGroundList = new List<Ground> ();
        currentObserveGroundList = new List<Ground> ();

        GameObject obj = Instantiate (Resources.Load ("Prefabs/Ui/InGame/EnemyHUD")) as GameObject;
        // Passing false keeps the HUD's local transform, so zeroing its position and rotation
        // places it exactly on the container.
        obj.transform.SetParent (hudContainerRef, false);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
        enemyHudComponent = obj.GetComponent<EnemyHUD> ();

        base.SetUp (selectedCharacterInfo, selectedCharacterStats, isPlayer, characterLevel, facingAngle, selectedSkillIdList);

        SetInventoryGold (GetBasicInfo ().GetCarryingGold ());

        alertIndex = 0;

        monsterDeadEffectReferenceObject = Resources.Load(monsterDeadEffectPath);
    }

    public void SetTarget (Character.UnitPosition targetPos, Character.UnitPosition nextPos) {
        targetPosition = targetPos;
        nextPosition = nextPos;
    }

    /// <summary>
    /// Refreshes the HUD bar only when the base class accepts the change, and returns the base
    /// result unchanged.
    /// </summary>
    public override bool SetCurrentHitpoint (int amount) {
        if (base.SetCurrentHitpoint (amount)) {
            enemyHudComponent.UpdateHitpointBar (GetCurrentHitpoint (), GetCurrentStats ().GetHitpoint ());

            return true;
        }

        return false;
    }

    public override List<Ground> GetAttackableGroundList(bool onlyForFacingAngle, bool canPassThroughWall = false)
    {
        // Melee bosses use their own pattern: for each checked direction, the tile bodyRadius away
        // plus its two sideways neighbours, with the sideways axis taken across each checked
        // direction.
        if (GetBasicInfo ().GetCharacterType () == CharacterData.CharacterTypes.MELEE_ENEMY_BOSS) {
            // Example: when all four directions are checked, up to twelve positions are collected.
            // Neighbouring patterns can share corner tiles, so the loop below skips duplicates and
            // any position with no ground.
            Character.UnitPosition currentPosition = CurrentGround.GetGroundPosition();

            List<Character.UnitPosition> attackablePositionList = new List<Character.UnitPosition>();
            Character.UnitPosition curPos = null;

            List<FacingAngles> checkingAngleList = new List<FacingAngles>();
            if (onlyForFacingAngle) {
                checkingAngleList.Add (GetFacingAngle());
            } else {
                checkingAngleList.Add (FacingAngles.UP);
                checkingAngleList.Add (FacingAngles.DOWN);
                checkingAngleList.Add (FacingAngles.LEFT);
                checkingAngleList.Add (FacingAngles.RIGHT);
            }

            foreach (FacingAngles angle in checkingAngleList) {
                switch (angle) {
                case FacingAngles.UP:
                    curPos = currentPosition + Character.UnitPosition.Up * bodyRadius;
                    break;
                case FacingAngles.DOWN:
                    curPos = currentPosition + Character.UnitPosition.Down * bodyRadius;
                    break;
                case FacingAngles.LEFT:
                    curPos = currentPosition + Character.UnitPosition.Left * bodyRadius;
                    break;
                case FacingAngles.RIGHT:
                    curPos = currentPosition + Character.UnitPosition.Right * bodyRadius;
                    break;
                }

                attackablePositionList.Add (curPos);

                switch (angle) {
                case FacingAngles.UP:
                case FacingAngles.DOWN:
                    attackablePositionList.Add (curPos + Character.UnitPosition.Left);
                    attackablePositionList.Add (curPos + Character.UnitPosition.Right);
                    break;
                case FacingAngles.LEFT:
                case FacingAngles.RIGHT:
                    attackablePositionList.Add (curPos + Character.UnitPosition.Up);
                    attackablePositionList.Add (curPos + Character.UnitPosition.Down);
                    break;
                }
            }

            List<Ground> attackableGroundList = new List<Ground>();

            foreach (Character.UnitPosition pos in attackablePositionList) {
                Ground attackableGround = GameManager.Instance.GetGround (pos.GetX (), pos.GetY ());
                if (attackableGround != null && !attackableGroundList.Contains (attackableGround)) {
                    attackableGroundList.Add (attackableGround);
                }
            }

            return attackableGroundList;
        } else {
            return base.GetAttackableGroundList (onlyForFacingAngle);
        }
    }

    /// <summary>
    /// For each occupied tile on the front edge of the body, a ray walks forward up to the sight
    /// range. Every occupied tile also adds its two neighbours across the facing axis. Positions
    /// are converted to grounds at the end, and null grounds are dropped.
    /// </summary>
    public override List<Ground> GetSeeableGroundList ()
    {
        List<Ground> seeableGroundList = new List<Ground> ();

        Character.UnitPosition currentPosition = CurrentGround.GetGroundPosition();
        Character.UnitPosition sightDirection = null;

        switch (GetFacingAngle ()) {
        case FacingAngles.UP:
            sightDirection = Character.UnitPosition.Up;
            break;
        case FacingAngles.DOWN:
            sightDirection = Character.UnitPosition.Down;
            break;
        case FacingAngles.LEFT:
            sightDirection = Character.UnitPosition.Left;
            break;
        case FacingAngles.RIGHT:
            sightDirection = Character.UnitPosition.Right;
            break;
        }

        List<Character.UnitPosition> seeablePositionList = new List<Character.UnitPosition> ();
        List<Character.UnitPosition> occupiedPositionList = GetOccupiedGroundPositionList ();

        foreach (Character.UnitPosition occupiedPosition in occupiedPositionList) {
            Character.UnitPosition currentPos = occupiedPosition;

            // Only tiles whose next tile ahead is not part of the body cast a ray. For example, a
            // 2x2 body facing up casts rays from its two front tiles only.
            if (!occupiedPositionList.Contains (currentPos + sightDirection)) {
                for (int i = 0; i < GetBasicInfo ().GetSightRange (); i++) {
                    currentPos += sightDirection;
                    Ground seeableGround = GameManager.Instance.GetGround (currentPos.GetX (), currentPos.GetY ());

                    if (seeableGround != null) {
                            // A blocked tile that is penetrable is still seen, and the ray keeps
                            // going. A tile that is blocked and not penetrable, or a missing
                            // ground, ends the ray.
                            if (!seeableGround.GetIsBlocked () || seeableGround.GetIsPenetrable ()) {
                                seeablePositionList.Add (currentPos);
                                continue;
                            }
                    }

                    break;
                }
            }

            // The side tiles are added without any blocking check. Contains keeps a side tile
            // shared by two body tiles from being listed twice.
            switch (GetFacingAngle ()) {
            case FacingAngles.UP:
            case FacingAngles.DOWN:
                Character.UnitPosition rightDiagonalSight = occupiedPosition + Character.UnitPosition.Left;
                Character.UnitPosition leftDiagonalSight = occupiedPosition + Character.UnitPosition.Right;

                if (!seeablePositionList.Contains (rightDiagonalSight)) {
                    seeablePositionList.Add (rightDiagonalSight);
                }

                if (!seeablePositionList.Contains (leftDiagonalSight)) {
                    seeablePositionList.Add (leftDiagonalSight);
                }
                break;
            case FacingAngles.LEFT:
            case FacingAngles.RIGHT:
                Character.UnitPosition upDiagonalSight = occupiedPosition + Character.UnitPosition.Up;
                Character.UnitPosition downDiagonalSight = occupiedPosition + Character.UnitPosition.Down;

                if (!seeablePositionList.Contains (upDiagonalSight)) {
                    seeablePositionList.Add (upDiagonalSight);
                }

                if (!seeablePositionList.Contains (downDiagonalSight)) {
                    seeablePositionList.Add (downDiagonalSight);
                }
                break;
            }
        }

        foreach (Character.UnitPosition seeablePosition in seeablePositionList) {
            Ground seeableGround = GameManager.Instance.GetGround (seeablePosition, true, false);

            if (seeableGround != null) {
                seeableGroundList.Add (seeableGround);
            }
        }

        return seeableGroundList;
    }

    /// <summary>
    /// Every public facing change notifies the GameManager. RunEnemyAttacking calls
    /// base.SetFacingAngle directly, so turning toward a target does not send this notification.
    /// </summary>
    public override void SetFacingAngle (FacingAngles facingAngle) {
        base.SetFacingAngle (facingAngle);

        GameManager.Instance.OnEnemyTurningInPlayerTurn (this);
    }

    /// <summary>
    /// Under Unity's overloaded equality, this compares equal to null once the object has been
    /// destroyed. That case, and an already dead enemy, return false without any effect.
    /// </summary>
    public override bool TakeDamage (int damage, Character attacker = null, bool isPhysicalAttack = false, bool isPureDamage = false, bool isCriticalHit = false, float criticalHitDamageMultiplier = 1f) {
        if (this == null) {
            return false;
        }

        if (GetIsDead ()) {
            return false;
        }

        // Captured before the damage is applied. If the attacker stands in the direction the enemy
        // was already facing, it may counter. Otherwise it only turns toward the attacker.
        FacingAngles initialFacingAngle = GetFacingAngle ();

        bool isDamageTaken = false;

        if (base.TakeDamage (damage, attacker, isPhysicalAttack, isPureDamage, isCriticalHit, criticalHitDamageMultiplier)) {
            isDamageTaken = true;
        }

        if (GetIsDead ()) {
            GameManager.Instance.OnEnemyKilled (this, attacker);
        } else {
            if (isPhysicalAttack && !GetIsStunned ()) {
                if (GetFacingAngleToTargetPosition (attacker.CurrentGround.GetGroundPosition ()) == initialFacingAngle) {
                    List<Character> attackTargetList;

                    // A counterattack needs three things: the flag is not disabled, the attacker
                    // is the player, and the AI finds targets. EnemyAttackData is built without
                    // MoveData, which RunEnemyAttacking treats as a free single attack.
                    if (!GetIsCounteringAttackDisabled () && attacker.GetIsPlayer () && ProcessAiAttack (out attackTargetList)) {
                        SetIsCounteringAttack (true);

                        StartCoroutine ("RunEnemyAttacking", new EnemyAttackData (attackTargetList));
                    }
                } else {
                    UpdateFacingAngles (attacker.CurrentGround.GetGroundPosition ());
                }
            }
        }

        // The disabled flag covers only the hit it was set for. RunEnemyAttacking sets it on its
        // target during a counterattack, so that target cannot counter back in turn.
        SetIsCounteringAttackDisabled (false);

        // Runs even when the hit was not taken or the enemy died, so every call that gets this far
        // marks the attacker as a chase target; a hit with no attacker (a trap) keeps the chase.
        if (attacker != null) {
            SetChasingTarget (attacker, 2);
        }

        return isDamageTaken;
    }

    public override void Die (bool needToHide = true) {
        enemyHudComponent.Hide ();

        // The effect is placed half a unit above the enemy's position.
        GameObject monsterDeadEffect = Instantiate (monsterDeadEffectReferenceObject) as GameObject;
        monsterDeadEffect.transform.position = transform.position + new Vector3 (0f, 0.5f, 0f);

        base.Die (true);
    }

    /// <summary>
    /// Stops if the enemy is dead or the game has ended. While visible, it takes its current ground
    /// from the move data, and confused observers of that ground start chasing it. An attack found
    /// here ends the move, so base.ProcessMove is skipped.
    /// </summary>
    public override void ProcessMove (object moveDataObject) {
        if (GetIsDead ()) {
            return;
        }

        if (GameManager.Instance.GetIsGameEnded ()) {
            return;
        }

        MoveData moveDataComponent = moveDataObject as MoveData;

        if (!GetIsInvisible ()) {
            Character.UnitPosition moveCurrentPosition = moveDataComponent.GetCurrentPosition ();

            currentGround = GameManager.Instance.GetGround (moveCurrentPosition.GetX (), moveCurrentPosition.GetY ());

            foreach (EnemyCharacter observer in currentGround.GetObserverList()) {
                // Another observing enemy that is confused chases this enemy.
                if (this != observer && observer.GetIsConfusing ()) {
                    observer.SetChasingTarget (this, 3);
                }
            }
        }

        // When an attack starts, the coroutine calls the move callback once it finishes.
        if (ProcessEnemyAttack (moveDataComponent)) {
            return;
        }
        
        base.ProcessMove (moveDataObject);
    }

    /// <summary>
    /// Starts the enemy's turn. It marks every occupant of the attackable grounds that belongs to
    /// the other side as a chase target, or every occupant at all while the enemy is confused, then
    /// runs the AI move.
    /// </summary>
    public void ProcessEnemyMove (Action callbackFunction) {
        usedActionPoint = 0;

        if (GetIsAttackEnabled ()) {
            List<Ground> attackableGroundList = GetAttackableGroundList ();

            foreach (Ground attackableGround in attackableGroundList) {
                Character attackableCharacter = attackableGround.GetOccupier ();

                if (attackableCharacter != null) {
                    if (attackableCharacter.GetIsPlayer () != GetIsPlayer () || GetIsConfusing ()) {
                        SetChasingTarget (attackableCharacter, 3);
                    }
                }
            }
        }

        ProcessMoveWithAI (callbackFunction);
    }

    IEnumerator RunEnemyAttacking (EnemyAttackData _enemyAttackData) {
        // Waiting one frame lets the caller finish before the attack begins. A counterattack also
        // waits for the enemy's own animation, such as a hit reaction, to become idle.
        yield return null;

        if (GetIsCounteringAttack ()) {
            while (!GetIsIdle ()) {
                yield return null;
            }
        }

        MoveData _moveData = _enemyAttackData.GetMoveData ();

        int _attackCost = GetCurrentStats ().GetAttackCost ();

        bool isAttackFinished = false;

        // Keeps looping while at least one target is alive and the enemy is countering or can
        // still pay the attack cost.
        while (!isAttackFinished && _enemyAttackData.GetAttackTargetList ().Any (t => !t.GetIsDead ()) && (GetIsCounteringAttack () || GetCurrentActionPoint () >= _attackCost)) {
            foreach (Character attackTarget in _enemyAttackData.GetAttackTargetList ()) {
                if (attackTarget.GetIsDead ()) {
                    continue;
                }

                // Waits for the target to be idle, then puts it in its plain idle animation before
                // the swing.
                while (!attackTarget.GetIsIdle ()) {
                    yield return null;
                }

                if (!isAttackFinished) {
                    attackTarget.CancelPlayingAlternativeIdleAnimation ();

                    attackTarget.PlayIdleAnimation ();

                    while (!attackTarget.GetIsDead () && !attackTarget.GetIsIdle ()) {
                        yield return null;
                    }

                    bool isAttacking = false;

                    // A null MoveData marks a counterattack, which costs no action points. Example
                    // of a paid attack: 5 action points and a cost of 2 allow attacks at 5 and 3
                    // remaining. At 1 remaining the loop ends.
                    if (_moveData == null) {
                        isAttacking = true;
                    } else {
                        if (GetCurrentActionPoint () >= _attackCost) {
                            usedActionPoint += _attackCost;

                            isAttacking = true;
                        }

                    }

                    if (isAttacking) {
                        GameManager.Instance.gameViewCameraRef.FocusToAttackScene (transform.position, attackTarget.transform.position);

                        if (GetIsCounteringAttack ()) {
                            attackTarget.SetIsCounteringAttackDisabled (true);
                        }

                        base.SetFacingAngle (GetFacingAngleToTargetPosition(attackTarget.CurrentGround.GetGroundPosition ()));

                        PlayAttackingAnimation ();
                        PlayAttackingSound ();

                        // Measures the frame spent yielding so that the wait ends at the
                        // animation's hit moment. Example: a hit time of 0.4 s after a 0.016 s
                        // frame waits 0.384 s.
                        float previousTime = Time.time;

                        yield return null;

                        float timeOffset = Time.time - previousTime;

                        float hitTime = GetCurrentAttackAnimationHitTime (true) - timeOffset;

                        if (hitTime > 0f) {
                            yield return new WaitForSeconds (hitTime);
                        }

                        // For ranged enemies the projectile flies after the hit moment, and damage
                        // is applied only when it arrives.
                        if (GetBasicInfo ().GetAttackType () == CharacterData.AttackTypes.RANGED) {
                            yield return StartCoroutine (WaitForRangedAttackAnimation (attackTarget));
                        }

                        Attack (attackTarget);

                        yield return null;

                        // After a kill, the coroutine pauses for one second. Otherwise it waits
                        // until the target is idle and no longer countering, so the target's own
                        // counter finishes before the next swing.
                        if (attackTarget.GetIsDead ()) {
                            yield return new WaitForSeconds (1.0f);
                        } else {
                            while (!attackTarget.GetIsIdle () || attackTarget.GetIsCounteringAttack ()) {
                                yield return null;
                            }

                            yield return null;
                        }

                        while (!GetIsIdle ()) {
                            yield return null;
                        }

                        // Counterattacks and enemies that can only attack once stop after one
                        // swing. The break leaves the foreach, and isAttackFinished then ends the
                        // while loop.
                        if (GetIsCounteringAttack () || GetBasicInfo ().GetOnlyCanAttackOnce ()) {
                            isAttackFinished = true;

                            break;
                        }
                    }
                }
            }
        }

        if (GetIsCounteringAttack ()) {
            SetIsCounteringAttack (false);
        }

        while (!GetIsIdle ()) {
            yield return null;
        }

        GameManager.Instance.gameViewCameraRef.StopFocusingAttackScene ();

        // Only move-driven attacks carry a callback. A counterattack has no MoveData to resume.
        if (_moveData != null) {
            _moveData.ProcessCallbackFunction ();
        }
    }

    /// <summary>
    /// Spawns the projectile at the right-hand holder for animation type 1 and at the left-hand
    /// holder for type 2, and at the world origin otherwise. It is aimed half a unit above the
    /// target. It moves at 10 units per second for distance times 0.1 seconds, so it covers roughly
    /// the distance. For example, an 8-unit distance takes 0.8 s.
    /// </summary>
    public override IEnumerator WaitForRangedAttackAnimation (Character attackTarget) {
        GameObject throwingObj = Instantiate (Resources.Load ("Prefabs/Effects/RangedMonsterTooth")) as GameObject;

        Vector3 throwingObjPos = Vector3.zero;
        Quaternion throwingObjRot = Quaternion.identity;

        if (GetAttackingAnimationType () == 1) {
            if (rangedRightHandHolderRef != null) {
                throwingObjPos = rangedRightHandHolderRef.position;
                throwingObjRot = rangedRightHandHolderRef.rotation;
            }
        } else if (GetAttackingAnimationType () == 2) {
            if (rangedLeftHandHolderRef != null) {
                throwingObjPos = rangedLeftHandHolderRef.position;
                throwingObjRot = rangedLeftHandHolderRef.rotation;
            }
        }

        throwingObj.transform.position = throwingObjPos;
        throwingObj.transform.LookAt (attackTarget.transform);

        Vector3 throwingVector = attackTarget.transform.position + Vector3.up * 0.5f - throwingObj.transform.position;
        Vector3 throwingDirection = throwingVector.normalized;
            
        float throwingEndTime = Time.time + throwingVector.magnitude * 0.1f;

        while (Time.time < throwingEndTime) {
            throwingObj.transform.position += throwingDirection * 10f * Time.deltaTime;

            yield return null;
        }

        Destroy (throwingObj);
    }

    /// <summary>
    /// Only records the ground. Registering this enemy on the ground itself happens outside these
    /// methods.
    /// </summary>
    public void AddCurrentAttackGround (Ground attackGround)
    {
        currentAttackGroundList.Add (attackGround);
    }

    public void ClearCurrentAttackGroundList () {
        foreach (Ground currentAttackGround in currentAttackGroundList) {
            currentAttackGround.RemoveAttacker (this);
        }

        currentAttackGroundList.Clear ();
    }

    public void AddCurrentObserveGround (Ground observeGround)
    {
        currentObserveGroundList.Add (observeGround);
    }

    public void ClearCurrentObserveGroundList () {
        foreach (Ground currentObserveGround in currentObserveGroundList) {
            currentObserveGround.RemoveObserver (this);
        }

        currentObserveGroundList.Clear ();
    }

    /// <summary>
    /// Example: 4 action points in the stats with 1 already used gives 3.
    /// </summary>
    public override int GetCurrentActionPoint () {
        return GetCurrentStats ().GetActionPoint () - usedActionPoint;
    }

    public void SetInventoryGold (int inventoryGold) {
        this.inventoryGold = inventoryGold;
    }

    public int GetInventoryGold () {
        return inventoryGold;
    }

    /// <summary>
    /// Becoming stunned drops the current chase target.
    /// </summary>
    public override void SetIsStunned (bool isStunned)
    {
        base.SetIsStunned (isStunned);

        if (GetIsStunned ()) {
            RemoveChasingTarget ();
        }
    }

    /// <summary>
    /// The being-attacked and being-cast counts are stored in the HUD, which SetUp must have
    /// created.
    /// </summary>
    public void SetNumberOfBeingAttacked (int numberOfBeingAttacked) {
        enemyHudComponent.SetNumberOfBeingAttacked (numberOfBeingAttacked);
    }

    public int GetNumberOfBeingAttacked () {
        return enemyHudComponent.GetNumberOfBeingAttacked ();
    }

    public void SetNumberOfBeingCasted (int numberOfBeingCasted) {
        enemyHudComponent.SetNumberOfBeingCasted (numberOfBeingCasted);
    }

    public int GetNumberOfBeingCasted () {
        return enemyHudComponent.GetNumberOfBeingCasted ();
    }

    /// <summary>
    /// Example: two shows followed by one hide leave the count at 1, so the icon stays visible.
    /// </summary>
    public void ShowAlertIcon () {
        enemyHudComponent.ShowAlertIcon ();

        alertIndex++;
    }

    public void HideAlertIcon () {
        alertIndex--;

        if (alertIndex <= 0) {
            enemyHudComponent.HideAlertIcon ();
        }
    }

    public EnemyHUD GetEnemyHudComponent () {
        return enemyHudComponent;
    }

    /// <summary>
    /// The flag on MoveData makes attacks alternate between calls. A call that attacks sets the
    /// flag, and the next call clears it without attacking. An attack also needs a non-empty target
    /// list, even when ProcessAiAttack returns true.
    /// </summary>
    private bool ProcessEnemyAttack (MoveData moveDataComponent) {
        if (!moveDataComponent.GetHasDoneAttackDuringConfusion ()) {
            List<Character> attackTargetList;

            if (ProcessAiAttack (out attackTargetList, moveDataComponent)) {
                if (attackTargetList.Count > 0) {
                    moveDataComponent.SetHasDoneAttackDuringConfusion (true);

                    // The move is ended before the coroutine starts, so the move does not continue
                    // while the attack plays.
                    moveDataComponent.EndTheEntireMove ();

                    StartCoroutine ("RunEnemyAttacking", new EnemyAttackData (attackTargetList, moveDataComponent));

                    return true;
                }
            }
        } else {
            moveDataComponent.SetHasDoneAttackDuringConfusion (false);
        }

        return false;
    }

    /// <summary>
    /// Passes the targets, and optionally the move that triggered the attack, into
    /// RunEnemyAttacking. A null MoveData means a counterattack.
    /// </summary>
    public class EnemyAttackData {
        private List<Character> attackTargetList;
        private MoveData moveDataComponent;

        public EnemyAttackData (List<Character> attackTargetList, MoveData moveDataComponent = null) {
            this.attackTargetList = attackTargetList;
            this.moveDataComponent = moveDataComponent;
        }

        public List<Character> GetAttackTargetList () {
            return attackTargetList;
        }

        public MoveData GetMoveData () {
            return moveDataComponent;
        }
    }

    /// <summary>
    /// Runs the same attack check as ProcessMove and reports whether an attack took over the move.
    /// </summary>
    public override bool OnCharacterMove (object moveDataObject) {
        return ProcessEnemyAttack (moveDataObject as MoveData);
    }

    /// <summary>
    /// Each finished move step costs one action point.
    /// </summary>
    public override void OnCharacterMoveComplete () {
        usedActionPoint++;
    }
}
