/*
 * A passive skill that adds a flat hitpoint bonus to skillStats on every all-time event.
 */
using UnityEngine;

public class SkillOfVitalityBooster : Skill
{
    public SkillOfVitalityBooster(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
    {
        if(GameEvent.IsAllTimeEvent(eventType))
        {
            skillStats.SetHitpoint(skillStats.GetHitpoint() + this.GetBonusHitpoint());
        }
    }

    public int GetBonusHitpoint()
    {
        // Floored, so 12.8 gives a bonus of 12.
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture));
    }
}
