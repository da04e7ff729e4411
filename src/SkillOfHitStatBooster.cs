/*
 * A passive skill that, on every all-time event, raises the hit stat in skillStats by a fraction
 * of the owner's basic hit.
 */
using UnityEngine;

public class SkillOfHitStatBooster : Skill
{
    public SkillOfHitStatBooster(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
    {
        if (GameEvent.IsAllTimeEvent(eventType))
        {
            // Rounds to the nearest integer. For example, rate 0.2 with basic hit 47 gives 9.4,
            // which adds 9.
            skillStats.SetHit(skillStats.GetHit() + Mathf.RoundToInt(this.GetBonusHitStatRate() * this.GetOwner().GetBasicStats().GetHit()));
        }
    }

    public float GetBonusHitStatRate()
    {
        return float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture);
    }
}
