using UnityEngine;

public class SkillOfSkillDamageBooster : Skill
{
    public SkillOfSkillDamageBooster(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
    {
        // Adds to the owner's skill damage on every all-time event and on casting (the event just
        // before a skill deals its damage), not to skillStats.
        if(GameEvent.IsAllTimeEvent(eventType) || eventType == GameEvent.EventTypes.ON_CASTING_SPELL)
        {
            this.GetOwner().SetSkillDamage(this.GetOwner().GetSkillDamage() + this.GetBonusSkillDamage());
        }
    }

    public int GetBonusSkillDamage()
    {
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture));
    }
}
