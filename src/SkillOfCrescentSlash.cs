/*
 * Selecting a ground marks a three-ground crescent plus two flanking grounds beside the caster, on
 * the side facing the target. Execute plays the second attack animation toward the first target
 * ground and shows the slash on the owner's character graphic. After 0.3 seconds it destroys the
 * slash and hits each distinct eligible occupier of the marked grounds once, then runs the
 * completion callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillOfCrescentSlash : TargetableSkill
{
	/// <summary>
	/// Built in OnGroundSelected and used both as the delayed call's parameter and for unmarking on
	/// cancel, so Execute depends on a prior selection.
	/// </summary>
	List<Ground> castedGroundList;

	public SkillOfCrescentSlash (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override void Execute (Skill.SkillExecutionData _skillData)
	{
		base.Execute (_skillData);

		GetOwner().PlayAttackTwoAnimationToCastSkill (

			delegate() {

				Ground casterOriginalGround = GetOwner().CurrentGround;

				GameObject slashObj = GameObject.Instantiate(Resources.Load (GetInfo().GetGraphicRefPath()) ) as GameObject;
				slashObj.transform.SetParent(GetOwner().characterGraphicRef.transform, false);

				AudioManagementSystem.Instance.Play_Skills_CrescentSlash();

				LeanTween.delayedCall(0.3f, delegate(object paramObj) {

					GameObject.Destroy (slashObj);

					List<Character> characterList = new List<Character>();
					List<Ground> groundList = paramObj as List<Ground>;

					foreach (Ground g in groundList)
					{
						Character character = g.GetOccupier();

						// The list of characters already hit ensures a character is damaged at
						// most once per slash.
						if(character != null && characterList.Contains(character) == false)
						{
							// An occupier is hit when friendly fire is allowed or it is not the
							// player.
							if(GetInfo ().GetCanBeFriendlyFire() || character.GetIsPlayer() == false)
							{
								GameObject hitObj = GameObject.Instantiate(Resources.Load ("ParticleEffects/Crescent_Hit") ) as GameObject;
								hitObj.transform.SetParent(character.transform);
								hitObj.transform.position = character.hitEffectPointRef.position;

								character.TakeDamage (GetOwnerAttackDamage(GetSlashDamageRate()), GetOwner (), false, true, false, 1.0f);

								characterList.Add(character);
							}
						}
					}

					// Runs once after the loop, whether or not anyone was hit.
					_skillData.RunOnCompleteCallback();

				}).setOnCompleteParam(castedGroundList);
			}, GetTargetGround (0).GetGroundPosition ()
		);
	}

	public override void OnGroundSelected (Ground targetGround)
	{
		base.OnGroundSelected (targetGround);

		castedGroundList = new List<Ground> ();
		List<Ground> groundList = new List<Ground> ();

		int x = targetGround.GetGroundPosition ().GetX ();
		int y = targetGround.GetGroundPosition ().GetY ();

		// The caster's position is read from TempGround, not CurrentGround.
		Character.UnitPosition casterGroundPosition = GetOwner().TempGround.GetGroundPosition();
		Character.UnitPosition targetGroundPosition = targetGround.GetGroundPosition();

		//Horizontal
		if (targetGroundPosition.GetY () == casterGroundPosition.GetY ()) 
		{
			groundList.Add(GameManager.Instance.GetGround(casterGroundPosition.GetX(), casterGroundPosition.GetY()+1));
			groundList.Add(GameManager.Instance.GetGround(casterGroundPosition.GetX(), casterGroundPosition.GetY()-1));

			//Row away
			for(int i = 0; i < 3; i++)
			{
				int checkY = casterGroundPosition.GetY()-1 + i;

				if(targetGroundPosition.GetX() < casterGroundPosition.GetX())
				{
					groundList.Add(GameManager.Instance.GetGround(casterGroundPosition.GetX()-1, checkY));
				}
				else if(targetGroundPosition.GetX() > casterGroundPosition.GetX())
				{
					groundList.Add(GameManager.Instance.GetGround(casterGroundPosition.GetX()+1, checkY));
				}
			}
		}
		//Vertical
		else if(targetGroundPosition.GetX () == casterGroundPosition.GetX ())
		{
			groundList.Add(GameManager.Instance.GetGround(casterGroundPosition.GetX()-1, casterGroundPosition.GetY()));
			groundList.Add(GameManager.Instance.GetGround(casterGroundPosition.GetX()+1, casterGroundPosition.GetY()));

			//Row away
			for(int i = 0; i < 3; i++)
			{
				int checkX = casterGroundPosition.GetX()-1 + i;

				if(targetGroundPosition.GetY () > casterGroundPosition.GetY ())
				{
					groundList.Add(GameManager.Instance.GetGround(checkX, casterGroundPosition.GetY()+1));
				}
				else if(targetGroundPosition.GetY () < casterGroundPosition.GetY ())
				{
					groundList.Add(GameManager.Instance.GetGround(checkX, casterGroundPosition.GetY()-1));
				}
			}
		}



		foreach(Ground g in groundList)
		{
			// GetGround can return null off the board. Such entries are skipped, so only existing
			// grounds are marked and stored.
			if(g == null)
			{
				continue;
			}

			g.SetIsMarkedAsCastGround(true);
			castedGroundList.Add(g);
		}
	}

	public override bool OnSkillCancelled ()
	{
		// The crescent marks are cleared only when the base cancel succeeds.
		if (base.OnSkillCancelled () == true)
		{
			if (castedGroundList != null) 
			{
				foreach (Ground ground in castedGroundList) 
				{
					ground.SetIsMarkedAsCastGround (false);
				}
			}

			return true;
		}

		return false;
	}

	public float GetSlashDamageRate ()
	{
		return float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture);
	}
}
