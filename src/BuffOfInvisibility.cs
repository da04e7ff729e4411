/*
 * Non-stackable buff that makes the owner transparent and invisible as soon as it is attached, and
 * also hides the equipment holders of a player character. An attack or spell cast by the owner
 * zeroes the timer, so the next turn pass removes the buff. Removal restores the normal material
 * and, for a player, the equipment holders.
 */
using UnityEngine;

public class BuffOfInvisibility : Buff {

    private const string buffName = "Invisible";

    private const string iconPath = "";

    private const string graphicRefPath = "Prefabs/Effects/Wave";

    public BuffOfInvisibility(int buffDuration) {

        SetUp(buffName, string.Empty, buffDescription, buffDuration, graphicRefPath, false);

    }

    private void ShowEffect() {

        GetOwner().ApplyTransparentMaterialToCharacter();

        if (GetOwner() is PlayerCharacter)
        {
            PlayerCharacter player = GetOwner() as PlayerCharacter;

            player.HideEquipmentHolders();
        }
    }

    public override string GetBuffDescription() {
        return "Invisible for " + GetBuffTimer() + " second(s).";
    }

    public override void Execute () {

		GetOwner().SetIsInvisible(true);
	}

    public override void OnOwnerSet()
    {
        ShowEffect();
        Execute();
    }

    public override void OnBeingRemoved()
    {
        GetOwner().ApplyNormalMaterialToCharacter();

        if (GetOwner() is PlayerCharacter)
        {
            PlayerCharacter player = GetOwner() as PlayerCharacter;

            player.ShowEquipmentHolders();
        }
    }

    public override void OnEventHappened(GameEvent.EventTypes eventType, ref CharacterStats skillStats, ref GameEvent.EventData statusData)
    {
        if (eventType == GameEvent.EventTypes.ON_ATTACK || eventType == GameEvent.EventTypes.ON_CASTING_SPELL)
        {
            // With duration 5 and an attack after two turns, the timer goes from 4 to 0 here and
            // the following OnOneTurnPassed removes the buff; a permanent buff ignores the timer
            // and stays.
            SetBuffTimer(0);
        }
    }
}
