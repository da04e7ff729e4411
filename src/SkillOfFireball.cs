/*
 * An area skill. Selecting a ground marks the grounds within the effect radius except the selected
 * one. Execute handles each target ground: it plays the cast animation, gathers the characters in
 * the area and launches a fireball from the owner's spell spawn point to just above the ground. On
 * landing it spawns an explosion, destroys the fireball and damages each gathered character once.
 * A shared counter runs the completion callback when every fireball has landed.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillOfFireball : TargetableSkill
{
	/// <summary>
	/// Reset to 0 at each Execute and raised once per landed fireball.
	/// </summary>
	int completionIndex;
	/// <summary>
	/// The surrounding grounds marked in OnGroundSelected, kept so cancelling can unmark them. The
	/// selected ground is not included.
	/// </summary>
	List<Ground> castedGroundList;

	public SkillOfFireball (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void Execute (Skill.SkillExecutionData _skillData)
	{
		base.Execute (_skillData);

		completionIndex = 0;

		foreach (Ground targetGround in GetTargetGroundList())
		{
			GetOwner ().PlayAnimationToCastSkill (
				
				delegate() {
					
					// Characters are collected when the animation fires and then passed to the
					// landing handler. Anyone who enters the area during the flight is not hit.
					List<Character> characterList = SkillManager.GetAffectedCharacterListInArea (
						GetOwner (), 
						targetGround, 
						GetEffectRadius (), 
						GetInfo ().GetCanBeFriendlyFire (), 
						GetInfo ().GetIsCasterExcluded ()
					);
					
					// The fireball aims 0.6 units above the ground's position.
					Vector3 fireballEndPosition = targetGround.transform.position + new Vector3 (0f, 0.6f, 0f);

					GameObject effectObj = GameObject.Instantiate (Resources.Load (GetInfo ().GetGraphicRefPath()) ) as GameObject;
					effectObj.transform.position = GetOwner().spellSpawnPointRef.position;

					effectObj.transform.LookAt (fireballEndPosition);

					AudioManagementSystem.Instance.Play_Skills_Fireball();

					float dist = Vector3.Distance(effectObj.transform.position, fireballEndPosition);
					// 20 units take 2 seconds.
					float fireballFlightTime = dist * 0.1f;

					LeanTween.move (effectObj, fireballEndPosition, fireballFlightTime).setOnComplete (
					
						delegate(object paramObj) {

							GameObject explosionObj = GameObject.Instantiate (Resources.Load ("ParticleEffects/FireballExplosion") ) as GameObject;
							explosionObj.transform.position = effectObj.transform.position;

							GameObject.Destroy (effectObj);

							List<Character> characters = new List<Character>();
							List<Character> characterListInArea = paramObj as List<Character>;

							foreach (Character c in characterListInArea) 
							{
								// Removes duplicates within one fireball's list. The dedupe list
								// is rebuilt per landing, so a character caught in two target
								// areas is hit once by each.
								if(characters.Contains(c) == false)
								{
									c.TakeDamage (GetOwnerAttackDamage(GetEffectDamageRate()), GetOwner (), false, true, false, 1.0f);

									characters.Add(c);
								}
							}

							completionIndex++;

							// The callback runs only for the landing that brings the count up to
							// the number of target grounds.
							if (completionIndex == GetTargetGroundList ().Count) 
							{
								_skillData.RunOnCompleteCallback ();
							}

						}

					).setOnCompleteParam (characterList);

				}, targetGround.GetGroundPosition ()
			);
		}
	}

	public override void OnGroundSelected (Ground targetGround)
	{
		base.OnGroundSelected (targetGround);

		castedGroundList = new List<Ground> ();

		List<Ground> groundList = SkillManager.GetAffectedGroundListInArea (targetGround, GetEffectRadius ());

		foreach (Ground g in groundList) 
		{
			if (g != targetGround) 
			{
				g.SetIsMarkedAsCastGround (true);
				castedGroundList.Add (g);
			}
		}
	}

	public override bool OnSkillCancelled ()
	{
		// The area marks are cleared only when the base cancel succeeds.
		if (base.OnSkillCancelled () == true) 
		{
			if (castedGroundList != null) 
			{
				foreach (Ground g in castedGroundList) 
				{
					g.SetIsMarkedAsCastGround (false);
				}
			}

			return true;
		}

		return false;
	}

	public int GetEffectRadius ()
	{
		// The radius is the floored first parameter, so "1.8" gives 1. The damage rate is the
		// second parameter.
		return Mathf.FloorToInt (float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture));
	}

	public float GetEffectDamageRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [1], System.Globalization.CultureInfo.InvariantCulture);
	}
}
