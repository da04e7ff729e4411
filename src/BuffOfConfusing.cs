/*
 * Non-stackable confusion buff that attaches a prefab at the owner's top effect point when the
 * owner is set and destroys it on removal. Execute flags the owner as confused and points its
 * chase target at the nearest character given by GameManager. OnOwnerSet does not call Execute
 * itself.
 */
using UnityEngine;

public class BuffOfConfusing : Buff {

    private const string buffName = "Confusing";

    private const string iconPath = "";

    private const string graphicRefPath = "Prefabs/Effects/Confusing";

    private GameObject effectObject;

    public BuffOfConfusing(int buffDuration) {

        SetUp(buffName, string.Empty, buffDescription, buffDuration, graphicRefPath, false);

    }

    private void ShowEffect()
    {

        // Show effect.
        effectObject = GameObject.Instantiate(Resources.Load(GetGraphicRefPath())) as GameObject;
        // Parented to the effect container so it follows the owner, then moved to the top buff
        // point in world space.
        effectObject.transform.SetParent(GetOwner().effectContainerRef);
        effectObject.transform.position = GetOwner().topBuffEffectPointRef.position;

    }

    public override string GetBuffDescription() {
        return "Confuse for " + GetBuffTimer() + ".";
    }

    public override void Execute()
    {

        GetOwner().SetIsConfusing(true);

        GetOwner().SetChasingTarget(GameManager.Instance.GetNearestCharacter(GetOwner()), 1);
    }

    public override void OnOwnerSet()
    {
        ShowEffect();
    }

    public override void OnBeingRemoved()
    {
        GameObject.Destroy(effectObject);
    }
}
