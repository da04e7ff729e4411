/*
 * Abstract skill holding its shared SkillInfo, owner, level, in-use flag and cooldown counter.
 * SetUp resets the owner, level and flag; Initialize preloads assets and then clears the cooldown
 * or starts it for active skills. Level is 1-based for every upgradeable-data lookup, so level 0
 * left by SetUp must be raised through SetLevel before the cooldown, description or current data
 * are read. Turn passing counts the cooldown down, and subclasses override the click, selection,
 * execute and event hooks.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Skill {

	/// <summary>
	/// Carries a completion callback and its argument through a skill's execution.
	/// </summary>
	public class SkillExecutionData {
		private List<Ground> targetGroundList;
		private List<Character> targetEnemyList;

		private System.Action<object> onCompleteCallback;

		private object onCompleteCallbackParam;

		public SkillExecutionData(System.Action<object> onCompleteCallback, object onCompleteCallbackParam = null) {
			this.onCompleteCallback = onCompleteCallback;
			this.onCompleteCallbackParam = onCompleteCallbackParam;
		}

		public List<Ground> GetTargetGroundList() {
			return targetGroundList;
		}

		public List<Character> GetTargetEnemyList() {
			return targetEnemyList;
		}

		/// <summary>
		/// Passes the argument stored at construction, which is null unless one was given.
		/// </summary>
		public void RunOnCompleteCallback() {
			if (onCompleteCallback != null) {
				onCompleteCallback(onCompleteCallbackParam);
			}
		}
	}

	public class SkillInfo {
		public SkillInfo(uint skillId, string skillName, string iconPath, string skillClass, string skillDescription, int skillPoint, SkillData.SkillTypes skillType, SkillData.SkillWeaponTypes skillWeaponType,
						List<SkillData.SkillRequirement> skillRequirementList, string graphicRefPath, bool canBeFriendlyFire, bool canPassThroughWall, bool isCasterExcluded, bool mustSelectTarget,
						List<SkillData.UpgradeableSkillData> upgradeableData, string scrollDescription, int purchasePrice, int sellPrice, bool showInMarket) {

			this.skillId = skillId;
			this.skillName = skillName;
			this.iconPath = iconPath;
			this.skillClass = skillClass;
			this.skillDescription = skillDescription;
			this.skillPoint = skillPoint;
			this.skillType = skillType;
			this.skillWeaponType = skillWeaponType;
			this.skillRequirementList = skillRequirementList;
			this.graphicRefPath = graphicRefPath;
			this.canBeFriendlyFire = canBeFriendlyFire;
			this.canPassThroughWall = canPassThroughWall;
			this.isCasterExcluded = isCasterExcluded;
			this.mustSelectTarget = mustSelectTarget;
			this.upgradeableData = upgradeableData;

			this.scrollDescription = scrollDescription;
			this.purchasePrice = purchasePrice;
			this.sellPrice = sellPrice;

			this.showInMarket = showInMarket;
		}

		public uint GetSkillId() {
			return skillId;
		}

		public string GetSkillName() {
			return skillName;
		}

		public string GetIconPath() {
			return iconPath;
		}

		public string GetSkillClass() {
			return skillClass;
		}

		/// <summary>
		/// For each parameter index k, the method replaces [k] with the raw text, [ak] with the
		/// value times two plus one, [pk] with the value as a percent, and [r] with the casting
		/// range. For example, parameter "2" turns [a0] into "5". With an empty parameter list the
		/// loop never runs, so [r] stays in the text.
		/// </summary>
		public string GetDescription(int level) {
			string outputDesc = skillDescription;
			SkillData.UpgradeableSkillData desiredData = GetUpgradeableData(level);
			for (int k = 0; k < desiredData.parameterList.Count; k++) {
				outputDesc = outputDesc.Replace("[" + k + "]", desiredData.parameterList[k]);

				string tag = "[a" + k + "]";
				if (outputDesc.Contains(tag)) {
					// int.Parse throws if a parameter used by an [a] tag is not an integer.
					outputDesc = outputDesc.Replace(tag, (int.Parse(desiredData.parameterList[k]) * 2 + 1).ToString());
				}

				tag = "[p" + k + "]";
				if (outputDesc.Contains(tag)) {
					// Parsed and written with the invariant culture, so a "0.25" parameter reads the
					// same under any locale; at most two decimals, so "1.2" gives 120, not 120.00001.
					outputDesc = outputDesc.Replace(tag, (float.Parse(desiredData.parameterList[k], System.Globalization.CultureInfo.InvariantCulture) * 100f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
				}

				outputDesc = outputDesc.Replace("[r]", desiredData.castingRange.ToString());
			}

			return outputDesc;
		}

		public SkillData.SkillTypes GetSkillType() {
			return skillType;
		}

		public SkillData.SkillWeaponTypes GetSkillWeaponType() {
			return skillWeaponType;
		}

		// Availability limit to put in the skillBook
		public int GetMaxLevel() {
			// Valid levels therefore run from 1 up to this count.
			return upgradeableData.Count;
		}

		public int GetSkillPoint() {
			return skillPoint;
		}

		/// <summary>
		/// The level is 1-based: level 1 reads index 0, and level 0 or a level above the count
		/// throws.
		/// </summary>
		public SkillData.UpgradeableSkillData GetUpgradeableData(int level) {
			return upgradeableData[level - 1];
		}

		public List<SkillData.SkillRequirement> GetSkillRequirementList() {
			return skillRequirementList;
		}

		public string GetGraphicRefPath() {
			return graphicRefPath;
		}

		public bool GetCanBeFriendlyFire() {
			return canBeFriendlyFire;
		}

		public bool GetCanPassThroughWall() {
			return canPassThroughWall;
		}

		public bool GetIsCasterExcluded() {
			return isCasterExcluded;
		}

		public bool GetMustSelectTarget() {
			return mustSelectTarget;
		}

		public string GetScrollDescription() {
			return scrollDescription;
		}

		public int GetPurchasePrice() {
			return purchasePrice;
		}

		public int GetSellPrice() {
			return sellPrice;
		}

		/// <summary>
		/// Uses the same 1-based indexing as GetUpgradeableData.
		/// </summary>
		public int GetLearnPrice(int level) {
			return upgradeableData[level - 1].learnPrice;
		}

		public bool GetShowInMarket() {
			return showInMarket;
		}

		private uint skillId;
		private string skillName = string.Empty;
		private string iconPath = string.Empty;
		private string skillClass = string.Empty;
		private string skillDescription = string.Empty;
		private int skillPoint;
		private SkillData.SkillTypes skillType;
		private SkillData.SkillWeaponTypes skillWeaponType;
		private List<SkillData.SkillRequirement> skillRequirementList;
		private string graphicRefPath = string.Empty;
		private bool canBeFriendlyFire;
		private bool canPassThroughWall;
		private bool isCasterExcluded;
		private bool mustSelectTarget;
		private List<SkillData.UpgradeableSkillData> upgradeableData;
		private string scrollDescription = string.Empty;
		private int purchasePrice;
		private int sellPrice;
		private bool showInMarket;
		private bool isActive = true;
	}

	private SkillInfo info;

	protected Character owner;
	protected int level;
	protected bool isUsed;
	protected int cooldownCounter;

	protected Skill() {
	}

	/// <summary>
	/// Subclasses that override this must call it, as CastableSkill does, or info stays unset.
	/// </summary>
	public virtual void SetUp(SkillInfo info) {
		this.info = info;
		owner = null;
		level = 0;
		isUsed = false;
	}

	/// <summary>
	/// Passive skills that are not ready keep whatever counter they already had. ResetCooldown
	/// needs a valid level, so SetLevel must have been called for active skills.
	/// </summary>
	public virtual void Initialize(bool isReadyToUse) {
		PreloadGraphicalAsset();

		if (isReadyToUse)
			cooldownCounter = 0;
		else if (info.GetSkillType() == SkillData.SkillTypes.ACTIVE)
			ResetCooldown();
	}

	public virtual void PreloadGraphicalAsset() {
	}

	public void SetOwner(Character owner) {
		this.owner = owner;
	}

	public Character GetOwner() {
		return owner;
	}

	/// <summary>
	/// An owner, if set, receives an ON_UPGRADE event after every level change.
	/// </summary>
	public void SetLevel(int level) {
		this.level = level;
		if (owner != null)
			owner.OnEventHappened(GameEvent.EventTypes.ON_UPGRADE, true);
	}

	public int GetLevel() {
		return level;
	}

	public virtual void SetIsUsed(bool isUsed) {
		this.isUsed = isUsed;
	}

	public bool GetIsUsed() {
		return isUsed;
	}

	public bool IsCoolingDown() {
		return cooldownCounter > 0;
	}

	public int GetCurrentCooldownCounter() {
		return cooldownCounter;
	}

	/// <summary>
	/// With a cooldown of 2 the counter becomes 3, so IsCoolingDown stays true until three
	/// OnOneTurnPassed calls have run.
	/// </summary>
	public void ResetCooldown() {
		cooldownCounter = info.GetUpgradeableData(GetLevel()).cooldown + 1;
	}

	public SkillInfo GetInfo() {
		return info;
	}

	public SkillData.UpgradeableSkillData GetCurrentUpgradeableData() {
		return info.GetUpgradeableData(GetLevel());
	}

	public string GetSkillDescription() {
		return info.GetDescription(GetLevel());
	}

	public virtual void Execute(SkillExecutionData _skillData) {
	}

	/// <summary>
	/// The rate scales only base attack damage before rounding, and the owner's skill damage is
	/// added unscaled; for example, rate 1.5, attack 10 and skill damage 3 give 18.
	/// </summary>
	public int GetOwnerAttackDamage(float damageRate) {
		return Mathf.RoundToInt(damageRate * owner.GetBasicStats().GetAttackDamage()) + owner.GetSkillDamage();
	}

	public virtual bool IsMeetingConditionToCast() {
		return true;
	}

	public virtual bool OnSkillClicked() {
		return false;
	}

	public virtual bool OnSkillCancelled() {
		return false;
	}

	public virtual void OnGroundSelected(Ground targetGround) {
	}

	public virtual void OnTargetSelected(Character targetCharacter) {
	}

	/// <summary>
	/// The counter stops at zero and never goes negative.
	/// </summary>
	public virtual void OnOneTurnPassed() {
		if (cooldownCounter > 0)
			cooldownCounter--;
	}

	public virtual void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData) {
	}
}
