/*
 * A passive skill that, on the setup event, passes its chance parameter to
 * GameManager.ReduceChanceForNothing.
 */
using UnityEngine;

public class SkillOfTreasureHunt : Skill
{
    public SkillOfTreasureHunt(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
    {
        if(eventType == GameEvent.EventTypes.ON_SETUP)
        {
            GameManager.Instance.ReduceChanceForNothing(GetChance());
        }
    }


    public float GetChance()
    {
        return float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture);
    }
}
