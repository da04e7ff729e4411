/*
 * Places an ice wall effect on each chosen target ground. For every target ground, Execute plays a
 * cast animation and spawns the wall graphic one unit above the ground. After 0.3s it attaches an
 * EffectObjectOfIcewall bound to that ground and registers it with GameManager. completionIndex
 * counts finished walls, and the completion callback runs once that count equals the number of
 * target grounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillOfIcewall : TargetableSkill
{
    private int completionIndex;

    public SkillOfIcewall(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void Execute(SkillExecutionData _skillData)
    {
        base.Execute(_skillData);

        this.completionIndex = 0;

        foreach (Ground targetGround in this.GetTargetGroundList())
        {
        	this.GetOwner().PlayAnimationToCastSkill(() => 
        	{
                AudioManagementSystem.Instance.Play_Skills_IceWall();

	        	GameObject icewallObj = (GameObject)GameObject.Instantiate(Resources.Load(this.GetInfo().GetGraphicRefPath()));
	            icewallObj.transform.position = targetGround.transform.position + new Vector3(0, 1, 0);

	            // setOnCompleteParam hands this iteration's ground to the delayed callback as
	            // paramObj.
	            LeanTween.delayedCall(0.3f, (paramObj) =>
                {
                    EffectObjectOfIcewall effect = icewallObj.AddComponent<EffectObjectOfIcewall>();
		            effect.SetUp(this.GetOwner(), this.GetEffectDuration(), paramObj as Ground);
		            GameManager.Instance.AddEffectObject(effect);

		            this.completionIndex++;
		            // The count is reset to 0 at the start of Execute, so only walls from the
		            // current cast are counted.
		            if(this.completionIndex == this.GetTargetGroundList().Count)
		            {
		            	_skillData.RunOnCompleteCallback();
		            }
                }).setOnCompleteParam(targetGround);

            }, targetGround.GetGroundPosition());
        }
    }

    public override bool OnSkillClicked()
    {
        // Highlights the grounds in casting range as castable. The method returns false whether or
        // not the skill was chosen.
        if(this.GetOwner().ChooseSkill(this))
        {
            List<Ground> castableGroundList = this.GetOwner().GetTargetingAreaGroundList(this.GetCurrentUpgradeableData().castingRange, false, false, this.GetInfo().GetCanPassThroughWall());
            this.ClearCastableGroundList();
            foreach(Ground castableGround in castableGroundList)
            {
                castableGround.SetIsCastable(true);
                this.AddCastableGround(castableGround);
            }
        }
        return false;
    }

    public int GetEffectDuration()
    {
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture));
    }
}
