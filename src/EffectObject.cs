/*
 * Base MonoBehaviour for world objects that last a set number of turns. SetEffectDuration starts
 * the countdown, and OnOneTurnPassed ticks it only on the turns of the owner's side. At zero,
 * DestroyThis runs the subclass cleanup, unregisters the object from GameManager and destroys its
 * GameObject.
 */
using UnityEngine;

public abstract class EffectObject : MonoBehaviour {

    protected Character owner;
    protected int effectDuration;

    private bool isPermanent;
    private int effectTimer;

    protected EffectObject()
    {
    }

    public void SetEffectDuration(int effectDuration) {
        this.effectDuration = effectDuration;


        if (effectDuration == 0)
            isPermanent = true;
        else
            isPermanent = false;

        // No extra tick, unlike Buff: duration 2 means removal on the second matching turn pass.
        effectTimer = effectDuration;
    }

    public void SetOwner(Character owner) {
        this.owner = owner;
    }

    public Character GetOwner() {
        return owner;
    }

    /// <summary>
    /// Cleanup runs first, so subclasses can still reach their state before the GameObject goes.
    /// </summary>
    public void DestroyThis() {
        OnBeingDestroyed();

        GameManager.Instance.RemoveEffectObject(this);
        Destroy(gameObject);
    }

    public virtual void OnOneTurnPassed(bool isPlayer)
    {
        // Needs an owner; turns of the other side leave the timer alone.
        if (!isPermanent && owner.GetIsPlayer() == isPlayer)
        {
            if (effectTimer > 0)
            {
                effectTimer--;
            }

            if (effectTimer == 0)
            {
                DestroyThis();
            }

        }
    }

    public virtual void OnBeingDestroyed()
    {

    }
}
