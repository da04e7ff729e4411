/*
 * Defines the editable ScriptableObject asset for one kind of character and the runtime
 * CharacterInfo record that carries the same settings. The asset's nested stat classes are plain
 * serializable field bags. The top-level CharacterStats and CharacterStatsPerLevel constructors
 * convert them into the runtime stat types that CharacterInfo stores. CharacterInfo has only
 * getters apart from SetAttackType, which takes effect only when the info is flagged changeable:
 * either built with BASED_ON_WEAPON or cloned from such an info.
 */
using UnityEngine;



public class CharacterData : ScriptableObject
{
    /// <summary>
    /// Values are pinned explicitly because Unity serializes enum fields by their integer, so
    /// renumbering would change which type existing assets load as.
    /// </summary>
    public enum CharacterTypes : int
    {
        MALE_PLAYER = 0,
        FEMALE_PLAYER = 1,
        MELEE_ENEMY = 2,
        RANGED_ENEMY = 3,
        MELEE_ENEMY_BOSS = 4,
        MELEE_ENEMY_FOR_TUTORIAL = 5
    }

    /// <summary>
    /// NONE is 0 and the rest count up implicitly (MELEE 1, RANGED 2, BASED_ON_WEAPON 3), so
    /// inserting a member in the middle shifts later values in saved assets.
    /// </summary>
    public enum AttackTypes : int
    {
        NONE = 0,
        MELEE,
        RANGED,
        BASED_ON_WEAPON
    }

    public uint characterId;

    public string characterName;

    public string characterPrefabPath;
    public string characterFigurePath;

    public CharacterTypes characterType;
    public AttackTypes attackType;
    public bool onlyCanAttackOnce;

    public float movementUnitTime;

    public int baseStamina;
    public int staminaPerLevel;

    public int baseExperience;
    public float experienceMultiplier;

    /// <summary>
    /// Marked Serializable so Unity stores these values inside the asset and shows them in the
    /// Inspector.
    /// </summary>
    [System.Serializable]
    public class CharacterStats
    {
        public int hitpoint;
        public int actionPoint;
        public int attackDamage;
        public int attackRange;
        public int attackCost;
        public int defense;
        public int hit;
        public int dodge;
        public int critical;
        public int block;
    }

    /// <summary>
    /// Floats, unlike the int base stats above, so a rate can be fractional.
    /// CharacterStatsPerLevel's multiply operator floors multiplier times rate, e.g. rate 0.5 with
    /// multiplier 3 gives 1.
    /// </summary>
    [System.Serializable]
    public class CharacterStatsPerLevel
    {
        public float hitpoint;
        public float actionPoint;
        public float attackDamage;
        public float attackRange;
        public float attackCost;
        public float defense;
        public float hit;
        public float dodge;
        public float critical;
        public float block;
    }

    public CharacterStats baseStats;
    public CharacterStatsPerLevel statsPerLevel;


    public int carryingGold;

    public int rewardExperience;
    public int rewardGold;

    public int sightRange;
}


/// <summary>
/// Fields are private and read through getters. The stat fields use the top-level runtime types,
/// not CharacterData's nested serializable ones.
/// </summary>
public class CharacterInfo
{
    uint characterId;

    string characterName;
    string	characterPrefabPath;
    string	characterFigurePath;
    CharacterData.CharacterTypes characterType;
    CharacterData.AttackTypes attackType;
    bool		onlyCanAttackOnce;
    /// <summary>
    /// Derived in the constructor rather than passed in, and left unchanged afterwards even when
    /// SetAttackType moves attackType off BASED_ON_WEAPON.
    /// </summary>
    bool		isAttackTypeChangeable;
    float	movementUnitTime;

    int baseStamina, staminaPerLevel;

    int baseExperience;
    float experienceMultiplier;

    /// <summary>
    /// Held by reference; CharacterInfo itself neither copies nor modifies these objects.
    /// </summary>
    CharacterStats baseStats;
    CharacterStatsPerLevel statsPerLevel;

    int carryingGold;

    int rewardExperience;
    int	rewardGold;
    int	sightRange;

    public CharacterInfo(uint characterId,
                          string characterName,
                          string characterPrefabPath,
                          string characterFigurePath,
                          CharacterData.CharacterTypes characterType,
                          CharacterData.AttackTypes attackType,
                          bool onlyCanAttackOnce,
                          float movementUnitTime,
                          int baseStamina,
                          int staminaPerLevel,
                          int baseExperience,
                          float experienceMultiplier,
                          CharacterStats baseStats,
                          CharacterStatsPerLevel statsPerLevel,
                          int carryingGold,
                          int rewardExperience,
                          int rewardGold,
                          int sightRange) {
        this.characterId = characterId;

        this.characterName = characterName;
        this.characterPrefabPath = characterPrefabPath;
        this.characterFigurePath = characterFigurePath;
        this.characterType = characterType;

        this.attackType = attackType;

        this.onlyCanAttackOnce = onlyCanAttackOnce;

        // Only a BASED_ON_WEAPON character may later switch attack type, e.g. an info built as
        // MELEE ignores every SetAttackType call.
        if (this.attackType == CharacterData.AttackTypes.BASED_ON_WEAPON) {
            this.isAttackTypeChangeable = true;
        }
        else {
            this.isAttackTypeChangeable = false;
        }

        this.movementUnitTime = movementUnitTime;

        this.baseStamina = baseStamina;
        this.staminaPerLevel = staminaPerLevel;

        this.baseExperience = baseExperience;
        this.experienceMultiplier = experienceMultiplier;

        this.baseStats = baseStats;
        this.statsPerLevel = statsPerLevel;

        this.carryingGold = carryingGold;

        this.rewardExperience = rewardExperience;
        this.rewardGold = rewardGold;

        this.sightRange = sightRange;
    }

    /// <summary>
    /// The stats objects are shared, not copied, so setters on one clone's base stats affect the
    /// other. isAttackTypeChangeable is copied from this info, so a clone of a changeable info
    /// stays changeable.
    /// </summary>
    public CharacterInfo Clone() {
        CharacterInfo clone = new CharacterInfo(
            this.characterId,
            this.characterName,
            this.characterPrefabPath,
            this.characterFigurePath,
            this.characterType,
            this.attackType,
            this.onlyCanAttackOnce,
            this.movementUnitTime,
            this.baseStamina,
            this.staminaPerLevel,
            this.baseExperience,
            this.experienceMultiplier,
            this.baseStats,
            this.statsPerLevel,
            this.carryingGold,
            this.rewardExperience,
            this.rewardGold,
            this.sightRange
        );
        // The constructor recomputes the flag from the current attack type. After
        // SetAttackType(RANGED) on a weapon-based info, the constructor alone would yield false
        // and lock the clone, so the flag is restored here.
        clone.isAttackTypeChangeable = this.isAttackTypeChangeable;
        return clone;
    }

    public uint GetCharacterId() {
        return this.characterId;
    }

    public string GetCharacterName() {
        return this.characterName;
    }

    public string GetCharacterPrefabPath() {
        return this.characterPrefabPath;
    }

    public string GetCharacterFigurePath() {
        return this.characterFigurePath;
    }

    public CharacterData.CharacterTypes GetCharacterType() {
        return this.characterType;
    }

    /// <summary>
    /// Does nothing when the flag is false, and callers get no signal that the change was refused.
    /// </summary>
    public void SetAttackType(CharacterData.AttackTypes attackType) {
        if (isAttackTypeChangeable) {
            this.attackType = attackType;
        }
    }

    public CharacterData.AttackTypes GetAttackType() {
        return this.attackType;
    }

    public bool GetOnlyCanAttackOnce() {
        return this.onlyCanAttackOnce;
    }

    public float GetMovementUnitTime() {
        return this.movementUnitTime;
    }

    public int GetBaseStamina() {
        return this.baseStamina;
    }

    public int GetStaminaPerLevel() {
        return this.staminaPerLevel;
    }

    public int GetBaseExperience() {
        return this.baseExperience;
    }

    public float GetExperienceMultiplier() {
        return this.experienceMultiplier;
    }

    /// <summary>
    /// Returns the stored object itself, so calling its setters changes this info's base stats in
    /// place.
    /// </summary>
    public CharacterStats GetBaseStats () {
        return this.baseStats;
    }

    public CharacterStatsPerLevel GetStatsPerLevel() {
        return this.statsPerLevel;
    }

    public int GetCarryingGold() {
        return this.carryingGold;
    }

    public int GetRewardExperience() {
        return this.rewardExperience;
    }

    public int GetRewardGold() {
        return rewardGold;
    }

    public int GetSightRange() {
        return this.sightRange;
    }
}
