/*
 * Places a one-shot trap on a ground tile that stuns opponents for stunDuration, while this object
 * lasts trapDuration turns. When the object is destroyed, the trap is removed from the tile.
 */
using UnityEngine;

public class EffectObjectOfStunningTrap : EffectObject
{
    private Ground targetGround;

    public EffectObjectOfStunningTrap()
    {
    }

    public void SetUp(Character owner, int trapDuration, int stunDuration, Ground targetGround)
    {

        SetOwner(owner);
        SetEffectDuration(trapDuration);

        this.targetGround = targetGround;

        Trap trap = new Trap(Trap.TrapModes.TRIGGER_ONCE, Trap.TargetTypes.OPPONENT, targetGround, 0f, stunDuration, 0, 0f, 0, owner, null, string.Empty);
        // The trap keeps a reference back to this object.
        trap.SetEffectObjectRef(this);
        this.targetGround.SetTrap(trap);

    }

    public override void OnBeingDestroyed()
    {
        targetGround.RemoveTrap();
    }

}
