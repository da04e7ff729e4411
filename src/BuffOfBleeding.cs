/*
 * Stackable damage-over-time buff: each Execute replaces its particle effect beside the owner and
 * deals a fixed amount of damage to the owner, credited to the stored attacker. For enemy owners
 * it shows a bleeding icon on the enemy HUD when attached. On removal it hides that icon and
 * destroys the last effect object.
 */
using UnityEngine;

public class BuffOfBleeding : Buff {

    private const string buffName = "Bleeding";

    private const string iconPath = "";

    private const string graphicRefPath = "ParticleEffects/BleedingBuff";

    private Character attacker;
    /// <summary>
    /// Damage dealt on each Execute; also shown in the description.
    /// </summary>
    private int damagerPerTurn;

	private GameObject effectObject;
		 
	/// <summary>
	/// Passes true for isStackable, unlike the other buffs here.
	/// </summary>
	public BuffOfBleeding(Character attacker, int damagerPerTurn, int buffDuration) {

        SetUp(buffName, string.Empty, buffDescription, buffDuration, graphicRefPath, true);

        this.attacker = attacker;
        this.damagerPerTurn = damagerPerTurn;    
    }

	private void ShowEffect() {

		// Show effect, in place of the previous turn's.
		GameObject.Destroy(effectObject);
		effectObject = GameObject.Instantiate(Resources.Load(GetGraphicRefPath())) as GameObject;
		// Placed 0.2 units along negative x from the owner's effect container and not parented, so
		// it stays where it spawned.
		effectObject.transform.position = GetOwner().effectContainerRef.position + new Vector3(-0.2f, 0f, 0f);

        ParticleSystemHandler.PlayAllParticleSystems(effectObject);

	}

	public override string GetBuffDescription() {
		// Reads the live timer, so the text counts down as turns pass.
		return "Inflict " + damagerPerTurn + " per turn for " + GetBuffTimer() + " second(s).";
	}

	public override void Execute ()
	{
		ShowEffect();

        // Each Execute call deals the per-turn damage once and replaces the effect object.
        GetOwner().TakeDamage(damagerPerTurn, attacker, false, true, false, 1f);
	}

    public override void OnOwnerSet()
    {
        if (GetOwner() is EnemyCharacter)
        {
            (GetOwner() as EnemyCharacter).GetEnemyHudComponent().ShowBleedingBuffIcon();
        }
    }

    public override void OnBeingRemoved()
    {
        // Only the latest effect object is left; ShowEffect destroyed the earlier ones.
        GameObject.Destroy(effectObject);

        if (GetOwner() is EnemyCharacter)
        {
            (GetOwner() as EnemyCharacter).GetEnemyHudComponent().HideBleedingBuffIcon();
        }

    }
}
