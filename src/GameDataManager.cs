/*
 * Loads the game's configuration from Unity Resources assets once, in Awake, and keeps it in plain
 * info objects on a singleton. Awake builds one GameInfo from GameData, then one ZoneInfo for each
 * of three zone folders. Each zone gets a DungeonPageInfo for every page folder from 1 to
 * pageAmount, and each page gets a StageInfo for every StageData asset in its folder, built
 * through GetNewStageInfo. Lookups run from zone id to page id to stage index and return null when
 * a key is missing. The challenge stage is built once in Awake, while tutorial stages are loaded
 * again on every request.
 */
using UnityEngine;
using System.Collections.Generic;

using Galretix.Framework.Util;

public class GameDataManager : Singleton<GameDataManager>
{
	#region GameInfo Data

	/// <summary>
	/// Holds the storage slot settings. The unlocking prices are copied into a new list, so the
	/// number of prices also sets the maximum storage set count.
	/// </summary>
	public class GameInfo
	{
		private List<int> unlockingSlotPriceList;

		private int sizeInStorageSet;

		private int initialStorageSet;

		public GameInfo(int[] unlockingSlotPrices, int sizeInStorageSet, int initialStorageSet)
		{
			unlockingSlotPriceList = new List<int>();
			foreach(int slotPrice in unlockingSlotPrices)
			{
				unlockingSlotPriceList.Add(slotPrice);
			}

			this.sizeInStorageSet = sizeInStorageSet;
			this.initialStorageSet = initialStorageSet;
		}

		/// <summary>
		/// The index is zero-based into the price list and valid from 0 to GetMaximumStorageSet() -
		/// 1; anything else makes the List indexer throw ArgumentOutOfRangeException. For example,
		/// with prices {100, 200, 400} the maximum is 3, and index 2 returns 400.
		/// </summary>
		public int GetUnlockingSlotPrice(int storageSetIndex)
		{
			return unlockingSlotPriceList[storageSetIndex];
		}

		public int GetSizeInStorageSet()
		{
			return sizeInStorageSet;
		}

		public int GetInitialStorageSet()
		{
			return initialStorageSet;
		}

		public int GetMaximumStorageSet()
		{
			return unlockingSlotPriceList.Count;
		}
	}

	#endregion


	#region ZoneInfo Data
	
	/// <summary>
	/// Groups a zone's dungeon pages by page id. pageAmount is stored as read from the asset and is
	/// kept separately from the dictionary's count.
	/// </summary>
	public class ZoneInfo
	{
		private int zoneId;

		private string zoneName = string.Empty;

		private int pageAmount;

		private Dictionary<int, DungeonPageInfo> dungeonPageInfoDictionary;

		public ZoneInfo(int zoneId, string zoneName, int pageAmount)
		{
			this.zoneId = zoneId;
			this.zoneName = zoneName;
			this.pageAmount = pageAmount;
			this.dungeonPageInfoDictionary = new Dictionary<int, DungeonPageInfo>();
		}

		public int GetZoneId()
		{
			return zoneId;
		}

		public string GetZoneName()
		{
			return zoneName;
		}

		public int GetPageAmount()
		{
			return pageAmount;
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException on a duplicate page id, so two page assets with
		/// the same pageId in one zone stop Awake's loading.
		/// </summary>
		public void AddDungeonPageInfo(DungeonPageInfo selectedDungeonPageInfo)
		{
			dungeonPageInfoDictionary.Add(selectedDungeonPageInfo.GetPageId(), selectedDungeonPageInfo);
		}

		/// <summary>
		/// Returns null instead of throwing, so callers must check the result before use.
		/// </summary>
		public DungeonPageInfo GetDungeonPageInfo(int dungeonPageId)
		{
			if (dungeonPageInfoDictionary.ContainsKey(dungeonPageId))
				return dungeonPageInfoDictionary[dungeonPageId];
			else
				return null;
		}

		/// <summary>
		/// Returns the live dictionary rather than a copy, so any change a caller makes affects
		/// every later lookup.
		/// </summary>
		public Dictionary<int, DungeonPageInfo> GetDungeonPageInfoDictionary()
		{
            return dungeonPageInfoDictionary;
		}
	}

	#endregion

	#region DungeonPageInfo Data

	/// <summary>
	/// Copies a DungeonPageData asset's page id, prefab path, and the three integers of each of its
	/// four directional unlock records into fields. It also owns that page's stages, keyed by stage
	/// index.
	/// </summary>
	public class DungeonPageInfo
	{
		private int pageId;

		private string mapPrefabPath = string.Empty;

		private int stageIndexToCompleteForUp;

		private int unlockedPageIdForUp;

		private int unlockedStageIndexForUp;

		private int stageIndexToCompleteForDown;

		private int unlockedPageIdForDown;

		private int unlockedStageIndexForDown;

		private int stageIndexToCompleteForLeft;

		private int unlockedPageIdForLeft;

		private int unlockedStageIndexForLeft;

		private int stageIndexToCompleteForRight;

		private int unlockedPageIdForRight;

		private int unlockedStageIndexForRight;

		// Stage Info
		private Dictionary<int, StageInfo> stageInfoDictionary;

		/// <summary>
		/// A null argument throws here; that happens when Resources.Load finds no asset at the page
		/// path.
		/// </summary>
		public DungeonPageInfo(DungeonPageData selectedDungeonPageData)
		{
			this.pageId = selectedDungeonPageData.pageId;
			this.mapPrefabPath = selectedDungeonPageData.mapPrefabPath;

			this.stageIndexToCompleteForUp = selectedDungeonPageData.unlockDataForUp.stageIndexToComplete;
			this.unlockedPageIdForUp = selectedDungeonPageData.unlockDataForUp.unlockedPageId;
			this.unlockedStageIndexForUp = selectedDungeonPageData.unlockDataForUp.unlockedStageIndex;

			this.stageIndexToCompleteForDown = selectedDungeonPageData.unlockDataForDown.stageIndexToComplete;
			this.unlockedPageIdForDown = selectedDungeonPageData.unlockDataForDown.unlockedPageId;
			this.unlockedStageIndexForDown = selectedDungeonPageData.unlockDataForDown.unlockedStageIndex;

			this.stageIndexToCompleteForLeft = selectedDungeonPageData.unlockDataForLeft.stageIndexToComplete;
			this.unlockedPageIdForLeft = selectedDungeonPageData.unlockDataForLeft.unlockedPageId;
			this.unlockedStageIndexForLeft = selectedDungeonPageData.unlockDataForLeft.unlockedStageIndex;

			this.stageIndexToCompleteForRight = selectedDungeonPageData.unlockDataForRight.stageIndexToComplete;
			this.unlockedPageIdForRight = selectedDungeonPageData.unlockDataForRight.unlockedPageId;
			this.unlockedStageIndexForRight = selectedDungeonPageData.unlockDataForRight.unlockedStageIndex;

			this.stageInfoDictionary = new Dictionary<int, StageInfo>();
		}

		public int GetPageId()
		{
			return pageId;
		}

		public string GetMapPrefabPath()
		{
			return mapPrefabPath;
		}

		public int GetStageIndexToCompleteForUp()
		{
			return stageIndexToCompleteForUp;
		}
		
		public int GetUnlockedPageIdForUp()
		{
			return unlockedPageIdForUp;
		}
		
		public int GetUnlockedStageIndexForUp()
		{
			return unlockedStageIndexForUp;
		}

		public int GetStageIndexToCompleteForDown()
		{
			return stageIndexToCompleteForDown;
		}
		
		public int GetUnlockedPageIdForDown()
		{
			return unlockedPageIdForDown;
		}
		
		public int GetUnlockedStageIndexForDown()
		{
			return unlockedStageIndexForDown;
		}

		public int GetStageIndexToCompleteForLeft()
		{
			return stageIndexToCompleteForLeft;
		}
		
		public int GetUnlockedPageIdForLeft()
		{
			return unlockedPageIdForLeft;
		}
		
		public int GetUnlockedStageIndexForLeft()
		{
			return unlockedStageIndexForLeft;
		}


		public int GetStageIndexToCompleteForRight()
		{
			return stageIndexToCompleteForRight;
		}
		
		public int GetUnlockedPageIdForRight()
		{
			return unlockedPageIdForRight;
		}
		
		public int GetUnlockedStageIndexForRight()
		{
			return unlockedStageIndexForRight;
		}

		/// <summary>
		/// Stages are keyed by their own stageIndex, so a duplicate index within one page throws
		/// ArgumentException.
		/// </summary>
		public void AddStageInfo(StageInfo selectedStageInfo)
		{
			stageInfoDictionary.Add(selectedStageInfo.GetStageIndex(), selectedStageInfo);
		}
		
		/// <summary>
		/// A missing index yields null, which GetSelectedStageInfo passes straight on to its
		/// caller.
		/// </summary>
		public StageInfo GetStageInfo(int stageIndex)
		{
			if (stageInfoDictionary.ContainsKey(stageIndex))
				return stageInfoDictionary[stageIndex];
			else
				return null;
		}
		
	}
	#endregion

	#region StageInfo Data

	/// <summary>
	/// Per-stage configuration, including monster count and level ranges, drop settings and
	/// entrance, filled only through the constructor except for the tutorial flag.
	/// </summary>
	public class StageInfo
	{
		/// <summary>
		/// Pairs an item id with its drop rate, built from one StageData.DroppableItem entry.
		/// </summary>
		public class DroppableItem
		{
			private int itemId;

			private float dropRate;

			public DroppableItem(int itemId, float dropRate)
			{
				this.itemId = itemId;
				this.dropRate = dropRate;
			}

			public int GetItemId()
			{
				return itemId;
			}

			public float GetDropRate()
			{
				return dropRate;
			}
		}

		private int stageIndex;

		private string stageName = string.Empty;

		private StageData.RoomType stageRoomType;

		private List<int> stageBranchList;

		private uint bossMonsterId;

		private List<uint> monsterIdList;

		private bool isBossStage;

		private int monsterInitialAmountMinimum;

		private int monsterInitialAmountMaximum;

		private int monsterTotalAmountMinimum;

		private int monsterTotalAmountMaximum;

		private int monsterLevelMinimum;

		private int monsterLevelMaximum;

		private int bossMonsterLevel;

		private int trapAmount;

		private List<DroppableItem> droppableItemList;

		private int droppableArtifactId;

		private float artifactDropChance = 0.15f;

		private float equipmentDropChance = 0.35f;

		private float skillScrollDropChance = 0.15f;

		private float questItemDropChance = 0.35f;

		private bool isTutorialMode;

		private Dungeon.Direction playerStartingEntrance;

		/// <summary>
		/// A null branch, monster id or droppable item array becomes an empty list, so the list
		/// getters never return null. For example, a null monsterIds gives GetMonsterIdList().Count
		/// == 0. The arrays are copied element by element, so later edits to the asset arrays do
		/// not reach this object.
		/// </summary>
		public StageInfo(int stageIndex, string stageName, StageData.RoomType stageRoomType, int[] stageBranches, uint bossMonsterId, uint[] monsterIds, bool isBossStage, int monsterInitialAmountMinimum, int monsterInitialAmountMaximum, int monsterTotalAmountMinimum, int monsterTotalAmountMaximum, int monsterLevelMinimum, int monsterLevelMaximum, int bossMonsterLevel, int trapAmount, StageData.DroppableItem[] droppableItems, int droppableArtifactId, float artifactDropChance, float equipmentDropChance, float skillScrollDropChance, float questItemDropChance, bool isTutorialMode, Dungeon.Direction playerStartingEntrance)
		{
			this.stageIndex = stageIndex;
			this.stageName = stageName;
			this.stageRoomType = stageRoomType;

			stageBranchList = new List<int>();
			if (stageBranches != null)
			{
				foreach(int stageBranch in stageBranches)
				{
					stageBranchList.Add(stageBranch);
				}
			}

			this.bossMonsterId = bossMonsterId;
			monsterIdList = new List<uint>();
			if (monsterIds != null)
			{
				foreach(uint monsterId in monsterIds)
				{
					monsterIdList.Add(monsterId);
				}
			}

			this.isBossStage = isBossStage;
			this.monsterInitialAmountMinimum = monsterInitialAmountMinimum;
			this.monsterInitialAmountMaximum = monsterInitialAmountMaximum;
			this.monsterTotalAmountMinimum = monsterTotalAmountMinimum;
			this.monsterTotalAmountMaximum = monsterTotalAmountMaximum;
			this.monsterLevelMinimum = monsterLevelMinimum;
			this.monsterLevelMaximum = monsterLevelMaximum;
			this.bossMonsterLevel = bossMonsterLevel;
			this.trapAmount = trapAmount;
			
			// Each asset entry becomes a new nested DroppableItem; for example, itemId 5 with
			// dropRate 0.2 becomes DroppableItem(5, 0.2f).
			droppableItemList = new List<DroppableItem>();
			if (droppableItems != null)
			{
				for (int i = 0; i < droppableItems.Length; ++i)
				{
					droppableItemList.Add(new DroppableItem(droppableItems[i].itemId, droppableItems[i].dropRate));
				}
			}

			this.droppableArtifactId = droppableArtifactId;
			this.artifactDropChance = artifactDropChance;
			this.equipmentDropChance = equipmentDropChance;
			this.skillScrollDropChance = skillScrollDropChance;
			this.questItemDropChance = questItemDropChance;

			this.isTutorialMode = isTutorialMode;
			this.playerStartingEntrance = playerStartingEntrance;
		}

		public int GetStageIndex()
		{
			return stageIndex;
		}

		public string GetStageName()
		{
			return stageName;
		}

		public StageData.RoomType GetStageRoomType()
		{
			return stageRoomType;
		}

		/// <summary>
		/// This getter, like the monster and droppable item getters, returns the live list, so any
		/// change a caller makes is visible to every later holder of this StageInfo.
		/// </summary>
		public List<int> GetStageBranchList()
		{
			return stageBranchList;
		}

		public uint GetBossMonsterId()
		{
			return bossMonsterId;
		}

		public List<uint> GetMonsterIdList()
		{
			return monsterIdList;
		}
		
		public bool GetIsBossStage()
		{
			return isBossStage;
		}

		public int GetMonsterInitialAmountMinimum()
		{
			return monsterInitialAmountMinimum;
		}

		public int GetMonsterInitialAmountMaximum()
		{
			return monsterInitialAmountMaximum;
		}

		public int GetMonsterTotalAmountMinimum()
		{
			return monsterTotalAmountMinimum;
		}

		public int GetMonsterTotalAmountMaximum()
		{
			return monsterTotalAmountMaximum;
		}

		public int GetMonsterLevelMinimum()
		{
			return monsterLevelMinimum;
		}

		public int GetMonsterLevelMaximum()
		{
			return monsterLevelMaximum;
		}

		public int GetBossMonsterLevel()
		{
			return bossMonsterLevel;
		}

		public int GetTrapAmount()
		{
			return trapAmount;
		}
		
		public List<DroppableItem> GetDroppableItemList()
		{
			return droppableItemList;
		}

		public int GetDroppableArtifactId()
		{
			return droppableArtifactId;
		}

		public float GetArtifactDropChance()
		{
			return artifactDropChance;
		}

		public float GetEquipmentDropChance()
		{
			return equipmentDropChance;
		}

		public float GetSkillScrollDropChance()
		{
			return skillScrollDropChance;
		}

		public float GetQuestItemDropChance()
		{
			return questItemDropChance;
		}

		/// <summary>
		/// Stages stored in the page dictionaries are shared instances, so setting this flag
		/// changes what every later GetSelectedStageInfo call for the same stage sees.
		/// </summary>
		public void SetIsTutorialMode(bool isTutorialMode)
		{
			this.isTutorialMode = isTutorialMode;
		}

		public bool GetIsTutorialMode()
		{
			return isTutorialMode;
		}

		public Dungeon.Direction GetPlayerStartingEntrance()
		{
			return playerStartingEntrance;
		}
	}

	#endregion

	private GameInfo selectedGameInfo;

    private Dictionary<int, ZoneInfo> zoneInfoDictionary;

	/// <summary>
	/// Holds the most recent result of GetTutorialStageInfo and is replaced on each call.
	/// </summary>
	private StageInfo tutorialStageInfo;

	/// <summary>
	/// Built once in Awake; GetChallengeStageInfo returns this same instance every time.
	/// </summary>
	private StageInfo challengeStageInfo;

	/// <summary>
	/// Loads in a fixed order: game data, then the zones, then the challenge stage. If an asset is
	/// missing, Resources.Load returns null and the next dereference throws, which stops the rest
	/// of the loading.
	/// </summary>
	void Awake()
	{
		// Runs before any loading, so the base Singleton setup is done before the data fields are
		// filled.
		base.Awake();

		// 게임 기본 정보
		GameData gameData = Resources.Load<GameData>("Data/Game/GameData");
		selectedGameInfo = new GameInfo(gameData.unlockingSlotPrices, gameData.sizeInStorageSet, gameData.initialStorageSet);

		// 존 정보 불러오기
        List<string> zonePathList = new List<string>()
		{   
		    "Data/Stages/Zone_1",
		    "Data/Stages/Zone_2",
		    "Data/Stages/Zone_3",
		};
		// Zones are keyed by the zoneId inside each asset, not by folder order, so two folders
		// declaring the same id make Add throw.
		zoneInfoDictionary = new Dictionary<int, ZoneInfo>();
		foreach(string zonePath in zonePathList)	
		{
			ZoneData zoneData = Resources.Load<ZoneData>(zonePath + "/ZoneData");
			ZoneInfo selectedZoneInfo = new ZoneInfo(zoneData.zoneId, zoneData.zoneName, zoneData.pageAmount);

			// RootPage(index 0)는 넘기고 index 1부터 확인
			for (int i = 1; i <= zoneData.pageAmount; ++i)
			{
				// The loop includes pageAmount itself, so with pageAmount 3 in
				// "Data/Stages/Zone_2" this builds ".../Zone_2/Page_1" through
				// ".../Zone_2/Page_3".
				string itemDataPath = zonePath + "/Page_" + i;

				DungeonPageData dungeonPageData = Resources.Load<DungeonPageData>(itemDataPath + "/DungeonPageData");
				DungeonPageInfo selectedDungeonPageInfo = new DungeonPageInfo(dungeonPageData);

				// StageInfo
				StageData[] stagesData = Resources.LoadAll<StageData>(itemDataPath);
				// Every StageData asset found at the page folder becomes a stage; an empty folder
				// leaves the page with no stages, so GetStageInfo returns null for any index.
				foreach(StageData stageData in stagesData)
				{
					selectedDungeonPageInfo.AddStageInfo(GetNewStageInfo(stageData));
				}

				selectedZoneInfo.AddDungeonPageInfo(selectedDungeonPageInfo);
			}

			zoneInfoDictionary.Add(zoneData.zoneId, selectedZoneInfo);
		}

		// The challenge stage lives in the Tutorial folder but is loaded once here, unlike the
		// tutorial stages, which are loaded on demand.
		challengeStageInfo = GetNewStageInfo(Resources.Load<StageData>("Data/Stages/Tutorial/StageData_Challenge"));
	}

	/// <summary>
	/// Turns the asset's three range records into separate minimum and maximum arguments and passes
	/// every other field through unchanged. A null StageData throws here.
	/// </summary>
	public StageInfo GetNewStageInfo(StageData _stageData)
	{
		return new StageInfo(_stageData.stageIndex, _stageData.stageName, _stageData.stageRoomType, _stageData.stageBranches, _stageData.bossMonsterId, _stageData.monsterIds, _stageData.isBossStage, _stageData.monsterInitialAmountRange.minimumAmount, _stageData.monsterInitialAmountRange.maximumAmount, _stageData.monsterTotalAmountRange.minimumAmount, _stageData.monsterTotalAmountRange.maximumAmount, _stageData.monsterLevelRange.minimumAmount, _stageData.monsterLevelRange.maximumAmount, _stageData.bossMonsterLevel, _stageData.trapAmount, _stageData.droppableItems, _stageData.droppableArtifactId, _stageData.artifactDropChance, _stageData.equipmentDropChance, _stageData.skillScrollDropChance, _stageData.questItemDropChance, _stageData.isTutorialMode, _stageData.playerStartingEntrance);
	}

	public GameInfo GetSelectedGameInfo()
	{
		return selectedGameInfo;
	}

	/// <summary>
	/// Returns null both for an unknown zone id and for an unknown page id within a known zone.
	/// </summary>
	public DungeonPageInfo GetSelectedDungeonPageInfo(int zoneId, int dungeonPageId)
	{
		if (zoneInfoDictionary.ContainsKey(zoneId))
		{
			return zoneInfoDictionary[zoneId].GetDungeonPageInfo(dungeonPageId);
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Chains the zone, page and stage lookups. For example, (1, 2, 0) finds zone 1, then page 2 in
	/// it, then stage index 0, and returns null if any of the three is missing.
	/// </summary>
	public StageInfo GetSelectedStageInfo(int zoneId, int dungeonPageId, int stageIndex)
	{
		DungeonPageInfo dungeonPageInfo = GetSelectedDungeonPageInfo(zoneId, dungeonPageId);
		if (dungeonPageInfo != null)
		{
			return dungeonPageInfo.GetStageInfo(stageIndex);
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Returns the live dictionary, so any change a caller makes alters what all the lookup methods
	/// see.
	/// </summary>
	public Dictionary<int, ZoneInfo> GetZoneInfoDictionary()
	{
		return zoneInfoDictionary;
	}

	/// <summary>
	/// Loads the asset and builds a new StageInfo on every call, so two calls with the same index
	/// return different objects. Index 2 reads "Data/Stages/Tutorial/StageData_Tutorial_2"; a
	/// missing asset passes null to GetNewStageInfo, which then throws.
	/// </summary>
	public StageInfo GetTutorialStageInfo(int index)
	{
		// StageInfo
		StageData stageData = Resources.Load<StageData>("Data/Stages/Tutorial/StageData_Tutorial_" + index);
		tutorialStageInfo = GetNewStageInfo(stageData);

		return tutorialStageInfo;
	}

	public StageInfo GetChallengeStageInfo()
	{
		return challengeStageInfo;
	}
}
