/*
 * A trap placed on one Ground tile. When Execute is called for a character, it filters by mode and
 * target type, then deals damage as a share of the target's hitpoints and may add stun, confusion
 * or bleeding buffs. The constructor can spawn the trap graphic under a parent, marks the tile
 * unblocked and penetrable, and preloads the explosion effect. A trigger-once trap removes itself
 * through the EffectObject given to SetEffectObjectRef, so it goes away after firing only if that
 * setter has been called.
 */
using UnityEngine;

public class Trap
{

    public enum TargetTypes{ NONE = 0, ALL = 1, ALL_EXCEPT_OWNER = 2,OPPONENT = 3 };
    
    public enum TrapModes{ NONE = 0, PERMENANT = 1, TRIGGER_ONCE = 2};

    Trap.TrapModes trapMode;
    Trap.TargetTypes targetType;
    float trapDamageRate;
    int stunDuration;
    int confusingDuration;
    float bleedDamageRate;
    int bleedDuration;

    Character owner;

    EffectObject effectObjectRef;

    GameObject trapObj;

    Ground targetGround;

    Object trapEffectRefObj;

    public Trap(TrapModes trapMode,TargetTypes targetType,Ground targetGround, float trapDamageRate, int stunDuration, int confusingDuration,float bleedDamageRate,int bleedDuration,Character owner = null,Transform parentTransform = null, string graphicPath ="")
    {
        this.trapMode = trapMode;
        this.targetType = targetType;
        this.targetGround = targetGround;
        this.trapDamageRate = trapDamageRate;
        this.stunDuration = stunDuration;
        this.confusingDuration = confusingDuration;
        this.bleedDamageRate = bleedDamageRate;
        this.bleedDuration = bleedDuration;
        this.owner = owner;

        // The graphic is created only when a parent is given and the path is not empty; otherwise
        // trapObj stays null.
        if(parentTransform != null && graphicPath != string.Empty)
        {
            trapObj = Object.Instantiate(Resources.Load(graphicPath)) as GameObject;
            Transform trapObjTransform = trapObj.transform;
            trapObjTransform.SetParent(parentTransform);
            // Puts the graphic at the tile's x and z, at a fixed height of 0.5.
            trapObjTransform.position = new Vector3(targetGround.transform.position.x, 0.5f ,targetGround.transform.position.z);
        }

        // The tile is always opened and activated, whether or not a graphic was made.
        targetGround.SetIsBlocked(false);
        targetGround.SetIsPenetrable(true);

        targetGround.gameObject.SetActive(true);

        trapEffectRefObj = Resources.Load("ParticleEffects/TrapExplosion");
    }

    public float GetTrapDamageRate()
    {
        return trapDamageRate;
    }

    public int GetStunDuration()
    {
        return stunDuration;
    }

    public int GetConfusingDuration()
    {
        return confusingDuration;
    }

    public bool Execute(Character targetCharacter)
    {
        if(trapMode == TrapModes.NONE)
        {
            return false;
        }

        if(targetType == TargetTypes.NONE)
        {
            return false;
        }

        if(targetType == TargetTypes.ALL_EXCEPT_OWNER && (targetCharacter == owner))
        {
            return false;
        }

        // This comparison calls owner.GetIsPlayer, so an OPPONENT trap needs a non-null owner.
        if(targetType == TargetTypes.OPPONENT && (targetCharacter.GetIsPlayer() == owner.GetIsPlayer()))
        {
            return false;
        }

        GameObject trapEffect = Object.Instantiate(trapEffectRefObj) as GameObject;

        trapEffect.transform.position = targetGround.transform.position + new Vector3(0f,0.5f,0f);

        AudioManagementSystem.Instance.Play_Skills_FootTrap();

        //Execute Trap
        if(trapDamageRate > 0F)
        {
            // Damage is the rate times the hitpoint value from GetCurrentStats, floored, so a rate
            // of 0.25 on 130 gives 32.
            targetCharacter.TakeDamage(Mathf.FloorToInt(trapDamageRate * targetCharacter.GetCurrentStats().GetHitpoint()), 
                                   null, 
                                   false, 
                                   true, 
                                   false, 
                                   1.0f);
        }

        if(stunDuration > 0)
        {
            BuffOfStun Stun = new BuffOfStun(stunDuration);
            targetCharacter.AddBuff(Stun);
        }

        if(confusingDuration > 0)
        {
            BuffOfConfusing Confusing = new BuffOfConfusing(confusingDuration);
            targetCharacter.AddBuff(Confusing);
        }

        if(bleedDamageRate > 0F && bleedDuration > 0)
        {
            // Bleed damage is worked out once here from the same hitpoint value and handed to the
            // buff: a rate of 0.1 on 95 gives 9. Both the rate and the duration must be positive
            // for any bleeding to apply.
            int damage = Mathf.FloorToInt(bleedDamageRate * targetCharacter.GetCurrentStats().GetHitpoint());
            BuffOfBleeding Bleeding = new BuffOfBleeding(null,damage,bleedDuration);
            targetCharacter.AddBuff(Bleeding);
        }
        
        //Execute Character
        targetCharacter.PlayInjuringAnimation();
        targetCharacter.PlayInjuredSound();

        //Trap Destroy if TRIGGER_ONCE
        if(trapMode == TrapModes.TRIGGER_ONCE && effectObjectRef != null)
        {
            // Only TRIGGER_ONCE traps with an effect object are removed here. PERMENANT traps, and
            // trigger-once traps without an effect object, stay and can fire again.
            effectObjectRef.DestroyThis();
        }

        // True means the trap fired. Every false return above happens before any effect, sound or
        // damage.
        return true;
    }

    public void SetEffectObjectRef(EffectObject effectObjectRef)
    {
        this.effectObjectRef = effectObjectRef;
    }

    public EffectObject GetEffectObjectRef()
    {
        return effectObjectRef;
    }

    public void DestroyTrap()
    {
        // Destroys only the graphic. The blocked and penetrable flags that the constructor set on
        // the tile are left as they are.
        Object.Destroy(trapObj);
    }
}
