/*
 * An area skill. Selecting a ground marks every ground within the effect radius except the
 * selected one. Execute handles each target ground: it focuses the camera, plays the skill
 * animation, gathers the characters in the area, spawns the effect above the ground and flashes
 * the screen 0.55 seconds later. RunEffect then runs 0.3 seconds later to damage those characters
 * and confuse them. A shared counter tracks finished grounds, and when it reaches the target count
 * the camera stops focusing and the completion callback runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillOfBlinding : TargetableSkill
{
	/// <summary>
	/// Reset to 0 at each Execute and raised once per target ground in RunEffect. It is shared by
	/// all grounds of one cast.
	/// </summary>
	int completionIndex;
	/// <summary>
	/// The surrounding grounds marked in OnGroundSelected, kept so cancelling can unmark them. The
	/// selected ground itself is not in it.
	/// </summary>
	List<Ground> castedGroundList;

	public SkillOfBlinding (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void Execute (SkillExecutionData _skillData)
	{
		base.Execute (_skillData);

		completionIndex = 0;


		foreach (Ground targetGround in GetTargetGroundList())
		{
			GameManager.Instance.gameViewCameraRef.FocusToAttackScene (GetOwner().transform.position, targetGround.transform.position);

			GetOwner ().PlaySkillAnimationToCastSkill (
				
				delegate() {
					
					// Characters are collected when the animation callback fires, not at selection
					// time.
					List<Character> characterList = SkillManager.GetAffectedCharacterListInArea (
						GetOwner (), 
						targetGround, 
						GetEffectRadius (), 
						GetInfo ().GetCanBeFriendlyFire (), 
						GetInfo ().GetIsCasterExcluded ()
					);

					GameObject effectObj = GameObject.Instantiate(Resources.Load (GetInfo ().GetGraphicRefPath()) ) as GameObject;
					effectObj.transform.SetParent(targetGround.transform);
					effectObj.transform.localPosition = new Vector3(0f, 1f, 0f);
					effectObj.transform.localEulerAngles = new Vector3(270f, 0f, 0f);

					AudioManagementSystem.Instance.Play_Skills_BlindingArrow();

					LeanTween.delayedCall(0.55f, delegate(object obj)
					{
						GameUiManager.Instance.FlashWhiteScreen(0.6f);
					});

					// DelayAction passes a single object, so the target list and the execution
					// data travel in a dictionary under these keys.
					Dictionary<string, object> paramObjectDictionary = new Dictionary<string, object> ();
					paramObjectDictionary ["targetList"] = characterList;
					paramObjectDictionary ["skillData"] = _skillData;

					GetOwner ().DelayAction (
						RunEffect,
						0.3f,
						paramObjectDictionary
					);

				}, targetGround.GetGroundPosition ()
			);
		}
	}

	void RunEffect(object paramObj)
	{
		Dictionary<string, object> paramObjectDictionary = paramObj as Dictionary<string, object>;

		List<Character> characterList = paramObjectDictionary ["targetList"] as List<Character>;

		foreach (Character c in characterList) 
		{
			// When the computed damage is zero or less, TakeDamage is skipped, but the confusion
			// buff is still added.
			int damage = GetOwnerAttackDamage (GetBlindingDamageRate());

			if (damage > 0) 
			{
				c.TakeDamage (damage, GetOwner (), false, true, false, 1.0f);
			}

			c.AddBuff (new BuffOfConfusing (GetEffectDuration ()));
		}

		completionIndex++;

		// The callback runs only for the call that brings the counter up to the number of target
		// grounds.
		if (completionIndex == GetTargetGroundList ().Count) 
		{
			GameManager.Instance.gameViewCameraRef.StopFocusingAttackScene ();

			SkillExecutionData executionData = paramObjectDictionary ["skillData"] as SkillExecutionData; 
			executionData.RunOnCompleteCallback ();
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
		// The extra marks are cleared only when the base cancel succeeds. Otherwise they stay and
		// false is returned.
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
		// The effect radius is the floored first parameter. The damage rate is the second, and the
		// floored duration is the third.
		return Mathf.FloorToInt (float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture));
	}

	public float GetBlindingDamageRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [1], System.Globalization.CultureInfo.InvariantCulture);
	}

	public int GetEffectDuration ()
	{
		return Mathf.FloorToInt (float.Parse (GetCurrentUpgradeableData ().parameterList [2], System.Globalization.CultureInfo.InvariantCulture));
	}
}
