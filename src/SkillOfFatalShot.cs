/*
 * Walks the target list one index at a time with 0.25-second delays. For each live target it plays
 * the skill animation and computes damage, doubling it on a critical roll and floating a
 * "Critical!" text. It then fires a projectile that moves to the target and, on arrival, shows the
 * hit effect and deals the damage before scheduling the next index. The completion callback runs
 * at the first empty slot or dead target.
 */
using UnityEngine;

public class SkillOfFatalShot : TargetableSkill
{
	/// <summary>
	/// Filled by PreloadGraphicalAsset and used by ExecuteTarget, so preloading must happen before
	/// execution.
	/// </summary>
	Object graphicReferenceObject1;
	Object graphicReferenceObject2;
	Object graphicReferenceObject3;

	public SkillOfFatalShot (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void PreloadGraphicalAsset ()
	{
		graphicReferenceObject1 = Resources.Load("Prefabs/Effects/CriticalDamage");
		graphicReferenceObject2 = Resources.Load(GetInfo().GetGraphicRefPath());
		// The hit effect is loaded from the skill's graphic path with "_Hit" appended.
		graphicReferenceObject3 = Resources.Load(GetInfo().GetGraphicRefPath()+"_Hit");
	}

	public override void Execute (Skill.SkillExecutionData _skillData)
	{
		base.Execute (_skillData);

		GetOwner ().DelayAction (ExecuteTarget, 0.25f, new TargetableSkill.TargetExecutionData (_skillData, 0));
	}

	void ExecuteTarget(object paramObject)
	{
		TargetableSkill.TargetExecutionData executionData = paramObject as TargetableSkill.TargetExecutionData;

		Character targetCharacter = GetTargetCharacter (executionData.GetTargetIndex ());

		//If next index is not empty and character is not dead
		if (targetCharacter != null && targetCharacter.GetIsDead () == false) 
		{
			GetOwner ().PlaySkillAnimationToCastSkill (
				
				delegate() {

					// Fixed at animation time and passed through setOnCompleteParam, so the hit
					// uses this value even if stats change during the flight.
					int damage = GetOwnerAttackDamage (GetShootDamageRate ());

					if(MyMath.HitChance(GetCriticalChance()) == true)
					{
						// Example: 40 becomes 80.
						damage *= 2;

						GameObject criticalDamageObject = GameObject.Instantiate(graphicReferenceObject1) as GameObject;
						TextMesh tm = criticalDamageObject.GetComponent<TextMesh>();
						tm.text = "Critical!";
						criticalDamageObject.transform.position = GetOwner().transform.position;
						criticalDamageObject.transform.localEulerAngles = new Vector3(0f, 45f, 0f);

						// LeanTween.moveY raises the text to a world y of 2 over 1 second, and the
						// completion handler then destroys it.
						LeanTween.moveY(criticalDamageObject, 2f, 1f).setEase(LeanTweenType.linear).setOnComplete(
							delegate()
							{
								GameObject.Destroy(criticalDamageObject);
							}
						);
					}

					GameObject shootingObj = GameObject.Instantiate(graphicReferenceObject2) as GameObject;
					shootingObj.transform.SetParent(GetOwner().transform);
					shootingObj.transform.localPosition = new Vector3(0f, 0.5f, 0f);
					shootingObj.transform.localScale = Vector3.one * 0.4f;

					AudioManagementSystem.Instance.Play_Skills_FatalShot();

					// The flight time grows with distance: 10 units take 0.3 seconds.
					LeanTween.move(shootingObj, targetCharacter.transform.position, Vector3.Distance(targetCharacter.transform.position, shootingObj.transform.position) * 0.03f).setOnComplete(
					
						delegate(object paramObj) {
							
							ShowCastingEffectToTarget(graphicReferenceObject3, targetCharacter);
							
							GameObject.Destroy (shootingObj);

							// Unboxes the damage passed by setOnCompleteParam.
							int shootDamage = (int) paramObj;

							targetCharacter.TakeDamage (shootDamage, GetOwner (), false, true, false, 1.0f);

							// The next target is started only after the projectile lands.
							GetOwner().DelayAction (ExecuteTarget, 0.25f, new TargetableSkill.TargetExecutionData (executionData.GetSkillData (), executionData.GetTargetIndex () + 1));
						}

					).setOnCompleteParam(damage);

				}, targetCharacter.CurrentGround.GetGroundPosition ()
			);
		}
		else
		{
			// The chain stops at the first null or dead target.
			executionData.GetSkillData ().RunOnCompleteCallback ();
		}
	}

	public float GetShootDamageRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture);
	}

	public float GetCriticalChance ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [1], System.Globalization.CultureInfo.InvariantCulture);
	}
}
