/*
 * Per-level stat growth rates held as floats, read-only once built, and created either from the
 * asset's serializable rates or copied from another instance. Its only operation multiplies every
 * rate by an integer and floors each product. The result is an integer CharacterStats that can be
 * combined with base stats through that class's operators.
 */
using UnityEngine;

public class CharacterStatsPerLevel
{
    float hitpoint, actionPoint, attackDamage, attackRange, attackCost;
    float defense, hit, dodge, critical, block;

    /// <summary>
    /// Copies the asset's rates field by field, so later edits to the asset do not reach this
    /// instance.
    /// </summary>
    public CharacterStatsPerLevel(CharacterData.CharacterStatsPerLevel _stats) {
        this.hitpoint = _stats.hitpoint;
        this.actionPoint = _stats.actionPoint;
        this.attackDamage = _stats.attackDamage;
        this.attackRange = _stats.attackRange;
        this.attackCost = _stats.attackCost;
        this.defense = _stats.defense;
        this.hit = _stats.hit;
        this.dodge = _stats.dodge;
        this.critical = _stats.critical;
        this.block = _stats.block;
    }

    /// <summary>
    /// Copy constructor yields an independent instance holding the same ten rates.
    /// </summary>
    public CharacterStatsPerLevel(CharacterStatsPerLevel _stats) {
        this.hitpoint = _stats.GetHitpoint();
        this.actionPoint = _stats.GetActionPoint();
        this.attackDamage = _stats.GetAttackDamage();
        this.attackRange = _stats.GetAttackRange();
        this.attackCost = _stats.GetAttackCost();
        this.defense = _stats.GetDefense();
        this.hit = _stats.GetHit();
        this.dodge = _stats.GetDodge();
        this.critical = _stats.GetCritical();
        this.block = _stats.GetBlock();
    }

    // getters...
    public float GetHitpoint() {
        return this.hitpoint;
    }

    public float GetActionPoint() {
        return this.actionPoint;
    }

    public float GetAttackDamage() {
        return this.attackDamage;
    }

    public float GetAttackRange() {
        return this.attackRange;
    }

    public float GetAttackCost() {
        return this.attackCost;
    }

    public float GetDefense() {
        return this.defense;
    }

    public float GetHit() {
        return this.hit;
    }

    public float GetDodge() {
        return this.dodge;
    }

    public float GetCritical() {
        return this.critical;
    }

    public float GetBlock() {
        return this.block;
    }

    /// <summary>
    /// Each product is floored, not rounded: 3 * 2.5 = 7.5 gives 7, and 3 * -0.5 = -1.5 gives -2.
    /// Only int * stats is declared, so the int must be on the left.
    /// </summary>
    public static CharacterStats operator *(int multiplier, CharacterStatsPerLevel stats) {
        int hp = Mathf.FloorToInt(multiplier * stats.GetHitpoint());
        int ap = Mathf.FloorToInt(multiplier * stats.GetActionPoint());
        int atk = Mathf.FloorToInt(multiplier * stats.GetAttackDamage());
        int atkRange = Mathf.FloorToInt(multiplier * stats.GetAttackRange());
        int atkCost = Mathf.FloorToInt(multiplier * stats.GetAttackCost());
        int def = Mathf.FloorToInt(multiplier * stats.GetDefense());
        int hit = Mathf.FloorToInt(multiplier * stats.GetHit());
        int dodge = Mathf.FloorToInt(multiplier * stats.GetDodge());
        int critical = Mathf.FloorToInt(multiplier * stats.GetCritical());
        int block = Mathf.FloorToInt(multiplier * stats.GetBlock());
        return new CharacterStats(hp, ap, atk, atkRange, atkCost, def, hit, dodge, critical, block);
    }
}
