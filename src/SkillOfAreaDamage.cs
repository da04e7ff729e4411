/*
 * Casts an area attack on the square of grounds around the owner's TempGround. A click collects
 * every existing ground within radius r, a square of side 2r+1, and marks each one as a cast
 * ground. It also records in a flag grid which cells of that square exist, then asks the owner to
 * use the skill. Execute plays the cast animation and spawns an EarthSpikes prop whose child
 * objects are shown or hidden from that grid. After 0.2 seconds it damages the occupiers of the
 * target grounds, and 1.65 seconds later it destroys the prop and runs the completion callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillOfAreaDamage : CastableSkill
{
	/// <summary>
	/// Filled by OnSkillClicked and read in Execute, so a click must come before execution. There
	/// is one cell per position in the square, true where GameManager returned a ground.
	/// </summary>
	bool[,] objectFlagArray;

	public SkillOfAreaDamage (Skill.SkillInfo info)
	{
		SetUp (info);
	}

	public override bool OnSkillClicked ()
	{
		//Cast corner skill on self instead of crrently selected ground grid
		List<Ground> groundList = new List<Ground>();
		Ground tempGround = GetOwner().TempGround;
		int centerGroundX = tempGround.GetGroundPosition().GetX();
		int centerGroundY = tempGround.GetGroundPosition().GetY();
		int r = GetAreaRadius();
		// Example: radius 1 gives f = 3, a 3 by 3 square of nine cells running from centre-1 to
		// centre+1 on both axes.
		int f = r * 2 + 1;

		objectFlagArray = new bool[f,f];

		// The first flag index advances once per ground row (the outer Y loop) and the second once
		// per column (the inner X loop). Both start at 0.
		int graphicArrayX = 0;

		for(int currentGroundY = centerGroundY - r; currentGroundY <= centerGroundY + r; currentGroundY++)
		{
			int graphicArrayY = 0;

			for(int currentGroundX = centerGroundX - r; currentGroundX <= centerGroundX + r; currentGroundX++)
			{
				Ground g = GameManager.Instance.GetGround(currentGroundX, currentGroundY);

				if(g != null)
				{
					groundList.Add(g);
					objectFlagArray[graphicArrayX,graphicArrayY] = true;
				}
				else
				{
					objectFlagArray[graphicArrayX,graphicArrayY] = false;
				}

				graphicArrayY++;
			}

			graphicArrayX++;
		}

		// Old targets are dropped before the new square is added, so repeated clicks don't pile up
		// grounds.
		ClearTargetGroundList ();
		foreach(Ground g in groundList)
		{
			g.SetIsMarkedAsCastGround(true);
			AddTargetGround(g);
		}

		return GetOwner().UseSkill (this);
	}

	public override bool OnSkillCancelled ()
	{
		// Unmarks only the grounds still in the target list, then empties it. Cancelling here
		// always reports false.
		foreach (Ground ground in GetTargetGroundList())
		{
			ground.SetIsMarkedAsCastGround(false);
		}

		ClearTargetGroundList ();

		return false;
	}

	public override void Execute(Skill.SkillExecutionData _skillData)
	{
		base.Execute(_skillData);

		GetOwner().PlayAnimationToCastSkill(
			
			delegate() {

				Ground casterOriginalGround = GetOwner().CurrentGround;

				GameObject graphicObj = GameObject.Instantiate(Resources.Load(GetInfo().GetGraphicRefPath())) as GameObject;
				graphicObj.transform.SetParent(GetOwner().transform);
				graphicObj.transform.localPosition = new Vector3(0f,0f,0f);

				GameObject earthSpikesObj = GameObject.Instantiate(Resources.Load("Prefabs/Props/EarthSpikes")) as GameObject;
				earthSpikesObj.transform.SetParent(GetOwner().transform);
				earthSpikesObj.transform.localPosition = new Vector3(0f,-0.5f,0f);

				EarthSpike earthSpikeObjectRef = earthSpikesObj.GetComponent<EarthSpike>();
				// Each flag cell toggles the child at objectReferenceList[x].objectList[y], so the
				// prop's lists must be at least f by f. Null children are skipped.
				for(int x = 0; x < objectFlagArray.GetLength(0); x++)
				{
					for(int y = 0; y < objectFlagArray.GetLength(1); y++)
					{
						GameObject eObj = earthSpikeObjectRef.objectReferenceList[x].objectList[y];


						if(eObj != null)
						{
							eObj.SetActive(objectFlagArray[x,y]);
						}
					}
				}

				AudioManagementSystem.Instance.Play_Skills_EarthSpike();

				LeanTween.delayedCall(0.2f,
					delegate(object paramObj) {

						foreach(Ground g in GetTargetGroundList())
						{
							Character character = g.GetOccupier();

							if(character != null)
							{
								// An occupier is hit when friendly fire is allowed or it is not
								// the player. Empty grounds are ignored.
								if(GetInfo().GetCanBeFriendlyFire() == true || character.GetIsPlayer() == false)
								{
									character.TakeDamage(GetOwnerAttackDamage(GetAreaDamageRate()), GetOwner(), false, true, false, 1.0f);
								}
							}
						}

						LeanTween.delayedCall(1.65f, delegate() {

							GameObject.Destroy (earthSpikesObj);

							_skillData.RunOnCompleteCallback();
						});
					}).setOnCompleteParam(casterOriginalGround);
			}
		);
	}

	public float GetAreaDamageRate ()
	{
		// Parsed with the invariant culture, so "1.5" reads the same in every locale.
		return float.Parse (GetCurrentUpgradeableData ().parameterList [0], System.Globalization.CultureInfo.InvariantCulture);
	}

	public int GetAreaRadius ()
	{
		// Floored, so a parameter of "2.7" gives radius 2, a 5 by 5 square.
		return Mathf.FloorToInt (float.Parse (GetCurrentUpgradeableData ().parameterList [1], System.Globalization.CultureInfo.InvariantCulture));
	}
}
