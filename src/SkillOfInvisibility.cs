/*
 * Puts an invisibility buff on the owner. Clicking the skill uses it at once. Execute plays the
 * cast animation, and its callback spawns the graphic at the owner, plays the sound and runs the
 * base execution. It then adds a BuffOfInvisibility lasting the floored first parameter and runs
 * the completion callback 2s later.
 */
using UnityEngine;

public class SkillOfInvisibility : Skill
{
    public SkillOfInvisibility(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override bool OnSkillClicked()
    {
        return this.GetOwner().UseSkill(this);
    }

    public override void Execute(SkillExecutionData _skillData)
    {
        this.GetOwner().PlayAnimationToCastSkill(() => 
        {
            GameObject graphicalObj = (GameObject)GameObject.Instantiate(Resources.Load(this.GetInfo().GetGraphicRefPath()));
            graphicalObj.transform.position = this.GetOwner().transform.position;

            AudioManagementSystem.Instance.Play_Skills_ShadowWalk();

            // Unlike the targetable skills here, base.Execute runs inside the animation callback
            // rather than before it.
            base.Execute(_skillData);

	        this.GetOwner().AddBuff(new BuffOfInvisibility(this.GetEffectDuration()));

	        LeanTween.delayedCall(2f, () =>
	        {
	        	_skillData.RunOnCompleteCallback();
	        });
        }, null);
    }

    public int GetEffectDuration()
    {
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture));
    }
}
