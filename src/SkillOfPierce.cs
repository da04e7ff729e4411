/*
 * Fires a projectile from the owner that hits the characters in a straight line. OnGroundSelected
 * highlights the line of grounds toward the selected ground and keeps them so OnSkillCancelled can
 * unmark them. For each target ground, Execute turns the owner, launches the projectile and asks
 * SkillManager which characters the line hits. When the projectile arrives, each of those
 * characters gets a hit effect and damage. completionIndex counts finished shots, and the
 * completion callback runs when that count equals the number of target grounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillOfPierce : TargetableSkill
{
    private UnityEngine.Object graphicReferenceObject1;
    private UnityEngine.Object graphicReferenceObject2;

    private int completionIndex;

    private List<Ground> affectedGroundList;

    public SkillOfPierce(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void PreloadGraphicalAsset()
    {
        this.graphicReferenceObject1 = Resources.Load(this.GetInfo().GetGraphicRefPath());
        this.graphicReferenceObject2 = Resources.Load(this.GetInfo().GetGraphicRefPath() + "_Hit");
    }

    public override void OnGroundSelected(Ground targetGround)
    {
        // Recreated on every selection, so only the latest line is kept for cancelling.
        this.affectedGroundList = new List<Ground>();

        global::Character.FacingAngles facingAngle = this.GetOwner().GetFacingAngleToTargetPosition(targetGround.GetGroundPosition());
        List<Ground> piercableGroundList = this.GetOwner().GetTargetingGroundList(this.GetCastingRange(), facingAngle, this.GetInfo().GetCanPassThroughWall());

        foreach(Ground piercableGround in piercableGroundList)
        {
            piercableGround.SetIsMarkedAsCastGround(true);
            this.affectedGroundList.Add(piercableGround);
        }

        base.OnGroundSelected(targetGround);
    }

    public override bool OnSkillCancelled()
    {
        // The list is null if no ground was ever selected.
        if(this.affectedGroundList != null)
        {
            foreach(Ground affectedGround in this.affectedGroundList)
            {
                affectedGround.SetIsMarkedAsCastGround(false);
            }
        }

        return base.OnSkillCancelled();
    }

    public override void Execute(SkillExecutionData _skillData)
    {
        base.Execute(_skillData);

        this.completionIndex = 0;

        foreach(Ground targetGround in this.GetTargetGroundList())
        {
            this.GetOwner().PlaySkillAnimationToCastSkill(() =>
            {
                global::Character.FacingAngles facingAngle = GetOwner().GetFacingAngleToTargetPosition(targetGround.GetGroundPosition());
                this.GetOwner().SetFacingAngle(facingAngle);

                GameObject piercingObject = (GameObject)GameObject.Instantiate(this.graphicReferenceObject1);
                piercingObject.transform.position = this.GetOwner().arrowSpawnPointRef.position;

                SetParticleStartRotation particleRot = piercingObject.GetComponent<SetParticleStartRotation>();
                particleRot.SetStartRotation((this.GetOwner().characterGraphicRef.transform.localEulerAngles.y + 90) * Mathf.Deg2Rad);

                Vector3 targetPos = targetGround.transform.position;
                Vector3 startPos = piercingObject.transform.position;
                // The direction is flattened to the horizontal plane so the projectile flies
                // level.
                Vector3 flyingDirection = (new Vector3(targetPos.x, 0, targetPos.z) - new Vector3(startPos.x, 0, startPos.z)).normalized;
                piercingObject.transform.eulerAngles = new Vector3(0, MyMath.ConvertVector3ToAngle(flyingDirection), 0);

                AudioManagementSystem.Instance.Play_Skills_Pierce();

                int piercedTargetIndex = 0;
                // The affected list is computed at launch and handed to the arrival callback
                // through setOnCompleteParam, and that callback damages each character in it.
                List<global::Character> affectedCharList = SkillManager.GetAffectedCharacterListInLine(
                    this.GetOwner(), this.GetFireDistance(), facingAngle, this.GetInfo().GetCanPassThroughWall(), this.GetInfo().GetCanBeFriendlyFire(), true, out piercedTargetIndex);

                // The direction is normalized, so the flight covers piercedTargetIndex + 1 world
                // units at 0.1s each. For example, index 2 gives 3 units over 0.3s.
                Vector3 finalFlyingPosition = startPos + flyingDirection * (piercedTargetIndex + 1);
                LeanTween.move(piercingObject, finalFlyingPosition, (piercedTargetIndex + 1) * 0.1f).setOnComplete((paramObj) => {

                    GameObject.Destroy(piercingObject);

                    List<global::Character> list = paramObj as List<global::Character>;

                    foreach(global::Character affectedChar in list)
                    {
                        GameObject hitObject = (GameObject)GameObject.Instantiate(this.graphicReferenceObject2);
                        hitObject.transform.position = affectedChar.hitEffectPointRef.position;

                        ParticleSystemHandler.PlayAllParticleSystems(hitObject);

                        affectedChar.TakeDamage(this.GetOwnerAttackDamage(this.GetDamageRate()), this.GetOwner(), false, true, false, 1);
                    }

                    // Reset at the start of Execute, so only shots from this cast are counted.
                    this.completionIndex++;
                    if(this.completionIndex == this.GetTargetGroundList().Count)
                    {
                        _skillData.RunOnCompleteCallback();
                    }

                }).setOnCompleteParam(affectedCharList);
            }, 
            targetGround.GetGroundPosition());
        }
    }

    public int GetFireDistance()
    {
        // Floored, so 4.5 gives 4.
        return Mathf.FloorToInt(float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture));
    }

    public float GetDamageRate()
    {
        return float.Parse(this.GetCurrentUpgradeableData().parameterList[1], System.Globalization.CultureInfo.InvariantCulture);
    }
}
