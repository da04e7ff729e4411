/*
 * A passive skill: on every all-time event it adds a fraction of the owner's basic attack damage
 * to the stats passed in by reference.
 */
using UnityEngine;

public class SkillOfAttackDamageBooster : Skill 
{
	public SkillOfAttackDamageBooster (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void OnEventHappened (GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
	{
		if (GameEvent.IsAllTimeEvent (eventType) == true)
		{
			// Example: rate 0.2 and basic attack 32 add RoundToInt(6.4) = 6. The bonus comes from
			// the basic stats, not from the already boosted value.
			skillStats.SetAttackDamage (skillStats.GetAttackDamage () + Mathf.RoundToInt (GetBonusAttackDamageRate () * GetOwner ().GetBasicStats ().GetAttackDamage ()));
		}
	}

	public float GetBonusAttackDamageRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture);
	}
}
