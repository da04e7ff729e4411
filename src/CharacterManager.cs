/*
 * At Awake, turns every CharacterData asset under Resources/Data/Characters into a CharacterInfo
 * keyed by character id, wrapping the base and per-level stats in stats objects. Ids of melee and
 * ranged enemy types are also gathered into a separate list in load order. GetCharacterInfo
 * returns null for an unknown id instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;
using Galretix.Framework.Util;

public class CharacterManager : Singleton<CharacterManager> 
{
    Dictionary<uint,CharacterInfo> characterInfoDictionary;

    List<uint> allEnemyIdList; 

	void Awake()
	{
        base.Awake();

        characterInfoDictionary = new Dictionary<uint, CharacterInfo>();
        
        allEnemyIdList = new List<uint>();

        CharacterData[] characterDataArray = Resources.LoadAll<CharacterData>("Data/Characters");

		foreach(CharacterData characterData in characterDataArray)
		{
            CharacterStats baseStats = new CharacterStats(characterData.baseStats);
            CharacterStatsPerLevel statsPerLevel = new CharacterStatsPerLevel(characterData.statsPerLevel);

			CharacterInfo characterInfo = new CharacterInfo(
				characterData.characterId,
				characterData.characterName,
				characterData.characterPrefabPath,
                characterData.characterFigurePath,
				characterData.characterType,
                characterData.attackType,
                characterData.onlyCanAttackOnce,
                characterData.movementUnitTime,
				characterData.baseStamina,
				characterData.staminaPerLevel,
				characterData.baseExperience,
				characterData.experienceMultiplier,
				baseStats,
				statsPerLevel,
				characterData.carryingGold,
				characterData.rewardExperience,
				characterData.rewardGold,
                characterData.sightRange
				);

            if(characterInfo.GetCharacterType() == CharacterData.CharacterTypes.MELEE_ENEMY || 
               characterInfo.GetCharacterType() == CharacterData.CharacterTypes.RANGED_ENEMY)
            {
                // Only these two types are listed as enemies; other character types are kept only
                // in the dictionary.
                allEnemyIdList.Add(characterData.characterId);
            }

			// A duplicate characterId makes Add throw. If that id is an enemy, it has already been
			// added to allEnemyIdList by then.
			characterInfoDictionary.Add(characterData.characterId,characterInfo);
		}
	}

    //Public Method

    //Getter
	public CharacterInfo GetCharacterInfo(uint characterId)
	{
        if(characterInfoDictionary.ContainsKey(characterId))
            return characterInfoDictionary[characterId];

		return null;
	}

    public List<uint> GetAllEnemyIdList()
    {
        // Returns the live list itself, so a caller's changes show up in later calls.
        return allEnemyIdList;
    } 
}
