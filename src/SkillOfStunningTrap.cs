/*
 * Throws a stunning trap onto each target ground. PreloadGraphicalAsset loads the trap prefab and
 * the landing-effect prefab that Execute instantiates. For each target ground, the trap flies from
 * the owner to half a unit above the ground over 0.3s. On landing, an effect spawns and an
 * EffectObjectOfStunningTrap bound to that ground is attached and registered with GameManager.
 * completionIndex counts landed traps, and the completion callback runs once every target ground
 * is done.
 */
using UnityEngine;

public class SkillOfStunningTrap : TargetableSkill
{
    private int completionIndex;

    private Object graphicReferenceObject1;
    private Object graphicReferenceObject2;

    public SkillOfStunningTrap(SkillInfo info)
    {
        this.SetUp(info);
    }

    public override void PreloadGraphicalAsset()
    {
        this.graphicReferenceObject1 = Resources.Load(this.GetInfo().GetGraphicRefPath());
        this.graphicReferenceObject2 = Resources.Load("ParticleEffects/TrapEffect");
    }

    public override void Execute(SkillExecutionData _skillData)
    {
        base.Execute(_skillData);

        this.completionIndex = 0;

        foreach(Ground targetGround in this.GetTargetGroundList())
        {
            this.GetOwner().PlayAnimationToCastSkill(() =>
            {
                AudioManagementSystem.Instance.Play_Skills_FootTrap();

                GameObject stunningTrapObj = (GameObject)GameObject.Instantiate(this.graphicReferenceObject1);
                stunningTrapObj.transform.position = this.GetOwner().transform.position;
                LeanTween.move(stunningTrapObj, targetGround.transform.position + new Vector3(0, 0.5f, 0), 0.3f).setOnComplete((paramObj) => {

                    GameObject effectObj = (GameObject)GameObject.Instantiate(this.graphicReferenceObject2);
                    effectObj.transform.position = stunningTrapObj.transform.position;
                    
                    EffectObjectOfStunningTrap effect = stunningTrapObj.AddComponent<EffectObjectOfStunningTrap>();
                    // The stun lasts for the floored first parameter. The ground arrives as
                    // paramObj through setOnCompleteParam.
                    effect.SetUp(this.GetOwner(), 0, this.GetStunDuration(), paramObj as Ground);
                    GameManager.Instance.AddEffectObject(effect);

                    this.completionIndex++;
                    // Reset at the start of Execute, so only traps from this cast are counted.
                    if(this.completionIndex == this.GetTargetGroundList().Count)
                    {
                        _skillData.RunOnCompleteCallback();
                    }

                }).setOnCompleteParam(targetGround);

            }, targetGround.GetGroundPosition());
        }
    }

    public int GetStunDuration()
    {
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture));
    }
}
