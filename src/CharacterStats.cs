/*
 * Integer stat block used at runtime, with combat odds derived from it and field-by-field
 * arithmetic for combining blocks. Instances are built empty, from explicit values, from the
 * asset's serializable stats, or copied from another block. Setters change a block in place, while
 * the +, - and * operators each return a new block and leave their operands unchanged.
 */
using UnityEngine;


public class CharacterStats
{
    /// <summary>
    /// Plain ints with no range checks; any value set is returned unchanged by the getters.
    /// </summary>
    int hitpoint, actionPoint, attackDamage, attackRange, attackCost;
    int defense, hit, dodge, critical, block;

    /// <summary>
    /// All-zero block; adding it with + leaves the other operand's values unchanged.
    /// </summary>
    public CharacterStats() {
        this.hitpoint = 0;
        this.actionPoint = 0;
        this.attackDamage = 0;
        this.attackRange = 0;
        this.attackCost = 0;
        this.defense = 0;
        this.hit = 0;
        this.dodge = 0;
        this.critical = 0;
        this.block = 0;
    }

    public CharacterStats(int hitpoint,
                          int actionPoint,
                          int attackDamage,
                          int attackRange,
                          int attackCost,
                          int defense,
                          int hit,
                          int dodge,
                          int critical,
                          int block) {
        this.hitpoint = hitpoint;
        this.actionPoint = actionPoint;
        this.attackDamage = attackDamage;
        this.attackRange = attackRange;
        this.attackCost = attackCost;
        this.defense = defense;
        this.hit = hit;
        this.dodge = dodge;
        this.critical = critical;
        this.block = block;
    }

    /// <summary>
    /// Copies the asset's serializable stats field by field, so later edits to the asset do not
    /// reach this block.
    /// </summary>
    public CharacterStats(CharacterData.CharacterStats _stats) {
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
    /// Copy constructor: the new block holds its own values, so later setters on either block do
    /// not affect the other.
    /// </summary>
    public CharacterStats(CharacterStats _stats) {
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

    // setters...
    public void SetHitpoint(int hitpoint) {
        this.hitpoint = hitpoint;
    }

    public void SetActionPoint(int actionPoint) {
        this.actionPoint = actionPoint;
    }

    public void SetAttackDamage(int attackDamage) {
        this.attackDamage = attackDamage;
    }

    public void SetAttackRange(int attackRange) {
        this.attackRange = attackRange;
    }

    public void SetAttackCost(int attackCost) {
        this.attackCost = attackCost;
    }

    public void SetDefense(int defense) {
        this.defense = defense;
    }

    public void SetHit(int hit) {
        this.hit = hit;
    }

    public void SetDodge(int dodge) {
        this.dodge = dodge;
    }

    public void SetCritical(int critical) {
        this.critical = critical;
    }

    public void SetBlock(int block) {
        this.block = block;
    }

    // getters...
    public int GetHitpoint() {
        return this.hitpoint;
    }

    public int GetActionPoint() {
        return this.actionPoint;
    }

    public int GetAttackDamage() {
        return this.attackDamage;
    }

    public int GetAttackRange() {
        return this.attackRange;
    }

    public int GetAttackCost() {
        return this.attackCost;
    }

    public int GetDefense() {
        return this.defense;
    }

    public int GetHit() {
        return this.hit;
    }

    public int GetDodge() {
        return this.dodge;
    }

    public int GetCritical() {
        return this.critical;
    }

    public int GetBlock() {
        return this.block;
    }

    /// <summary>
    /// Hit divided by hit plus the target's dodge, which lies in 0 to 1 for non-negative values:
    /// hit 30 against dodge 10 gives 30 / 40 = 0.75. With both at zero the float division gives
    /// NaN.
    /// </summary>
    public float GetHittingSuccessRate(int targetDodge) {
        return ((float)hit / (float)(hit + targetDodge));
    }

    /// <summary>
    /// The same ratio seen from the defender, 1 minus attackerHit / (attackerHit + dodge). Attacker
    /// hit 30 against dodge 10 gives 1 - 0.75 = 0.25, the complement of GetHittingSuccessRate for
    /// the same pair.
    /// </summary>
    public float GetDodgingSuccessRate(int attackerHit) {
        return (1.0f - ((float)attackerHit / ((float)attackerHit + (float)dodge)));
    }

    /// <summary>
    /// Treats critical as a percentage, so 15 becomes 0.15. Nothing clamps it, so values above 100
    /// give a rate above 1.
    /// </summary>
    public float GetCriticalSuccessRate() {
        return ((float)critical * 0.01f); 
    }

    /// <summary>
    /// Same percentage scaling as critical, e.g. block 40 gives 0.4, also without clamping.
    /// </summary>
    public float GetBlockingSuccessRate() {
        return ((float)block * 0.01f);
    }

    /// <summary>
    /// Adds all ten fields pairwise into a new block, e.g. hitpoint 100 plus 20 gives 120.
    /// </summary>
    public static CharacterStats operator +(CharacterStats stats1, CharacterStats stats2) {
        int hp = stats1.GetHitpoint() + stats2.GetHitpoint();
        int ap = stats1.GetActionPoint() + stats2.GetActionPoint();
        int atk = stats1.GetAttackDamage() + stats2.GetAttackDamage();
        int atkRange = stats1.GetAttackRange() + stats2.GetAttackRange();
        int atkCost = stats1.GetAttackCost() + stats2.GetAttackCost();
        int def = stats1.GetDefense() + stats2.GetDefense();
        int hit = stats1.GetHit() + stats2.GetHit();
        int dodge = stats1.GetDodge() + stats2.GetDodge();
        int critical = stats1.GetCritical() + stats2.GetCritical();
        int block = stats1.GetBlock() + stats2.GetBlock();
        return new CharacterStats(hp, ap, atk, atkRange, atkCost, def, hit, dodge, critical, block);
    }

    /// <summary>
    /// Subtracts pairwise into a new block. Nothing clamps the results, so they may go negative,
    /// e.g. defense 5 - 8 = -3.
    /// </summary>
    public static CharacterStats operator -(CharacterStats stats1, CharacterStats stats2) {
        int hp = stats1.GetHitpoint() - stats2.GetHitpoint();
        int ap = stats1.GetActionPoint() - stats2.GetActionPoint();
        int atk = stats1.GetAttackDamage() - stats2.GetAttackDamage();
        int atkRange = stats1.GetAttackRange() - stats2.GetAttackRange();
        int atkCost = stats1.GetAttackCost() - stats2.GetAttackCost();
        int def = stats1.GetDefense() - stats2.GetDefense();
        int hit = stats1.GetHit() - stats2.GetHit();
        int dodge = stats1.GetDodge() - stats2.GetDodge();
        int critical = stats1.GetCritical() - stats2.GetCritical();
        int block = stats1.GetBlock() - stats2.GetBlock();
        return new CharacterStats(hp, ap, atk, atkRange, atkCost, def, hit, dodge, critical, block);
    }

    /// <summary>
    /// Scales every field by an integer, e.g. 3 * attackDamage 12 gives 36. Only the
    /// int-on-the-left form is declared, so 2 * stats compiles but stats * 2 does not.
    /// </summary>
    public static CharacterStats operator *(int multiplier, CharacterStats stats) {
        int hp = multiplier * stats.GetHitpoint();
        int ap = multiplier * stats.GetActionPoint();
        int atk = multiplier * stats.GetAttackDamage();
        int atkRange = multiplier * stats.GetAttackRange();
        int atkCost = multiplier * stats.GetAttackCost();
        int def = multiplier * stats.GetDefense();
        int hit = multiplier * stats.GetHit();
        int dodge = multiplier * stats.GetDodge();
        int critical = multiplier * stats.GetCritical();
        int block = multiplier * stats.GetBlock();
        return new CharacterStats(hp, ap, atk, atkRange, atkCost, def, hit, dodge, critical, block);
    }
}
