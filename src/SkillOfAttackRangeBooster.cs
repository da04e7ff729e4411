/*
 * A passive skill: on all-time events it raises the attack range in the passed stats by a
 * whole-number bonus, but only for owners whose attack type is RANGED.
 */
using UnityEngine;

public class SkillOfAttackRangeBooster : Skill
{
	public SkillOfAttackRangeBooster (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void OnEventHappened (GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
	{
		if (GameEvent.IsAllTimeEvent (eventType) == true && GetOwner ().GetBasicInfo ().GetAttackType () == CharacterData.AttackTypes.RANGED) 
		{
			skillStats.SetAttackRange (skillStats.GetAttackRange() + GetBonusAttackRange ());
		}
	}

	public int GetBonusAttackRange ()
	{
		// Floored, so "2.9" gives a bonus of 2.
		return Mathf.FloorToInt (float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture));
	}
}
