/*
 * Base for skills that pick target characters and ground cells before casting. SetUp creates both
 * target lists and then runs the base setup; selection code adds targets, and the Clear methods
 * unmark the marked ground and empty the lists. Marking a skill as not used runs OnSkillCancelled,
 * so a cancel always follows SetIsUsed(false). Helper methods spawn effect objects at a target's
 * hit point or above the caster.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class CastableSkill : Skill {
	private List<Character> targetCharacterList;
	private List<Ground> targetGroundList;

	protected CastableSkill() {
	}

	/// <summary>
	/// Lists are created here rather than in the constructor, so the Add and Get methods need SetUp
	/// to have run first; the Clear methods check for null for the same reason.
	/// </summary>
	public override void SetUp(SkillInfo info) {
		targetCharacterList = new List<Character>();
		targetGroundList = new List<Ground>();

		base.SetUp(info);
	}

	public int GetCastingRange() {
		return GetCurrentUpgradeableData().castingRange;
	}

	/// <summary>
	/// Cancellation runs after the flag is stored, so OnSkillCancelled overrides see GetIsUsed() as
	/// false.
	/// </summary>
	public override void SetIsUsed(bool isUsed) {
		base.SetIsUsed(isUsed);
		if (!GetIsUsed()) {
			OnSkillCancelled();
		}
	}

	public void AddTargetCharacter(Character targetCharacter)
	{
		targetCharacterList.Add(targetCharacter);
	}

	/// <summary>
	/// An index at or past the count yields null instead of throwing; a negative index still throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public Character GetTargetCharacter(int targetIndex) {
		if (targetIndex < targetCharacterList.Count) {
			return targetCharacterList[targetIndex];
		}

		return null;
	}

	public List<Character> GetTargetCharacterList() {
		return targetCharacterList;
	}

	public void AddTargetGround(Ground targetGround) {
		targetGroundList.Add(targetGround);
	}

	public Ground GetTargetGround(int targetIndex) {
		if (targetIndex < targetGroundList.Count) {
			return targetGroundList[targetIndex];
		}

		return null;
	}

	public List<Ground> GetTargetGroundList() {
		return targetGroundList;
	}

	/// <summary>
	/// Clears the cast-target mark on the ground each character stands on, skipping null characters
	/// or characters with no ground, before emptying the list.
	/// </summary>
	public void ClearTargetCharacterList() {
		if (targetCharacterList != null) {
			foreach (Character character in targetCharacterList) {
				if (character != null && character.CurrentGround != null) {
					character.CurrentGround.SetIsMarkedAsCastTarget(false);
				}
			}

			targetCharacterList.Clear();
		}
	}

	public void ClearTargetGroundList() {
		if (targetGroundList != null) {
			foreach (Ground ground in targetGroundList) {
				ground.SetIsMarkedAsCastGround(false);
			}

			targetGroundList.Clear();
		}
	}

	public GameObject ShowCastingEffectToTarget(string effectPath, Character targetCharacter) {
		return ShowCastingEffectToTarget(Resources.Load(effectPath), targetCharacter);
	}

	/// <summary>
	/// The caller receives and owns the spawned object; all of its particle systems are started
	/// after it is moved to the target's hit-effect point.
	/// </summary>
	public GameObject ShowCastingEffectToTarget(Object effectReferenceObject, Character targetCharacter) {
		GameObject effectObject = Object.Instantiate(effectReferenceObject) as GameObject;

		effectObject.transform.position = targetCharacter.hitEffectPointRef.position;

		ParticleSystemHandler.PlayAllParticleSystems(effectObject);

		return effectObject;
	}

	/// <summary>
	/// Spawned 0.75 units above the owner's position and not returned, so the caller gets no handle
	/// to it.
	/// </summary>
	public void ShowEffectOnCaster(string effectPath) {
		GameObject effectObject = Object.Instantiate(Resources.Load(effectPath)) as GameObject;
		effectObject.transform.position = GetOwner().transform.position + new Vector3(0f, 0.75f, 0f);
	}
}
