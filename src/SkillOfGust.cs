/*
 * Runs a castable area attack that strikes the characters on the marked target grounds one at a
 * time, in random order, after the cast animation. OnSkillClicked marks every ground in casting
 * range as a target ground. Execute collects the occupiers of those grounds, spawns the graphic
 * and sound, then hands off to RunEffect after 0.1s. RunEffect starts a chain of
 * AttackRandomTarget calls, each rescheduled 0.3s later through the owner's DelayAction with a new
 * GustAttackData. The chain ends when the hit count runs out or no living targets remain, and only
 * then does the completion callback run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillOfGust : CastableSkill
{
    public SkillOfGust(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void Execute(SkillExecutionData _skillData)
    {
        base.Execute(_skillData);

        this.GetOwner().PlayAnimationToCastSkill(() =>
        {
            List<global::Character> targetCharacterList = new List<global::Character>();
            foreach (Ground castGround in this.GetTargetGroundList())
            {
                global::Character occupier = castGround.GetOccupier();
                // Contains skips a character already added from another ground, so each occupier
                // appears once. Players are kept only when the skill allows friendly fire.
                if (occupier != null && !targetCharacterList.Contains(occupier))
                {
                    if (this.GetInfo().GetCanBeFriendlyFire() || !occupier.GetIsPlayer())
                    {
                        targetCharacterList.Add(occupier);
                    }
                }
            }

            GameObject graphicalObj = (GameObject)GameObject.Instantiate(Resources.Load(this.GetInfo().GetGraphicRefPath()));
            graphicalObj.transform.position = this.GetOwner().transform.position;

            AudioManagementSystem.Instance.Play_Skills_Gust();

            Dictionary<string, object> paramObj = new Dictionary<string, object>();
            paramObj["targetlist"] = targetCharacterList;
            paramObj["skillData"] = _skillData;

            // DelayAction passes a single object, so the target list and the execution data travel
            // in a dictionary under the string keys that RunEffect reads back.
            this.GetOwner().DelayAction(RunEffect, 0.1f, paramObj);
        }, null);
    }

    private void RunEffect(object paramObj)
    {
        Dictionary<string, object> param = paramObj as Dictionary<string, object>;
        // Starts the chain with the full gust amount as the number of hits left.
        this.AttackRandomTarget(new GustAttackData(param["targetlist"] as List<global::Character>, this.GetGustAmount(), param["skillData"] as SkillExecutionData));
    }

    private void AttackRandomTarget(object paramObj)
    {
        GustAttackData attackData = paramObj as GustAttackData;

        int remainingAttack = attackData.GetRemainingAttack();
        List<global::Character> targetList = attackData.GetTargetList();
        SkillExecutionData _skillData = attackData.GetSkillData();

        // Ends the chain when the hits run out or every target has died. This is the only place in
        // this class where the completion callback runs.
        if (remainingAttack == 0 || targetList.Count == 0)
        {
            _skillData.RunOnCompleteCallback();
            return;
        }

        // Random.Range with int bounds excludes the maximum, so any index in the list can be
        // picked and the same target can be hit again. For example, 3 gusts on 2 targets that
        // don't die give 3 hits split at random between them.
        global::Character randomTargetCharacter = targetList[UnityEngine.Random.Range(0, targetList.Count)];
        randomTargetCharacter.TakeDamage(this.GetOwnerAttackDamage(this.GetGustDamageRate()), this.GetOwner(), false, true, false, 1);

        if (randomTargetCharacter.GetIsDead())
        {
            // The same list object is passed to every later step, so removing a dead target here
            // keeps it out of all further picks.
            targetList.Remove(randomTargetCharacter);
        }

        // The pre-decrement passes on one fewer hit: a count of 3 becomes 2, then 1, then 0, and
        // the call that receives 0 ends the chain.
        this.GetOwner().DelayAction(AttackRandomTarget, 0.3f, new GustAttackData(targetList, --remainingAttack, _skillData));
    }

    public override bool OnSkillClicked()
    {
        if (this.GetOwner().UseSkill(this))
        {
            // Every ground in casting range becomes a target ground and is highlighted, replacing
            // any earlier selection.
            List<Ground> castableGroundList = this.GetOwner().GetTargetingAreaGroundList(this.GetCurrentUpgradeableData().castingRange, false, true, this.GetInfo().GetCanPassThroughWall());

            this.ClearTargetGroundList();
            foreach (Ground castableGround in castableGroundList)
            {
                castableGround.SetIsMarkedAsCastGround(true);
                this.AddTargetGround(castableGround);
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    public override bool OnSkillCancelled()
    {
        // Unmarks the grounds highlighted on click and empties the list. It returns false in every
        // case.
        foreach (Ground castableGround in this.GetTargetGroundList())
        {
            castableGround.SetIsMarkedAsCastGround(false);
        }
        this.ClearTargetGroundList();
        return false;
    }

    public float GetGustDamageRate()
    {
        // Parameters are parsed with the invariant culture, so a decimal point reads the same
        // under any locale.
        return float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public int GetGustAmount()
    {
        // Fractional values are floored, so 2.9 gives 2 hits.
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[1], System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Bundles the state that one step of the random-attack chain needs, because DelayAction
    /// carries only one argument.
    /// </summary>
    public class GustAttackData
    {
        private List<global::Character> targetList;
        private int remainingAttack;
        private SkillExecutionData _skillData;

        public GustAttackData(List<global::Character> targetList, int remainingAttack, SkillExecutionData _skillData)
        {
            this.targetList = targetList;
            this.remainingAttack = remainingAttack;
            this._skillData = _skillData;
        }

        public List<global::Character> GetTargetList()
        {
            return this.targetList;
        }

        public int GetRemainingAttack()
        {
            return this.remainingAttack;
        }

        public SkillExecutionData GetSkillData()
        {
            return this._skillData;
        }
    }
}
