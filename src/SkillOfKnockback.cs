/*
 * Hits each selected target in turn and pushes it away from the owner across the grid, triggering
 * traps on the grounds it slides over. Execute starts a chain of ExecuteTarget calls at index 0.
 * Each call handles one target, and ExecuteNextTarget schedules the next index 0.25s later. The
 * chain ends with the completion callback when an index yields no character or a dead one.
 * groundDataList is filled by the path calculation and read by the movement tween's update
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillOfKnockback : TargetableSkill
{
    /// <summary>
    /// Holds the grounds on the current push path, nearest first, with each one's distance from the
    /// start. Entries are removed as the sliding character passes them.
    /// </summary>
    private List<GroundData> groundDataList;

    public SkillOfKnockback(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void Execute(SkillExecutionData _skillData)
    {
        base.Execute(_skillData);

        this.GetOwner().DelayAction(this.ExecuteTarget, 0.25f, new TargetExecutionData(_skillData, 0));
    }

    private void ExecuteTarget(object paramObject)
    {
        TargetExecutionData executionData = paramObject as TargetExecutionData;

        global::Character targetCharacter = this.GetTargetCharacter(executionData.GetTargetIndex());

        if(targetCharacter != null && !targetCharacter.GetIsDead())
        {
            this.GetOwner().PlayAnimationToCastSkill(() =>
            {
                this.ShowCastingEffectToTarget(this.GetInfo().GetGraphicRefPath(), targetCharacter);

                AudioManagementSystem.Instance.Play_Skills_Knockback();

                targetCharacter.TakeDamage(this.GetOwnerAttackDamage(this.GetKnockbackDamageRate()), this.GetOwner(), false, true, false, 1);

                // A target killed by the hit is not pushed, and the chain moves straight to the
                // next index.
                if(targetCharacter.GetIsDead())
                {
                    this.ExecuteNextTarget(executionData);
                    return;
                }

                global::Character.UnitPosition ownerPos = this.GetOwner().CurrentGround.GetGroundPosition();
                global::Character.UnitPosition targetPos = targetCharacter.CurrentGround.GetGroundPosition();

                int distanceX = 0;
                int distanceY = 0;

                // Each axis direction is the sign of the position difference, so a push can be
                // diagonal. For example, owner at (2,2) and target at (4,3) gives a step of
                // (+1,+1).
                if(ownerPos.GetX() < targetPos.GetX()) { distanceX = 1; }
                else if(ownerPos.GetX() > targetPos.GetX()) { distanceX = -1; }

                if(ownerPos.GetY() < targetPos.GetY()) { distanceY = 1; }
                else if(ownerPos.GetY() > targetPos.GetY()) { distanceY = -1; }

                this.groundDataList = new List<GroundData>();
                int distance = 0;
                Ground targetGround = targetCharacter.CurrentGround;
                // Walks up to the knockback distance and stops at the first ground that is
                // missing, blocked or held by another character. distance counts the steps
                // actually taken.
                for(int i=0;i<this.GetKnockbackDistance();i++)
                {
                    Ground nextGround = GameManager.Instance.GetGround(
                        targetGround.GetGroundPosition().GetX() + distanceX, 
                        targetGround.GetGroundPosition().GetY() + distanceY);
                    if(nextGround != null && !nextGround.GetIsBlocked() && (nextGround.GetOccupier() == null || nextGround.GetOccupier() == targetCharacter))
                    {
                        targetGround = nextGround;
                        this.groundDataList.Add(new GroundData(targetGround, Vector3.Distance(targetCharacter.CurrentGround.transform.position, targetGround.transform.position)));
                        distance++;
                    }
                    else
                    {
                        break;
                    }
                }

                Vector3 originalPos = targetCharacter.transform.position;
                Vector3 targetPos2 = targetGround.transform.position;
                // Keeps the character's current height so it slides level across the grounds.
                targetPos2.y = originalPos.y;

                LTDescr moveTween = null;
                // The tween takes 0.1s per step moved, so 3 steps take 0.3s, with a cubic
                // ease-out.
                moveTween = LeanTween.move(targetCharacter.gameObject, targetPos2, distance * 0.1f).setEase(LeanTweenType.easeOutCubic).setOnUpdateVector3((Vector3 currentPos) => {
                    float currentDistance = Vector3.Distance(originalPos, currentPos);

                    GroundData matchedGroundData = null;
                    // Since the list runs nearest first, this picks the nearest ground not yet
                    // passed. At most one trap fires per update, and each entry fires once before
                    // it is removed.
                    foreach(GroundData groundData in this.groundDataList)
                    {
                        if(currentDistance >= groundData.GetTargetDistance())
                        {
                            matchedGroundData = groundData;
                            break;
                        }
                    }

                    if(matchedGroundData != null)
                    {
                        Ground movingHitGround = matchedGroundData.GetTargetGround();

                        Trap movingGroundTrap = movingHitGround.GetTrap();
                        if(movingGroundTrap != null)
                        {
                            movingGroundTrap.Execute(targetCharacter);
                        }

                        this.groundDataList.Remove(matchedGroundData);
                    }

                    // If a trap kills the character mid-slide, the chain advances and the tween is
                    // cancelled, dropping the rest of the movement.
                    if(targetCharacter == null || targetCharacter.GetIsDead())
                    {
                        this.ExecuteNextTarget(executionData);
                        LeanTween.cancel(moveTween.id);
                    }
                }).setOnComplete(() =>
                {
                    if (targetCharacter != null && !targetCharacter.GetIsDead())
                    {
                        // The character's logical ground changes only when the tween finishes.
                        targetCharacter.ChangeGround(targetGround);
                        if (targetCharacter is EnemyCharacter)
                        {
                            GameManager.Instance.OnEnemyMovingInPlayerTurn(targetCharacter as EnemyCharacter);
                        }
                        
						// Steps the push could not take become extra damage. For example,
						// knockback distance 3 blocked after 1 step deals 2 times the per-distance
						// damage.
						int remainingDistance = this.GetKnockbackDistance() - distance;
						if (remainingDistance > 0)
						{
							targetCharacter.TakeDamage(remainingDistance * this.GetOwnerAttackDamage(this.GetDamageRatePerDistance()), this.GetOwner(), false, true, false, 1);
						}
                    }

                    this.ExecuteNextTarget(executionData);
                });
            }, 
            targetCharacter.CurrentGround.GetGroundPosition());
        }
        else
        {
            // Reached when the index has no living target. This is the only place the chain runs
            // the completion callback.
            executionData.GetSkillData().RunOnCompleteCallback();
        }
    }

    private void ExecuteNextTarget(TargetExecutionData executionData)
    {
        // Each step builds a new execution data holding the next index rather than changing the
        // current one.
        this.GetOwner().DelayAction(this.ExecuteTarget, 0.25f, new TargetExecutionData(executionData.GetSkillData(), executionData.GetTargetIndex() + 1));
    }

    public float GetKnockbackDamageRate()
    {
        return float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public int GetKnockbackDistance()
    {
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[1], System.Globalization.CultureInfo.InvariantCulture));
    }

    public float GetDamageRatePerDistance()
    {
        return float.Parse(this.GetCurrentUpgradeableData().parameterList[2], System.Globalization.CultureInfo.InvariantCulture);
    }

    private class GroundData
    {
        private Ground targetGround;
        private float targetDistance;

        public GroundData(Ground targetGround, float targetDistance)
        {
            this.targetGround = targetGround;
            this.targetDistance = targetDistance;
        }

        public Ground GetTargetGround()
        {
            return this.targetGround;
        }

        public float GetTargetDistance()
        {
            return this.targetDistance;
        }
    }
}
