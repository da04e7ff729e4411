/*
 * Attacks each selected target in turn with a series of slashes; each slash is a particle played
 * on the owner plus a delayed damage hit. PreloadGraphicalAsset loads the two slash prefabs that
 * the slashes instantiate. ExecuteTarget plays the skill animation and the first slash.
 * RunSlashing then repeats through LeanTween every 0.3s until slashCounter reaches the slash
 * amount, and then schedules the next target index. The first index with no living target ends the
 * chain with the completion callback.
 */
using System;
using UnityEngine;

public class SkillOfMultipleSlash : TargetableSkill
{
    /// <summary>
    /// Counts the slashes made on the current target, the first one included. It is reset when each
    /// target's animation callback starts.
    /// </summary>
    private int slashCounter;
    private UnityEngine.Object graphicReferenceObject1;
    private UnityEngine.Object graphicReferenceObject2;

    public SkillOfMultipleSlash(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void PreloadGraphicalAsset()
    {
        this.graphicReferenceObject1 = Resources.Load(this.GetInfo().GetGraphicRefPath() + "_First");
        this.graphicReferenceObject2 = Resources.Load(this.GetInfo().GetGraphicRefPath() + "_Second");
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
            this.GetOwner().PlaySkillAnimationToCastSkill(() =>
            {
                this.slashCounter = 0;

                this.CreateSlashingParticle(this.graphicReferenceObject1, targetCharacter, 0.3f);

                // The first repeat waits for the owner's attack hit time instead of the fixed
                // 0.3s.
                this.ProcessMultipleSlashing(this.GetOwner().GetCurrentAttackAnimationHitTime(false), paramObject);
            }, 
            targetCharacter.CurrentGround.GetGroundPosition());
        }
        else
        {
            executionData.GetSkillData().RunOnCompleteCallback();
        }
    }

    private void ProcessMultipleSlashing(float delayedTime, object paramObject)
    {
        LeanTween.delayedCall(delayedTime, this.RunSlashing).setOnCompleteParam(paramObject);
    }

    private void RunSlashing(object paramObject)
    {
        TargetExecutionData executionData = paramObject as TargetExecutionData;
        global::Character targetCharacter = this.GetTargetCharacter(executionData.GetTargetIndex());

        // The counter includes the first slash, so the total number of slashes equals the slash
        // amount. An amount of 3 gives the first slash plus two more. An amount of 1 or less gives
        // only the first.
        if (this.slashCounter < this.GetSlashAmount())
        {
            this.CreateSlashingParticle(this.graphicReferenceObject2, targetCharacter, 0.12f);

            this.ProcessMultipleSlashing(0.3f, paramObject);
        }
        else
        {
            this.GetOwner().DelayAction(this.ExecuteTarget, 0.25f, new TargetExecutionData(executionData.GetSkillData(), executionData.GetTargetIndex() + 1));
        }
    }

    private void CreateSlashingParticle(UnityEngine.Object graphicReference, global::Character targetCharacter, float damageDelayedTime)
    {
        // The counter is incremented here, so every slash counts, the first one included.
        this.slashCounter++;

        GameObject particleObject = (GameObject)GameObject.Instantiate(graphicReference);

        particleObject.transform.SetParent(this.GetOwner().characterGraphicRef.transform, false);
        particleObject.transform.localPosition = new Vector3(0, 0.38f, 0);
        SetParticleStartRotation particleRot = particleObject.GetComponent<SetParticleStartRotation>();
        // The particle's start rotation follows the character graphic's yaw, offset by 90 degrees
        // and converted to radians.
        particleRot.SetStartRotation((this.GetOwner().characterGraphicRef.transform.localEulerAngles.y + 90) * Mathf.Deg2Rad);

        ParticleSystemHandler.PlayAllParticleSystems(particleObject);

        // Damage lands after the delay and is skipped if the target has died in the meantime; the
        // particle still plays.
        LeanTween.delayedCall(damageDelayedTime, () =>
        {
            if (targetCharacter != null && !targetCharacter.GetIsDead())
            {
                targetCharacter.TakeDamage(this.GetOwnerAttackDamage(this.GetSlashDamageRate()), this.GetOwner(), false, true, false, 1);
            }
        });
    }

    public float GetSlashDamageRate()
    {
        return float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public int GetSlashAmount()
    {
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[1], System.Globalization.CultureInfo.InvariantCulture));
    }
}
