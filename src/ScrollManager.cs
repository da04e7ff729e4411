/*
 * Builds skill scrolls from the skills that SkillManager has loaded.
 */
using Galretix.Framework.Util;
using System.Collections.Generic;
using UnityEngine;
using static Skill;

/// <summary>
/// Scroll manager.
/// </summary>
public class ScrollManager : Singleton<ScrollManager>
{
	public List<float> levelDrop = new List<float> ();

	public SkillScroll InitNewScroll()
	{
		List<SkillInfo> allSkill = Singleton<SkillManager> .Instance.skillInfoList;
		// Random.Range with int bounds excludes the maximum, so every loaded skill is equally
		// likely; at least one skill must be loaded.
		int skillCore = Random.Range (0, allSkill.Count);
		return new SkillScroll (allSkill [skillCore].GetSkillId (), 1, true);
	}

	public SkillInfo GetSkillScrollInfo(uint id)
	{
		return Singleton<SkillManager>.Instance.GetSkillInfo(id);
	}

}
