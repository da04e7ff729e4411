/*
 * A passive skill: on all-time events it adds the rate times the owner's basic defense, rounded,
 * to the defense in the passed stats.
 */
using UnityEngine;

public class SkillOfDefenceStatBooster : Skill
{
	public SkillOfDefenceStatBooster (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void OnEventHappened (GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
	{
		if (GameEvent.IsAllTimeEvent (eventType) == true) 
		{
			// Example: rate 0.1 and basic defense 42 add RoundToInt(4.2) = 4.
			skillStats.SetDefense (skillStats.GetDefense () + Mathf.RoundToInt (GetBonusDefenseStatRate () * GetOwner ().GetBasicStats ().GetDefense ()));
		}
	}

	public float GetBonusDefenseStatRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture);
	}
}
