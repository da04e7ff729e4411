/*
 * Walks the target list one index at a time. Each step waits 0.25 seconds, plays the cast
 * animation toward the target, shows the effect and deals rate-scaled damage. It then stuns the
 * target unless it is a melee boss and schedules the next index. The chain ends, and the
 * completion callback runs, at the first empty slot or dead target.
 */
using UnityEngine;

public class SkillOfBash: TargetableSkill 
{
	public SkillOfBash (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void Execute (Skill.SkillExecutionData _skillData)
	{
		base.Execute (_skillData);

		// Starts the chain at index 0. ExecuteTarget reschedules itself for each later index.
		GetOwner ().DelayAction (ExecuteTarget, 0.25f, new TargetableSkill.TargetExecutionData (_skillData, 0));
	}

	void ExecuteTarget(object paramObject)
	{
		TargetableSkill.TargetExecutionData executionData = paramObject as TargetableSkill.TargetExecutionData;

		Character targetCharacter = GetTargetCharacter (executionData.GetTargetIndex ());

		//If next index is not empty and character is not dead
		if (targetCharacter != null && targetCharacter.GetIsDead () == false) 
		{
			GetOwner ().PlayAnimationToCastSkill (
				
				delegate() {

					ShowCastingEffectToTarget (GetInfo ().GetGraphicRefPath (), targetCharacter);

					AudioManagementSystem.Instance.Play_Skills_Bash ();

					targetCharacter.TakeDamage (GetOwnerAttackDamage (GetStunDamageRate ()), GetOwner (), false, true, false, 1.0f);

					if (targetCharacter.GetBasicInfo ().GetCharacterType () != CharacterData.CharacterTypes.MELEE_ENEMY_BOSS) 
					{
						targetCharacter.AddBuff (new BuffOfStun (GetStunDuration ()));
					}

					// Scheduled from inside the animation callback, so targets are hit strictly
					// one after another.
					GetOwner ().DelayAction (ExecuteTarget, 0.25f, new TargetableSkill.TargetExecutionData (executionData.GetSkillData (), executionData.GetTargetIndex () + 1));

				}, targetCharacter.CurrentGround.GetGroundPosition ()
			);
		}
		else
		{
			// Reached at the first null or dead target, so a dead target stops the chain even if
			// later targets are alive.
			executionData.GetSkillData ().RunOnCompleteCallback ();
		}
	}

	public int GetStunDuration ()
	{
		// The duration is floored, so "2.5" gives 2.
		return Mathf.FloorToInt (float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture));
	}

	public float GetStunDamageRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [1], System.Globalization.CultureInfo.InvariantCulture);
	}
}
