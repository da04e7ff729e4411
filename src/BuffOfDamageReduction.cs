/*
 * Non-stackable buff that lowers incoming damage: whenever the owner reports ON_TAKING_DAMAGE
 * through OnEventHappened, it adds its rate to the event data passed by reference. Execute does
 * nothing. The shield prefab appears when the owner is set and is destroyed on removal.
 */
using UnityEngine;

public class BuffOfDamageReduction : Buff {

    private const string buffName = "Damage Reduction";

    private const string iconPath = "";

    private const string graphicRefPath = "Prefabs/Effects/EnduringShield";

    private float damageReductionRate;
    /// <summary>
    /// Percentage form from MyMath.ConvertFloatToPercentage, used only in the description text.
    /// </summary>
    private int damageReductionRateInt;
    private GameObject effectObject;

    public BuffOfDamageReduction(float damageReductionRate, int buffDuration) {

        SetUp(buffName, string.Empty, buffDescription, buffDuration, graphicRefPath, false);

        this.damageReductionRate = damageReductionRate;
        damageReductionRateInt = MyMath.ConvertFloatToPercentage(damageReductionRate);
    }

    private void ShowEffect()
    {
        // Show effect.
        effectObject = GameObject.Instantiate(Resources.Load(GetGraphicRefPath())) as GameObject;
        effectObject.transform.SetParent(GetOwner().effectContainerRef);
        // Local offset, so the shield sits 1.46 units above the effect container and moves with
        // it.
        effectObject.transform.localPosition = new Vector3(0f, 1.46f, 0f);
        // Faces the main camera once at spawn and is not re-aimed afterwards.
        effectObject.transform.LookAt(Camera.main.transform);
    }

    public override string GetBuffDescription() {
        return "Reduce " + damageReductionRateInt + "% for " + GetBuffTimer() + ".";
    }

    public override void Execute()
    {
            
    }

    public override void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
    {
        if (eventType == GameEvent.EventTypes.ON_TAKING_DAMAGE)
        {
            // Because statusData is passed by ref, the change reaches the caller's copy even if
            // EventData is a struct.
            statusData.AddDamageReductionRate(damageReductionRate);
        }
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
