/*
 * A passive skill: on each ON_ATTACK event it rolls the chance from the first parameter. On
 * success it adds the excess of its multiplier over 1 to the event's damage multiplier and flags a
 * critical hit.
 */
using UnityEngine;

public class SkillOfCriticalStrike : Skill
{
	public SkillOfCriticalStrike (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void OnEventHappened (GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
	{
		if (eventType == GameEvent.EventTypes.ON_ATTACK && MyMath.HitChance (GetSuccessRate ()) == true) 
		{
			// Additive stacking: an event multiplier of 1.0 with a skill multiplier of 1.5 becomes
			// 1.5. A second such effect makes 2.0, not 2.25.
			statusData.SetDamageMultiplier (statusData.GetDamageMultiplier () + (GetDamageMultiplier () - 1.0f));
			statusData.SetIsCriticalHit (true);
		}
	}

	public float GetSuccessRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture);
	}

	public float GetDamageMultiplier ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [1], System.Globalization.CultureInfo.InvariantCulture);
	}
}
