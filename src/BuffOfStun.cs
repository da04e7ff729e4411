/*
 * Non-stackable stun buff: attaching it shows a stun prefab at the owner's top effect point and
 * marks the owner stunned at once, and removing it destroys the prefab.
 */
using UnityEngine;

public class BuffOfStun : Buff {

    private const string buffName = "Stun";

    private const string iconPath = "";

    private const string graphicRefPath = "Prefabs/Effects/Stunning";

    private GameObject effectObject;

    public BuffOfStun(int buffDuration) {

        SetUp(buffName, string.Empty, buffDescription, buffDuration, graphicRefPath, false);

    }

    private void ShowEffect()
    {

        // Show effect.
        effectObject = GameObject.Instantiate(Resources.Load(GetGraphicRefPath())) as GameObject;
        effectObject.transform.SetParent(GetOwner().effectContainerRef);
        effectObject.transform.position = GetOwner().topBuffEffectPointRef.position;

    }

    public override string GetBuffDescription() {
        return "Stunning for " + GetBuffTimer() + " second(s).";
    }

    public override void Execute () {

		GetOwner().SetIsStunned(true);
	}

    /// <summary>
    /// The stun takes effect at attach time rather than waiting for a separate Execute call.
    /// </summary>
    public override void OnOwnerSet()
    {
        ShowEffect();
        Execute();
    }

    public override void OnBeingRemoved()
    {
        GameObject.Destroy(effectObject);
    }
}
