/*
 * Serialized skill definition: identity, text, type, weapon class, prerequisites, targeting flags,
 * market prices and one upgradeable entry per level. Skill.SkillInfo copies most of these fields
 * and indexes the upgradeable entries by level minus one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillData : ScriptableObject {

	public enum SkillTypes {
		ACTIVE,
		PASSIVE
	}

	public enum SkillWeaponTypes {
		ALL,
		SWORD,
		BOW,
		STAFF
	}

	/// <summary>
	/// Parameter strings are parsed by the consumers: integers for [a] description tags, and
	/// invariant-culture floats for [p] tags and SkillOfActionPointBooster.
	/// </summary>
	[System.Serializable]
	public class UpgradeableSkillData {
		public int actionPointCost;
		public int cooldown;
		public int castingRange;
		public int learnPrice;
		public List<string> parameterList;
	}

	/// <summary>
	/// Names a prerequisite skill by id and the level it needs.
	/// </summary>
	[System.Serializable]
	public class SkillRequirement
	{
		public uint skillId;
		public int skillLevel;
	}

	public uint skillId;

	public string skillName = string.Empty;

	public string iconPath = string.Empty;

	public string skillClass = string.Empty;

	public string skillDescription = string.Empty;

	public int skillPoint;

	public SkillTypes skillType;

	public SkillWeaponTypes skillWeaponType;

	public List<SkillRequirement> skillRequirementList;

	public string graphicRefPath = string.Empty;

	public bool canBeFriendlyFire;

	public bool canPassThroughWall;

	public bool isCasterExcluded;

	public bool mustSelectTarget;

	public string upgradeableDataParams;

	public List<UpgradeableSkillData> upgradeableData;

	public string scrollDescription = string.Empty;

	public int purchasePrice;

	public int sellPrice;

	public bool showInMarket;

	public bool isActive = true;
}
