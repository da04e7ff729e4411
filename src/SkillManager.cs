/*
 * Loads skill definitions at startup and answers targeting queries for skills. Awake reads every
 * SkillData asset under Resources/Data/Skills, turns each active one into a SkillInfo, and also
 * keeps the ones flagged for the market in a second list; the lookups then search these lists. The
 * static helpers gather grounds in a square around a target, or along a caster's targeting line.
 * They then filter the occupiers of those grounds by the caster-exclusion and friendly-fire flags.
 */
using Galretix.Framework.Util;
using System.Collections.Generic;
using UnityEngine;
using static Skill;

/// <summary>
/// Skill manager.
/// </summary>
public class SkillManager : Singleton<SkillManager>
{
	public List<SkillInfo> skillInfoList;
	public List<SkillInfo> skillInfoListInMarket;

	void Awake()
	{
		base.Awake ();

		this.skillInfoList = new List<SkillInfo> ();
		this.skillInfoListInMarket = new List<SkillInfo> ();

		SkillData[] datas = Resources.LoadAll<SkillData> ("Data/Skills");
		foreach(SkillData data in datas)
		{
			// Inactive assets are dropped entirely, so they are absent from both lists and
			// GetSkillInfo returns null for their ids.
			if(data.isActive)
			{
				SkillInfo skill = new SkillInfo(data.skillId,
					data.skillName,
					data.iconPath,
					data.skillClass,
					data.skillDescription,
					data.skillPoint,
					data.skillType,
					data.skillWeaponType,
					data.skillRequirementList,
					data.graphicRefPath,
					data.canBeFriendlyFire,
					data.canPassThroughWall, 
					data.isCasterExcluded,
					data.mustSelectTarget,
					data.upgradeableData,
					data.scrollDescription,
					data.purchasePrice,
					data.sellPrice,
					data.showInMarket);

				this.skillInfoList.Add(skill);
				if(skill.GetShowInMarket())
				{
					this.skillInfoListInMarket.Add(skill);
				}
			}
		}
	}

	public SkillInfo GetSkillInfo(uint skillId)
	{
		// Linear search in load order; the first skill with a matching id wins, and null means no
		// active skill has that id.
		foreach(SkillInfo skill in this.skillInfoList)
		{
			if(skill.GetSkillId() == skillId)
				return skill;
		}
		return null;
	}

	public List<SkillInfo> GetSkillInfoListInMarket()
	{
		// Returns the live list, so changes made by callers affect the manager's own market list.
		return this.skillInfoListInMarket;
	}

	public static List<Ground> GetAffectedGroundListInArea(Ground targetGround, int effectRadius)
	{
		List<Ground> affectedGroundList = new List<Ground> ();
		int posX = targetGround.GetGroundPosition ().GetX ();
		int posY = targetGround.GetGroundPosition ().GetY ();

		// Scans a square with a side of 2 × radius + 1 centred on the target, e.g. radius 1 covers
		// up to 9 grounds; coordinates for which GetGround returns null are skipped.
		for (int y = posY - effectRadius; y <= posY + effectRadius; y++) {
			for (int x = posX - effectRadius; x <= posX + effectRadius; x++) {
				Ground ground = GameManager.Instance.GetGround (x, y);
				if (ground != null) {
					affectedGroundList.Add (ground);
				}
			}
		}
		return affectedGroundList;
	}

	public static List<Character> GetAffectedCharacterListInArea(Character caster, Ground targetGround, int effectRadius, bool canBeFriendlyFire, bool isCasterExcluded)
	{
		List<Character> affectedCharacterList = new List<Character>();
		List<Ground> affectedGroundList = GetAffectedGroundListInArea (targetGround, effectRadius);

		foreach(Ground affectedGround in affectedGroundList)
		{
			Character affectedCharacter = affectedGround.GetOccupier();

			// Contains keeps each character once even if it is the occupier of several grounds;
			// the caster is dropped only when isCasterExcluded is set, and characters whose
			// GetIsPlayer is true are kept only when canBeFriendlyFire is set.
			if(affectedCharacter != null && !affectedCharacterList.Contains(affectedCharacter))
			{
				if(!isCasterExcluded || affectedCharacter != caster)
				{
					if(canBeFriendlyFire || !affectedCharacter.GetIsPlayer())
					{
						affectedCharacterList.Add(affectedCharacter);
					}
				}
			}
		}
		return affectedCharacterList;
	}

	public static List<Character> GetAffectedCharacterListInLine(Character caster, int effectDistance, Character.FacingAngles selectedAngle, 
		bool canPassThroughWall, bool canBeFriendlyFire, bool isCasterExcluded)
	{
		int actualDistance;
		// Overload for callers that do not need the distance; it discards the out value.
		return GetAffectedCharacterListInLine (caster, effectDistance, selectedAngle, canPassThroughWall, canBeFriendlyFire, isCasterExcluded, out actualDistance);
	}

	public static List<Character> GetAffectedCharacterListInLine(Character caster, int effectDistance, Character.FacingAngles selectedAngle, 
		bool canPassThroughWall, bool canBeFriendlyFire, bool isCasterExcluded, out int actualDistance)
	{
		List<Character> affectedCharacterList = new List<Character>();
		List<Ground> affectedGroundList = caster.GetTargetingGroundList (effectDistance, selectedAngle, canPassThroughWall);

		foreach(Ground affectedGround in affectedGroundList)
		{
			Character affectedCharacter = affectedGround.GetOccupier();

			if(affectedCharacter != null && !affectedCharacterList.Contains(affectedCharacter))
			{
				if(!isCasterExcluded || affectedCharacter != caster)
				{
					if(canBeFriendlyFire || !affectedCharacter.GetIsPlayer())
					{
						affectedCharacterList.Add(affectedCharacter);
					}
				}
			}
		}

		// actualDistance is the number of grounds returned for the line, not the number of
		// characters hit.
		actualDistance = affectedGroundList.Count;
		return affectedCharacterList;
	}
}
