/*
 * A passive skill: whenever the owner is attacked, it rolls the chance from the first parameter
 * and, on success, sets the avoiding-damage flag on the event data.
 */
using UnityEngine;

public class SkillOfDodge : Skill
{
	public SkillOfDodge (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void OnEventHappened (GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
	{
		if (eventType == GameEvent.EventTypes.ON_BEING_ATTACKED && MyMath.HitChance (GetSuccessRate ()) == true) 
		{
			statusData.SetIsAvoidingDamage (true);
		}
	}

	public float GetSuccessRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture);
	}
}
