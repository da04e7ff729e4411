/*
 * Item subclass holding a skill id and requirement list, with empty Start and Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEnhancement : Item {
	private int skillId;
	private List<int> skillRequirement;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
