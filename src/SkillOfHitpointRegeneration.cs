/*
 * A passive skill that heals the owner by a flat, floored amount every set number of turns.
 */
using UnityEngine;

public class SkillOfHitpointRegeneration : Skill
{
    /// <summary>
    /// Turns left until the next heal. It is set to the interval at initialization and again after
    /// each heal.
    /// </summary>
    private int regenTurnCounter;

    public SkillOfHitpointRegeneration(SkillInfo info)
    {
        this.SetUp(info);
    }

    public override void Initialize(bool isReadyToUse)
    {
        base.Initialize(isReadyToUse);
        this.regenTurnCounter = this.GetRegenInterval();
    }

    public override void OnOneTurnPassed()
    {
        if(this.regenTurnCounter > 0)
        {
            this.regenTurnCounter--;
        }

        // With interval 3, the owner heals on the third turn, the sixth, and so on. An interval of
        // 0 or less keeps the counter at or below zero, so healing happens every turn.
        if(this.regenTurnCounter <= 0)
        {
            this.GetOwner().SetCurrentHitpoint(this.GetOwner().GetCurrentHitpoint() + this.GetHpRegenRate());
			this.regenTurnCounter = this.GetRegenInterval();
        }
    }

    public int GetHpRegenRate()
    {
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture));
    }

    public int GetRegenInterval()
    {
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[1], System.Globalization.CultureInfo.InvariantCulture));
    }
}
