/*
 * A passive skill that reacts only to ON_BEING_ATTACKED. A type code from the first parameter
 * decides whether the attacker qualifies, and a chance from the second parameter is then rolled.
 * On success the event data is flagged as countering the attack.
 */
using UnityEngine;

public class SkillOfCounterAttack : Skill
{
	public SkillOfCounterAttack (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void OnEventHappened (GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
	{
		if (eventType == GameEvent.EventTypes.ON_BEING_ATTACKED) 
		{
			// Type 1 counters any attacker, 2 only melee attackers and 3 only ranged ones. Any
			// other value never qualifies.
			int counterAttackType = GetCounterAttackType ();
			bool qualify = false;

			if (counterAttackType == 1) 
			{
				qualify = true;
			}
			else if (counterAttackType == 2 && statusData.GetAttacker ().GetBasicInfo ().GetAttackType () == CharacterData.AttackTypes.MELEE) 
			{
				qualify = true;
			}
			else if (counterAttackType == 3 && statusData.GetAttacker ().GetBasicInfo ().GetAttackType () == CharacterData.AttackTypes.RANGED) 
			{
				qualify = true;
			}

			// The && means HitChance is called only for a qualifying attack.
			if (qualify == true && MyMath.HitChance (GetChance ()) == true) 
			{
				statusData.SetIsCounteringAttack (true);
			}
		}
	}

	public int GetCounterAttackType ()
	{
		// Floored, so "2.0" selects type 2, melee only.
		return Mathf.FloorToInt (float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture));
	}

	public float GetChance ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [1], System.Globalization.CultureInfo.InvariantCulture);
	}
}
