/*
 * Base for timed status effects on a Character. SetUp stores display data and starts the turn
 * timer. SetOwner attaches the buff and runs the subclass's OnOwnerSet. OnOneTurnPassed counts the
 * timer down and asks the owner to remove the buff at zero. Subclasses act through Execute,
 * OnOwnerSet, OnBeingRemoved and the OnEventHappened hook, which can change the stats and event
 * data passed by reference.
 */
using UnityEngine;

public abstract class Buff  {

    public enum EventTypes
    {
        NONE,
        ON_SETUP,
        ON_ATTACK,
        ON_BEING_ATTACKED,
        IN_BEGINNING_OF_TURN,
        IN_ENDING_OF_TURN
    }

	protected string buffName;
	protected string iconPath;
    protected string buffDescription;
    protected int buffDuration;
    protected string graphicRefPath;
    protected bool isStackable;
	protected Character owner;

	protected bool isPermanent;
	protected int buffTimer;

	protected Buff() {
	}

	public abstract string GetBuffDescription();

	public void SetUp(string buffName, string iconPath, string buffDescription, int buffDuration, string graphicRefPath, bool isStackable) {
		this.buffName = buffName;
		this.iconPath = iconPath;
		this.buffDescription = buffDescription;
		this.buffDuration = buffDuration;
		this.graphicRefPath = graphicRefPath;
		this.isStackable = isStackable;

		// A duration of 0 marks the buff permanent, and OnOneTurnPassed then never counts it down.
		if (buffDuration == 0)
			isPermanent = true;
		else 
			isPermanent = false;

		owner = null;

		// One extra tick: with duration 3 the timer starts at 4 and the buff is removed on the
		// fourth OnOneTurnPassed.
		buffTimer = buffDuration + 1;
	}
		
	public string GetBuffName() {
		return buffName;
	}
		
	public string GetIconPath() {
		return iconPath;
	}
		
	public int GetBuffDuration() {
		return buffDuration;
	}

	public string GetGraphicRefPath() {
		return graphicRefPath;
	}

	public void SetOwner(Character owner) {
		this.owner = owner;

        // Passing null just clears the owner; otherwise the owner gets an ON_SETUP event before
        // the subclass's OnOwnerSet runs.
        if (this.owner != null)
        {
            owner.OnEventHappened(GameEvent.EventTypes.ON_SETUP, true);
            OnOwnerSet();
        }
	}

	public Character GetOwner() {
		return owner;
	}

	public void SetBuffTimer(int buffTimer) {
		this.buffTimer = buffTimer;
	}

	public int GetBuffTimer() {
		return buffTimer;
	}

    public bool GetIsStackable() {
        return isStackable;
    }

    /// <summary>
    /// Requires an owner; the owner's RemoveBuff does the actual removal.
    /// </summary>
    public void RemoveThisBuff() {
        owner.RemoveBuff(this);
    }

	public virtual void OnOneTurnPassed() {
		if (!isPermanent)
		{
			// A timer set to 0 from outside, as BuffOfInvisibility does, skips the decrement and
			// is removed on the next pass.
			if (buffTimer > 0) {
				buffTimer--;
			}

			if (buffTimer == 0) {
				RemoveThisBuff();
			}

		}

	}

    //Activate the buff after being setup.
	public abstract void Execute ();

    public virtual void OnOwnerSet()
    {

    }

    public virtual void OnBeingRemoved()
    {

    }

    public virtual void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
    {

    }
}
