/*
 * A passive skill that, when its owner attacks, may mark the attack target so its defence is
 * ignored. The chance comes from the first skill parameter.
 */
using UnityEngine;

public class SkillOfIgnoreDefence : Skill
{
    public SkillOfIgnoreDefence(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
    {
        if(eventType == GameEvent.EventTypes.ON_ATTACK && MyMath.HitChance(this.GetChance()))
        {
            statusData.GetAttackTarget().SetIsDefenceIgnored(true);
        }
    }

    public float GetChance()
    {
        return float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture);
    }
}
