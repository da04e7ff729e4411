/*
 * Keeps the player's game state in one Unity singleton and persists it to PlayerPrefs as
 * hand-built delimited strings. That state covers gold and storage, two characters' stats, items
 * and per-character equipment slots, skills, quests, broken artifacts, dungeon progress,
 * achievements, market data and settings. Awake creates the empty collections and Start seeds the
 * two character records and the id counters. RestorePlayer (or RestorePlayerProgress alone) must
 * then run to load every section and fill in defaults for a fresh save. Gameplay code changes the
 * in-memory lists through the public methods and then calls a matching SaveFor method, which
 * writes only the sections that event touches. Each Load method parses exactly the field order its
 * Save counterpart writes, so the two must change together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Galretix.Framework.Util;

/// <summary>
/// The Singleton base supplies the Instance accessor that this class also uses on itself in several
/// methods.
/// </summary>
public class PlayerManager : Singleton<PlayerManager>
{
    /// <summary>
    /// Character ids are 1 and 2. LoadAllEquippedItemIdList builds its dictionary from exactly
    /// these two, and GetAllPlayerEquipmentIdList walks keys 1 to Count, so the ids must stay
    /// consecutive from 1.
    /// </summary>
    public const uint MALE_CHARACTER_ID = 1;
    public const uint FEMALE_CHARACTER_ID = 2;

    #region PlayerPrefs Key
    [Header("PlayerPrefs Key")]
    private const string PLAYER_INFO = "PlayerInfo";
    /// <summary>
    /// Used as a suffix: the real key is the character id, an underscore, then this text, giving
    /// one saved entry per character.
    /// </summary>
    private const string CHARACTER_INFO = "CharacterInfo";
    private const string SKILL_POINT = "SkillPoint";
    private const string SCROLL_SKILL_DATA_LIST = "ScrollSkillDatas";
    private const string LEARNED_SKILL_DATA_LIST = "LearnedSkillDatas";
    private const string SELECTED_SKILL_ID_LIST = "SelectedSkillIDs";
    private const string GAINED_SKILL_ID_LIST = "GainedSkillIDs";
    private const string OWNED_ITEM_DATA_LIST = "OwnedItemDatas";
    /// <summary>
    /// Also a per-character suffix, written as "&lt;characterId&gt;_EquippedItemIDs" by
    /// SaveEquippedItemIds.
    /// </summary>
    private const string EQUIPPED_ITEM_ID_LIST = "EquippedItemIDs";
    private const string GAINED_ITEM_ID_LIST = "GainedItemIDs";
    private const string AVAILABLE_QUEST_DATA_LIST = "AvailableQuestDataList";
    private const string ACCEPTED_QUEST_DATA_LIST = "AcceptedQuestDataList";
    private const string BROKEN_ARTIFACT_DATA_LIST = "BrokenArtifactDataList";
    private const string GAINED_BROKEN_ARTIFACT_ID_LIST = "GainedBrokenArtifactIDs";
    private const string DUNGEON_CURRENT_POSITION = "DungeonCurrentPosition";
    private const string COMPLETE_LEVEL_DATA_LIST = "CompleteLevelDataList";
    private const string UNLOCKED_DUNGEON_ZONE_STATUS_LIST = "UnlockedDungeonZoneStatusList";
    private const string ACHIEVEMENT_LIST = "AchievementList";
    private const string MARKET_ITEM_DATA = "MarketItemData";
    private const string BGM_SETTING = "BGMSetting";
    private const string SFX_SETTING = "SFXSetting";
    private const string VFX_SETTING = "VFXSetting";
    private const string SELECTED_ACHIEVEMENT_TITLE_ID = "SelectedAchievementTitleID";
    private const string ADS_REMOVAL = "AdsRemoval";
    /// <summary>
    /// Holds the last unique item id handed out; GetNextItemId rewrites it on every call and Start
    /// reads it back.
    /// </summary>
    private const string UNIQUE_ITEM_ID = "UniqueItemID";
    private const string UNIQUE_QUEST_ID = "UniqueQuestID";
    private const string TAVERN_DATA = "TavernData";
    private const string ARTIFACT_RESTORE_GUIDE = "ArtifactRestoreGuide";
    private const string HANDINDICATOR_GUIDE = "HandIndicatorGuide";

    #endregion
    #region Player model private variable
    [Header("Player Model")]
    private bool bothHand = false;
    /// <summary>
    /// The starting balance is set in Awake; a saved PlayerInfo entry replaces it when
    /// LoadPlayerInfo runs.
    /// </summary>
    private int gold = 0;
    /// <summary>
    /// Owned items in pickup order, mixing EquitableItem and scroll items. Equipment slots refer to
    /// entries here by their unique item id, not by list index.
    /// </summary>
    private List<Item> itemList = new List<Item>();
    /// <summary>
    /// Number of bought storage sets. storageSize is derived from it by UpdateStorageSize and is
    /// never saved on its own.
    /// </summary>
    private int storageSet;
    private int storageSize;

    private string playerName;

    /// <summary>
    /// Set to 0 in Start, which matches neither character id. Status and equipment lookups for the
    /// current character therefore need LoadPlayerInfo or SetCurrentSelectedCharacterId to have set
    /// 1 or 2 first.
    /// </summary>
    private uint currentSelectedCharacterId;
    /// <summary>
    /// Start fills this with one status per character. Load and save both walk this list, so a
    /// character missing here is neither loaded nor saved.
    /// </summary>
    private List<Character.CharacterStatus> characterStatusList;

    /// <summary>
    /// Holds SkillScroll objects; SaveSkillScrollDatas casts every entry to SkillScroll, so only
    /// that type may be added.
    /// </summary>
    private List<Item> skillScrollIdList;
    private List<LearnedSkillData> learnedSkillDataList;
    /// <summary>
    /// Slots of skill ids, where 0 marks an empty slot. RestorePlayerProgress creates five zeros
    /// for a fresh save.
    /// </summary>
    private List<uint> equippedSkillIdList;
    /// <summary>
    /// Learned skill ids, kept without duplicates by AddGainedSkillId and saved comma-separated.
    /// </summary>
    private List<uint> gainedSkillIdList;

    
    /// <summary>
    /// Unique ids of equipment items added through AddItem, kept without duplicates.
    /// </summary>
    private List<uint> gainedItemIdList = new List<uint>();
    /// <summary>
    /// Per character id, four slots of unique item ids: 0 head, 1 body, 2 right hand, 3 left hand,
    /// with 0 meaning empty. The durability and stats code expects a BOTH-hand item to occupy slots
    /// 2 and 3 with the same id.
    /// </summary>
    private Dictionary<uint, List<uint>> playerEquipmentIdList = new Dictionary<uint, List<uint>>();

    /// <summary>
    /// Accepted quests; SaveAcceptedQuestDatas writes only their id and progress, and the other
    /// quest fields come back from the available list on load.
    /// </summary>
    private List<QuestManager.QuestData> questList = new List<QuestManager.QuestData>();

    /// <summary>
    /// Owned artifacts with their restore time, parts and restored flag, saved by
    /// SaveBrokenArtifactDatas.
    /// </summary>
    private List<ArtifactGroup.Artifact> brokenArtifactList = new List<ArtifactGroup.Artifact>();
    /// <summary>
    /// Ids of artifact groups whose artifacts are all restored. CheckGroupCollectionCompelte only
    /// ever adds to it, and the zone unlock and story scene checks read it.
    /// </summary>
    private List<int> restoreCompleteGroupId = new List<int>();
    /// <summary>
    /// Null until RestorePlayerProgress loads it, so the gained-artifact methods below must not run
    /// before that.
    /// </summary>
    private List<int> gainedBrokenArtifactIdList;

    /// <summary>
    /// All three at -1 means no stage has been completed yet; SaveLevelProgress writes them even
    /// then.
    /// </summary>
    private int lastCompletedZoneId = -1, lastCompletedDungeonPageId = -1, lastCompletedStageIndex = -1;
    
    /// <summary>
    /// Stages the player has finished, each stored once. This is the saved source from which
    /// availableStageDataList is rebuilt.
    /// </summary>
    private List<DungeonStageData> completedStageDataList;
    /// <summary>
    /// Derived, not saved: UpdateAvailableStages recomputes it from the completed stages and the
    /// page links.
    /// </summary>
    private List<DungeonStageData> availableStageDataList; //include all unlocked dungeon
    /// <summary>
    /// Indexed by zone position 0, 1, 2 with one status code each. HasNewUnlockedDungeonZone looks
    /// for 1, and UpdateUnlockedDungeonZoneStatusList turns 0 into 1.
    /// </summary>
    private List<int> unlockedDungeonZoneStatusList; //is_locked, newly_unlocked, is_unlocked
    
    // For level select
    private List<int> levelCompleteList = new List<int>();
    private List<int> availableLevelList = new List<int>();
    private List<LevelButton> levelButtonList = new List<LevelButton>();
    private int selectedLevel = 0;
    private bool bossLevel = false;
    
    private List<Achievement> achievementList;
    /// <summary>
    /// 0 means no title is selected; RestorePlayerProgress resets it to 0 before reading the saved
    /// value.
    /// </summary>
    private uint selectedAchievementTitleId;

    /// <summary>
    /// Multicast delegate built by AddOnGoldUpdatedCallback. It is null when nobody is subscribed,
    /// which SetGold checks before invoking it.
    /// </summary>
    private Action<int> onGoldUpdatedCallback;

    /// <summary>
    /// Static counters shared by every instance. Start overwrites them from PlayerPrefs, and each
    /// holds the last id handed out, not the next one.
    /// </summary>
    private static uint uniqueItemId = 1;
    private static uint uniqueQuestId = 1;

    #endregion

    #region Properties
    /// <summary>
    /// Returns the live list, so changes made by callers alter what SaveAcceptedQuestDatas writes.
    /// </summary>
    public List<QuestManager.QuestData> QuestList { get { return questList; } }

    public List<ArtifactGroup.Artifact> BrokenArtifactList { get { return brokenArtifactList; } }

    /// <summary>
    /// Returns the live list; UpdateUnlockedDungeonZoneStatusList and UnlockStoryScene read it
    /// through this property.
    /// </summary>
    public List<int> RestoreCompleteGroupIdList { get { return restoreCompleteGroupId; } }

    public List<int> LevelCompleteList
    {
        get
        {
            return levelCompleteList;
        }
    }

    public int SelectedLevel
    {
        get
        {
            return selectedLevel;
        }
    }

    public bool BossLevel
    {
        get
        {
            return bossLevel;
        }
    }

    public List<int> AvailableLevelList
    {
        get
        {
            return availableLevelList;
        }
    }

    public List<LevelButton> LevelButtonList
    {
        get
        {
            return levelButtonList;
        }
        set
        {
            // Replaces the whole list reference, so earlier holders of the old list no longer see
            // updates.
            levelButtonList = value;
        }
    }

    #endregion
    #region Common Methods

    /// <summary>
    /// Builds the empty collections before any Start can call in. Gold and storage size get
    /// fresh-game values that LoadPlayerInfo later replaces if a save exists.
    /// </summary>
    void Awake()
    {
        // Runs the Singleton base set-up before the fields below are initialised.
        base.Awake();
        gold = 1000;
        // Storage size needs the selected game info, so GameDataManager must already be available
        // when this Awake runs.
        storageSet = GameDataManager.Instance.GetSelectedGameInfo().GetInitialStorageSet();
        UpdateStorageSize();
        skillScrollIdList = new List<Item>();
        learnedSkillDataList = new List<LearnedSkillData>();
        equippedSkillIdList = new List<uint>();
        gainedSkillIdList = new List<uint>();
        characterStatusList = new List<Character.CharacterStatus>();
        completedStageDataList = new List<DungeonStageData>();
        availableStageDataList = new List<DungeonStageData>();
        achievementList = new List<Achievement>();
    }

    /// <summary>
    /// Runs after Awake. It seeds one status per character so LoadAllCharacterInfos has entries to
    /// fill, and it subscribes to stamina restoration so every completed interval updates both
    /// characters.
    /// </summary>
    void Start()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key. On a fresh install the first
        // GetNextItemId call therefore yields 1, and no real item gets id 0, the value slots use
        // for empty.
        uniqueItemId = (uint)PlayerPrefs.GetInt(UNIQUE_ITEM_ID);
        uniqueQuestId = (uint)PlayerPrefs.GetInt(UNIQUE_QUEST_ID);

       
        characterStatusList.Add(new Character.CharacterStatus(MALE_CHARACTER_ID, 1));
        characterStatusList.Add(new Character.CharacterStatus(FEMALE_CHARACTER_ID, 1));
        currentSelectedCharacterId = 0;
        TimerManager.Instance.AddStaminaRestorationCompleteCallback(OnStaminaRestorationComplete);
        // Loads name, selected character, gold and storage set early; RestorePlayerProgress calls
        // it again.
        LoadPlayerInfo();
    }

    /*
     * Restore all saved gameplay data, save these data in game session to prepare for saving
     * Initialize all game settings
     */
    public void RestorePlayer()
    {
        // Progress must load before the stamina check below, which reads the loaded current
        // character.
        RestorePlayerProgress();
        LoadSetting();
        TimerManager.Instance.SetUp();
        // If the current character is below max stamina after loading, restoration is switched on.
        // GetCurrentCharacterStatus returns null while the loaded id matches neither character.
        Character.CharacterStatus status = PlayerManager.Instance.GetCurrentCharacterStatus();
        if (status.GetCurrentStamina() < status.GetMaxStamina())
        {
            TimerManager.Instance.SetIsStaminaRestoring(true);
        }
    }

    public void SetSelectedLevel(int level)
    {
        this.selectedLevel = level;
    }
    
    public void SetBossLevel(bool boss)
    {
        this.bossLevel = boss;
    }

    /*
     * Restore all saved gameplay data
     */
    public void RestorePlayerProgress()
    {
        // Load zone/page/stage progress and artifacts
        LoadPlayerInfo();
        // Fills the statuses created in Start; a character without a saved entry keeps its initial
        // values.
        LoadAllCharacterInfos();
        // Loads the last completed position and the completed stages, which the dungeon section
        // further down uses to rebuild available stages.
        LoadLevelProgress();


        // Artifacts
        gainedBrokenArtifactIdList = LoadGainedBrokenArtifactIds();
        // Leaves brokenArtifactList unchanged when no artifact entry was ever saved.
        LoadTreasureRoomDatas();

        LoadTavernData();
        LoadHandIndicatorGuide();

        skillScrollIdList = LoadSkillScrollDatas();

        gainedSkillIdList = LoadGainedSkillIds();

        learnedSkillDataList = LoadLearnedSkillDatas();
        // A save with no learned skills gets skill 1 learned at level 1, and it is written
        // straight away.
        if (learnedSkillDataList.Count == 0)
        {
            AddLearnedSkillData(1);
            SaveForLearningSkill();
        }

        equippedSkillIdList = LoadEquippedSkillIds();
        // A missing key gives an empty list, so a fresh save gets five empty slots. The loop count
        // here decides how many skill slots exist.
        if (equippedSkillIdList.Count == 0)
        {

            for (int i = 0; i < 5; i++)
            {
                equippedSkillIdList.Add(0);
            }
        }

        //inventory
        gainedItemIdList = LoadGainedItemIds();

        itemList = LoadOwnedItemDatas();
        // Defaults are generated only when the key has never been written, so a saved empty
        // inventory string leaves the player with no items. GenerateDefaultItems already saves,
        // and the call after it writes the same data again.
        if (!PlayerPrefs.HasKey(PlayerManager.OWNED_ITEM_DATA_LIST))
        {
            GenerateDefaultItems();
            SaveOwnedItemDatas();
        }

        // Loads the slot lists of both characters; each character without a saved entry gets four
        // empty slots.
        playerEquipmentIdList = LoadAllEquippedItemIdList();

        //quest
        List<QuestManager.QuestData> availableQuestList = new List<QuestManager.QuestData>();
        List<QuestManager.QuestData> acceptedQuestList = new List<QuestManager.QuestData>();
        // Both out lists are always created, possibly empty. The available list may contain null
        // placeholders for empty quest slots.
        LoadQuestDatas(out availableQuestList, out acceptedQuestList);

        // Count includes null slots, so only a missing key gives zero here. A fresh save then asks
        // QuestManager for one random quest for each of the arguments 1 to 4 and saves the result.
        if (availableQuestList.Count == 0)
        {
            for (int i = 1; i <= 4; i++)
            {
                QuestManager.Instance.GetRandomQuest(i);
            }

            SaveForAvailableQuests();
        }
        else
        {
            // Both sides are cleared before repopulating so a second restore doesn't duplicate
            // quests. AddQuest saves the accepted list again on each call.
            QuestManager.Instance.ClearAvailableQuestList();
            PlayerManager.Instance.ClearQuestList();

            QuestManager.Instance.AddAvailableQuestList(availableQuestList.ToArray());
            foreach (QuestManager.QuestData data in acceptedQuestList)
            {
                PlayerManager.Instance.AddQuest(data);
            }
        }

        // Dungeon
        unlockedDungeonZoneStatusList = LoadUnlockedDungeonZoneStatusList();
        if (unlockedDungeonZoneStatusList.Count == 0)
        {
            // For a fresh save, zone index 0 starts at status 1 and the other two at 0; a saved
            // list is used as it is.
            unlockedDungeonZoneStatusList = new List<int>() { 1, 0, 0 };
        }
        // Reads restoreCompleteGroupId as it stands at this point and unlocks zones from it,
        // saving only if a status changed.
        UpdateUnlockedDungeonZoneStatusList();
        // Rebuilds the available stages from the loaded completed list, including page links.
        UpdateAvailableStages();
        UpdateAvailableStagesInPages();
        //check group complete
        CheckGroupCollectionCompelte();

        // achievement
        achievementList = LoadAchievementDatas();
        if (achievementList.Count == 0)
        {
            // A save with no achievement entries starts from AchievementManager's defaults and is
            // written at once.
            achievementList = AchievementManager.Instance.GetAllDefaultAchievements();
            SaveForUpdatingAchievements();
        }

        // titles
        selectedAchievementTitleId = 0;
        // A missing or empty saved title leaves 0. Otherwise the text is parsed with uint.Parse,
        // which throws on non-numeric text.
        if (PlayerPrefs.HasKey(SELECTED_ACHIEVEMENT_TITLE_ID))
        {
            string titleId = PlayerPrefs.GetString(SELECTED_ACHIEVEMENT_TITLE_ID);
            if (!string.IsNullOrEmpty(titleId))
            {
                selectedAchievementTitleId = uint.Parse(titleId);
            }
        }
    }

    void Update()
    {
        // testing purpose, press 'j' to simulate equipment losing durability

        if (Input.GetKey(KeyCode.J))
        {
            EquitableItem tempItem = itemList[0] as EquitableItem;
            tempItem.CurrentDurability = 0;
        }
    }
    #endregion

    #region Character Info
    public void SetCurrentSelectedCharacterId(uint currentSelectedCharacterId)
    {
        this.currentSelectedCharacterId = currentSelectedCharacterId;
    }

    public uint GetCurrentSelectedCharacterId()
    {
        return currentSelectedCharacterId;
    }

    public Character.CharacterStatus GetCurrentCharacterStatus()
    {
        // Delegates to the id search, so it returns null while the selected id is 0 or unknown.
        return GetCharacterStatus(currentSelectedCharacterId);
    }

    /// <summary>
    /// Linear search over the seeded statuses; returns null when no character has that id.
    /// </summary>
    public Character.CharacterStatus GetCharacterStatus(uint characterId)
    {
        foreach (Character.CharacterStatus status in characterStatusList)
        {
            if (status.GetCharacterId() == characterId)
            {
                return status;
            }
        }
        return null;
    }

    /// <summary>
    /// Passes the null through when the character id is unknown, so callers must check.
    /// </summary>
    public CharacterStats GetCharacterStats(uint characterId)
    {
        Character.CharacterStatus status = GetCharacterStatus(characterId);
        if (status != null)
        {
            return status.GetCurrentCharacterStats();
        }

        return null;
    }
    #endregion

    #region Item
    /// <summary>
    /// Creates four starter items from fixed item template ids with rarity 0, each under a fresh
    /// unique id, so the counter advances by four. AddItem records each one in the gained-item
    /// list, and then both lists are saved.
    /// </summary>
    public void GenerateDefaultItems()
    {
        AddItem(ItemManager.Instance.InitNewItem(GetNextItemId(), 16, 0)); //FirstSword_CommonSword
        AddItem(ItemManager.Instance.InitNewItem(GetNextItemId(), 10, 0)); //FirstShield_CommonSword
        AddItem(ItemManager.Instance.InitNewItem(GetNextItemId(), 7, 0)); //FirstShild_CommonHat
        AddItem(ItemManager.Instance.InitNewItem(GetNextItemId(), 1, 0)); //FirstShild_CommonArmor

        SaveOwnedItemDatas();
        SaveGainedItemIds();
    }

    /// <summary>
    /// Replaces the balance outright and plays a sound on every change, including spending. It then
    /// notifies subscribers with the new value. No lower bound is applied, and saving is left to
    /// the SaveFor methods.
    /// </summary>
    public void SetGold(int gold)
    {
        AudioManagementSystem.Instance.Play_Skills_Steal();
        this.gold = gold;
        if (onGoldUpdatedCallback != null)
        {
            onGoldUpdatedCallback(this.gold);
        }
    }

    /// <summary>
    /// Only gains reach the achievement manager, and it gets the added amount rather than the new
    /// balance. For example, 1000 plus 250 sets 1250 and reports 250.
    /// </summary>
    public void AddGold(int amount)
    {
        SetGold(this.GetGold() + amount);
        AchievementManager.Instance.OnGoldGained(amount);
    }

    public void MinusGold(int amount)
    {
        // Spending goes through SetGold as well, so subscribers hear about it, but achievements do
        // not.
        SetGold(this.GetGold() - amount);
    }

    public int GetGold()
    {
        return gold;
    }

    /// <summary>
    /// Each purchase adds one set, recomputes the size and saves PlayerInfo, where the set count is
    /// stored.
    /// </summary>
    public void AddStorageSet()
    {
        storageSet++;
        UpdateStorageSize();
        SaveForUpdatingStorageSize();
    }

    public void UpdateStorageSize()
    {
        // Size is the number of sets times the per-set size from game info, so 3 sets of 20 slots
        // gives 60. It must be recomputed whenever storageSet changes, as AddStorageSet and
        // LoadPlayerInfo do.
        storageSize = storageSet * GameDataManager.Instance.GetSelectedGameInfo().GetSizeInStorageSet();
    }

    public int GetStorageSet()
    {
        return storageSet;
    }

    public int GetStorageSize()
    {
        return storageSize;
    }


    /// <summary>
    /// Called by TimerManager. Every character, not just the selected one, receives the same
    /// numberOfIntervals through AddStamina, and then all characters are saved.
    /// </summary>
    public void OnStaminaRestorationComplete(int numberOfIntervals)
    {
        foreach (Character.CharacterStatus status in characterStatusList)
        {
            status.AddStamina(numberOfIntervals);
        }

        SaveForAllGainingStamina();
    }

    /// <summary>
    /// Only EquitableItem instances are recorded in the gained-item list, by their unique id; other
    /// items go into the inventory without one. Nothing is saved here.
    /// </summary>
    public void AddItem(Item store)
    {
        itemList.Add(store);
        if (store is EquitableItem)
        {
            AddGainedItemId(((EquitableItem)store).GetNewItemId());
        }
    }

    /// <summary>
    /// Removes that exact object. Its gained id and any equipment slot holding its id stay as they
    /// are.
    /// </summary>
    public void RemoveItem(Item remove)
    {
        itemList.Remove(remove);
    }

    /// <summary>
    /// Returns the live list, so callers' changes reach SaveOwnedItemDatas.
    /// </summary>
    public List<Item> GetItemList()
    {
        return itemList;
    }
    public void SetItemList(List<Item> list)
    {
        itemList = list;
    }

    /// <summary>
    /// Items in itemList that are not an EquitableItem, such as scrolls, are skipped.
    /// </summary>
    public EquitableItem GetItemData(uint itemId)
    {
        // Linear search by unique id. Asking for 0, an empty slot, finds nothing because issued
        // ids start at 1, so callers get null.
        for (int i = 0; i < itemList.Count; i++)
        {
            EquitableItem item = itemList[i] as EquitableItem;
            if (item != null && item.GetNewItemId() == itemId)
            {
                return item;
            }
        }

        return null;
    }

    public EquitableItem GetCurrentCharacterEquippedItemData(int slot)
    {
        // The slot is 0 to 3 as in playerEquipmentIdList; an empty slot, or an item no longer
        // owned, yields null.
        uint itemId = GetPlayerEquipmentIdList(currentSelectedCharacterId)[slot];
        return GetItemData(itemId);
    }

    public bool CheckItemInList(uint itemId, out int index)
    {
        // On a hit, index is the item's position in itemList; on a miss, it is -1.
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i] is EquitableItem && (itemList[i] as EquitableItem).GetNewItemId() == itemId)
            {
                index = i;
                return true;
            }
        }
        index = -1;
        return false;
    }

    /*
     * To equip the item, set the corresponding body part id as the specified id in the equipment id list for current character
     */
    public void EquipItem(ItemData.BodyPart bodyPart, uint id, bool both)
    {
        // Throws KeyNotFoundException if the current character id isn't 1 or 2. Body parts other
        // than the four listed, such as BOTH, change no slot, yet the slots are still saved.
        List<uint> equipmentIdList = playerEquipmentIdList[currentSelectedCharacterId];
        switch (bodyPart)
        {
            case ItemData.BodyPart.HEAD:
                equipmentIdList[0] = id;
                break;
            case ItemData.BodyPart.BODY:
                equipmentIdList[1] = id;
                break;
            case ItemData.BodyPart.RIGHT:
                equipmentIdList[2] = id;
                // bothHand is one manager-wide flag, not kept per character, and it holds whatever
                // the most recent hand-slot equip passed.
                bothHand = both;
                break;
            case ItemData.BodyPart.LEFT:
                equipmentIdList[3] = id;
                bothHand = both;
                break;
        }
        SaveForEquippingItem(this.currentSelectedCharacterId);
    }

    public uint GetEquipmentID(int slot)
    {
        // Indexes the current character's slots directly, so slot must be 0 to 3 and the character
        // id must be 1 or 2.
        return playerEquipmentIdList[currentSelectedCharacterId][slot];
    }

    public List<uint> GetPlayerEquipmentIdList()
    {
        // Returns the live slot list, so writes to it change equipment without saving.
        return playerEquipmentIdList[currentSelectedCharacterId];
    }

    /// <summary>
    /// True if any slot holds a non-zero id, even one whose item has since left the inventory.
    /// </summary>
    public bool HasPlayerEquippedItem()
    {
        List<uint> equipmentIdList = GetPlayerEquipmentIdList();
        foreach (uint id in equipmentIdList)
        {
            if (id != 0)
            {
                return true;
            }
        }
        return false;
    }
    public List<uint> GetAllPlayerEquipmentIdList()
    {
        // Concatenates the slots of character 1 and then character 2, giving four entries per
        // character with zeros and duplicates kept.
        List<uint> allPlayerEquipmentIdList = new List<uint>();
        for (uint j = 1; j <= playerEquipmentIdList.Count; j++)
        {
            allPlayerEquipmentIdList.AddRange(playerEquipmentIdList[j]);
        }
        return allPlayerEquipmentIdList;
    }

    public List<uint> GetPlayerEquipmentIdList(uint characterId)
    {
        return playerEquipmentIdList[characterId];
    }

    /*
    * set the equipping list to '0'
    */
    public void ResetEquipment(int slot)
    {
        // Clears one slot and saves at once; a two-handed item in slots 2 and 3 needs both slots
        // reset.
        playerEquipmentIdList[currentSelectedCharacterId][slot] = 0;
        PlayerManager.Instance.SaveEquippedItemIds(currentSelectedCharacterId);
    }

    public List<EquitableItem> GetCurrentCharacterEquippedItems()
    {
        // Walks the inventory once instead of the slots. A two-handed item filling two slots
        // therefore appears once, and the result follows inventory order, not slot order.
        List<uint> itemIdList = GetPlayerEquipmentIdList();
        List<EquitableItem> itemList = new List<EquitableItem>();

        //faster than using GetItemData
        foreach (Item item in this.itemList)
        {
            if (item is EquitableItem && itemIdList.Contains((item as EquitableItem).GetNewItemId()))
            {
                itemList.Add(item as EquitableItem);
            }
        }

        return itemList;
    }

    /// <summary>
    /// Resets every slot holding the id, so a two-handed item clears both hand slots; each reset
    /// saves separately.
    /// </summary>
    public void UnequipCurrentCharacterItem(uint unequippedItemId)
    {
        List<uint> itemIdList = GetPlayerEquipmentIdList();
        for (int i = 0; i < itemIdList.Count; i++)
        {
            if (itemIdList[i] == unequippedItemId)
            {
                ResetEquipment(i);
            }
        }
    }

    public void AddGainedItemId(uint itemId)
    {
        // Keeps each id at most once in the list.
        if (!IsInsideGainedItemIdList(itemId))
        {
            gainedItemIdList.Add(itemId);
        }
    }

    public void RemoveGainedItemId(uint itemId)
    {
        // Removes the id if present; an absent id is ignored.
        gainedItemIdList.Remove(itemId);
    }

    public bool IsInsideGainedItemIdList(uint itemId)
    {
        return gainedItemIdList.Contains(itemId);
    }

    public bool HasGainedItemId()
    {
        return gainedItemIdList.Count > 0;
    }

    /// <summary>
    /// Wears one point off each equipped weapon when atk is set, and off each shield, helmet or
    /// armour when def is set. A piece at 0 or below is cleared from its slot, and a two-handed
    /// piece also clears the next slot. The scan stops at the first two-handed piece so its second
    /// slot isn't worn twice: with slots [hat, armour, bow, bow] and atk true, the bow loses one
    /// point, not two. Returns whether anything broke.
    /// </summary>
    public bool DecreaseItemDurability(bool atk, bool def)
    {
        bool durabilityBroken = false;
        List<uint> equipmentIdList = playerEquipmentIdList[this.currentSelectedCharacterId];
        for(int i = 0; i < equipmentIdList.Count; i++)
        {
            EquitableItem item = GetItemData(equipmentIdList[i]);
            if (item != null)
            {
               // Other item types lose nothing but still go through the broken check below.
               switch (item.GetInfo().GetItemType())
               {
                    case ItemData.ItemType.sword:
                    case ItemData.ItemType.staff:
                    case ItemData.ItemType.Bow:
                         if (atk) item.CurrentDurability--;
                         break;
                    case ItemData.ItemType.shield:
                    case ItemData.ItemType.Helmet:
                    case ItemData.ItemType.Armor:
                         if (def) item.CurrentDurability--;
                         break;
                }
                if (item.CurrentDurability <= 0)
                {
                    equipmentIdList[i] = 0;
                    // The i + 1 < Count test keeps the extra clear inside the list when the
                    // two-handed piece sits in the last slot.
                    if (item.GetInfo().GetBodyPart() == ItemData.BodyPart.BOTH && i + 1 < equipmentIdList.Count)
                    {
                        equipmentIdList[i + 1] = 0;
                    }
                    durabilityBroken = true;
                }
                // Checked after the broken test, so a broken two-handed piece also ends the scan.
                if (item.GetInfo().GetBodyPart() == ItemData.BodyPart.BOTH)
                {
                    break;
                }
            }
        }

        // Slots are written only when something broke; the changed durability values are saved
        // with the inventory by other SaveFor methods.
        if (durabilityBroken)
        {
            Galretix.Framework.Util.Singleton<PlayerManager>.Instance.SaveEquippedItemIds(this.currentSelectedCharacterId);
        }

        return durabilityBroken;
    }

    public void RestoreItemDurability(uint id)
    {
        // Looks up the item by unique id; the overload below needs a non-null EquitableItem.
        RestoreItemDurability(GetItemData(id));
    }

    public void RestoreItemDurability(Item item)
    {
        EquitableItem equitableItem = item as EquitableItem;
        // Sets current durability back to the item's maximum. Nothing is saved here;
        // SaveForRepairingItem writes the inventory.
        equitableItem.CurrentDurability = equitableItem.GetDurability();
    }

    public CharacterStats GetCharacterStatsPlusEquippedItemsBasedStats()
    {
        // Adds the current character's base stats and its equipment bonuses with CharacterStats' +
        // operator. Artifact group bonuses from GetArtifactCompleteStats are not included.
        return GetCharacterStats(currentSelectedCharacterId) + GetEquippedItemsBasedStats();
    }

    /// <summary>
    /// Sums the stats of each item in the current character's slots. Empty slots and ids missing
    /// from the inventory add nothing. A two-handed item found in slot 3 is skipped because its
    /// slot 2 copy already counted, so slots [0, armour, staff, staff] yield armour plus one staff.
    /// </summary>
    public CharacterStats GetEquippedItemsBasedStats()
    {
        CharacterStats equippedItemStats = new CharacterStats();
        List<uint> IdList = playerEquipmentIdList[currentSelectedCharacterId];
        for (int i = 0; i < IdList.Count; i++)
        {
            if (IdList[i] != 0)
            {
                EquitableItem item = GetItemData(IdList[i] );
                if (item != null)
                {
                    if (!(item.GetInfo().GetBodyPart() == ItemData.BodyPart.BOTH && i == 3))
                    {
                        equippedItemStats += item.GetEquitableItemStats();
                    }
                }
            }
        }
        return equippedItemStats;
    }

    public bool CheckBothHandIten() {
        // Returns the manager-wide flag set by the latest hand-slot equip.
        return bothHand;
    }

    public void ResetBothHandItem()
    {
        bothHand = false;
    }
    #endregion

    #region skillScroll
    public void AddSkillScroll(Item scroll)
    {
        // No duplicate check; the same scroll object can be added twice.
        skillScrollIdList.Add(scroll);
    }

    public void RemoveSkillScroll(Item scroll)
    {
        skillScrollIdList.Remove(scroll);
    }

    public List<Item> GetSkillScrollIdList()
    {
        return skillScrollIdList;
    }

    /// <summary>
    /// True when any equipped item has the requested type. When asked for None, it is also true if
    /// no bow or staff is equipped, the bare-hand case. With only a sword equipped, None still
    /// returns true, while with a staff equipped it returns false.
    /// </summary>
    public bool HasEquipmentMatchedWithItemType(ItemData.ItemType selectedItemType)
    {
        bool didnt = true;
        List<EquitableItem> equippedItemList = GetCurrentCharacterEquippedItems();
        foreach (EquitableItem equippedItem in equippedItemList)
        {
            if (equippedItem.GetInfo().GetItemType() == selectedItemType)
            {
                return true;
            }
            if (equippedItem.GetInfo().GetItemType() == ItemData.ItemType.Bow ||
                equippedItem.GetInfo().GetItemType() == ItemData.ItemType.staff)
            {
                didnt = false;
            }
        }

        if (didnt == true && selectedItemType == ItemData.ItemType.None)
        {
            return true;
        }

        //its the usage of fist
        return false;
    }

    public bool HasNewSkillScroll()
    {
        // Only SkillScroll entries are checked; returns true on the first one flagged as new.
        foreach (Item scroll in skillScrollIdList)
        {
            if(scroll is SkillScroll){
                SkillScroll skillScroll = scroll as SkillScroll;
                if (skillScroll.GetIsNewItem() == true)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /*
     * Save the player name, selected character, gold and storage set
     */
    public void SavePlayerInfo()
    {
        // Joins name, character id, gold and storage set with '_', so a name with character 2,
        // 1500 gold and 3 sets becomes "<name>_2_1500_3". LoadPlayerInfo reads the fields back by
        // position, so the name must not contain an underscore.
        PlayerPrefs.SetString(PlayerManager.PLAYER_INFO, playerName + "_" + currentSelectedCharacterId + "_" + gold + "_" + storageSet);
    }

    /*
     * Load the player name, selected character, gold and storage set
     */
    public void LoadPlayerInfo()
    {
        // Without a saved entry nothing changes, so Awake's 1000 gold and Start's character id 0
        // stay in place.
        if (PlayerPrefs.HasKey(PlayerManager.PLAYER_INFO))
        {
            string[] info = PlayerPrefs.GetString(PlayerManager.PLAYER_INFO).Split('_');
            playerName = info[0];
            currentSelectedCharacterId = uint.Parse(info[1]);
            gold = int.Parse(info[2]);

            storageSet = int.Parse(info[3]);
            // Storage size isn't saved, so it is recomputed from the loaded set count.
            UpdateStorageSize();
        }
    }
    /// <summary>
    ///  Save stats in game
    /// </summary>
    public void SaveAllCharacterInfos()
    {
        // Each character is written under its own key, so one character's save never overwrites
        // another's.
        foreach (Character.CharacterStatus characterStatus in characterStatusList)
        {
            SaveCharacterInfo(characterStatus);
        }
    }
    /// <summary>
    /// Load stats in game
    /// </summary>
    public void LoadAllCharacterInfos()
    {
        foreach (Character.CharacterStatus characterStatus in characterStatusList)
        {
            LoadCharacterInfo(characterStatus);
        }
    }
    /// <summary>
    /// Save current stats in game
    /// </summary>
    public void SaveCurrentCharacterInfo()
    {
        // Saves only the selected character; the others keep their last stored entry.
        SaveCharacterInfo(PlayerManager.Instance.GetCurrentCharacterStatus());
    }
    /// <summary>
    /// Load current stats in game
    /// </summary>
    public void LoadCurrentCharacterInfo()
    {
        LoadCharacterInfo(PlayerManager.Instance.GetCurrentCharacterStatus());
    }

    /// <summary>
    /// Save stats, include current stamina, level and current exp
    /// </summary>
    /// <param name="selectedCharacterStatus"></param>
    public void SaveCharacterInfo(Character.CharacterStatus selectedCharacterStatus)
    {
        // The value is id, an empty field, level, current stamina, current experience and skill
        // points, joined by '_'. Character 1 at level 3 with 20 stamina, 150 exp and 2 points
        // gives "1__3_20_150_2". Split('_') keeps the empty field, so the loader reads level from
        // index 2.
        PlayerPrefs.SetString(selectedCharacterStatus.GetCharacterId() + "_" + CHARACTER_INFO, selectedCharacterStatus.GetCharacterId() + "_" +
                                                                    "" + "_" + selectedCharacterStatus.GetCharacterLevel() + "_" +
                                                                    selectedCharacterStatus.GetCurrentStamina() + "_" +
                                                                    selectedCharacterStatus.GetCurrentExperience() + "_" +
                                                                    selectedCharacterStatus.GetSkillPoint());
    }

    public void LoadCharacterInfo(Character.CharacterStatus selectedCharacterStatus)
    {
        string key = selectedCharacterStatus.GetCharacterId() + "_" + CHARACTER_INFO;
        // A character never saved keeps the values its status was created with in Start.
        if (PlayerPrefs.HasKey(key))
        {
            string[] info = PlayerPrefs.GetString(key).Split('_');
            int characterLevel = int.Parse(info[2]);
            int currentStamina = int.Parse(info[3]);
            int currentExperience = int.Parse(info[4]);
            int skillPoint = int.Parse(info[5]);

            // SetUp receives the four values in this order; the stored id at index 0 and the empty
            // field at index 1 are not read.
            selectedCharacterStatus.SetUp(characterLevel, currentStamina, currentExperience, skillPoint);
        }
    }
    #endregion
    #region skillScroll_save&load
    /// <summary>
    /// Each scroll becomes id_level_flag, with flag 1 for new and 0 otherwise, and scrolls are
    /// joined by commas. An empty list writes an empty string. The foreach casts every entry to
    /// SkillScroll, so the list must hold only that type.
    /// </summary>
    public void SaveSkillScrollDatas()
    {
        string scrollString = string.Empty;
        int i = 0;
        foreach (SkillScroll skillScroll in skillScrollIdList)
        {
            if (i > 0)
            {
                scrollString += ",";
            }
            scrollString += (skillScroll.GetSkillScrollId() + "_" + skillScroll.GetSkillScrollLevel() + "_" + (skillScroll.GetIsNewItem()==true? 1 : 0));
            i++;
        }
        PlayerPrefs.SetString(SCROLL_SKILL_DATA_LIST, scrollString);
    }

    public List<Item> LoadSkillScrollDatas()
    {
        // Returns a new list, empty when the key is missing or blank. Each entry is rebuilt in
        // saved order from id, level and the new flag, where only "1" counts as new.
        List<Item> newSkillScrollIdList = new List<Item>();
        if (PlayerPrefs.HasKey(SCROLL_SKILL_DATA_LIST))
        {
            string itemsString = PlayerPrefs.GetString(SCROLL_SKILL_DATA_LIST);
            if (!string.IsNullOrEmpty(itemsString))
            {
                string[] items = itemsString.Split(',');
                foreach (string item in items)
                {
                    string[] str = item.Split('_');
                    newSkillScrollIdList.Add(new SkillScroll(uint.Parse(str[0]), int.Parse(str[1]), str[2] == "1" ? true : false));
                }
            }
        }
        return newSkillScrollIdList;
    }

    public void SaveLearnedSkillDatas()
    {
        // Each learned skill is written as id_level, comma-separated, so skill 1 at level 3 and
        // skill 4 at level 1 give "1_3,4_1".
        string learnedSkillString = string.Empty;
        int i = 0;
        foreach (LearnedSkillData learnSkillData in learnedSkillDataList)
        {
            if (i > 0)
            {
                learnedSkillString += ",";
            }
            learnedSkillString += (learnSkillData.GetSkillId() + "_" + learnSkillData.GetSkillLevel());
            i++;
        }
        PlayerPrefs.SetString(LEARNED_SKILL_DATA_LIST, learnedSkillString);
    }

    public List<LearnedSkillData> LoadLearnedSkillDatas()
    {
        // Returns a new list, empty when nothing was saved; RestorePlayerProgress treats empty as
        // a fresh save and teaches skill 1.
        List<LearnedSkillData> newLearnedSkillDataList = new List<LearnedSkillData>();
        if (PlayerPrefs.HasKey(LEARNED_SKILL_DATA_LIST))
        {
            string learnedSkillString = PlayerPrefs.GetString(LEARNED_SKILL_DATA_LIST);
            if (!string.IsNullOrEmpty(learnedSkillString))
            {
                string[] learnSkillDatas = learnedSkillString.Split(',');
                foreach (string learnSkillData in learnSkillDatas)
                {
                    string[] str = learnSkillData.Split('_');
                    newLearnedSkillDataList.Add(new LearnedSkillData(uint.Parse(str[0]), int.Parse(str[1])));
                }
            }
        }

        return newLearnedSkillDataList;
    }

    public void SaveEquippedSkillIds()
    {
        // Conversion in both directions is delegated to MyCollection, with ',' as the separator.
        string equippedSkillIdString = MyCollection.ConvertUnsignedIntegerListInString(equippedSkillIdList, ',');
        PlayerPrefs.SetString(SELECTED_SKILL_ID_LIST, equippedSkillIdString);
    }

    public List<uint> LoadEquippedSkillIds()
    {
        // A missing key gives an empty list, which RestorePlayerProgress replaces with five empty
        // slots.
        List<uint> selectedSkillIdList = new List<uint>();
        if (PlayerPrefs.HasKey(SELECTED_SKILL_ID_LIST))
        {
            string equippedSkillIdString = PlayerPrefs.GetString(SELECTED_SKILL_ID_LIST);
            selectedSkillIdList = MyCollection.ConvertStringIntoUnsignedIntegerList(equippedSkillIdString, ',');
        }
        return selectedSkillIdList;
    }

    private static List<uint> ConvertStringIntoSkillIds(string ids)
    {
        // Splits on ',' and parses each piece in order. uint.Parse throws on an empty piece, so an
        // empty input string can't be parsed here.
        List<uint> skillIdList = new List<uint>();
        string[] splitedIdList = ids.Split(',');
        foreach (string splitedId in splitedIdList)
        {
            skillIdList.Add(uint.Parse(splitedId));
        }
        return skillIdList;
    }

    public void AddLearnedSkillData(uint skillId)
    {
        // Adding an already learned skill does nothing, so its level is never reset. New skills
        // start at level 1 and are also recorded as gained. Nothing is saved here.
        if (!IsLearnedSkill(skillId))
        {
            learnedSkillDataList.Add(new LearnedSkillData(skillId, 1));
            AddGainedSkillId(skillId);
        }
    }

    public LearnedSkillData GetLearnedSkillData(uint skillId)
    {
        // Returns null when the skill hasn't been learned.
        foreach (LearnedSkillData learnSkillData in learnedSkillDataList)
        {
            if (learnSkillData.GetSkillId() == skillId)
            {
                return learnSkillData;
            }
        }
        return null;
    }

    public List<LearnedSkillData> GetLearnedSkillDataList()
    {
        return learnedSkillDataList;
    }

    public bool IsLearnedSkill(uint skillId)
    {
        foreach (LearnedSkillData learnSkillData in learnedSkillDataList)
        {
            if (learnSkillData.GetSkillId() == skillId)
            {
                return true;
            }
        }
        return false;
    }

    public void SwapEquippedSkill(int current, int select)
    {
        // Swaps two slot contents in place, so [3, 0, 7] with 0 and 2 gives [7, 0, 3]. Unlike the
        // other slot edits, it doesn't save.
        uint temp = equippedSkillIdList[current];
        equippedSkillIdList[current] = equippedSkillIdList[select];
        equippedSkillIdList[select] = temp;
    }

    public void AddEquippedSkill(int slot,uint equippedSkillId)
    {
        // Overwrites whatever was in the slot, then saves the slot list.
        equippedSkillIdList[slot] = equippedSkillId;
        SaveForEquippingSkill();
    }

    public void AddEquippedSkill(uint equippedSkillId)
    {
        // Appends past the existing slots, so the list grows beyond five; the slot overload fills
        // an empty slot instead.
        equippedSkillIdList.Add(equippedSkillId);
        SaveForEquippingSkill();
    }

    public void RemoveEquippedSkill(int slot)
    {
        // Zeroes the slot, so the list length and slot positions stay fixed.
        equippedSkillIdList[slot] = 0;
        SaveForUnequippingSkill();
    }
    public void RemoveEquippedSkill(uint equippedSkillId)
    {
        // Removes the first matching id and shifts later entries down a slot, so [3, 5, 7] without
        // 5 becomes [3, 7].
        equippedSkillIdList.Remove(equippedSkillId);
        SaveForUnequippingSkill();
    }

    public void ClearEquippedSkillList()
    {
        // Empties the list entirely rather than zeroing the slots, and saves the empty result.
        equippedSkillIdList.Clear();
        SaveForUnequippingSkill();
    }

    public List<uint> GetEquippedSkillIdList()
    {
        return equippedSkillIdList;
    }

    /*
     * If any skill is equipped
     */
    public bool HasEquippedSkill()
    {
        // Zero entries are empty slots and don't count.
        foreach (uint equippedSkill in equippedSkillIdList)
        {
            if (equippedSkill != 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasEquippedSkillUnMatchedWithWeapon()
    {
        // True when a filled slot holds a skill whose weapon requirement the current equipment
        // doesn't meet; empty slots are ignored.
        foreach (uint equippedSkill in equippedSkillIdList)
        {
            if (equippedSkill != 0 && ! IsSkillMatchedWithWeapon(equippedSkill))
            {
                return true;
            }
        }
        return false;

    }

    public bool IsSkillMatchedWithWeapon(uint selectedSkillId)
    {
        // The required weapon index is discarded here; only the match result is returned.
        int requiredWeaponIndex;
        return IsSkillMatchedWithWeapon(selectedSkillId, out requiredWeaponIndex);
    }

    /// <summary>
    /// Skills usable with any weapon pass at once with index -1. Sword, bow and staff skills set
    /// index 1, 2 or 3 and pass only if an item of that type is equipped. Any other weapon type
    /// keeps None and fails. The index is set before the equipment check, so it is returned on
    /// failure too.
    /// </summary>
    public bool IsSkillMatchedWithWeapon(uint selectedSkillId, out int requiredWeaponIndex)
    {
        requiredWeaponIndex = -1;
        Skill.SkillInfo skillInfo = SkillManager.Instance.GetSkillInfo(selectedSkillId);
        if (skillInfo.GetSkillWeaponType() == SkillData.SkillWeaponTypes.ALL)
        {
            return true;
        }

        ItemData.ItemType neededItemType = ItemData.ItemType.None;

        if (skillInfo.GetSkillWeaponType() == SkillData.SkillWeaponTypes.SWORD)
        {
            neededItemType = ItemData.ItemType.sword;
            requiredWeaponIndex = 1;
        }
        else if (skillInfo.GetSkillWeaponType() == SkillData.SkillWeaponTypes.BOW)
        {
            neededItemType = ItemData.ItemType.Bow;
            requiredWeaponIndex = 2;
        }
        else if (skillInfo.GetSkillWeaponType() == SkillData.SkillWeaponTypes.STAFF)
        {
            neededItemType = ItemData.ItemType.staff;
            requiredWeaponIndex = 3;
        }

        // The None guard keeps unmatched weapon types away from HasEquipmentMatchedWithItemType's
        // bare-hand rule, which would return true for None.
        if (neededItemType != ItemData.ItemType.None && HasEquipmentMatchedWithItemType(neededItemType))
        {
            return true;
        }

        return false;
    }
    #endregion

    #region Inventory
    //Inventory
    public void SaveGainedSkillIds()
    {
        // Ids are written comma-separated in list order, so [1, 4, 9] becomes "1,4,9".
        string gainedSkillIdString = string.Empty;
        int i = 0;
        foreach (uint gainedSkillId in gainedSkillIdList)
        {
            if (i > 0)
            {
                gainedSkillIdString += ",";
            }
            gainedSkillIdString += gainedSkillId.ToString();
            i++;
        }
        PlayerPrefs.SetString(GAINED_SKILL_ID_LIST, gainedSkillIdString);
    }

    public List<uint> LoadGainedSkillIds()
    {
        // Returns a new list, empty when the key is missing or blank, in saved order.
        List<uint> newGainedSkillIdList = new List<uint>();
        if (PlayerPrefs.HasKey(GAINED_SKILL_ID_LIST))
        {
            string gainedSkillIdString = PlayerPrefs.GetString(GAINED_SKILL_ID_LIST);
            if (!string.IsNullOrEmpty(gainedSkillIdString))
            {
                string[] gainedSkillIds = gainedSkillIdString.Split(',');
                foreach (string gainedSkillId in gainedSkillIds)
                {
                    newGainedSkillIdList.Add(uint.Parse(gainedSkillId));
                }
            }
        }
        return newGainedSkillIdList;
    }

    public void AddGainedSkillId(uint skillId)
    {
        // Keeps each skill id at most once.
        if (!IsInsideGainedSkillIdList(skillId))
        {
            gainedSkillIdList.Add(skillId);
        }
    }

    public void RemoveGainedSkillId(uint skillId)
    {
        gainedSkillIdList.Remove(skillId);
    }

    public bool IsInsideGainedSkillIdList(uint skillId)
    {
        return gainedSkillIdList.Contains(skillId);
    }

    public bool HasGainedSkillId()
    {
        return gainedSkillIdList.Count > 0;
    }

    /// <summary>
    /// Items are joined with '|'. An equipment item is three comma-separated groups:
    /// uniqueId_itemId_rarity, then its nine stats joined by '_', then
    /// maxDurability_currentDurability. The stats run hitpoint, action point, attack damage, attack
    /// range, defense, hit, dodge, critical, block. Any other item contributes an empty segment.
    /// Using '|' between items leaves ',' and '_' free inside one item.
    /// </summary>
    public void SaveOwnedItemDatas()
    {
        string itemString = string.Empty;
        int i = 0;
        foreach (Item item in itemList)
        {
            if (i > 0)
            {
                itemString += "|";
            }

            string itemData = string.Empty;

            if (item is EquitableItem)
            {
                EquitableItem equitableItem = item as EquitableItem;
                CharacterStats itemStats = equitableItem.GetEquitableItemStats();

                // Rarity is stored as its enum's integer value and handed back to InitNewItem as
                // that number.
                itemData = equitableItem.GetNewItemId() + "_" + item.GetInfo().GetItemId() + "_" + 
                    (int)item.GetInfo().GetItemRarity();
                itemData += "," +
                    itemStats.GetHitpoint() + "_" + itemStats.GetActionPoint() + "_" +
                    itemStats.GetAttackDamage() + "_" + itemStats.GetAttackRange() + "_" +
                    itemStats.GetDefense() + "_" + itemStats.GetHit() + "_" +
                    itemStats.GetDodge() + "_" + itemStats.GetCritical() + "_" + itemStats.GetBlock();
                // Both durabilities are written, but the loader reads only the current one.
                itemData += "," + equitableItem.GetDurability() + "_" + equitableItem.CurrentDurability;
            }
            itemString += itemData;
            i++;
        }
        PlayerPrefs.SetString(OWNED_ITEM_DATA_LIST, itemString);

    }

    /// <summary>
    /// Splits items on '|' and groups on ','. A segment with more than one group is rebuilt as
    /// equipment through InitNewItem from its unique id, template id and rarity, and then its saved
    /// stats and current durability are applied. A single-group segment becomes a scroll through
    /// ItemDatabase from its unique and template id. Items keep their saved order.
    /// </summary>
    public List<Item> LoadOwnedItemDatas()
    {
        List<Item> newItemList = new List<Item>();
        if (PlayerPrefs.HasKey(OWNED_ITEM_DATA_LIST))
        {
            string itemsString = PlayerPrefs.GetString(OWNED_ITEM_DATA_LIST);
            if (!string.IsNullOrEmpty(itemsString))
            {
                string[] items = itemsString.Split('|');

                foreach (string item in items)
                {
                    string[] data = item.Split(',');

                    string[] str = data[0].Split('_');
                    // This local shadows the static counter, and the counter isn't touched on
                    // load, so loaded ids don't advance it.
                    uint uniqueItemId = uint.Parse(str[0]);
                    int itemId = int.Parse(str[1]);
                    int rarity = int.Parse(str[2]);

                    if (data.Length > 1)
                    {
                        string[] itemInfoString = data[1].Split('_');

                        // Retrieving Equipment's durability

                        string[] durabilityString = data[2].Split('_');
                        
                        EquitableItem equitableItem = ItemManager.Instance.InitNewItem(uniqueItemId, itemId, rarity);


                        // The saved stats are written through the stats object of the newly
                        // created item, field by field in the order they were saved.
                        CharacterStats tempStats = equitableItem.GetEquitableItemStats();
                        tempStats.SetHitpoint( int.Parse(itemInfoString[0]) );
                        tempStats.SetActionPoint( int.Parse(itemInfoString[1]) );
                        tempStats.SetAttackDamage( int.Parse(itemInfoString[2]) );
                        tempStats.SetAttackRange( int.Parse(itemInfoString[3]) );
                        tempStats.SetDefense( int.Parse(itemInfoString[4]) );
                        tempStats.SetHit( int.Parse(itemInfoString[5]) );
                        tempStats.SetDodge( int.Parse(itemInfoString[6]) );
                        tempStats.SetCritical( int.Parse(itemInfoString[7]) );
                        tempStats.SetBlock( int.Parse(itemInfoString[8]) );
                        
                     
                        // Only index 1, the current durability, is read; the maximum comes from
                        // the new item.
                        equitableItem.CurrentDurability = int.Parse(durabilityString[1]);
                        
                        newItemList.Add(equitableItem);
                    }
                    else
                    {
                        newItemList.Add(ItemDatabase.Instance.GetNewScroll(uniqueItemId, itemId));
                    }
                }
            }
        }
        return newItemList;
    }

    /// <summary>
    /// Writes one character's slot ids comma-separated under "&lt;characterId&gt;_EquippedItemIDs",
    /// for example "5,6,0,0". The other character's entry is left alone.
    /// </summary>
    public void SaveEquippedItemIds(uint characterId)
    {
        string equippedItemIdsString = string.Empty;
        int i = 0;
        List<uint> equipedItemIdList = playerEquipmentIdList[characterId];
        foreach (uint itemId in equipedItemIdList)
        {
            if (i > 0)
            {
                equippedItemIdsString += ",";
            }
            equippedItemIdsString += itemId.ToString();
            i++;
        }

        PlayerPrefs.SetString(characterId.ToString() + "_" + EQUIPPED_ITEM_ID_LIST, equippedItemIdsString);
    }

    /// <summary>
    /// Builds entries for exactly characters 1 and 2. A saved entry is parsed in slot order, and a
    /// missing one becomes four empty slots, so each character has a slot list after loading.
    /// </summary>
    public Dictionary<uint, List<uint>> LoadAllEquippedItemIdList()
    {
        Dictionary<uint, List<uint>> loadEquipmentIdList = new Dictionary<uint, List<uint>>();

        //Hard code to assume there are 2 character
        for(int i = 0; i < 2; i++)
        {
            uint characterId = 0;
            if (i == 0)
            {
                characterId = PlayerManager.MALE_CHARACTER_ID;
            }
            else if ( i == 1)
            {
                characterId = PlayerManager.FEMALE_CHARACTER_ID;
            }
            string key = characterId.ToString() + "_" + PlayerManager.EQUIPPED_ITEM_ID_LIST;
            List<uint> characterEquippedItemId = new List<uint>();
            if (PlayerPrefs.HasKey(key))
            {
                string equippedItemIdsString = PlayerPrefs.GetString(key);

                // No empty-string guard is used; an entry written by SaveEquippedItemIds always
                // holds every slot, including zeros.
                string[] equippedItemIds = equippedItemIdsString.Split(',');

                foreach (string itemId in equippedItemIds)
                {
                    characterEquippedItemId.Add(uint.Parse(itemId));
                }
            }
            else
            {
                for (int j = 0; j < 4; j++)
                {
                    characterEquippedItemId.Add(0);
                }
            }
            loadEquipmentIdList.Add(characterId, characterEquippedItemId);
        }
        
        return loadEquipmentIdList;
    }

    public void SaveGainedItemIds()
    {
        // Ids are written comma-separated in list order, read back by LoadGainedItemIds.
        string gainedItemString = string.Empty;
        int i = 0;
        foreach (uint itemId in gainedItemIdList)
        {
            if (i > 0)
            {
                gainedItemString += ",";
            }
            gainedItemString += itemId.ToString();
            i++;
        }
        PlayerPrefs.SetString(GAINED_ITEM_ID_LIST, gainedItemString);
    }

    public List<uint> LoadGainedItemIds()
    {
        // Returns a new list, empty when the key is missing or blank.
        List<uint> newGainedItemId = new List<uint>();
        if (PlayerPrefs.HasKey(GAINED_ITEM_ID_LIST))
        {
            string gainedItemIdString = PlayerPrefs.GetString(GAINED_ITEM_ID_LIST);
            if (!string.IsNullOrEmpty(gainedItemIdString))
            {
                string[] itemIds = gainedItemIdString.Split(',');
                foreach (string itemId in itemIds)
                {
                    newGainedItemId.Add( uint.Parse(itemId));
                }
            }
        }
        return newGainedItemId;
    }
    #endregion
    #region BrokenArtifact
    /// <summary>
    /// True only when the player owns as many artifacts as ArtifactManager reports in total and
    /// each has at least its required number of restore parts. 12 of 12 owned, but one with 2 of 3
    /// parts, gives false.
    /// </summary>
    private bool CheckArtifactCollectableComplete()
    {

        if (ArtifactManager.Instance.GetTotalArtifacts() == this.brokenArtifactList.Count)
        {
            for (int i = 0; i < this.brokenArtifactList.Count; i++) {
                int aId = this.brokenArtifactList[i].GetInfo().GetItemId();
                if (this.brokenArtifactList[i].GetCurrentRestoreParts() < ArtifactManager.Instance.GetArtifactPartsRequirement(aId))
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    ///  If the artifact exists?
    /// </summary>
    /// <param name="artifactId"></param>
    /// <returns></returns>
    public bool HaveBrokenArtifact(int artifactId) {
        // Matches by artifact id only, regardless of group or restore state.
        for (int i = 0; i < brokenArtifactList.Count; i++){
            if (brokenArtifactList[i].GetInfo().GetItemId() == artifactId) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Randomly acquire a broken artifact
    /// </summary>
    /// <returns>the acquired artifact </returns>
    public ArtifactGroup.Artifact AddBrokenArtifactList() {
        ArtifactGroup group;
        int artifactId;
        // ArtifactManager picks a random artifact; the group comes back too but only the id is
        // used.
        ArtifactManager.Instance.InitBrokenArtifactId(out group, out artifactId);
        return AddBrokenArtifactList(artifactId);
    }
    /// <summary>
    /// Acquire a broken artifact by its id
    /// </summary>
    /// <param name="artifactId">The id of the artifact that is going to be acquired</param>
    /// <returns>the acquired artifact or null if the artifact is already in collection </returns>
    public ArtifactGroup.Artifact AddBrokenArtifactList(int artifactId)
    {
        // The artifact is built before the duplicate check. A new one starts with its data's
        // restore time, one restore part and not restored, matching the positions at which the
        // loader passes saved time, parts and flag.
        ArtifactData.ArtifactInfo tempInfo = ArtifactManager.Instance.GetArtifactData(artifactId);
        ArtifactGroup.Artifact artifact = new ArtifactGroup.Artifact(tempInfo.artifactId, 
            tempInfo.groupId, tempInfo.artifactName, tempInfo.artifactPathName, 
            tempInfo.artifactRestoreTime, 1, false);
        for (int i = 0; i < brokenArtifactList.Count; i++)
        {
            // It counts as a duplicate when both group and id match. Then null is returned and
            // nothing changes, so callers must handle null.
            if (brokenArtifactList[i].GetGroupId() == artifact.GetGroupId() && brokenArtifactList[i].GetInfo().GetItemId() == artifactId) {
                return null;
            }
        }
        brokenArtifactList.Add(artifact);
        // Also records the id in the gained list, which must already have been loaded by
        // RestorePlayerProgress.
        AddGainedBrokenArtifactId(artifact.GetInfo().GetItemId());
        return artifact;
    }

    public void RestoreSelectedArtifact(int id)
    {
        // Marks every owned artifact with that id as restored. Nothing is saved and group
        // completion isn't rechecked here.
        for (int i = 0; i < brokenArtifactList.Count; i++)
        {
            if (brokenArtifactList[i].GetInfo().GetItemId() == id)
            {
                brokenArtifactList[i].SetArtifactRestored(true);
            }            
        }       
    }

    public bool CheckSelectedArtifactRestored(int id)
    {
        // Reports the first match; returns false both for an unrestored and for an unowned
        // artifact.
        for (int i = 0; i < brokenArtifactList.Count; i++)
        {
            if (brokenArtifactList[i].GetInfo().GetItemId() == id)
            {
                return brokenArtifactList[i].GetIsArtifactRestored();
            }
        }
        return false;
    }

    public bool CheckArtifactCollectionComplete(int id)
    {
        for (int i = 0; i < brokenArtifactList.Count; i++)
        {
            if (brokenArtifactList[i].GetInfo().GetItemId() == id)
            {
                // True when an owned artifact with this id has at least the required restore
                // parts, for example 3 parts against a requirement of 3.
                if (brokenArtifactList[i].GetCurrentRestoreParts() >= ArtifactManager.Instance.GetArtifactPartsRequirement(id))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Check if a group of artifacts is collected completely
    /// </summary>
    public void CheckGroupCollectionCompelte()
    {
        // For each group, counts owned artifacts of that group that are restored. When the count
        // reaches the size of the group's artifact list, the group id is added once. A group of 4
        // with 4 restored is added; with 3 it isn't. Ids are never removed.
        List<ArtifactGroup> groupList = ArtifactManager.Instance.GetArtifactGroupList();
        for (int i = 0; i < groupList.Count; i++) {
            int artifactCount = 0;
            for (int j = 0; j < brokenArtifactList.Count; j++) {
                int groupId = brokenArtifactList[j].GetGroupId();
                //id must be same and has been restored already
                if (groupList[i].GetGroupId() == groupId && brokenArtifactList[j].GetIsArtifactRestored())
                {
                    artifactCount++;
                }
            }
            if ( (artifactCount >= groupList[i].GetArtifactList().Count) && (!restoreCompleteGroupId.Contains(groupList[i].GetGroupId()))) 
            {
                restoreCompleteGroupId.Add(groupList[i].GetGroupId());
            }
        }
    }
    /// <summary>
    /// Save player owned broken artifacts info to playerpref
    /// </summary>
    public void SaveBrokenArtifactDatas()
    {
        // Each artifact is written as group_id_restoreTime_restoreParts_restored, comma-separated.
        // The flag is bool.ToString's "True" or "False", which bool.Parse reads back.
        string brokenArtifactString = string.Empty;
        int i = 0;
        foreach (ArtifactGroup.Artifact artifact in brokenArtifactList)
        {
            if (i > 0){
                brokenArtifactString += ",";
            }
            brokenArtifactString += (artifact.GetGroupId().ToString() + "_" + artifact.GetInfo().GetItemId().ToString() + "_" + 
                                        artifact.GetCurrentRestoreTime().ToString() + "_" + artifact.GetCurrentRestoreParts().ToString() + "_" + 
                                        artifact.GetIsArtifactRestored().ToString());
            i++;
        }
        PlayerPrefs.SetString(BROKEN_ARTIFACT_DATA_LIST, brokenArtifactString);
    }

    /// <summary>
    /// load player owned broken artifacts info from playerpref
    /// </summary>
    public void LoadTreasureRoomDatas()
    {
        // Replaces the list only when the key exists, and an empty saved string yields an empty
        // list. Name and path come from ArtifactManager's data for the id, not from the save.
        if (PlayerPrefs.HasKey(BROKEN_ARTIFACT_DATA_LIST))
        {
            brokenArtifactList = new List<ArtifactGroup.Artifact>();
            string brokenArtifactString = PlayerPrefs.GetString(BROKEN_ARTIFACT_DATA_LIST);
            if (!string.IsNullOrEmpty(brokenArtifactString))
            {
                string[] brokenArtifacts = brokenArtifactString.Split(',');
                foreach (string brokenArtifact in brokenArtifacts)
                {
                    string[] str = brokenArtifact.Split('_');
                    int gid = int.Parse(str[0]);
                    int aid = int.Parse(str[1]);
                    ArtifactData.ArtifactInfo info = ArtifactManager.Instance.GetArtifactData(aid);
                    brokenArtifactList.Add(new ArtifactGroup.Artifact(aid, gid,
                             info.artifactName, info.artifactPathName,
                         int.Parse(str[2]), int.Parse(str[3]), bool.Parse(str[4])));
                }
            }
        }
    }
    
    public CharacterStats GetArtifactCompleteStats()
    {
        // Starts from empty stats and lets each completed group add its bonus through ModifyStats
        // by reference; with no completed groups the stats stay empty.
        CharacterStats stats = new CharacterStats();
        foreach (int i in restoreCompleteGroupId)
        {
            ArtifactGroup group = ArtifactManager.Instance.GetArtifactGroupDataBaseGroupId(i);
            group.ModifyStats(ref stats);
        }
        return stats;
    }

    public void SaveGainedBrokenArtifactIds()
    {
        // Requires the list loaded by RestorePlayerProgress; ids are written comma-separated.
        string gainedArtifactIdString = string.Empty;
        int i = 0;
        foreach (int gainedArtifactId in gainedBrokenArtifactIdList)
        {
            if (i > 0)
            {
                gainedArtifactIdString += ",";
            }
            gainedArtifactIdString += gainedArtifactId.ToString();
            i++;
        }
        PlayerPrefs.SetString(GAINED_BROKEN_ARTIFACT_ID_LIST, gainedArtifactIdString);
    }

    public List<int> LoadGainedBrokenArtifactIds()
    {
        // Returns a new list, empty when the key is missing or blank.
        List<int> newGainedArtifactIdList = new List<int>();
        if (PlayerPrefs.HasKey(GAINED_BROKEN_ARTIFACT_ID_LIST))
        {
            string gainedArtifactIdString = PlayerPrefs.GetString(GAINED_BROKEN_ARTIFACT_ID_LIST);
            if (!string.IsNullOrEmpty(gainedArtifactIdString))
            {
                string[] gainedArtifactIds = gainedArtifactIdString.Split(',');
                foreach (string gainedArtifactId in gainedArtifactIds)
                {
                    newGainedArtifactIdList.Add(int.Parse(gainedArtifactId));
                }
            }
        }
        return newGainedArtifactIdList;
    }

    public void AddGainedBrokenArtifactId(int brokenArtifactId)
    {
        // Requires the list loaded by RestorePlayerProgress; ids already present are ignored.
        if (!IsInsideGainedBrokenArtifactIdList(brokenArtifactId))
        {
            gainedBrokenArtifactIdList.Add(brokenArtifactId);
        }  
    }

    public void RemoveGainedBrokenArtifactId(int brokenArtifactId)
    {
        gainedBrokenArtifactIdList.Remove(brokenArtifactId);
    }

    public bool IsInsideGainedBrokenArtifactIdList(int brokenArtifactId)
    {
        return gainedBrokenArtifactIdList.Contains(brokenArtifactId);
    }

    public bool HasGainedBrokenArtifactId()
    {
        return gainedBrokenArtifactIdList.Count > 0;
    }
    #endregion
    #region Quest
    /// <summary>
    /// Writes QuestManager's available slots in order, each as
    /// id_npc_mode_requiredAmount_experience_gold. Null slots write nothing between the commas, so
    /// positions survive: slots [A, null, B] give "A,,B".
    /// </summary>
    public void SaveAvailableQuestDatas()
    {
        string availableQuestDataString = string.Empty;
        QuestManager.QuestData[] availableQuestList = QuestManager.Instance.GetAvailableQuestList();

        int i = 0;
        foreach (QuestManager.QuestData data in availableQuestList)
        {
            if (i > 0)
            {
                availableQuestDataString += ",";
            }

            if (data != null)
            {
                // The quest mode is stored as its integer value and cast back to QuestType on
                // load.
                availableQuestDataString += (data.GetQuestID() + "_" + data.GetNpcID() + "_" + (int)data.GetQuestMode() + "_" +
                                            data.GetRequiredAmount() + "_" + data.GetExperienceEarned() + "_" + data.GetGoldEarned());
            }

            i++;
        }

        PlayerPrefs.SetString(AVAILABLE_QUEST_DATA_LIST, availableQuestDataString);
    }

    public void SaveAcceptedQuestDatas()
    {
        string acceptedQuestDataString = string.Empty;
        List<QuestManager.QuestData> acceptedQuestList = PlayerManager.Instance.QuestList;

        int i = 0;
        foreach (QuestManager.QuestData data in acceptedQuestList)
        {
            if (i > 0)
            {
                acceptedQuestDataString += ",";
            }

            // Accepted quests keep only id_currentAmount_completed, with 1 or 0 for completed;
            // everything else is restored from the matching available quest on load.
            acceptedQuestDataString += (data.GetQuestID() + "_" + data.GetCurrentAmount() + "_" + (data.GetIsCompleted() ? "1" : "0"));
            i++;
        }

        PlayerPrefs.SetString(ACCEPTED_QUEST_DATA_LIST, acceptedQuestDataString);
    }

    public void LoadQuestDatas(out List<QuestManager.QuestData> availableQuestList, out List<QuestManager.QuestData> acceptedQuestList)
    { 
        // Available quests are rebuilt from the six stored fields with progress 0 and not
        // completed. Empty pieces become null slots, so a stored empty string gives one null slot.
        availableQuestList = new List<QuestManager.QuestData>();
        if (PlayerPrefs.HasKey(AVAILABLE_QUEST_DATA_LIST))
        {
            string availableQuestListString = PlayerPrefs.GetString(AVAILABLE_QUEST_DATA_LIST);
            string[] ques = availableQuestListString.Split(',');

            foreach (string que in ques)
            {
                if (string.IsNullOrEmpty(que))
                {
                    // Keeps slot positions exactly as saved.
                    availableQuestList.Add(null);
                }
                else
                {
                    string[] datas = que.Split('_');
                    availableQuestList.Add(new QuestManager.QuestData(uint.Parse(datas[0]), int.Parse(datas[1]), (QuestManager.QuestType)int.Parse(datas[2]),
                                                                int.Parse(datas[3]), int.Parse(datas[4]), int.Parse(datas[5]), 0, false));

                }
            }
        }
        acceptedQuestList = new List<QuestManager.QuestData>();
        // Each accepted quest is rebuilt by copying its matching available quest and adding the
        // saved progress, so an accepted quest whose id is no longer among the available ones is
        // dropped.
        if (PlayerPrefs.HasKey(ACCEPTED_QUEST_DATA_LIST))
        {
            string acceptedQuestListString = PlayerPrefs.GetString(ACCEPTED_QUEST_DATA_LIST);

            if (!string.IsNullOrEmpty(acceptedQuestListString))
            {
                string[] ques = acceptedQuestListString.Split(',');

                foreach (string que in ques)
                {
                    string[] datas = que.Split('_');
                    uint questId = uint.Parse(datas[0]);

                    QuestManager.QuestData template = null;
                    foreach (QuestManager.QuestData availableQuest in availableQuestList)
                    {
                        if (availableQuest != null && availableQuest.GetQuestID() == questId)
                        {
                            template = availableQuest;
                            break;
                        }
                    }

                    if (template != null)
                    {
                        QuestManager.QuestData data = new QuestManager.QuestData(template.GetQuestID(), template.GetNpcID(), template.GetQuestMode(), template.GetRequiredAmount(), template.GetExperienceEarned(),
                                                                       template.GetGoldEarned(), int.Parse(datas[1]), datas[2] == "1" ? true : false);

                        acceptedQuestList.Add(data);
                    }
                }
            }
        }
    }

    public void AddQuest(QuestManager.QuestData questTaken)
    {
        // Appends without a duplicate check and saves the accepted list at once, so
        // RestorePlayerProgress rewrites the saved list once per restored quest.
        questList.Add(questTaken);
        SaveForAcceptingQuest();
    }

    public void RemoveQuest(QuestManager.QuestData selectedQuest)
    {
        // Matches by quest id, not by reference, and removes the first match; it saves even when
        // nothing matched.
        QuestManager.QuestData removeQuestData = null;
        foreach (QuestManager.QuestData questData in questList)
        {
            if (questData.GetQuestID() == selectedQuest.GetQuestID())
            {
                removeQuestData = questData;
                break;
            }
        }

        if (removeQuestData != null)
        {
            questList.Remove(removeQuestData);
        }

        SaveForAbortingQuest();
    }

    public void ClearQuestList()
    {
        // Replaces the list with a new one, so references taken earlier from QuestList keep the
        // old contents. Nothing is saved.
        questList = new List<QuestManager.QuestData>();
    }

    public bool IsQuestTaken(uint questId)
    {
        // Checks only accepted quests, by id.
        foreach (QuestManager.QuestData quest in questList)
        {
            if (quest.GetQuestID() == questId)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsQuestTakenFromNPC(int npc_id)
    {
        // True if any accepted quest came from that NPC.
        foreach (QuestManager.QuestData quest in questList)
        {
            if (quest.GetNpcID() == npc_id)
            {
                return true;
            }
        }

        return false;
    }

    public QuestManager.QuestData GetQuestData(uint questId)
    {
        // Returns the accepted quest with that id, or null.
        foreach (QuestManager.QuestData quest in questList)
        {
            if (quest.GetQuestID() == questId)
            {
                return quest;
            }
        }

        return null;
    }

    public bool HasCompletedQuest()
    {
        // True as soon as one accepted quest is marked completed.
        foreach (QuestManager.QuestData quest in questList)
        {
            if (quest.GetIsCompleted())
            {
                return true;
            }
        }

        return false;
    }

    public static uint GetNextItemId()
    {
        // Increments first and returns the new value, then persists it with PlayerPrefs.Save each
        // time so the same id isn't issued again after a restart. A stored 7 gives 8 and stores 8.
        uniqueItemId++;

        PlayerPrefs.SetInt(UNIQUE_ITEM_ID, (int)uniqueItemId);
        PlayerPrefs.Save();

        return uniqueItemId;
    }

    public static uint GetNextQuestId()
    {
        // Same scheme as GetNextItemId, with its own counter and key.
        uniqueQuestId++;

        PlayerPrefs.SetInt(UNIQUE_QUEST_ID, (int)uniqueQuestId);
        PlayerPrefs.Save();

        return uniqueQuestId;
    }
    #endregion

    #region Level Progress
        /// <summary>
        /// Save Dungeon stages information
        /// </summary>
    public void SaveLevelProgress()
    {
        // Writes the last completed position as zone_page_stage, for example "2_1_4", and every
        // completed stage the same way, comma-separated. PlayerPrefs is then flushed.
        string currentPositionString = string.Empty;
        string completedStagesString = string.Empty;

        currentPositionString = lastCompletedZoneId + "_" +
                                lastCompletedDungeonPageId + "_" +
                                lastCompletedStageIndex;
        int i = 0;
        foreach (DungeonStageData completedStageData in completedStageDataList)
        {
            if (i > 0)
            {
                completedStagesString += ",";
            }
            completedStagesString += completedStageData.GetZoneId() + "_" +
                                    completedStageData.GetDungeonPageId() + "_" +
                                    completedStageData.GetStageIndex();
            i++;
        }
        PlayerPrefs.SetString(DUNGEON_CURRENT_POSITION, currentPositionString);
        PlayerPrefs.SetString(COMPLETE_LEVEL_DATA_LIST, completedStagesString);
        PlayerPrefs.Save();
    }

    /*
     * Load dungeon stages information
     * The stage which are not completed will have to be reset
     */
    public void LoadLevelProgress()
    {
        // A missing or blank position keeps the -1 defaults. The completed list is always
        // replaced, and it is empty when nothing was saved.
        if (PlayerPrefs.HasKey(DUNGEON_CURRENT_POSITION))
        {
            string currentPositionString = PlayerPrefs.GetString(DUNGEON_CURRENT_POSITION);
            if (!string.IsNullOrEmpty(currentPositionString))
            {
                string[] currentPosition = currentPositionString.Split('_');

                lastCompletedZoneId = int.Parse(currentPosition[0]);
                lastCompletedDungeonPageId = int.Parse(currentPosition[1]);
                lastCompletedStageIndex = int.Parse(currentPosition[2]);
            }
        }

        completedStageDataList = new List<DungeonStageData>();
        if (PlayerPrefs.HasKey(COMPLETE_LEVEL_DATA_LIST))
        {
            string completeStagesString = PlayerPrefs.GetString(COMPLETE_LEVEL_DATA_LIST);

            if (!string.IsNullOrEmpty(completeStagesString))
            {
                string[] completedStages = completeStagesString.Split(',');
                foreach (string completedStage in completedStages)
                {
                    string[] data = completedStage.Split('_');

                    completedStageDataList.Add(new DungeonStageData(int.Parse(data[0]), int.Parse(data[1]), int.Parse(data[2])));
                }
            }
        }
    }
    #endregion

    #region Tavern Data
    public void SaveTavernData()
    {
        string tavernDataString = string.Empty;
        // Four DataManager counters joined by '_', in the order kills, story scenes, unlocked
        // story index, unlocked chat index; LoadTavernData reads them back by position.
        tavernDataString += (Galretix.Framework.Util.Singleton<DataManager>.Instance.GetNumberOfKill().ToString() + "_" +
            Galretix.Framework.Util.Singleton<DataManager>.Instance.GetNumberOfStoryScene() + "_" +
            Galretix.Framework.Util.Singleton<DataManager>.Instance.GetUnlockStoryIndex() + "_" +
                                Galretix.Framework.Util.Singleton<DataManager>.Instance.GetUnlockChatIndex());

        PlayerPrefs.SetString(TAVERN_DATA, tavernDataString);
        PlayerPrefs.Save();
    }

    public void LoadTavernData()
    {
        // Without a saved entry, DataManager's counters are left as they are.
        if (PlayerPrefs.HasKey(TAVERN_DATA))
        {
            string tavernDataString = PlayerPrefs.GetString(TAVERN_DATA);
            if (!string.IsNullOrEmpty(tavernDataString))
            {
                string[] data = tavernDataString.Split('_');
                Galretix.Framework.Util.Singleton<DataManager>.Instance.SetNumberOfKill(int.Parse(data[0]));
                Galretix.Framework.Util.Singleton<DataManager>.Instance.SetNumberOfStoryScene(int.Parse(data[1]));
                Galretix.Framework.Util.Singleton<DataManager>.Instance.SetUnlockStoryIndex(int.Parse(data[2]));
                Galretix.Framework.Util.Singleton<DataManager>.Instance.SetUnlockChatIndex(int.Parse(data[3]));
            }
        }
    }

    public void SetCurrentStageAsLastCompletedStage()
    {
        // Copies the selected zone, page and stage from DataManager as the last completed stage.
        lastCompletedZoneId = DataManager.Instance.GetSelectedZoneId();
        lastCompletedDungeonPageId = DataManager.Instance.GetSelectedDungeonPageId();
        lastCompletedStageIndex = DataManager.Instance.GetSelectedStageIndex();

        DungeonStageData completeStageData = new DungeonStageData(lastCompletedZoneId, lastCompletedDungeonPageId, lastCompletedStageIndex);
        // Only a first completion adds the stage, opens its branch stages and page links and
        // notifies achievements; progress is saved either way.
        if (!IsCompletedStageAdded(completeStageData))
        {
            AddCompletedStage(completeStageData);

            UpdateAvailableStages(completeStageData);
            UpdateAvailableStagesInPages();
            AchievementManager.Instance.OnCompletedDungeonUpdated();
        }
        SaveLevelProgress();
    }

    public void UpdateAvailableStages()
    {
        // Rebuilds from scratch. The first stage, page 1 index 0, of zones 1, 2 and 3 is always
        // open. Each completed stage then opens its branches, and finally page links open stages
        // in neighbouring pages.
        availableStageDataList = new List<DungeonStageData>();

        //Add the first page of all three zones
        availableStageDataList.Add(new DungeonStageData(1, 1, 0));
        availableStageDataList.Add(new DungeonStageData(2, 1, 0));
        availableStageDataList.Add(new DungeonStageData(3, 1, 0));

        foreach (DungeonStageData completedStageData in completedStageDataList)
        {
            UpdateAvailableStages(completedStageData);
        }
        UpdateAvailableStagesInPages();
    }

    public void UpdateAvailableStages(DungeonStageData completedStageData)
    {
        // Opens each branch stage index listed for the completed stage, on the same zone and page.
        // Completing (1, 1, 0) with branches [1, 2] adds (1, 1, 1) and (1, 1, 2). Branches already
        // available are skipped.
        int zoneId = completedStageData.GetZoneId();
        int pageId = completedStageData.GetDungeonPageId();
        int stageIndex = completedStageData.GetStageIndex();

        GameDataManager.StageInfo completedStageInfo = GameDataManager.Instance.GetSelectedStageInfo(zoneId, pageId, stageIndex);

        List<int> branchList = completedStageInfo.GetStageBranchList();
        foreach (int branchStageView in branchList)
        {
            DungeonStageData unlockedStageData = new DungeonStageData(zoneId, pageId, branchStageView);
            if (!IsAvailableStageAdded(unlockedStageData))
            {
                AddAvailableStage(unlockedStageData);
            }
        }
    }

    /// <summary>
    /// For every page of every zone, checks four directions. When the stage that opens a direction
    /// is completed, the linked page's listed stage is added. If page 1's up link needs stage 5 and
    /// names page 2 stage 0, completing (zone, 1, 5) adds (zone, 2, 0). Links stay within the zone,
    /// and AddAvailableStage ignores repeats.
    /// </summary>
    public void UpdateAvailableStagesInPages()
    {
        int zoneId = -1;
        int pageId = -1;
        DungeonStageData stageToCheck;
        Dictionary<int, GameDataManager.ZoneInfo> zoneInfoDictionary = GameDataManager.Instance.GetZoneInfoDictionary();
        foreach (GameDataManager.ZoneInfo zoneInfo in zoneInfoDictionary.Values)
        {
            zoneId = zoneInfo.GetZoneId();

            Dictionary<int, GameDataManager.DungeonPageInfo> dungeonPageInfoDictionary = zoneInfo.GetDungeonPageInfoDictionary();
            foreach (GameDataManager.DungeonPageInfo dungeonPageInfo in dungeonPageInfoDictionary.Values)
            {
                pageId = dungeonPageInfo.GetPageId();
                
                stageToCheck = new DungeonStageData(zoneId, pageId, dungeonPageInfo.GetStageIndexToCompleteForUp());
                if (IsCompletedStageAdded(stageToCheck))
                {
                    AddAvailableStage(new DungeonStageData(zoneId, 
                                                           dungeonPageInfo.GetUnlockedPageIdForUp(), 
                                                           dungeonPageInfo.GetUnlockedStageIndexForUp()));
                }

                stageToCheck = new DungeonStageData(zoneId, pageId, dungeonPageInfo.GetStageIndexToCompleteForDown());
                if (IsCompletedStageAdded(stageToCheck))
                {
                    AddAvailableStage(new DungeonStageData(zoneId,
                                                           dungeonPageInfo.GetUnlockedPageIdForDown(),
                                                           dungeonPageInfo.GetUnlockedStageIndexForDown()));
                }

                stageToCheck = new DungeonStageData(zoneId, pageId, dungeonPageInfo.GetStageIndexToCompleteForLeft());
                if (IsCompletedStageAdded(stageToCheck))
                {
                    AddAvailableStage(new DungeonStageData(zoneId,
                                                           dungeonPageInfo.GetUnlockedPageIdForLeft(),
                                                           dungeonPageInfo.GetUnlockedStageIndexForLeft()));
                }

                stageToCheck = new DungeonStageData(zoneId, pageId, dungeonPageInfo.GetStageIndexToCompleteForRight());
                if (IsCompletedStageAdded(stageToCheck))
                {
                    AddAvailableStage(new DungeonStageData(zoneId,
                                                           dungeonPageInfo.GetUnlockedPageIdForRight(),
                                                           dungeonPageInfo.GetUnlockedStageIndexForRight()));
                }
            }
        }
    }

    public bool IsAvailableStageAdded(DungeonStageData unlockedStageData)
    {
        // Compares by value through IsSameStage, since DataStageData objects are new instances
        // each time.
        foreach (DungeonStageData availableStageData in availableStageDataList)
        {
            if (availableStageData.IsSameStage(unlockedStageData))
            {
                return true;
            }
        }
        return false;
    }

    public void AddAvailableStage(DungeonStageData unlockedStageData)
    {
        // Keeps each stage at most once.
        if (!IsAvailableStageAdded(unlockedStageData))
        {
            availableStageDataList.Add(unlockedStageData);
        }
    }

    public bool IsAvailableDungeonPage(int zoneId, int dungeonPageId)
    {
        // A page counts as available if any one of its stages is.
        foreach (DungeonStageData availableStageData in availableStageDataList)
        {
            if (availableStageData.GetZoneId() == zoneId && availableStageData.GetDungeonPageId() == dungeonPageId)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsCompletedStageAdded(DungeonStageData completedStageData)
    {
        // Compares by value through IsSameStage.
        foreach (DungeonStageData existingCompletedStage in completedStageDataList)
        {
            if (existingCompletedStage.IsSameStage(completedStageData))
            {
                return true;
            }
        }
        return false;
    }

    public void AddCompletedStage(DungeonStageData completedStageData)
    {
        // Keeps each completed stage at most once.
        if (!IsCompletedStageAdded(completedStageData))
        {
            completedStageDataList.Add(completedStageData);
        }
    }

    /// <returns>zone id of last stage</returns>
    public int GetLastCompletedZoneId()
    {
        return lastCompletedZoneId;
    }

    /// <returns>dungeon page id of last stage</returns>
    public int GetLastCompletedDungeonPageId()
    {
        return lastCompletedDungeonPageId;
    }

    /// <returns>index of last stage</returns>
    public int GetLastCompletedStageIndex()
    {
        return lastCompletedStageIndex;
    }

    public List<DungeonStageData> GetAvailableStageDataList()
    {
        // Returns the live list.
        return availableStageDataList;
    }

    public List<DungeonStageData> GetCompletedStageDataList()
    {
        return completedStageDataList;
    }

    public void SaveUnlockedDungeonZoneStatusList()
    {
        // Statuses are written comma-separated in zone order, for example "2,1,0".
        string unlockedDungeonZoneStatusListString = string.Empty;
        int i = 0;
        foreach (int unlockedDungeonZoneStatus in unlockedDungeonZoneStatusList)
        {
            if (i > 0)
            {
                unlockedDungeonZoneStatusListString += ",";
            }
            unlockedDungeonZoneStatusListString += unlockedDungeonZoneStatus.ToString();
            i++;
        }

        PlayerPrefs.SetString(UNLOCKED_DUNGEON_ZONE_STATUS_LIST, unlockedDungeonZoneStatusListString);
    }

    public List<int> LoadUnlockedDungeonZoneStatusList()
    {
        // Returns a new list, empty when nothing was saved; RestorePlayerProgress then uses the
        // {1, 0, 0} default.
        List<int> newUnlockedDungeonZoneStatusList = new List<int>();
        if (PlayerPrefs.HasKey(UNLOCKED_DUNGEON_ZONE_STATUS_LIST))
        {
            string unlockedDungeonZoneStatusListString = PlayerPrefs.GetString(UNLOCKED_DUNGEON_ZONE_STATUS_LIST);
            if (!string.IsNullOrEmpty(unlockedDungeonZoneStatusListString))
            {
                string[] unlockedDungeonZoneStatuses = unlockedDungeonZoneStatusListString.Split(',');
                foreach (string unlockedDungeonZoneStatus in unlockedDungeonZoneStatuses)
                {
                    newUnlockedDungeonZoneStatusList.Add(int.Parse(unlockedDungeonZoneStatus));
                }
            }
        }

        return newUnlockedDungeonZoneStatusList;
    }

    public void SetUnlockedDungeonZoneStatus(int zoneIndex, int statusIndex)
    {
        // Overwrites one zone's status without saving; zoneIndex must be within the list.
        unlockedDungeonZoneStatusList[zoneIndex] = statusIndex;
    }

    public int GetUnlockedDungeonZoneStatus(int zoneIndex)
    {
        return unlockedDungeonZoneStatusList[zoneIndex];
    }

    public bool HasNewUnlockedDungeonZone()
    {
        // True if any zone has status 1.
        foreach (int unlockedDungeonZoneStatus in unlockedDungeonZoneStatusList)
        {
            if (unlockedDungeonZoneStatus == 1)
            {
                return true;
            }
        }
        return false;
    }

    public bool UnlockStoryScene(int amount, out int groupComplete)
    {
        groupComplete = 0;
        // amount 1, 2 or 11 always unlocks, with groupComplete left at 0. Other amounts unlock
        // only when DataManager's story index differs from the number of completed artifact groups
        // and at least one of groups 0 to 3 is complete. Then groupComplete is that number, so two
        // completed groups and story index 1 give true with 2.
        if (amount == 1 || amount == 2 || amount == 11)
        {
            return true;
        }
        else
        {
            if(DataManager.Instance.GetUnlockStoryIndex() != RestoreCompleteGroupIdList.Count)
            {
                if (RestoreCompleteGroupIdList.Contains(0) || RestoreCompleteGroupIdList.Contains(1) ||
                RestoreCompleteGroupIdList.Contains(2) || RestoreCompleteGroupIdList.Contains(3))
                {
                    groupComplete = RestoreCompleteGroupIdList.Count;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Update new unlocked zone's status
    /// </summary>
    /// <returns>the id of newningly unlocked zone, if nothing happens, return -1</returns>
    public int UpdateUnlockedDungeonZoneStatusList()
    {
        // Groups 2 and 3 both restored open the first three zones; otherwise groups 0 and 1 open
        // the first two. Each opened zone still at 0 becomes 1. The result is the highest index
        // changed, and the list is saved only when something changed. Groups {0, 1} with statuses
        // {2, 0, 0} make zone 1 status 1 and return 1.
        bool updateFlag = false;
        int unlockedId = -1;
        int unlockedZone = 0;
        if (PlayerManager.Instance.RestoreCompleteGroupIdList.Contains(2) && PlayerManager.Instance.RestoreCompleteGroupIdList.Contains(3))
        {
            unlockedZone = 3;
        }
        else if (PlayerManager.Instance.RestoreCompleteGroupIdList.Contains(0) && PlayerManager.Instance.RestoreCompleteGroupIdList.Contains(1))
        {
            unlockedZone = 2;
        }
        for (int i = 0; i < unlockedZone; i++)
        {
            if (unlockedDungeonZoneStatusList[i] == 0)
            {
                unlockedDungeonZoneStatusList[i] = 1;
                unlockedId = i;
                updateFlag = true;
            }
        }
        if (updateFlag)
        {
            SaveUnlockedDungeonZoneStatusList();
        }
        return unlockedId;
    }

    #endregion

    #region ForAchievement

    /// <summary>
    /// Save achievement data to the playerprefs
    /// </summary>
    public void SaveAchievementDatas()
    {
        // Each achievement is written as id_currentNumber_statusIndex, comma-separated, and
        // PlayerPrefs is flushed.
        string achievementDataString = string.Empty;
        int i = 0;
        foreach (Achievement achievement in achievementList)
        {
            if (i > 0)
            {
                achievementDataString += ",";
            }
            achievementDataString += (achievement.GetInfo().GetAchievementId() + "_" +
                                        achievement.GetCurrentNumber() + "_" +
                                        achievement.GetStatusIndex());
            i++;
        }
        PlayerPrefs.SetString(ACHIEVEMENT_LIST, achievementDataString);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Load achievement data from the playerprefs
    /// </summary>
    /// <returns></returns>
    public List<Achievement> LoadAchievementDatas()
    {
        // Each achievement object is created by reflection from the class name in its info, with
        // the info passed to the constructor. It then gets its saved progress and status. The
        // class name must resolve through Type.GetType.
        List<Achievement> newAchievementList = new List<Achievement>();
        if (PlayerPrefs.HasKey(ACHIEVEMENT_LIST))
        {
            string achievementString = PlayerPrefs.GetString(ACHIEVEMENT_LIST);
            if (!string.IsNullOrEmpty(achievementString))
            {
                string[] achievementData = achievementString.Split(',');
                foreach (string achievementInfo in achievementData)
                {
                    string[] str = achievementInfo.Split('_');
                    uint achievementId = uint.Parse(str[0]);
                    Achievement.AchievementInfo tempInfo = AchievementManager.Instance.GetAchievementInfo(achievementId);
                    Achievement tempAchievement = Activator.CreateInstance(Type.GetType(tempInfo.GetAchievementClass()), tempInfo) as Achievement;
                    tempAchievement.SetCurrentNumber(int.Parse(str[1]));
                    tempAchievement.SetStatusIndex(int.Parse(str[2]));
                    newAchievementList.Add(tempAchievement);
                }
            }
        }
        return newAchievementList;
    }

    public List<Achievement> GetAchievementList()
    {
        return achievementList;
    }

    public void SetSelectedAchievementTitleId(uint achievementTitleId)
    {
        // Saves and flushes immediately, unlike most setters here.
        this.selectedAchievementTitleId = achievementTitleId;

        PlayerPrefs.SetString(SELECTED_ACHIEVEMENT_TITLE_ID, selectedAchievementTitleId.ToString());
        PlayerPrefs.Save();
    }

    public uint GetSelectedAchievementTitleId()
    {
        return selectedAchievementTitleId;
    }

    public bool HasNewUnlockedAchievement()
    {
        foreach (Achievement achievement in achievementList)
        {
            // Status 1 marks an achievement as newly unlocked for this check.
            if (achievement.GetStatusIndex() == 1)
            {
                return true;
            }
        }
        return false;
    }

    public MarketData LoadMarketData()
    {
        // Returns null when market data was never saved.
        if (PlayerPrefs.HasKey(MARKET_ITEM_DATA))
        {
            return MarketDataSerializer.Deserialize(PlayerPrefs.GetString(MARKET_ITEM_DATA));
        }
        return null;
    }

    public void SaveMarketData(MarketData data)
    {
        // MarketDataSerializer defines the stored text format for both directions.
        PlayerPrefs.SetString(MARKET_ITEM_DATA, MarketDataSerializer.Serialize(data));
    }

    public bool HasNewItemInMarket()
    {
        // Re-reads and deserialises the saved data on every call.
        MarketData data = LoadMarketData();        
        if (data != null)
        {
            // True when last refresh time plus the reset interval is now or past, in UTC.
            // Refreshed 30 minutes ago with a one-hour interval gives false. With no saved data it
            // is true as well.
            if ((data.lastRefreshTime + DataManager.MARKET_RESET_INTERVAL - System.DateTime.UtcNow).TotalSeconds <= 0 )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region SaveLoadSetting

    /// <summary>
    ///  Save settings
    /// </summary>
    /// <param name="flag">BGM off or on?</param>
    public void SaveBGMSetting(bool flag)
    {
        // Stored as "True" or "False" text, which LoadSetting parses with bool.Parse.
        PlayerPrefs.SetString(PlayerManager.BGM_SETTING, flag.ToString());
    }

    public void SaveSFXSetting(bool flag)
    {
        PlayerPrefs.SetString(PlayerManager.SFX_SETTING, flag.ToString());
    }


    /// <param name="flag">whether vfx is enable</param>
    public void SaveVFXSetting(bool flag)
    {
        // Stored in the same text form and read back by GetVFXSetting.
        PlayerPrefs.SetString(PlayerManager.VFX_SETTING, flag.ToString());
    }

    /// <returns>if vfx is enable</returns>
    public bool GetVFXSetting()
    {
        bool flag;
        // TryParse makes malformed text fall back to true as well.
        if (PlayerPrefs.HasKey(VFX_SETTING) && bool.TryParse(PlayerPrefs.GetString(VFX_SETTING), out flag))
        {
            return flag;
        }
        return true;//if there is no value set in playerprefs we assume its on
    }

    /// <summary>
    /// Load settings
    /// </summary>
    public void LoadSetting()
    {
        //Load BGMstring from player's preferences
        //if there is no value in the preferences, we use true by default.
        if (PlayerPrefs.HasKey(BGM_SETTING))
        {
            // The saved flag is negated before it reaches the audio toggle; nothing changes when
            // no flag is saved.
            bool bgmString = bool.Parse(PlayerPrefs.GetString(BGM_SETTING));
            AudioManagementSystem.Instance.ToggleBGMVolume(!bgmString);
        }


        if (PlayerPrefs.HasKey(SFX_SETTING))
        {
            bool sfxString = bool.Parse(PlayerPrefs.GetString(SFX_SETTING));
            AudioManagementSystem.Instance.ToggleSFXVolume(!sfxString);
        }
    }

    #endregion

    #region Callback Function

    public void AddOnGoldUpdatedCallback(Action<int> callbackFunction)
    {
        // Delegates combine, so adding the same handler twice makes it run twice per change.
        onGoldUpdatedCallback += callbackFunction;
    }

    public void RemoveOnGoldUpdatedCallback(Action<int> callbackFunction)
    {
        // Removes one occurrence of the same delegate; removing an absent one leaves the list
        // unchanged.
        onGoldUpdatedCallback -= callbackFunction;
    }
    #endregion
    #region Event (For Data Auto-Saving)

    /*
        * Event Part:
        *
        * Stamina:
        * - Gaining Stamina -> Character
        * - Decreasing Stamina -> Character
        *
        * Gold:
        * - Gaining Gold (Killing Monster) -> Gold
        * - Spending Gold (Buying Inventory) -> Gold
        *
        * Inventory:
        * - Equipping Item -> PlayerEquipment
        * - Unequipping Item -> PlayerEquipment
        *      
        * Skill:
        * - Learning Skill -> PlayerSkill
        * - Equipping Skill -> PlayerSkill
        * - Unequipping Skill -> PlayerSkill
        * - Upgrade Skill -> PlayerSkill
        *      
        * Quest:
        * - Accepting Quest -> Quest
        * - Aborting Quest -> Quest
        * - Updating Quest -> Quest
        *      
        * Dungeon:
        * - Enter Dungeon -> DungeonProgress
        * - Completing Dungeon (No Quest Completion) -> DungeonProgress
        * - Completing Dungeon (With Quest Comletion) -> DungeonProgress, PlayerEquipment, PlayerSkill
        */

    public void SaveForGainingStamina()
    {
        // Writes only the current character, while OnStaminaRestorationComplete uses the
        // all-characters version.
        SaveCurrentCharacterInfo();
    }

    public void SaveForAllGainingStamina()
    {
        SaveAllCharacterInfos();
    }

    public void SaveForGainingExperience()
    {
        SaveCurrentCharacterInfo();
    }

    //If character's level is increased.
    public void SaveForCharacterUpgrade()
    {
        SaveCurrentCharacterInfo();
    }
    #endregion
    #region Event (For Data Manual-Save)
    /*
     * Store Part:
     *
     * Buy Item:
     *
     * Buy Skill Scroll:
     *
     * Sell Item:
     *
     * Shop:
     */
    public void SaveForPurchasingItem()
    {
        // Purchases change gold, stored in PlayerInfo, and the inventory. PlayerPrefs.Save isn't
        // called, so the data reaches disk when PlayerPrefs is next flushed.
        SavePlayerInfo();
        SaveOwnedItemDatas();
        SaveGainedItemIds();
    }

    public void SaveForPurchasingSkillScroll()
    {
        SavePlayerInfo();
        SaveSkillScrollDatas();
    }

    public void SaveForSellingItem()
    {
        // Selling changes gold and the inventory; the gained-item list isn't rewritten.
        SavePlayerInfo();
        SaveOwnedItemDatas();
    }
    #endregion
    #region Event
    public void SaveForRepairingItem()
    {
        // Repair changes durability, stored with the inventory, and gold in PlayerInfo.
        SavePlayerInfo();
        SaveOwnedItemDatas();
    }

    /*
     * Inventory Part:
     *
     * Equip Item
     *
     * Unequip Item
     *
     * Repair Item
     */
    public void SaveForEquippingItem(uint characterId)
    {
        // Equip and unequip both rewrite only that character's slot entry.
        SaveEquippedItemIds(characterId);
    }

    public void SaveForUnequippingItem(uint characterId)
    {
        SaveEquippedItemIds(characterId);
    }

    public void SaveForUpdatingStorageSize()
    {
        // The storage set count lives in PlayerInfo.
        SavePlayerInfo();
    }

    /*
     * Skill Part:
     *
     * Learning Skill
     *
     * Equip Skill
     *
     * Unequip Skill
     *
     * Upgrade Skill
     */
    public void SaveForLearningSkill()
    {
        // Learned levels, gained skill ids and PlayerInfo are written together.
        SaveLearnedSkillDatas();
        SaveGainedSkillIds();
        SavePlayerInfo();
    }

    public void SaveForEquippingSkill()
    {
        SaveEquippedSkillIds();
    }

    public void SaveForUnequippingSkill()
    {
        SaveEquippedSkillIds();
    }
    
    public void SaveForUpgradingSkill()
    {
        // Upgrading writes gold, the character entry that holds skill points, and learned levels.
        SavePlayerInfo();
        SaveCurrentCharacterInfo();
        SaveLearnedSkillDatas();
    }

    /*
     * Quest Part:
     *
     * Fresh Quest in Hall (Quest Panel)
     *
     * Accept Quest
     *
     * Abort Quest
     *
     * Update Quest (Arried in dungeon)
     */
    public void SaveForAvailableQuests()
    {
        // Writes QuestManager's available slots, including empty ones.
        SaveAvailableQuestDatas();
    }

    public void SaveForAcceptingQuest()
    {
        SaveAcceptedQuestDatas();
    }

    public void SaveForAbortingQuest()
    {
        SaveAcceptedQuestDatas();
    }

    public void SaveForUpdatingQuest()
    {
        SaveAcceptedQuestDatas();
    }

    public void SaveForClaimingQuestReward()
    {
        // Claiming a reward can touch gold, experience, items and scrolls, so all of them are
        // written.
        SavePlayerInfo();
        SaveCurrentCharacterInfo();
        SaveOwnedItemDatas();
        SaveGainedItemIds();
        SaveSkillScrollDatas();
    }

    /*
     * Dungeon Part:
     *
     * Entering Dungeon
     *
     * Completing Dungeon (No Quest Completion)
     *
     * Completing Dungeon (With Quest Comletion)
     */
    public void SaveForEnteringDungeon()
    {
        // Saves the current character and switches stamina restoration on.
        SaveCurrentCharacterInfo();
        TimerManager.Instance.SetIsStaminaRestoring(true);
    }

    public void SaveForCompletingDungeon()
    {
        // Completing a run writes gold, character, inventory, artifacts and scrolls; equipment
        // slots, quests and level progress have their own saves.
        SavePlayerInfo();
        SaveCurrentCharacterInfo();
        SaveOwnedItemDatas();
        SaveGainedItemIds();
        SaveBrokenArtifactDatas();
        SaveGainedBrokenArtifactIds();
        SaveSkillScrollDatas();
    }

    public void SaveForDefeatInDungeon()
    {
        // Writes character and inventory, which also covers durability lost in the run.
        SaveCurrentCharacterInfo();
        SaveOwnedItemDatas();
    }

    /*
     * Achievement Part
     * 
     * Updating Achievements
     */

    public void SaveForUpdatingAchievements()
    {
        // Writes and flushes the whole achievement list.
        SaveAchievementDatas();
    }

    public void SaveForGainingBrokenArtifact()
    {
        // Writes the artifact list and the gained-artifact ids together.
        SaveBrokenArtifactDatas();
        SaveGainedBrokenArtifactIds();
    }
    #endregion

    #region Artifact Restore Helper
    public int GetArtifactRestoreGuide()
    {
        // Returns -1 when the guide flag was never stored; SaveArtifactRestoreGuide only ever
        // stores 1.
        if(PlayerPrefs.HasKey(ARTIFACT_RESTORE_GUIDE))
            return PlayerPrefs.GetInt(ARTIFACT_RESTORE_GUIDE);
        return -1;
    }

    public void SaveArtifactRestoreGuide()
    {
        PlayerPrefs.SetInt(ARTIFACT_RESTORE_GUIDE, 1);
    }
    #endregion

    #region Armory & Skill
    public void LoadHandIndicatorGuide()
    {
        // Two booleans joined by '_', armory first and then skill, as SaveHandIndicatorGuide
        // writes them.
        if (PlayerPrefs.HasKey(HANDINDICATOR_GUIDE)) { 
            string[] guideString = PlayerPrefs.GetString(HANDINDICATOR_GUIDE).Split('_');
            DataManager.Instance.SetShowArmoryIndicator(bool.Parse(guideString[0]));
            DataManager.Instance.SetShowSkillIndicator(bool.Parse(guideString[1]));
        }
    }

    public void SaveHandIndicatorGuide()
    {
        string armoryIndicatorString = DataManager.Instance.GetShowArmoryIndicator().ToString();
        string skillIndicatorString = DataManager.Instance.GetShowSkillIndicator().ToString();
        // bool.ToString gives "True" or "False", which LoadHandIndicatorGuide parses back.
        PlayerPrefs.SetString(HANDINDICATOR_GUIDE, armoryIndicatorString + "_" +skillIndicatorString);
    }
    #endregion


    public void ActivateAdsRemoval()
    {
        // Stores the key's own name as its value; IsAdsRemovalActivated requires both the key and
        // that exact value.
        PlayerPrefs.SetString(ADS_REMOVAL, ADS_REMOVAL);
        PlayerPrefs.Save();
    }

    public bool IsAdsRemovalActivated()
    {
        return (PlayerPrefs.HasKey(ADS_REMOVAL) && PlayerPrefs.GetString(ADS_REMOVAL) == ADS_REMOVAL);
    }

    #region Learned Skill Data
    /// <summary>
    /// Holds a learned skill's id and level. The level changes through SetSkillLevel or
    /// UpgradeSkillLevel and is persisted by SaveLearnedSkillDatas.
    /// </summary>
    public class LearnedSkillData
    {
        private uint skillId;
        private int skillLevel;
        public LearnedSkillData(uint skillId, int skillLevel)
        {
            this.skillId = skillId;
            this.skillLevel = skillLevel;
        }

        public uint GetSkillId()
        {
            return skillId;
        }

        public void SetSkillLevel(int skillLevel)
        {
            this.skillLevel = skillLevel;
        }

        public int GetSkillLevel()
        {
            return skillLevel;
        }

        public bool UpgradeSkillLevel()
        {
            // Raises the level by one only while it is below the skill's maximum from
            // SkillManager. With max 5, level 4 becomes 5 and returns true; at 5 it returns false.
            Skill.SkillInfo info = SkillManager.Instance.GetSkillInfo(skillId);
            if (skillLevel < info.GetMaxLevel())
            {
                skillLevel++;
                return true;
            }

            return false;
        }
    }
    #endregion

    #region DungeonStageData

    /// <summary>
    /// Identifies one stage by zone, page and stage index. Equals isn't overridden, so list lookups
    /// compare by reference, and IsSameStage is the value comparison the manager uses to avoid
    /// duplicates.
    /// </summary>
    public class DungeonStageData
    {
        private int zoneId;
        private int dungeonPageId;
        private int stageIndex;

        public DungeonStageData(int zoneId, int dungeonPageId, int stageIndex)
        {
            this.zoneId = zoneId;
            this.dungeonPageId = dungeonPageId;
            this.stageIndex = stageIndex;
        }

        public int GetZoneId()
        {
            return zoneId;
        }

        public int GetDungeonPageId()
        {
            return dungeonPageId;
        }

        public int GetStageIndex()
        {
            return stageIndex;
        }

        public bool IsSameStage(DungeonStageData selectedStageData)
        {
            // All three fields must match, so stage 0 on page 1 of zone 1 differs from stage 0 on
            // page 1 of zone 2.
            if (zoneId != selectedStageData.GetZoneId())
            {
                return false;
            }

            if (dungeonPageId != selectedStageData.GetDungeonPageId())
            {
                return false;
            }

            if (stageIndex != selectedStageData.GetStageIndex())
            {
                return false;
            }

            return true;
        }
    }

    #endregion

    #region PlayerInfo

    /// <summary>
    /// Serializable record of name, selected character and gold. SavePlayerInfo writes these fields
    /// as an underscore string instead, and the storage set isn't part of this record.
    /// </summary>
    [Serializable]
    public class PlayerInfo
    {
        public string playerName;
        public uint currentSelectedCharacterId;
        public int gold;

        public PlayerInfo(string playerName, uint currentSelectedCharacterId, int gold)
        {
            this.playerName = playerName;
            this.currentSelectedCharacterId = currentSelectedCharacterId;
            this.gold = gold;
        }
    }

    #endregion
}
