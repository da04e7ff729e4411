/*
 * Describes one action queued on a Ground tile. Each action holds a type tag plus either a target
 * character (for ATTACK) or a skill (for SKILL), and the base class leaves the unused one null.
 * ActionAttackData also keeps the grounds from which the attack may be made. Ground stores these
 * objects in its action list and reads the type and the target or skill back when it refreshes
 * highlights or cancels an action.
 */
using System.Collections.Generic;

public partial class Ground : UnityEngine.MonoBehaviour
{
	public abstract class ActionData
	{
		public enum ActionType
		{
			NONE 	= 0,
			ATTACK 	= 1,
			SKILL 	= 2,
		}

		Ground.ActionData.ActionType selectedAction;
		Character targetCharacter;
		Skill selectedSkill;

		public ActionData(Ground.ActionData.ActionType selectedAction, Character targetCharacter, Skill selectedSkill)
		{
			this.selectedAction = selectedAction;
			this.targetCharacter = targetCharacter;
			this.selectedSkill = selectedSkill;
		}

		public Ground.ActionData.ActionType GetActionType()
		{
			return selectedAction;
		}

		public Character GetTargetCharacter()
		{
			return targetCharacter;
		}

		public Skill GetSelectedSkill()
		{
			return selectedSkill;
		}
	}

	public class ActionAttackData : ActionData
	{
		List<Ground> attackableGroundList;

		public ActionAttackData(Character targetCharacter, List<Ground> attackableGroundList) : base(ActionData.ActionType.ATTACK, targetCharacter, null)
		{
			this.attackableGroundList = attackableGroundList;
		}

		public List<Ground> GetAttackableGroundList()
		{
			return attackableGroundList;
		}

		/// <summary>
		/// Scans the stored grounds in order and compares each occupier by reference, returning at
		/// the first match. An empty list gives false, and a null attackTarget matches any
		/// unoccupied ground in the list.
		/// </summary>
		public bool IsTargetInAttackableGroundList(Character attackTarget)
		{
			foreach(Ground ground in attackableGroundList)
			{
				if(ground.GetOccupier() == attackTarget)
				{
					return true;
				}
			}

			return false;
		}
	}

	public class ActionSkillData : ActionData
	{
		public ActionSkillData(Skill selectedSkill) : base(ActionData.ActionType.SKILL, null, selectedSkill)
		{

		}
	}
}
