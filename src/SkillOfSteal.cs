/*
 * Tries to steal gold from each selected target in turn. Execute starts a chain at target index 0.
 * For each living target, the cast animation rolls the success rate, moves an enemy's inventory
 * gold into GameManager's collected gold and shows a success or failure effect. It then schedules
 * the next index 0.25s later. The first index without a living target ends the chain with the
 * completion callback.
 */
using UnityEngine;

public class SkillOfSteal : TargetableSkill
{
    private GameObject stealingEffectObject;

    public SkillOfSteal(SkillInfo info)
    {
        this.SetUp(info);
    }


    public override void Execute(SkillExecutionData _skillData)
    {
        base.Execute(_skillData);

        this.GetOwner().DelayAction(this.ExecuteTarget, 0.25f, new TargetExecutionData(_skillData, 0));
    }

    private void ExecuteTarget(object paramObject)
    {
        TargetExecutionData executionData = paramObject as TargetExecutionData;

        global::Character targetCharacter = this.GetTargetCharacter(executionData.GetTargetIndex());
        if(targetCharacter != null && !targetCharacter.GetIsDead())
        {
            this.GetOwner().PlayAnimationToCastSkill(() =>
            {
	            string resultEffectKey = string.Empty;
	            if(MyMath.HitChance(this.GetSuccessRate()))
	            {
	            	resultEffectKey = "_Success";

			        // Only EnemyCharacter targets give gold. A successful roll on any other
			        // character shows the success effect and takes nothing.
			        if(targetCharacter is EnemyCharacter)
			        {
			            EnemyCharacter enemy = targetCharacter as EnemyCharacter;
                        if(enemy.GetInventoryGold() > 0)
                        {
				            GameManager.Instance.AddCollectedGold(enemy.GetInventoryGold());
				            enemy.SetInventoryGold(0);
                        }
			        }
	            }
	            else
	            {
	            	resultEffectKey = "_Failed";
	            }

	            // The suffix chooses between the two result prefabs named after the graphic path.
	            GameObject stealResultObject = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load(this.GetInfo().GetGraphicRefPath() + resultEffectKey));
	            stealResultObject.transform.SetParent(targetCharacter.effectContainerRef, false);
	            // The position is set after parenting, so the world position half a unit above the
	            // buff point overrides the offset kept from the parent.
	            stealResultObject.transform.position = targetCharacter.topBuffEffectPointRef.position + new Vector3(0, 0.5f, 0);
				ParticleSystemHandler.PlayAllParticleSystems(stealResultObject);

                AudioManagementSystem.Instance.Play_Skills_Steal();

                this.GetOwner().DelayAction(this.ExecuteTarget, 0.25f, new TargetExecutionData(executionData.GetSkillData(), executionData.GetTargetIndex() + 1));

            }, 
            targetCharacter.CurrentGround.GetGroundPosition());
        }
        else
        {
            executionData.GetSkillData().RunOnCompleteCallback();
        }
    }

    public float GetSuccessRate()
    {
    	return float.Parse(this.GetCurrentUpgradeableData().parameterList[0], System.Globalization.CultureInfo.InvariantCulture);
    }
}
