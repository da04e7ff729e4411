/*
 * Passive skill that adds its level's first parameter, floored, to action points on every event
 * that GameEvent.IsAllTimeEvent accepts.
 */
using UnityEngine;

public class SkillOfActionPointBooster : Skill {
	public SkillOfActionPointBooster(SkillInfo info) {
		SetUp(info);
	}

	public override void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData) {
		if (GameEvent.IsAllTimeEvent(eventType))
			skillStats.SetActionPoint(skillStats.GetActionPoint() + GetBonusActionPoint());
	}

	/// <summary>
	/// The parameter is parsed with the invariant culture and then floored, so "2.7" gives 2; a
	/// missing parameter 0 throws.
	/// </summary>
	public int GetBonusActionPoint() {
		return Mathf.FloorToInt(float.Parse(GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture));
	}
}
