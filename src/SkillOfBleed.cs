/*
 * Walks the target list one index at a time, as a 0.25-second delayed chain. For each live target
 * it attaches the skill effect to the target's effect container, deals initial damage from the
 * first parameter and adds a BuffOfBleeding. The buff is built from the owner, the owner's attack
 * damage scaled by the second parameter, and a floored duration from the third. The completion
 * callback runs at the first empty slot or dead target.
 */
using UnityEngine;

public class SkillOfBleed : TargetableSkill
{
	public SkillOfBleed (Skill.SkillInfo info)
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

					GameObject graphicObject = GameObject.Instantiate(Resources.Load(GetInfo ().GetGraphicRefPath()) ) as GameObject;
					// Parented without keeping world position, then offset 0.2 units along the
					// container's negative local x.
					graphicObject.transform.SetParent(targetCharacter.effectContainerRef, false);
					graphicObject.transform.localPosition = new Vector3(-0.2f, 0f, 0f);

					ParticleSystemHandler.PlayAllParticleSystems(graphicObject);

					AudioManagementSystem.Instance.Play_Skills_Bleed();


					targetCharacter.TakeDamage (GetOwnerAttackDamage (GetInitialDamageRate ()), GetOwner (), false, true, false, 1.0f);
					// The per-turn amount is computed once here from the owner's current attack
					// damage and handed to the buff as a value.
					targetCharacter.AddBuff (new BuffOfBleeding(GetOwner (), GetOwnerAttackDamage (GetDamageRatePerTurn()), GetBleedDuration()));

					// Scheduled inside the animation callback, so each target's hit finishes
					// before the next one starts.
					GetOwner ().DelayAction (ExecuteTarget, 0.25f, new TargetableSkill.TargetExecutionData (executionData.GetSkillData (), executionData.GetTargetIndex () + 1));

				}, targetCharacter.CurrentGround.GetGroundPosition ()
			);
		}
		else
		{
			// Reached at the first null or dead target, so later targets in the list are not
			// processed.
			executionData.GetSkillData ().RunOnCompleteCallback ();
		}
	}

	public float GetInitialDamageRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture);
	}

	public float GetDamageRatePerTurn ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [1], System.Globalization.CultureInfo.InvariantCulture);
	}

	public int GetBleedDuration ()
	{
		return Mathf.FloorToInt (float.Parse (GetCurrentUpgradeableData ().parameterList [2], System.Globalization.CultureInfo.InvariantCulture));
	}
}
