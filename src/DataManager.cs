using System;
using System.Collections.Generic;
using UnityEngine;
using Galretix.Framework.Util;

/// <summary>
/// Data structure to be used for stroring
/// </summary>
public class DataManager : Singleton<DataManager>
{
	/// <summary>
	/// -1 means nothing is selected yet. These ids are passed unchanged to GameDataManager when the
	/// page info is looked up.
	/// </summary>
	private int selectedZoneId = -1;
	private int selectedDungeonPageId = -1;
	private int selectedStageIndex = -1;

	private Dungeon dungeonData;
	private Dungeon.Mode dungeonDifficulty;
	private GameDataManager.StageInfo selectedStageInfo;

	private bool spawnEnemy;
	private int totalEnemy;
	private int totalBoss;
	private int numberOfKill;

	private int storySceneId;
	private int unlockStoryIndex;

	private bool isChallengeMode;
	private bool isTutorialMode;
	private bool isStorySceneMode;
	private bool isStartSceneMode;
	private bool onSettingPage;

	private bool isTitlePageShown;
	private bool needToShowMapSelection;
	private bool needToShowTreasureRoom;

	private bool isGoogleAutoSignInExecuted;

	private List<uint> equippedItemList = new List<uint>();
	private List<uint> skillList = new List<uint>();
	private List<Item> itemOwnedList = new List<Item>();

	private int characterLevel = 1;
	/// <summary>
	/// Story progress starts with 2 scenes and chat index 2. onChat is -1 until a chat is chosen.
	/// </summary>
	private int numberOfStoryScene = 2;
	private int onChat = -1;
	private int unlockChatIndex = 2;

	private bool showArmoryIndicator = true;
	private bool showSkillIndicator = true;

	// Paths for all assets to be loaded during runtime
	public const string PLAYER_MALE_CHARACTER_DATA_PATH = "Data/Characters/PlayerCharacterOfMale";
	public const string PLAYER_FEMALE_CHARACTER_DATA_PATH = "Data/Characters/PlayerCharacterOfFemale";

	public const string BOSS_MONSTER_DATA_PATH = "Data/Characters/MonsterInBoss";
	public const string MELEE_MONSTER_DATA_PATH = "Data/Characters/MonsterInMelee";
	public const string RANGED_MONSTER_DATA_PATH = "Data/Characters/MonsterInRanged";
	public const string MELEE_TUTORIAL_MONSTER_DATA_PATH = "Data/Characters/TutorialMonsterInMelee";

	/// <summary>
	/// MINI_BOSS_ID is a uint, the same type as the ids in the item and skill lists.
	/// </summary>
	public const uint MINI_BOSS_ID = 150;

	public const string DUNGEON_TILE_PATH = "Data/Environments/Dungeon";
	public const string GROUND_PATH = "Prefabs/Environments/Floor/";
	public const string WALL_PATH = "Prefabs/Environments/Wall/";
	public const string TRAP_PATH = "Prefabs/Environments/Props/Trap";

	public const string BLOOD_EFFECT_PATH = "Prefabs/Effects/Blood";
	public const string SCRATCH_EFFECT_PATH = "Prefabs/Effects/Scratch";
	public const string HIT_EFFECT_PATH = "Prefabs/Effects/HitEffect";

	public const string MONSTER_DEAD_EFFECT_PATH = "ParticleEffects/MonsterDeadEffect";
	public const string MONSTER_DEAD_EFFECT_DOUBLE_SIZE_PATH = "ParticleEffects/MonsterDeadEffect2";

	// Initial Resource
	public const int DUNGEON_ENTRANCE_STAMINA_COST = 0;		// Cost of entering a dungeon
	public const float STAMINA_RESTORATION_INTERVAL = 300;	// Interval of stamina restoration is 300 seconds = 5 minutes
	/// <summary>
	/// The TimeSpan arguments are hours, minutes and seconds, so this is 1 hour.
	/// </summary>
	public static readonly TimeSpan MARKET_RESET_INTERVAL = new TimeSpan(1, 0, 0);	// Interval of reset is 1 hour
	public const float QUEST_RESET_INTERVAL = 1200;		// Interval of reset is 1200 seconds = 20 minutes

	// Skill-Customization Page UI
	public const int LEARN_SKILL_COST = 500;	// Cost for learning skill

	// UI Path
	public const string TAVERN_PAGE_UI_PATH = "Prefabs/Ui/TavernPage/TavernPage";
	public const string TREASURE_ROOM_PAGE_UI_PATH = "Prefabs/Ui/TreasureRoomPage/TreasureRoomPage";
	public const string ARMORY_PAGE_UI_PATH = "Prefabs/Ui/ArmoryPage/ArmoryPage";
	public const string SKILL_CUSTOMIZATION_PAGE_UI_PATH = "Prefabs/Ui/SkillCustomizationPage/SkillCustomizationPage";
	public const string SKILL_PAGE_UI_PATH = "Prefabs/Ui/SkillCustomizationPage/SkillPage";
	public const string MARKET_PAGE_UI_PATH = "Prefabs/Ui/MarketPage/MarketPage_v3";
	public const string QUEST_PAGE_UI_PATH = "Prefabs/Ui/QuestPage/QuestBoard";
	public const string QUEST_DESCRIPTION_UI_PATH = "Prefabs/Ui/QuestPage/QuestDescription";
	public const string ACHIEVEMENT_BOARD_UI_PATH = "Prefabs/Ui/QuestPage/AchievementBoard";
	public const string GAME_DIFFICULTY_PAGE_UI_PATH = "Prefabs/Ui/GameDifficultyPage/GameDifficultyPage";
	public const string SETTING_PAGE_UI_PATH = "Prefabs/Ui/SettingPage/SettingPage";

	public const string INVENTORY_ITEM_PATH = "Prefabs/Ui/ArmoryPage/InventoryItem";
	public const string ITEM_SLOT_PATH = "Prefabs/Ui/ArmoryPage/ItemSlot";
	public const string ITEM_SLOT_LOCK_PATH = "Prefabs/Ui/ArmoryPage/ItemSlotLock";

	public const string ITEM_ICON_PATH = "Prefabs/Ui/Repeated/ItemIcon";
	public const string SKILL_ICON_PATH = "Prefabs/Ui/Repeated/SkillIcon";
	public const string ARTIFACT_ICON_PATH = "Prefabs/Ui/Repeated/RestoreIcon";
	/// <summary>
	/// This is the same prefab as ITEM_ICON_PATH.
	/// </summary>
	public const string SCROLL_ICON_PATH = "Prefabs/Ui/Repeated/ItemIcon";
	public const string WEAPON_TYPE_ICON_PATH = "Prefabs/Ui/Repeated/WeaponTypeIcon";
	public const string STAR_PATH = "Prefabs/Ui/Repeated/Star";

	public const string GENERAL_INFO_BOX_PATH = "Prefabs/Ui/Repeated/GeneralInfoBox";
	public const string ITEM_INFO_BOX_PATH = "Prefabs/Ui/Repeated/ItemInfoBox";
	public const string SKILL_INFO_BOX_PATH = "Prefabs/Ui/Repeated/SkillInfoBox";

	public const string MAP_SELECTION_UI_PATH = "Prefabs/Ui/MapSelection/MapSelection_v2";
	public const string WORLD_MAP_UI_PATH = "Prefabs/Ui/MapSelection/WorldMap";
	public const string DUNGEON_ZONE_UI_PATH = "Prefabs/Ui/MapSelection/DungeonZone";
	public const string AVAILABLE_LEVEL_INDICATOR = "Prefabs/Ui/MapSelection/AvailableLevelIndicator";

	public const string UNLOCKING_SLOT_BUTTON = "Prefabs/Ui/Repeated/UnlockingSlotButton";
	public const string ACTIVE_SKILL_SCROLL_BUTTON = "Prefabs/Ui/ArmoryPage/ActiveSkillScrollButton";
	public const string PASSIVE_SKILL_SCROLL_BUTTON = "Prefabs/Ui/ArmoryPage/PassiveSkillScrollButton";
	public const string NEW_ITEM_INDICATOR_PATH = "Prefabs/Ui/Repeated/NewIndicator";

	public const string MESSAGE_BOX_YES_NO_PATH = "Prefabs/Ui/Repeated/MessageBoxYesNo";
	public const string MESSAGE_BOX_OK_PATH = "Prefabs/Ui/Repeated/MessageBoxOk";

	public const string SKILL_BUTTON_PATH = "Prefabs/Ui/InGame/SkillButton";
	public const string SKILL_BUTTON_BACKGROUND_PATH = "Prefabs/Ui/InGame/SkillButtonBackground";
	public const string OUTLINE_HIGHLIGHT_PATH = "Prefabs/Ui/InGame/OutlineHighlight";
	public const string SELECTION_HIGHLIGHT_PATH = "Prefabs/Ui/InGame/SelectionHighlight";
	public const string SOLID_HIGHLIGHT_PATH = "Prefabs/Ui/InGame/SolidHighlight";
	public const string ATTACK_TARGET_HIGHLIGHT_PATH = "Prefabs/Ui/InGame/AttackTargetHighlight";
	public const string QUEST_BOX_PATH = "Prefabs/Ui/InGame/QuestBox";
	public const string COMPLETION_PAGE_PATH = "Prefabs/Ui/InGame/CompletionPage";
	public const string DEFEAT_PAGE_PATH = "Prefabs/Ui/InGame/DefeatPage";
	public const string ENEMY_HUD_PATH = "Prefabs/Ui/InGame/EnemyHUD";
	public const string DISCOVER_ARTIFACT_PATH = "Prefabs/Ui/InGame/DiscoverArtifact";

	// Props
	public const string ARROW_PREFAB_PATH = "Prefabs/Props/Arrow";
	public const string ARCANE_FLASH_PREFAB_PATH = "Prefabs/Props/ArcaneFlash";
	public const string FIRE_FLASH_PREFAB_PATH = "Prefabs/Props/FireFlash";

	// Item + Skill type
	public const string NOTHING = "";
	public const string ARTIFACT_TYPE = "Artifact";
	public const string QUEST_ITEM_TYPE = "QuestItem";
	public const string EQUIPMENT_TYPE = "Equipment";
	public const string SCROLL_TYPE = "SkillScroll";

	/// <summary>
	/// All hit frame numbers below count frames at this rate.
	/// </summary>
	public const int ANIMATION_FRAME_PER_SECOND = 24;

	/// <summary>
	/// Data structure to be used for storing data useful in in-game animation.
	/// </summary>
	public class AnimationData
	{
		private string animationName;
		private int hitFrameNumber;
		private int hitFrameNumber2;

		public AnimationData(string animationName, int hitFrameNumber, int hitFrameNumber2 = 0)
		{
			this.animationName = animationName;
			this.hitFrameNumber = hitFrameNumber;
			this.hitFrameNumber2 = hitFrameNumber2;
		}

		public string GetAnimationName()
		{
			return animationName;
		}

		public int GetHitFrameNumber()
		{
			return hitFrameNumber;
		}

		public int GetHitFrameNumber2()
		{
			return hitFrameNumber2;
		}

		/// <summary>
		/// Gets the hit frame time (time in second to the frame where its result can make damage).
		/// By calculation: frameNumber divided by frame per second (FPS), and again divided by the animation speed of the animator component.
		/// </summary>
		/// <returns>The hit frame time.</returns>
		public float GetHitFrameTime(AnimatorStateInfo selectedAnimatorStateInfo, bool isPrimaryHitFrame = true)
		{
			int targetFrameNumber = 0;

			// Check whether using primary hit frame or secondary hit frame
			if (isPrimaryHitFrame)
			{
				targetFrameNumber = this.hitFrameNumber;
			}
			else
			{
				// The secondary frame defaults to 0 when it is not given, so asking for it on a
				// one-hit animation gives 0 seconds.
				targetFrameNumber = this.hitFrameNumber2;
			}

			// Calculate the time in second to the hit frame, taking into account the animation speed
			float time = (targetFrameNumber) / (float) (DataManager.ANIMATION_FRAME_PER_SECOND);
			// The speed comes from the state info passed in, so the caller must pass the state
			// that is actually playing. A speed of 0 gives float infinity, and a negative speed
			// gives a negative time.
			float finalRealTimeTaken = time / selectedAnimatorStateInfo.speed;

			return finalRealTimeTaken;
		}
	}

	// Animation data list for male player character
	private List<AnimationData> maleCharacterAnimationDataList;
	private List<AnimationData> femaleCharacterAnimationDataList;

	// Animation data list for melee monster
	private List<AnimationData> meleeMonsterAnimationDataList;
	private List<AnimationData> rangedMonsterAnimationDataList;

	/// <summary>
	/// Start this instance.
	/// Initialize all animation list
	/// The define of primary hit frame and secondary hit frame is arbitrary.
	/// It does not affect the gameplay, since looping cannot guarantee there are always hit frame 1 and hit frame 2 in every loop.
	/// Thus, for this purpose, primary hit frame = trigger once, and secondary hit frame = trigger second time.
	/// </summary>
	private void Start()
	{
		// Male animation data list
		maleCharacterAnimationDataList = new List<AnimationData>();
		maleCharacterAnimationDataList.Add(new AnimationData("Sword_Attack_1",16));
		maleCharacterAnimationDataList.Add(new AnimationData("Sword_Attack_2",17));
		maleCharacterAnimationDataList.Add(new AnimationData("Staff_Attack_1",18));
		maleCharacterAnimationDataList.Add(new AnimationData("Staff_Attack_2",16));
		maleCharacterAnimationDataList.Add(new AnimationData("Bow_Attack_1", 27));
		maleCharacterAnimationDataList.Add(new AnimationData("Bow_Attack_2", 27));
		// Sword_Skill hits twice, at frame 9 (0.375 s) and frame 22 (≈ 0.917 s) at speed 1.
		maleCharacterAnimationDataList.Add(new AnimationData("Sword_Skill", 9, 22));
		maleCharacterAnimationDataList.Add(new AnimationData("Staff_Skill", 18));
		maleCharacterAnimationDataList.Add(new AnimationData("Bow_Skill", 16));
		maleCharacterAnimationDataList.Add(new AnimationData("Sword_Spell", 18));
		// Using the frame rate as the frame number puts the hit exactly 1 second in at speed 1.
		maleCharacterAnimationDataList.Add(new AnimationData("Staff_Spell", DataManager.ANIMATION_FRAME_PER_SECOND));
		maleCharacterAnimationDataList.Add(new AnimationData("Bow_Spell", DataManager.ANIMATION_FRAME_PER_SECOND));

		// Female animation data list
		femaleCharacterAnimationDataList = new List<AnimationData>();
		femaleCharacterAnimationDataList.Add(new AnimationData("Sword_Attack_1",16));
		femaleCharacterAnimationDataList.Add(new AnimationData("Sword_Attack_2",17));
		femaleCharacterAnimationDataList.Add(new AnimationData("Staff_Attack_1",18));
		femaleCharacterAnimationDataList.Add(new AnimationData("Staff_Attack_2",16));
		femaleCharacterAnimationDataList.Add(new AnimationData("Bow_Attack_1", 27));
		femaleCharacterAnimationDataList.Add(new AnimationData("Bow_Attack_2", 27));
		femaleCharacterAnimationDataList.Add(new AnimationData("Sword_Skill", 9, 22));
		// The female Staff_Skill hits at frame 19, one frame after the male one.
		femaleCharacterAnimationDataList.Add(new AnimationData("Staff_Skill", 19));
		femaleCharacterAnimationDataList.Add(new AnimationData("Bow_Skill", 16));
		femaleCharacterAnimationDataList.Add(new AnimationData("Sword_Spell", 18));
		femaleCharacterAnimationDataList.Add(new AnimationData("Staff_Spell", DataManager.ANIMATION_FRAME_PER_SECOND));
		femaleCharacterAnimationDataList.Add(new AnimationData("Bow_Spell", DataManager.ANIMATION_FRAME_PER_SECOND));

		// Enemy Melee
		meleeMonsterAnimationDataList = new List<AnimationData>();
		meleeMonsterAnimationDataList.Add(new AnimationData("Attack_1", 15));
		meleeMonsterAnimationDataList.Add(new AnimationData("Attack_2", 13));

		// Enemy Ranged
		rangedMonsterAnimationDataList = new List<AnimationData>();
		rangedMonsterAnimationDataList.Add(new AnimationData("Attack_1", 11));
		rangedMonsterAnimationDataList.Add(new AnimationData("Attack_2", 15));
	}

	public void SetSelectedZoneId(int selectedZoneId)
	{
		this.selectedZoneId = selectedZoneId;
	}

	public void SetSelectedDungeonPageId(int selectedDungeonPageId)
	{
		this.selectedDungeonPageId = selectedDungeonPageId;
	}

	public void SetSelectedStageIndex(int selectedStageIndex)
	{
		this.selectedStageIndex = selectedStageIndex;
	}

	public int GetSelectedZoneId()
	{
		return this.selectedZoneId;
	}

	public int GetSelectedDungeonPageId()
	{
		return this.selectedDungeonPageId;
	}

	public int GetSelectedStageIndex()
	{
		return this.selectedStageIndex;
	}

	public GameDataManager.DungeonPageInfo GetCurrentSelectedDungeonPageInfo()
	{
		// This reads the current zone and page ids at call time, so both must be set first.
		return GameDataManager.Instance.GetSelectedDungeonPageInfo(this.selectedZoneId, this.selectedDungeonPageId);
	}

	/// <summary>
	/// Gets the selected stage info, as stored by SetDungeonData.
	/// </summary>
	/// <returns>The selected info.</returns>
	public GameDataManager.StageInfo GetSelectedStageInfo()
	{
		return this.selectedStageInfo;
	}

	/// <summary>
	/// Sets the dungeon data.
	/// </summary>
	/// <param name="_data">Data.</param>
	public void SetDungeonData(Dungeon _data, Dungeon.Mode _difficulty, GameDataManager.StageInfo _stageInfo)
	{
		dungeonData = _data;
		dungeonDifficulty = _difficulty;
		selectedStageInfo = _stageInfo;
	}

	/// <summary>
	/// Gets the dungeon data.
	/// </summary>
	/// <returns>The dungeon data.</returns>
	public Dungeon GetDungeonData()
	{
		return dungeonData;
	}

	public Dungeon.Mode GetDungeonDifficulty()
	{
		return dungeonDifficulty;
	}

	/// <summary>
	/// Resets the parameter.
	/// </summary>
	public void ResetGoal()
	{
		totalEnemy = 0;
		totalBoss = 0;
	}

	/// <summary>
	/// Gets the spawn enemy.
	/// </summary>
	/// <returns><c>true</c>, if spawn enemy was gotten, <c>false</c> otherwise.</returns>
	public bool GetSpawnEnemies()
	{
		return spawnEnemy;
	}

	/// <summary>
	/// Sets the spawn enemy.
	/// </summary>
	/// <param name="spawn">If set to <c>true</c> spawn.</param>
	public void SetSpawnEnemies(bool spawn)
	{
		spawnEnemy = spawn;
	}

	/// <summary>
	/// Gets the total enemy.
	/// </summary>
	/// <returns>The total enemy.</returns>
	public int GetTotalEnemies()
	{
		return totalEnemy;
	}

	/// <summary>
	/// Sets the total enemy.
	/// </summary>
	/// <param name="enemyAmount">Enemy amount.</param>
	public void SetTotalEnemies(int enemyAmount)
	{
		totalEnemy = enemyAmount;
	}

	/// <summary>
	/// Gets the boss enemy.
	/// </summary>
	/// <returns>The boss enemy.</returns>
	public int GetTotalBosses()
	{
		return totalBoss;
	}

	/// <summary>
	/// Sets the total boss.
	/// </summary>
	/// <param name="bossAmount">Boss amount.</param>
	public void SetTotalBosses(int bossAmount)
	{
		totalBoss = bossAmount;
	}

	/// <summary>
	/// Gets the icon for a skill.
	/// </summary>
	/// <returns>The skill icon.</returns>
	/// <param name="iconPath">Resource path of the skill's icon sprite.</param>
	public GameObject GetSkillIcon(string iconPath)
	{
		// Every icon prefab loaded by these methods must carry a SkillIcon component, because
		// GetComponent is called on it directly.
		GameObject skillIcon = Instantiate(Resources.Load(DataManager.SKILL_ICON_PATH)) as GameObject;
		skillIcon.GetComponent<SkillIcon>().SetIconImage(Resources.Load<Sprite>(iconPath));

		return skillIcon;
	}

	/// <summary>
	/// Gets the icon for an equipment.
	/// </summary>
	/// <returns>The item icon.</returns>
	/// <param name="iconPath">Resource path of the equipment's icon sprite.</param>
	public GameObject GetItemIcon(string iconPath)
	{
		GameObject itemIcon = Instantiate(Resources.Load(DataManager.ITEM_ICON_PATH)) as GameObject;
		itemIcon.GetComponent<SkillIcon>().SetIconImage(Resources.Load<Sprite>(iconPath));

		return itemIcon;
	}

	/// <summary>
	/// Gets the icon for an artifact.
	/// </summary>
	/// <returns>The artifact icon.</returns>
	/// <param name="iconPath">Artifact's icon sprite.</param>
	public GameObject GetArtifactIcon(string iconPath)
	{
		GameObject artifactIcon = Instantiate(Resources.Load(DataManager.ARTIFACT_ICON_PATH)) as GameObject;
		artifactIcon.GetComponent<SkillIcon>().SetIconImage(Resources.Load<Sprite>(iconPath));

		return artifactIcon;
	}

	/// <summary>
	/// Gets the icon for skill scroll.
	/// </summary>
	/// <returns>The active or passive scroll icon.</returns>
	/// <param name="active">If set to <c>true</c>, the active scroll icon.</param>
	public GameObject GetScrollIcon(bool active)
	{
		GameObject scrollIcon;

		if (active)
		{
			// Scroll icons use fixed button prefabs, and no sprite is set on them.
			scrollIcon = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(DataManager.ACTIVE_SKILL_SCROLL_BUTTON));
		}
		else
		{
			scrollIcon = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(DataManager.PASSIVE_SKILL_SCROLL_BUTTON));
		}

		return scrollIcon;
	}

	/// <summary>
	/// Gets the icon for a weapon type.
	/// </summary>
	/// <returns>The weapon type icon.</returns>
	/// <param name="iconPath">Resource path of the icon sprite.</param>
	public GameObject GetWeaponTypeIcon(string iconPath)
	{
		GameObject weaponTypeIcon = Instantiate(Resources.Load(DataManager.WEAPON_TYPE_ICON_PATH)) as GameObject;
		weaponTypeIcon.GetComponent<SkillIcon>().SetIconImage(Resources.Load<Sprite>(iconPath));

		return weaponTypeIcon;
	}

	/// <summary>
	/// Sets whether the title page is shown or not.
	/// </summary>
	/// <param name="isTitlePageShown">If set to <c>true</c> is title page shown.</param>
	public void SetIsTitlePageShown(bool isTitlePageShown)
	{
		this.isTitlePageShown = isTitlePageShown;
	}

	/// <summary>
	/// Returns whether the title page is shown or not.
	/// </summary>
	/// <returns><c>true</c> if title page is shown; otherwise, <c>false</c>.</returns>
	public bool GetIsTitlePageShown()
	{
		return this.isTitlePageShown;
	}

	/// <summary>
	/// Gets the male character animation data list.
	/// </summary>
	/// <returns>The male character animation data list.</returns>
	public List<AnimationData> GetMaleCharacterAnimationDataList()
	{
		return this.maleCharacterAnimationDataList;
	}

	/// <summary>
	/// Gets the female character animation data list.
	/// </summary>
	/// <returns>The female character animation data list.</returns>
	public List<AnimationData> GetFemaleCharacterAnimationDataList()
	{
		return this.femaleCharacterAnimationDataList;
	}

	/// <summary>
	/// Gets the melee monster animation data list.
	/// </summary>
	/// <returns>The melee monster animation data list.</returns>
	public List<AnimationData> GetMeleeMonsterAnimationDataList()
	{
		return this.meleeMonsterAnimationDataList;
	}

	/// <summary>
	/// Gets the ranged monster animation data list.
	/// </summary>
	/// <returns>The ranged monster animation data list.</returns>
	public List<AnimationData> GetRangedMonsterAnimationDataList()
	{
		return this.rangedMonsterAnimationDataList;
	}

	/// <summary>
	/// Set the equipped item list.
	/// </summary>
	/// <returns>The equipped item list.</returns>
	public void SetEquippedItemList(List<uint> _equippedItemList)
	{
		// Check if _equippedItemList is null
		if (_equippedItemList != null)
		{
			// A null argument is ignored and the previous list is kept. The reference is stored
			// rather than copied, so later changes by the caller show up here.
			equippedItemList = _equippedItemList;
		}
	}

	/// <summary>
	/// Gets the equipped item list.
	/// </summary>
	/// <returns>The equipped item list.</returns>
	public List<uint> GetEquippedItemList()
	{
		return equippedItemList;
	}

	/// <summary>
	/// Set the skill List
	/// </summary>
	/// <returns>The skill list.</returns>
	public void SetSkillList(List<uint> _skillList)
	{
        // Clear the old list
        skillList.Clear();

        // Copy the new list into our skillList
		skillList.AddRange(_skillList);
	}

	/// <summary>
	/// Gets the skill list.
	/// </summary>
	/// <returns>The skill list.</returns>
	public List<uint> GetSkillList()
	{
		return skillList;
	}

	/// <summary>
	/// Set the item list.
	/// </summary>
	/// <returns>The item list.</returns>
	public void SetItemOwnedList(List<Item> _itemOwnedList)
	{
		// The reference is stored as given, so the caller and this manager share one list.
		itemOwnedList = _itemOwnedList;
	}

	/// <summary>
	/// Gets the item list.
	/// </summary>
	/// <returns>The item list.</returns>
	public List<Item> GetItemOwnedList()
	{
		return itemOwnedList;
	}

	/// <summary>
	/// Gets the item with the given id.
	/// </summary>
	/// <returns>The item owned.</returns>
	/// <param name="id">Item id.</param>
	public EquitableItem GetItemOwned(uint id)
	{
		// The foreach casts every element to EquitableItem, so every entry in itemOwnedList must
		// be one. The first item whose new id matches is returned, and null is returned when
		// nothing matches.
		foreach (EquitableItem item in itemOwnedList)
		{
			if (item.GetNewItemId() == id)
			{
				return item;
			}
		}

		return null;
	}

	/// <summary>
	/// Gets the character level.
	/// </summary>
	/// <returns>The character level.</returns>
	public int GetCharacterLevel()
	{
		return characterLevel;
	}

	/// <summary>
	/// Sets the character level.
	/// </summary>
	public void SetCharacterLevel(int _characterLevel)
	{
		characterLevel = _characterLevel;
	}
	
	/// <summary>
	/// Gets the on chat index.
	/// </summary>
	/// <returns>The on chat index.</returns>
	public int GetOnChat()
	{
		return onChat;
	}

	/// <summary>
	/// Sets the on chat index.
	/// </summary>
	public void SetOnChat(int _onChat)
	{
		onChat = _onChat;
	}

	/// <summary>
	/// Gets the challenge mode flag.
	/// </summary>
	/// <returns>The challenge mode.</returns>
	public bool GetIsChallengeMode()
	{
		return isChallengeMode;
	}

	/// <summary>
	/// Sets the challenge mode flag.
	/// </summary>
	public void SetIsChallengeMode(bool _isChallengeMode)
	{
		isChallengeMode = _isChallengeMode;
	}

	/// <summary>
	/// Gets the number of enemy killed.
	/// </summary>
	/// <returns>The number of enemy killed.</returns>
	public int GetNumberOfKill()
	{
		return numberOfKill;
	}

	/// <summary>
	/// Sets the number of enemy killed.
	/// </summary>
	public void SetNumberOfKill(int _numberOfKill)
	{
		numberOfKill = _numberOfKill;
	}

	/// <summary>
	/// Gets the tutorial mode flag.
	/// </summary>
	/// <returns>The tutorial mode.</returns>
	public bool GetIsTutorialMode()
	{
		return isTutorialMode;
	}

	/// <summary>
	/// Sets the tutorial mode flag.
	/// </summary>
	public void SetIsTutorialMode(bool _isTutorialMode)
	{
		isTutorialMode = _isTutorialMode;
	}

	/// <summary>
	/// Gets the cut scene mode flag.
	/// </summary>
	/// <returns>The cut scene mode.</returns>
	public bool GetIsCutSceneMode()
	{
		return isStorySceneMode;
	}

	/// <summary>
	/// Sets the cut scene mode flag.
	/// </summary>
	public void SetIsCutSceneMode(bool _isCutSceneMode)
	{
		isStorySceneMode = _isCutSceneMode;
	}

	/// <summary>
	/// Gets the start scene mode flag.
	/// </summary>
	/// <returns>The start scene mode.</returns>
	public bool GetIsStartSceneMode()
	{
		return isStartSceneMode;
	}

	/// <summary>
	/// Sets the start scene mode flag.
	/// </summary>
	public void SetIsStartSceneMode(bool _isStartSceneMode)
	{
		isStartSceneMode = _isStartSceneMode;
	}

	/// <summary>
	/// Gets the on setting page flag
	/// </summary>
	/// <returns>The on setting page.</returns>
	public bool GetOnSettingPage()
	{
		return onSettingPage;
	}

	/// <summary>
	/// Sets the on setting page flag.
	/// </summary>
	/// <param name="_onSettingPage">On setting page.</param>
	public void SetOnSettingPage(bool _onSettingPage)
	{
		onSettingPage = _onSettingPage;
	}

	/// <summary>
	/// Gets the show armory indicator flag.
	/// </summary>
	/// <returns><c>true</c>, if armory indicator was gotten, <c>false</c> otherwise.</returns>
	public bool GetShowArmoryIndicator()
	{
		return showArmoryIndicator;
	}

	/// <summary>
	/// Sets the show armory indicator flag.
	/// </summary>
	public void SetShowArmoryIndicator(bool _showArmoryIndicator)
	{
		showArmoryIndicator = _showArmoryIndicator;
	}

	/// <summary>
	/// Gets the show skill indicator flag.
	/// </summary>
	/// <returns><c>true</c>, if skill indicator was gotten, <c>false</c> otherwise.</returns>
	public bool GetShowSkillIndicator()
	{
		return showSkillIndicator;
	}

	/// <summary>
	/// Sets the show skill indicator flag.
	/// </summary>
	public void SetShowSkillIndicator(bool _showSkillIndicator)
	{
		showSkillIndicator = _showSkillIndicator;
	}

	/// <summary>
	/// Un-locks the story.
	/// </summary>
	public void UnlockStory()
	{
		numberOfStoryScene++;
		unlockChatIndex++;
		isStorySceneMode = true;
		onChat = unlockChatIndex;
		
		PlayerManager.Instance.SaveTavernData();
	}

	/// <summary>
	/// Un-locks the story scene.
	/// </summary>
	public void UnlockScene(int setComplete)
	{
		isStorySceneMode = true;
		unlockStoryIndex = setComplete;
		SetStorySceneId(setComplete);

		if (setComplete < 4)
		{
			// UnlockStory also advances unlockChatIndex, points onChat at it and saves, so tavern
			// data is saved twice on this branch.
			UnlockStory();
			numberOfStoryScene++;
		}
		else if (setComplete == 4)
		{
			numberOfStoryScene = 12;
		}
		else
		{
			numberOfStoryScene = 13;
		}
		
		// The save happens before the scene change so the new counts are stored even if loading is
		// interrupted.
		PlayerManager.Instance.SaveTavernData();

		AudioManagementSystem.Instance.Play_BGM_Town();
		// The volume is set after Play_BGM_Town so the town track starts at 0.2 on the BGM
		// channel.
		AudioManagementSystem.Instance.SetVolume (AudioChannel.BGM, 0.2f);
		// The scene is loaded by name, so the name must match a scene in the build settings.
		Application.LoadLevel("LoadingToStoryPage");
	}

	/// <summary>
	/// Gets the un-lock chat index.
	/// </summary>
	/// <returns>The un-lock chat number.</returns>
	public int GetUnlockChatIndex()
	{
		return unlockChatIndex;
	}

	/// <summary>
	/// Sets the un-lock chat index.
	/// </summary>
	public void SetUnlockChatIndex(int index)
	{
		unlockChatIndex = index;
	}

	/// <summary>
	/// Gets the unlock story index.
	/// </summary>
	/// <returns>The unlock story index.</returns>
	public int GetUnlockStoryIndex()
	{
		return unlockStoryIndex;
	}

	/// <summary>
	/// Sets the unlock story index.
	/// </summary>
	public void SetUnlockStoryIndex(int index)
	{
		unlockStoryIndex = index;
	}

	/// <summary>
	/// Gets the number of un-lock story.
	/// </summary>
	/// <returns>The number of unlock story.</returns>
	public int GetNumberOfStoryScene()
	{
		return numberOfStoryScene;
	}

	/// <summary>
	/// Sets the number of un-lock story.
	/// </summary>
	public void SetNumberOfStoryScene(int amount)
	{
		numberOfStoryScene = amount;
	}

	/// <summary>
	/// Gets the story scene id.
	/// </summary>
	/// <returns>The story scene id.</returns>
	public int GetStorySceneId()
	{
		return storySceneId;
	}

	/// <summary>
	/// Sets the storyScene id.
	/// </summary>
	public void SetStorySceneId(int id)
	{
		storySceneId = id;
	}

	/// <summary>
	/// Sets whether to need  to show map selection or not.
	/// </summary>
	/// <param name="needToShowMapSelection">If set to <c>true</c> need to show map selection.</param>
	public void SetNeedToShowMapSelection(bool needToShowMapSelection)
	{
		this.needToShowMapSelection = needToShowMapSelection;
	}

	/// <summary>
	/// Returns whether need to show map selection or not.
	/// </summary>
	/// <returns><c>true</c> if need to show map selection; otherwise, <c>false</c>.</returns>
	public bool GetNeedToShowMapSelection()
	{
		return this.needToShowMapSelection;
	}

	/// <summary>
	/// Sets whether need to show treasure room or not
	/// </summary>
	/// <param name="needToShowTreasureRoom">If set to <c>true</c> need to show treasure room.</param>
	public void SetNeedToShowTreasureRoom(bool needToShowTreasureRoom)
	{
		this.needToShowTreasureRoom = needToShowTreasureRoom;
	}

	/// <summary>
	/// Returns whether need to show treasure room or not.
	/// </summary>
	/// <returns><c>true</c> if need to show treasure room; otherwise, <c>false</c>.</returns>
	public bool GetNeedToShowTreasureRoom()
	{
		return this.needToShowTreasureRoom;
	}

	/// <summary>
	/// Sets the google auto sign in executed.
	/// </summary>
	/// <param name="isGoogleAutoSignInExecuted">If set to <c>true</c> is google auto sign in executed.</param>
	public void SetIsGoogleAutoSignInExecuted(bool isGoogleAutoSignInExecuted)
	{
		this.isGoogleAutoSignInExecuted = isGoogleAutoSignInExecuted;
	}

	/// <summary>
	/// Gets whether google auto sign in executed.
	/// </summary>
	/// <returns><c>true</c>, if google auto sign in executed <c>false</c> otherwise.</returns>
	public bool GetIsGoogleAutoSignInExecuted()
	{
		return this.isGoogleAutoSignInExecuted;
	}
}
