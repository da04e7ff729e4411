/*
 * Blocks one ground tile for its lifetime: SetUp marks the target ground blocked and not
 * penetrable, and destruction reverses both flags.
 */
using UnityEngine;

public class EffectObjectOfIcewall : EffectObject
{
    private Ground targetGround;

    public EffectObjectOfIcewall()
    {
    }

    public void SetUp(Character owner, int effectDuration, Ground targetGround)
    {

        SetOwner(owner);
        SetEffectDuration(effectDuration);

        this.targetGround = targetGround;

        this.targetGround.SetIsBlocked(true);
        this.targetGround.SetIsPenetrable(false);

    }

    public override void OnBeingDestroyed()
    {
        targetGround.SetIsBlocked(false);
        targetGround.SetIsPenetrable(true);
    }
}
