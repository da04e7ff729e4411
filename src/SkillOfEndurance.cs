/*
 * A self-cast skill. A click asks the owner to use it. Execute plays the cast animation and then
 * runs the base Execute, plays a sound and attaches the effect to the owner. After 3 seconds it
 * adds a BuffOfDamageReduction built from the first parameter and the floored second parameter,
 * then runs the completion callback.
 */
using UnityEngine;

public class SkillOfEndurance : Skill
{
	public SkillOfEndurance (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override bool OnSkillClicked ()
	{
		return GetOwner().UseSkill (this);
	}

	public override void Execute(Skill.SkillExecutionData _skillData)
	{
		GetOwner().PlayAnimationToCastSkill(
			
			delegate() {

				// Here the base Execute runs inside the animation callback, not before the
				// animation as in the other skills shown.
				base.Execute(_skillData);

				AudioManagementSystem.Instance.Play_Skills_Endure();

				GameObject graphicObj = GameObject.Instantiate(Resources.Load(GetInfo().GetGraphicRefPath())) as GameObject;
				graphicObj.transform.SetParent(GetOwner().transform, false);

				// The buff and the completion both wait 3 seconds, so the turn doesn't go on until
				// the buff is in place.
				LeanTween.delayedCall(3.0f, delegate() {

					GetOwner().AddBuff(new BuffOfDamageReduction(GetDamageReduction(), GetEffectDuration()));

					_skillData.RunOnCompleteCallback();
				});
			}
		);
	}

	public float GetDamageReduction ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture);
	}

	public int GetEffectDuration ()
	{
		// Floored, so "3.5" gives a duration of 3.
		return Mathf.FloorToInt (float.Parse (GetCurrentUpgradeableData ().parameterList [1], System.Globalization.CultureInfo.InvariantCulture));
	}
}
