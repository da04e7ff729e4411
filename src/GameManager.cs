/*
 * Runs one dungeon battle in a Unity scene: it builds a tile grid from the dungeon data, spawns
 * the player and enemies, turns tile clicks into planned moves, skills and attacks, and alternates
 * player and enemy turns until a win, a defeat or a surrender. The first GameManager is kept in
 * the static Instance, and other code reaches the grid, the character lists, the kill counters and
 * the shared effect prefabs through it. Start builds everything while time is paused, and
 * StartGame then begins the first player turn. After execution, OnExecutionComplete hands over to
 * ProcessEnemyTurn; once EnableEnemyAction is called, enemies act one at a time through a
 * coroutine chain, and CompleteAllEnemyMove starts the next player turn. Kills feed experience,
 * gold, loot rolls and quests, and the end-of-battle methods save progress and load another scene.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Galretix.Framework.Util;

public class GameManager : MonoBehaviour
{
    // Variables for sounds
    AudioManagementSystem audioSystem;

    /// <summary>
    /// Parent of the per-room floor blocks built in GenerateMap; at the end of map building its
    /// children are sorted and then combined for static batching.
    /// </summary>
    [SerializeField]
    public Transform mapContainerRef;

    /// <summary>
    /// Set by the first GameManager to run Awake; any later instance destroys its own GameObject,
    /// so the value stays on the first one.
    /// </summary>
    public static GameManager Instance
    {
        get;
        private set;
    }

    public CameraController gameViewCameraRef;
    public Canvas canvasRef;
    public Transform backgroundRef;
    public Light directionalLightRef;

    /// <summary>
    /// Both are created in GenerateMap from zone-dependent prefabs and switched on or off by the
    /// VFX setting through ShowGodLight and ShowMistEffect.
    /// </summary>
    GameObject godLightEffectObject;
    GameObject mistEffectObject;

    /// <summary>
    /// Spawned players are appended here; GetCurrentPlayerCharacter always reads index 0, so this
    /// list must not be empty once turns begin.
    /// </summary>
    List<PlayerCharacter> playerCharacterList = new List<PlayerCharacter>();
    /// <summary>
    /// Living enemies in turn order. OnEnemyKilled removes entries, possibly during the enemy turn,
    /// which is why enemyIndex is adjusted there.
    /// </summary>
    List<EnemyCharacter> enemyCharacterList = new List<EnemyCharacter>();
    /// <summary>
    /// Turn-based effect objects ticked by OnOneTurnPassed; they enter and leave through
    /// AddEffectObject and RemoveEffectObject.
    /// </summary>
    List<EffectObject> effectObjectList = new List<EffectObject>();

    /// <summary>
    /// The player character whose turn is being planned. OnGroundSelected sets it when a player
    /// tile is clicked with nothing selected; ProcessEnemyTurn, revival and SetNoSelectedCharacter
    /// clear it.
    /// </summary>
    PlayerCharacter selectedCharacter;
    /// <summary>
    /// Tiles that SetDisplayGround marked selectable; ClearAllSelectableGrounds unmarks exactly
    /// these and empties the list.
    /// </summary>
    List<Ground> selectableGroundList = new List<Ground>();

    /// <summary>
    /// Loot type names rolled on kills and turned into items when the mission completes.
    /// </summary>
    List<string> itemDropList = new List<string>();

    /// <summary>
    /// Fixed grid size; groundList, the world placement of tiles and every bounds check use these
    /// two values.
    /// </summary>
    int mapWidth = 100;
    int mapHeight = 100;

    Dungeon dungeonRef;

    /// <summary>
    /// Scratch flag for SetDisplayGround: CalculatePaths sets it before walking a line, and the
    /// first tile holding a non-player while a player target is given clears it.
    /// </summary>
    bool Attackview;

    /// <summary>
    /// True until the first focused selection, which creates the skill buttons once and passes
    /// false as the third LookAt argument; later focused selections pass true.
    /// </summary>
    bool isFirstTimeToFocus = true;

    /// <summary>
    /// Grid of tiles indexed [x, y]; cells whose dungeon tile is Unused stay null, so every reader
    /// must check for null.
    /// </summary>
    Ground[,] groundList;

    /// <summary>
    /// Incremented at the start of each player turn that has a living player, so the first turn is
    /// 1; it is also passed to quests when every monster has died.
    /// </summary>
    int turnNumber;
    int numberOfKills;
    int numberOfBossKills;

    Skill currentSelectedSkill;

    /// <summary>
    /// Snapshot of level, experience and gold taken in Start before any reward, exposed through the
    /// GetPrevious methods.
    /// </summary>
    int previousLevel;
    int previousExperience;
    int previousGold;
    /// <summary>
    /// Gold earned from kills in this battle; it reaches PlayerManager only when a non-training
    /// mission completes.
    /// </summary>
    int collectedGold;

    /// <summary>
    /// Set on every fifth kill by AddKill; inside this class only SetIncreaseDifficulty clears it.
    /// </summary>
    bool increaseDifficulty;

    /// <summary>
    /// Private copy of the stage's monster ids; SpawnEnemy removes the mini boss from this copy,
    /// leaving the stage data's list unchanged.
    /// </summary>
    List<uint> enemyIdList;
    /// <summary>
    /// Cursor into enemyCharacterList during the enemy turn: the enemy at enemyIndex - 1 is the one
    /// acting or the one that has just acted.
    /// </summary>
    int enemyIndex;

    /// <summary>
    /// Centre and size of the tile bounds in world units, computed in GenerateMap and used for the
    /// camera and background.
    /// </summary>
    Vector3 mapCenterPosition;
    Vector2 mapArea;

    /// <summary>
    /// Preview copy of the selected character that slides along the planned path; it exists only
    /// while the plan has more than one step.
    /// </summary>
    GameObject planningGhostObject;

    /// <summary>
    /// Set when a mission completes, fails or a challenge ends; it halts the enemy chain and keeps
    /// a later kill from completing the mission a second time.
    /// </summary>
    bool isGameEnded;

    bool isGamePausing = false;
    bool isVictoryInDungeon = false;

    /// <summary>
    /// Set after the revive ad attempt, whatever its outcome, so the revive offer appears only once
    /// per battle.
    /// </summary>
    bool isCharacterRevived = false;

    /// <summary>
    /// Weighted loot table built in Start; index 0 is always the empty-string entry that means no
    /// drop, because ReduceChanceForNothing keeps the order and GetLootType relies on it.
    /// </summary>
    List<KeyValuePair<string, float>> itemDropChanceList;
    /// <summary>
    /// Optional hooks: GhostCompleteAction fires when the planning ghost finishes a move,
    /// PlayerSelectGroundAction when an OnGroundSelected call reaches its end, and
    /// CompleteMissionAction when a mission completes.
    /// </summary>
    public System.Action GhostCompleteAction;
    public System.Action PlayerSelectGroundAction;
    public System.Action CompleteMissionAction;

    /// <summary>
    /// Effect prefabs loaded once in Awake and handed out through the matching getters, so other
    /// code can instantiate them without loading them again.
    /// </summary>
    UnityEngine.Object runningSmokeReferenceObject;
    UnityEngine.Object textMissReferenceObject;
    UnityEngine.Object damageTextReferenceObject;
    UnityEngine.Object criticalEffectReferenceObject;
    UnityEngine.Object hitEffectReferenceObject;

    /// <summary>
    /// Per-stage drop chances copied in Start; originalChanceForNothing keeps the unmodified
    /// no-drop weight so that ReduceChanceForNothing always works from the same base.
    /// </summary>
    float artifactDropChance;
    float equipmentDropChance;
    float skillScrollDropChance;
    float questItemDropChance;
    float originalChanceForNothing;

    /// <summary>
    /// Singleton guard: only the first GameManager registers itself and loads the shared effect
    /// prefabs; any later one destroys its GameObject.
    /// </summary>
    void Awake()
    {
        // UnityEngine.Object converts to false when null or destroyed, so a destroyed earlier
        // manager no longer counts as an existing instance.
        if (Instance)
        {
            Destroy(this.gameObject);
        }
        else
        {
            Instance = this;
            runningSmokeReferenceObject = Resources.Load("ParticleEffects/RunningSmoke");
            textMissReferenceObject = Resources.Load("ParticleEffects/Text_Miss");
            damageTextReferenceObject = Resources.Load("Prefabs/Effects/CriticalDamage");
            criticalEffectReferenceObject = Resources.Load("ParticleEffects/CriticalEffect");
            hitEffectReferenceObject = Resources.Load("Prefabs/Effects/HitEffect");
        }
    }

    /// <summary>
    /// Builds the battle in a fixed order: enemy pool and drop table first, then the reward
    /// snapshot, then the map, which spawns enemies and the player, then a pause with StartGame
    /// scheduled, and finally the tracking events.
    /// </summary>
    void Start()
    {
        audioSystem = AudioManagementSystem.Instance;

        dungeonRef = Singleton<DataManager>.Instance.GetDungeonData();

        audioSystem.Play_BGM_Dungeon();

        GameDataManager.StageInfo filteredStageInfo = Singleton<DataManager>.Instance.GetSelectedStageInfo();

        List<uint> tempEnemyIdList = filteredStageInfo.GetMonsterIdList();

        // An empty stage list falls back to every known enemy id, so random spawns still have a
        // pool to draw from.
        if (tempEnemyIdList.Count == 0)
        {
            tempEnemyIdList = Singleton<CharacterManager>.Instance.GetAllEnemyIdList();
        }

        enemyIdList = new List<uint>();
        foreach (uint id in tempEnemyIdList)
        {
            enemyIdList.Add(id);
        }

        artifactDropChance = filteredStageInfo.GetArtifactDropChance();
        equipmentDropChance = filteredStageInfo.GetEquipmentDropChance();

        skillScrollDropChance = filteredStageInfo.GetSkillScrollDropChance();
        questItemDropChance = filteredStageInfo.GetQuestItemDropChance();

        bool hasQuestItem = Singleton<QuestManager>.Instance.HasQuest(QuestManager.QuestType.COLLECT_ITEM);
        // The no-drop weight is what is left of 1: artifact 0.1, equipment 0.2 and scroll 0.1
        // leave 0.6, and an active collect-item quest with 0.05 lowers it to 0.55.
        float chanceForNothing = 1f - artifactDropChance - equipmentDropChance - skillScrollDropChance;

        if (hasQuestItem)
        {
            chanceForNothing -= questItemDropChance;
        }

        originalChanceForNothing = chanceForNothing;

        itemDropChanceList = new List<KeyValuePair<string, float>>();
        // Order matters: the no-drop entry goes first because GetLootType treats index 0 as
        // nothing, and the quest item entry is added only while a collect-item quest is active.
        itemDropChanceList.Add(new KeyValuePair<string, float>(string.Empty, chanceForNothing));
        itemDropChanceList.Add(new KeyValuePair<string, float>("Artifact", artifactDropChance));
        itemDropChanceList.Add(new KeyValuePair<string, float>("Equipment", equipmentDropChance));
        itemDropChanceList.Add(new KeyValuePair<string, float>("SkillScroll", skillScrollDropChance));

        if (hasQuestItem)
        {
            itemDropChanceList.Add(new KeyValuePair<string, float>("QuestItem", questItemDropChance));
        }

        Character.CharacterStatus status = Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus();

        previousLevel = status.GetCharacterLevel();
        previousExperience = status.GetCurrentExperience();
        previousGold = Singleton<PlayerManager>.Instance.GetGold();

        collectedGold = 0;
        GameUiManager.Instance.ShowKillValue(0);

        isGameEnded = false;
        // GenerateMap spawns enemies and the player, so the enemy pool and the drop chances set
        // above must be ready before this call.
        GenerateMap(filteredStageInfo.GetPlayerStartingEntrance());

        // Time.timeScale stays 0 until StartGame; the delayed call is set to ignore the time scale
        // so it still fires after 0.1 seconds of real time.
        PauseGame();

        LeanTween.delayedCall(0.1f, StartGame).setIgnoreTimeScale(true);

        // Collect data for GATracking
        string weaponlist = string.Empty;

        // Reports the first equipped sword, bow or staff; items of other types are passed over and
        // ids with no owned item are skipped.
        foreach (uint equipId in Singleton<DataManager>.Instance.GetEquippedItemList())
        {
            EquitableItem weapon = Singleton<DataManager>.Instance.GetItemOwned(equipId);

            if (weapon == null) continue;

            if (weapon.GetInfo().GetItemType() == ItemData.ItemType.sword)
            {
                weaponlist = "Sword";
                break;
            }

            if (weapon.GetInfo().GetItemType() == ItemData.ItemType.Bow)
            {
                weaponlist = "Bow";
                break;
            }

            if(weapon.GetInfo().GetItemType() == ItemData.ItemType.staff)
            {
                weaponlist = "Staff";
                break;
            }
        }

        // Fall back value in case of a bug
        if (weaponlist == string.Empty)
        {
            weaponlist = "Sword";
        }

        GooglePlayServiceController.Instance.GATrackEvent("Character", "Weapon Type Selection", weaponlist);

        // Each equipped skill whose info is found is reported by its name.
        foreach (uint skillId in Singleton<DataManager>.Instance.GetSkillList())
        {
            Skill.SkillInfo skillInfo = Singleton<SkillManager>.Instance.GetSkillInfo(skillId);

            if (skillInfo == null) continue;

            string skillID = skillInfo.GetSkillName();
            GooglePlayServiceController.Instance.GATrackEvent("Character", "Skill Selection", skillID);
        }

        // Marks the battle start; the durations reported on win and loss are measured from
        // StartSessionTime.
        GooglePlayServiceController.Instance.StartSession();
    }

    /// <summary>
    /// Undoes the pause set in Start, then begins turn one and removes the loading screen.
    /// </summary>
    void StartGame()
    {
        ResumeGame();
        StartPlayerTurn();
        GameUiManager.Instance.HideLoadingScreen();
    }

    void Update()
    {
        // Escape opens a surrender prompt; only the yes handler leaves the battle, and the no
        // button has no handler.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MessageBox.ShowMessageYesNo(canvasRef, "Prefabs/Ui/Repeated/MessageBoxYesNo", "Surrender", "Are you sure you want to leave the dungeon and go back to town?", (MessageEvent _event) =>
            {
                MessageBox.Close(_event);
                GoToMainMenu();
            }, null);
        }
    }

    /// <summary>
    /// Spawns the player from the saved status, with stats at the level from DataManager, the
    /// equipped skill list and a random unblocked facing.
    /// </summary>
    public void SpawnPlayer(Ground targetGround)
    {
        Character.CharacterStatus status = Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus();
        int characterLevel = Singleton<DataManager>.Instance.GetCharacterLevel();

        this.SpawnCharacter(true, characterLevel, status.GetSelectedCharacterInfo(), status.GetCurrentCharacterStats(characterLevel), targetGround, Character.FacingAngles.NONE, Singleton<DataManager>.Instance.GetSkillList());
    }

    /// <summary>
    /// Chooses a monster id and level for one enemy, builds its status and hands it to
    /// SpawnCharacter. Boss spawns use the stage's boss id and level; training spawns always use
    /// the first stage monster at level 1 facing up, so a training stage needs a non-empty monster
    /// list.
    /// </summary>
    public void SpawnEnemy(Ground targetGround, Character.FacingAngles facingAngle, bool boss)
    {
        uint monsterId = 0;
        int monsterLevel = 0;
        Character.FacingAngles selectedFacingAngle = facingAngle;
        GameDataManager.StageInfo data = Singleton<DataManager>.Instance.GetSelectedStageInfo();

        if (boss)
        {
            monsterId = data.GetBossMonsterId();
            monsterLevel = data.GetBossMonsterLevel();
        }
        else
        {
            if (dungeonRef.GetDifficultyMode() == Dungeon.Mode.Training)
            {
                selectedFacingAngle = Character.FacingAngles.UP;
                monsterId = data.GetMonsterIdList()[0];
                monsterLevel = 1;
            }
            else
            {
                // Outside challenge mode, the mini boss is spawned at most once per battle. It is taken
                // first and then removed from the pool, and later spawns draw at random from what
                // is left.
                if (!Singleton<DataManager>.Instance.GetIsChallengeMode() && enemyIdList.Contains(DataManager.MINI_BOSS_ID))
                {
                    monsterId = DataManager.MINI_BOSS_ID;
                    enemyIdList.Remove(DataManager.MINI_BOSS_ID);
                }
                else
                {
                    monsterId = enemyIdList[Random.Range(0, enemyIdList.Count)];
                }

                // Random.Range with ints excludes the upper bound, hence the + 1: minimum 3 and
                // maximum 5 give 3, 4 or 5. In challenge mode every five kills add one level, so
                // 12 kills add 2.
                monsterLevel = Random.Range(data.GetMonsterLevelMinimum(), data.GetMonsterLevelMaximum() + 1);
                if (Singleton<DataManager>.Instance.GetIsChallengeMode())
                {
                    monsterLevel += numberOfKills / 5;
                }
            }
        }

        Character.CharacterStatus currentStatus = new Character.CharacterStatus(monsterId, monsterLevel);
        SpawnCharacter(false, currentStatus.GetCharacterLevel(), currentStatus.GetSelectedCharacterInfo(), currentStatus.GetCurrentCharacterStats(), targetGround, selectedFacingAngle);
    }

    /// <summary>
    /// Instantiates the prefab named by the character info, registers it in the matching list and
    /// places it on the tile. Registration happens before SetUp, and for the player the info panel
    /// receives the character before SetUp and is refreshed after it.
    /// </summary>
    public void SpawnCharacter(bool isPlayer, int characterLevel, CharacterInfo selectedCharacterInfo, CharacterStats selectedCharacterStats, Ground targetGround, Character.FacingAngles facingAngle, List<uint> selectedSkillIdList = null)
    {
        GameObject spawnedObject = (GameObject)Instantiate(Resources.Load(selectedCharacterInfo.GetCharacterPrefabPath()));
        Character spawnedCharacter = spawnedObject.GetComponent<Character>();

        // Training battles ignore artifact stats for every spawned character, player and enemy
        // alike.
        if (dungeonRef.GetDifficultyMode() == Dungeon.Mode.Training)
        {
            spawnedCharacter.SetIsArtifactStatsIgnored(true);
        }

        if (isPlayer)
        {
            AddPlayerCharacter(spawnedCharacter as PlayerCharacter);
            GameUiManager.Instance.inGameCharacterInfoRef.SetSelectedCharacter(spawnedCharacter);
        }
        else
        {
            AddEnemyCharacter(spawnedCharacter as EnemyCharacter);
        }

        spawnedCharacter.SetUp(selectedCharacterInfo, selectedCharacterStats, isPlayer, characterLevel, facingAngle, selectedSkillIdList);

        if (isPlayer)
        {
            GameUiManager.Instance.inGameCharacterInfoRef.UpdateCharacterInfo();
        }

        spawnedObject.tag = "Unit";
        // Characters stand half a unit above the tile origin, the same height as the tile
        // colliders.
        spawnedObject.transform.position = new Vector3(targetGround.transform.position.x, 0.5f, targetGround.transform.position.z);

        // TempGround starts on the spawn tile because planning in OnGroundSelected extends paths
        // from TempGround.
        spawnedCharacter.TempGround = targetGround;
        spawnedCharacter.ChangeGround(targetGround);

        // SpawnPlayer always passes NONE, and SpawnSystem passes NONE for both door and map
        // spawns, so only training enemies get a fixed facing.
        if (facingAngle == Character.FacingAngles.NONE)
        {
            spawnedCharacter.FaceToRandomUnblockedAngle();
        }
    }

    /**
    * Add one more enemy in the map
    * 
    * @param {spawnGround} ground to spawn on, or null to pick a door of the player's room
    * @return {void}
    **/
    public void SpawnSystem(Ground spawnGround, bool boss)
    {
        // Spawning needs fewer than five living enemies; the turn test passes for every turn
        // number, so the enemy count alone limits it.
        if (enemyCharacterList.Count < 5 && turnNumber % 1 == 0)
        {
            if (Singleton<DataManager>.Instance.GetSpawnEnemies())
            {
                // Number of characters = max - total kills
                if (Singleton<DataManager>.Instance.GetTotalEnemies() > (enemyCharacterList.Count + numberOfKills) || Singleton<DataManager>.Instance.GetTotalBosses() > numberOfBossKills)
                {

                    // Door directions 1 to 4 are drawn in random order without repeats until one
                    // has an empty tile; if all four are occupied the last one drawn is kept and
                    // rejected by the check below. The doors come from the room of the player's
                    // current tile, so this search needs a spawned player.
                    List<int> randomSpawnDoorOrder = new List<int> { 1, 2, 3, 4 };
                    if (spawnGround == null)
                    {
                        do
                        {
                            int randomIndex = Random.Range(0, randomSpawnDoorOrder.Count);
                            int value = randomSpawnDoorOrder[randomIndex];
                            randomSpawnDoorOrder.RemoveAt(randomIndex);

                            int roomIndex = GetCurrentPlayerCharacter().CurrentGround.GetRoomIndex();
                            int spawnPosX = (int)dungeonRef.GetDoorInRoom(roomIndex, (Dungeon.Direction)value).position.x;
                            int spawnPosY = (int)dungeonRef.GetDoorInRoom(roomIndex, (Dungeon.Direction)value).position.y;
                            spawnGround = this.GetGround(spawnPosX, spawnPosY);
                        } while (spawnGround.GetOccupier() != null && randomSpawnDoorOrder.Count > 0);
                    }

                    // Spawns only onto an empty, unblocked tile; otherwise no enemy appears this
                    // time.
                    if (spawnGround != null && spawnGround.GetOccupier() == null && !spawnGround.GetIsBlocked())
                    {
                        SpawnEnemy(spawnGround, Character.FacingAngles.NONE, boss);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Central click handler, also called by code with isPlayerInput false to reselect the player.
    /// In info mode it only shows or hides character info. Otherwise a click on a player with
    /// nothing selected starts planning, and with a selection the click becomes an undo, a move
    /// step, a skill target or an attack, tested in that order.
    /// </summary>
    public void OnGroundSelected(Ground selectedGround, bool focusOnCharacter = false, bool isPlayerInput = true, bool isUndoAction = false)
    {
        Character character = selectedGround.GetOccupier();

        if (GameUiManager.Instance.GetIsInfoEnabled())
        {
            if (character != null)
            {
                GameUiManager.Instance.ShowCharacterInfo(character);
            }
            else
            {
                GameUiManager.Instance.HideCharacterInfo();
            }
        }
        else if (isPlayerInput)
        {
            // Player clicks are ignored while an execution runs or input is disabled; calls with
            // isPlayerInput false skip these checks.
            if (InputManager.Instance.GetIsExecuting())
            {
                return;
            }

            if (!InputManager.Instance.GetIsInputEnabled())
            {
                return;
            }
        }

        // Info mode never changes the plan, whatever the caller.
        if (GameUiManager.Instance.GetIsInfoEnabled())
        {
            return;
        }

        if (selectedCharacter == null)
        {
            if (character != null)
            {
                if (character.GetIsPlayer())
                {
                    // Planning starts on the character's current tile: TempGround marks the end of
                    // the planned path, the first path entry is the tile it stands on, and
                    // moveToComplete redisplays the paths after a move.
                    selectedCharacter = character as PlayerCharacter;
                    selectedCharacter.TempGround = selectedCharacter.CurrentGround;

                    selectedCharacter.moveToComplete = ShowPaths;

                    selectedCharacter.AddPath(selectedCharacter.CurrentGround);
                    selectedCharacter.AddSelectedGround(selectedCharacter.CurrentGround);

                    GameUiManager.Instance.ShowSkillPanel();

                    if (focusOnCharacter)
                    {
                        gameViewCameraRef.LookAt(selectedCharacter.transform.position, true, !isFirstTimeToFocus, GameUiManager.Instance.ShowPlayerTurn);

                        if (isFirstTimeToFocus)
                        {
                            isFirstTimeToFocus = false;
                            GameUiManager.Instance.CreateSkillButtons(selectedCharacter);
                        }
                    }
                }
            }
        }
        else // if (selectedCharacter != null)
        {
            // Undo removes the newest step first: a pending skill selection, else the last action
            // queued on the path's end tile. Only when neither exists does the undo go on to trim
            // the path below.
            if (isUndoAction)
            {
                selectedCharacter.ClearCurrentAttackableGroundList();

                if (currentSelectedSkill != null)
                {
                    currentSelectedSkill.OnSkillCancelled();
                    HideSelectedSkillButtonHighlight();
                    currentSelectedSkill = null;

                    GameUiManager.Instance.UpdateActionPoint(selectedCharacter);
                    gameViewCameraRef.LookAt(selectedCharacter.TempGround.transform.position, true, true, DelayToShowPaths);

                    return;
                }
                else if (selectedCharacter.TempGround.GetActionDataListLength() > 0)
                {
                    selectedCharacter.TempGround.RemoveLastAddedActionData(selectedCharacter);
                    GameUiManager.Instance.UpdateActionPoint(selectedCharacter);
                    gameViewCameraRef.LookAt(selectedCharacter.TempGround.transform.position, true, true, DelayToShowPaths);

                    return;
                }
            }

            // Move step: the tile must be reachable or already on the path, must not be castable,
            // and must be empty or hold a player while the selected character may move and is not
            // confused.
            if ((selectedGround.GetIsSelectable() || selectedGround.GetIsUsed()) && (character == null || (character.GetIsPlayer() && selectedCharacter.GetIsMoveEnabled() && !selectedCharacter.GetIsConfusing())) && !selectedGround.GetIsCastable())
            {
                selectedCharacter.ClearCurrentAttackableGroundList();

                if (currentSelectedSkill != null)
                {
                    currentSelectedSkill.OnSkillCancelled();
                    HideSelectedSkillButtonHighlight();
                    currentSelectedSkill = null;
                }

                bool hasModifiedPath = false;

                // A tile already on the path changes it only as an undo, cutting the path back to
                // that tile; a new tile extends the path from its current end.
                if (selectedGround.GetIsUsed())
                {
                    if (isUndoAction)
                    {
                        selectedCharacter.RemovePathTo(selectedGround);
                        hasModifiedPath = true;
                    }
                }
                else
                {
                    // With no target character, CalculatePaths appends each reachable tile on the
                    // straight line to the path through PathHistory.
                    CalculatePaths(selectedCharacter.TempGround.GetGroundPosition(), selectedGround.GetGroundPosition(), null);
                    hasModifiedPath = true;
                }

                if (hasModifiedPath)
                {
                    selectedCharacter.TempGround = selectedGround;
                    selectedCharacter.AddSelectedGround(selectedGround);

                    // With more than one step, the ghost slides to the new end at 0.05 seconds per
                    // unit of distance, so a 4-unit move takes 0.2 seconds; keeping only the yaw
                    // keeps the ghost upright.
                    if (selectedCharacter.GetPathHistoryCount() > 1)
                    {
                        if (planningGhostObject == null)
                        {
                            CreatePlanningGhost();
                        }

                        Transform planningGhostTransform = planningGhostObject.transform;
                        Vector3 targetPos = selectedGround.transform.position + new Vector3(0, 0.5f, 0);
                        Vector3 movingDirection = selectedGround.transform.position - planningGhostTransform.position;
                        float duration = movingDirection.magnitude * 0.05f;

                        planningGhostTransform.rotation = Quaternion.LookRotation(movingDirection);
                        planningGhostTransform.eulerAngles = new Vector3(0, planningGhostTransform.eulerAngles.y, 0);

                        ClearAllSelectableGrounds();

                        // Selectable tiles are cleared before the tween, and the paths come back
                        // only after the camera has settled on the ghost's new position.
                        LeanTween.move(planningGhostObject, targetPos, duration)
                        .setOnComplete(() =>
                        {
                            if (this.GhostCompleteAction != null)
                            {
                                this.GhostCompleteAction();
                            }


                            gameViewCameraRef.LookAt(planningGhostTransform.position, true, true, DelayToShowPaths);
                        });
                    }
                    else
                    {
                        // A path cut back to a single entry returns the view to the character and
                        // removes the ghost.
                        gameViewCameraRef.LookAt(selectedCharacter.transform.position, true, true, null);
                        DestroyPlanningGhost();
                    }
                }

                GameUiManager.Instance.UpdateHitpoint(selectedCharacter);
                GameUiManager.Instance.UpdateActionPoint(selectedCharacter);

                // A one-entry path has no ghost tween to redraw the paths, so they are cleared and
                // redrawn after the camera refocuses on the character.
                if (selectedCharacter.GetPathHistoryCount() <= 1)
                {
                    ClearAllSelectableGrounds();
                    gameViewCameraRef.LookAt(selectedCharacter.transform.position, true, true, DelayToShowPaths);
                }
            }
            else if (currentSelectedSkill != null && selectedGround.GetIsCastable() && selectedCharacter.GetIsSkillEnabled())
            {
                // Only TargetableSkill is handled here, so a click for another skill type has no
                // effect; a skill that must target a character also needs an occupied tile.
                if (currentSelectedSkill is TargetableSkill)
                {
                    TargetableSkill targetableSkill = currentSelectedSkill as TargetableSkill;
                    bool isGroundSelectable = false;

                    if (targetableSkill.GetMustSelectTarget())
                    {
                        if (character != null)
                        {
                            isGroundSelectable = true;
                        }
                    }
                    else
                    {
                        isGroundSelectable = true;
                    }

                    if (isGroundSelectable)
                    {
                        // A character target is marked and, for an enemy, added to its being-cast
                        // tally; a ground skill marks the tile instead. Either way the skill
                        // selection ends and the paths are redrawn.
                        if (targetableSkill.GetMustSelectTarget())
                        {
                            currentSelectedSkill.OnTargetSelected(character);
                            selectedGround.SetIsMarkedAsCastTarget(true);

                            if (character is EnemyCharacter)
                            {
                                EnemyCharacter enemyCharacter = character as EnemyCharacter;
                                enemyCharacter.SetNumberOfBeingCasted(enemyCharacter.GetNumberOfBeingCasted() + 1);
                            }
                        }
                        else
                        {
                            currentSelectedSkill.OnGroundSelected(selectedGround);
                            selectedGround.SetIsMarkedAsCastGround(true);
                        }

                        GameUiManager.Instance.UpdateActionPoint(selectedCharacter);

                        ClearAllSelectableGrounds();

                        HideSelectedSkillButtonHighlight();
                        currentSelectedSkill = null;

                        ShowPaths();
                    }
                }
            }
            else if (selectedGround.GetIsAttackable() && selectedCharacter.GetIsAttackEnabled() && selectedCharacter.GetCurrentActionPoint() >= selectedCharacter.GetCurrentStats().GetAttackCost())
            {
                if (currentSelectedSkill != null)
                {
                    currentSelectedSkill.OnSkillCancelled();
                    HideSelectedSkillButtonHighlight();
                    currentSelectedSkill = null;
                }

                // The action data gets its own list of the attackable tiles, which stays as it is
                // when the character's list is cleared below.
                List<Ground> tempGroundList = selectedCharacter.GetCurrentAttackableGroundList();
                List<Ground> attackableGroundList = new List<Ground>();

                foreach (Ground ground in tempGroundList)
                {
                    attackableGroundList.Add(ground);
                }

                // The attack is queued on the path's end tile, so it is made from where the
                // planned moves finish.
                selectedCharacter.TempGround.AddActionData(new Ground.ActionAttackData(character, attackableGroundList));

                // Per-turn tally of planned attacks on this enemy; OnExecutionComplete sets it
                // back to zero.
                if (character is EnemyCharacter)
                {
                    EnemyCharacter enemyCharacter = character as EnemyCharacter;
                    enemyCharacter.SetNumberOfBeingAttacked(enemyCharacter.GetNumberOfBeingAttacked() + 1);
                }

                selectedCharacter.AddSelectedAttackTarget(character);
                character.CurrentGround.SetIsMarkedAsAttackTarget(true);

                GameUiManager.Instance.UpdateActionPoint(selectedCharacter);

                ClearAllSelectableGrounds();
                selectedCharacter.ClearCurrentAttackableGroundList();

                ShowPaths();
            }
        }

        if (PlayerSelectGroundAction != null)
        {
            PlayerSelectGroundAction();
        }
    }

    /// <summary>
    /// Requires currentSelectedSkill to be set; each caller checks it for null first and clears it
    /// right after.
    /// </summary>
    void HideSelectedSkillButtonHighlight()
    {
        GameUiManager.Instance.GetSkillButton(currentSelectedSkill.GetInfo().GetSkillId()).HideSelectedHighlight();
    }

    /// <summary>
    /// Loads the selected character's prefab path with a _Ghost suffix and places it half a unit
    /// up; nothing happens without a selected character.
    /// </summary>
    public void CreatePlanningGhost()
    {
        if (selectedCharacter != null)
        {
            planningGhostObject = Instantiate(Resources.Load(selectedCharacter.GetBasicInfo().GetCharacterPrefabPath() + "_Ghost")) as GameObject;
            planningGhostObject.transform.position = selectedCharacter.transform.position + new Vector3(0, 0.5f, 0);
        }
    }

    /// <summary>
    /// Once Destroy takes effect, Unity's null comparison treats the field as null, so the next
    /// multi-step plan creates a fresh ghost.
    /// </summary>
    public void DestroyPlanningGhost()
    {
        if (planningGhostObject != null)
        {
            Destroy(planningGhostObject);
        }
    }

    /// <summary>
    /// Only hits on the current player refresh the hit point display.
    /// </summary>
    public void OnCharacterBeingAttacked(Character targetCharacter)
    {
        Character playerCharacter = GetCurrentPlayerCharacter();

        if (targetCharacter == playerCharacter)
        {
            GameUiManager.Instance.UpdateHitpoint(playerCharacter);
        }
    }

    /// <summary>
    /// Runs after the player's plan has executed: it releases the camera, zeroes the per-turn
    /// attack and cast tallies on enemies and, unless the win condition holds, starts the enemy
    /// turn after 0.5 seconds. Invoke finds ProcessEnemyTurn by its name, so that method must keep
    /// it.
    /// </summary>
    public void OnExecutionComplete()
    {
        gameViewCameraRef.UnfollowLastTarget();

        if (gameViewCameraRef.GetIsZoomingIn())
        {
            gameViewCameraRef.ZoomOutToNormal();
        }

        foreach (EnemyCharacter enemyCharacter in enemyCharacterList)
        {
            enemyCharacter.SetNumberOfBeingAttacked(0);
            enemyCharacter.SetNumberOfBeingCasted(0);
        }

        if (!CheckForWinningCondition())
        {
            base.Invoke("ProcessEnemyTurn", 0.5f);
        }
    }

    /// <summary>
    /// Both quotas must be met: 10 enemies and 1 boss need 10 kills and 1 boss kill, while a stage
    /// with 0 bosses needs only the enemy count.
    /// </summary>
    bool CheckForWinningCondition()
    {
        return (numberOfKills >= Singleton<DataManager>.Instance.GetTotalEnemies() && numberOfBossKills >= Singleton<DataManager>.Instance.GetTotalBosses());
    }

    /// <summary>
    /// Used as a camera callback; in tutorial mode it does nothing.
    /// </summary>
    public void DelayToShowPaths()
    {
        if (!Singleton<DataManager>.Instance.GetIsTutorialMode())
        {
            ShowPaths();
            GameUiManager.Instance.UpdateSkillButtonsWithCondition();
        }
    }

    /// <summary>
    /// Requires a selected character.
    /// </summary>
    public void ShowPaths()
    {
        selectedCharacter.ViewPaths();
    }

    /// <summary>
    /// The defaults hide both kinds; a pending skill selection is cancelled in every case.
    /// </summary>
    public void HidePaths(bool hideAttackPath = true, bool hideMovePath = true)
    {
        if (hideMovePath)
        {
            ClearAllSelectableGrounds();
        }

        if (hideAttackPath)
        {
            selectedCharacter.ClearCurrentAttackableGroundList();
        }

        if (currentSelectedSkill != null)
        {
            currentSelectedSkill.OnSkillCancelled();
            HideSelectedSkillButtonHighlight();
            currentSelectedSkill = null;
        }
    }

    /**
    * Check all tiles around by in order L->R->U->D, re-assign and mark tiles
    * 
    * @param {_start, _end} indices in array
    * @return {void}
    **/
    public void CalculatePaths(Character.UnitPosition _start, Character.UnitPosition _end, Character targetCharacter)
    {
        // Coordinates outside the grid end the call without marking anything.
        int startX = _start.GetX(), startY = _start.GetY();
        int endX = _end.GetX(), endY = _end.GetY();
        if (startX < 0 || startX >= mapWidth) return;
        if (startY < 0 || startY >= mapHeight) return;
        if (endX < 0 || endX >= mapWidth) return;
        if (endY < 0 || endY >= mapHeight) return;

        // Only allow to move straight, no diagonal allowed
        int actionPoint = selectedCharacter.GetCurrentActionPoint();
        // Walks from the tile next to the start toward the end, one tile per action point,
        // stopping at the first inaccessible tile: start (5,5), end (9,5) and 3 points visit x =
        // 6, 7 and 8. A start and end that differ in both coordinates match neither block, so
        // nothing is added.
        if (startY == endY)
        {
            if (startX < endX)
            {
                Attackview = true;
                for (int i = startX + 1; i <= endX && i <= startX + actionPoint; i++)
                {
                    if (!IsGroundAccessible(groundList[i, startY])) break;
                    SetDisplayGround(i, startY, targetCharacter);
                }
            }
            else if (startX > endX)
            {
                Attackview = true;
                for (int i = startX - 1; i >= endX && i >= startX - actionPoint; i--)
                {
                    if (!IsGroundAccessible(groundList[i, startY])) break;
                    SetDisplayGround(i, startY, targetCharacter);
                }
            }
            else
            {
                SetDisplayGround(startX, startY, targetCharacter);
            }
        }

        if (startX == endX)
        {
            if (startY < endY)
            {
                Attackview = true;
                for (int i = startY + 1; i <= endY && i <= startY + actionPoint; i++)
                {
                    if (!IsGroundAccessible(groundList[startX, i])) break;
                    SetDisplayGround(startX, i, targetCharacter);

                }
            }
            else if (startY > endY)
            {
                Attackview = true;
                for (int i = startY - 1; i >= endY && i >= startY - actionPoint; i--)
                {
                    if (!IsGroundAccessible(groundList[startX, i])) break;
                    SetDisplayGround(startX, i, targetCharacter);
                }
            }
            else
            {
                SetDisplayGround(startX, startY, targetCharacter);
            }
        }
    }

    /// <summary>
    /// A tile stops the walk when it is missing, blocked or already on the path, or when the
    /// selected character's attack range is above zero and a non-player stands on it.
    /// </summary>
    bool IsGroundAccessible(Ground selectedGround)
    {
        if (selectedGround == null) return false;

        bool isPlacable = true;

        if (selectedGround.GetIsBlocked())
        {
            isPlacable = false;
        }

        if (selectedGround.GetIsUsed())
        {
            isPlacable = false;
        }

        // For ranged attack, enemies cannot move through players
        if (selectedCharacter.GetCurrentStats().GetAttackRange() > 0 && selectedGround.GetOccupier() != null && !selectedGround.GetOccupier().GetIsPlayer())
        {
            isPlacable = false;
        }

        return isPlacable;
    }

    /// <summary>
    /// With a living target, tiles are only marked selectable, and only for a player target: the
    /// first tile holding a non-player clears Attackview and is skipped, while later empty or
    /// player tiles on the line are still marked. Without a living target the tile is appended to
    /// the selected character's path instead.
    /// </summary>
    void SetDisplayGround(int _x, int _y, Character targetCharacter)
    {
        if (targetCharacter != null && !targetCharacter.GetIsDead())
        {
            if (targetCharacter.GetIsPlayer())
            {
                // To prevent players being blocked by players
                if (groundList[_x, _y].GetOccupier() != null && !groundList[_x, _y].GetOccupier().GetIsPlayer() && Attackview)
                {
                    Attackview = false;
                }
                else if (groundList[_x, _y].GetOccupier() == null || groundList[_x, _y].GetOccupier().GetIsPlayer())
                {
                    groundList[_x, _y].SetIsSelectable(true);
                    selectableGroundList.Add(groundList[_x, _y]);
                }
            }
        }
        else
        {
            PathHistory(_x, _y);
        }
    }

    // Player selected movement history
    void PathHistory(int _x, int _y)
    {
        Ground selectedGround = GetGround(_x, _y);

        // The tile is highlighted only when AddPath accepts it.
        if (selectedCharacter.AddPath(selectedGround))
        {
            selectedGround.UpdateGroundHighlight();
        }
    }

    /**
    * Start creating map by inializing Ground class
    *
    * @return {void}
    **/
    void GenerateMap(Dungeon.Direction direction)
    {
        // Builds one Ground per used dungeon tile, spawns enemies on the dungeon's enemy and boss
        // tiles, sizes the camera, places lighting effects and floor blocks, and spawns the player
        // last at the door of room 0 in the given direction.
        groundList = new Ground[mapWidth, mapHeight];
        Vector2 startPosition = dungeonRef.GetDoorInRoom(0, direction).position;

        UnityEngine.Object block = Resources.Load("Prefabs/Environments/Floor/" + Singleton<WallTileManager>.Instance.GetFloorPrefab());

        GameObject ground = new GameObject();
        ground.name = "Ground";

        float xMin = 999999;
        float xMax = -999999;
        float zMin = 999999;
        float zMax = -999999;

        for (int j = 0; j < mapHeight; j++)
        {
            for (int i = 0; i < mapWidth; i++)
            {
                if (dungeonRef.GetTile(i, j) != Dungeon.Tile.Unused)
                {
                    GameObject clone = new GameObject();

                    // For raycast selection to ground
                    BoxCollider tempBoxCollider = clone.AddComponent<BoxCollider>();
                    // A thin collider half a unit up gives raycasts something to hit on each tile.
                    tempBoxCollider.center = new Vector3(0, 0.5f, 0);
                    tempBoxCollider.size = new Vector3(1.0f, 0.05f, 1.0f);

                    clone.tag = "Ground";
                    // Grid index to world uses integer division: (100 - 1) / 2 is 49, so x = i -
                    // 49 and z = 49 - j; tile (0, 0) sits at (-49, 0, 49) and tile (99, 99) at
                    // (50, 0, -50). The name keeps the grid index.
                    clone.transform.position = new Vector3(i - ((mapWidth - 1) / 2), 0f, (((mapHeight - 1) / 2) - j));
                    clone.name = i + "-" + j;
                    clone.transform.SetParent(ground.transform);

                    Ground script = clone.AddComponent<Ground>();
                    script.Init(dungeonRef, i, j);
                    script.SetIsClickable(true);

                    groundList[i, j] = script;

                    float xPosition = script.transform.position.x;
                    float zPosition = script.transform.position.z;

                    // The bounds collect the world extent of the used tiles only.
                    if (xPosition < xMin)
                    {
                        xMin = xPosition;
                    }
                    if (xPosition > xMax)
                    {
                        xMax = xPosition;
                    }
                    if (zPosition < zMin)
                    {
                        zMin = zPosition;
                    }
                    if (zPosition > zMax)
                    {
                        zMax = zPosition;
                    }
                }
            }
        }

        // Spawn enemy
        foreach (Dungeon.RemovableObject removableObject in dungeonRef.GetRemoveableObjectList())
        {
            // Enemy and boss tiles go through SpawnSystem with a fixed tile, which skips the door
            // search; that matters because the player is spawned only at the end of this method
            // and the door search reads the current player. The five-enemy cap and the kill quotas
            // still apply.
            Ground spawnGround = groundList[removableObject.GetX(), removableObject.GetY()];

            if (dungeonRef.GetTile(removableObject.GetX(), removableObject.GetY()) == Dungeon.Tile.Enemy)
            {
                SpawnSystem(spawnGround, false);
            }

            if (dungeonRef.GetTile(removableObject.GetX(), removableObject.GetY()) == Dungeon.Tile.Boss)
            {
                SpawnSystem(spawnGround, true);
            }
        }

        float xMiddle = (xMax + xMin) * 0.5f;
        float zMiddle = (zMax + zMin) * 0.5f;

        mapCenterPosition = new Vector3(xMiddle, 0, zMiddle);
        // Each tile is one unit wide, hence the + 1: xMin -10 and xMax 5 give a width of 16.
        mapArea = new Vector2(xMax - xMin + 1, zMax - zMin + 1);
        gameViewCameraRef.SetUp(mapArea);
        // The background sits 13 units below the map centre.
        backgroundRef.position = new Vector3(mapCenterPosition.x, -13f, mapCenterPosition.z);

        // Instantiate god lights
        if (Singleton<DataManager>.Instance.GetSelectedZoneId() == 2)
        {
            mistEffectObject = Instantiate(Resources.Load("ParticleEffects/DungeonMist_2")) as GameObject;
            godLightEffectObject = Instantiate(Resources.Load("ParticleEffects/GodLightEffect2")) as GameObject;
        }
        else
        {
            mistEffectObject = Instantiate(Resources.Load("ParticleEffects/DungeonMist_1")) as GameObject;
            godLightEffectObject = Instantiate(Resources.Load("ParticleEffects/GodLightEffect")) as GameObject;
        }

        godLightEffectObject.transform.position = mapCenterPosition;
        godLightEffectObject.transform.localEulerAngles = new Vector3(330, 90, 270);

        // Instantiate mist
        mistEffectObject.transform.position = new Vector3(xMiddle, 1.0f, zMax);

        // The effects are created in every case and then shown or hidden from the saved VFX
        // setting.
        bool isVFXEnabled = Singleton<PlayerManager>.Instance.GetVFXSetting();

        ShowGodLight(isVFXEnabled);
        ShowMistEffect(isVFXEnabled);
        ShowDirectionalLight(isVFXEnabled);

        if (Singleton<DataManager>.Instance.GetIsChallengeMode())
        {
            GameUiManager.Instance.ShowKillBoard();
        }

        // Floor
        for (int i = 0; i < dungeonRef.GetRoomlist().Count; i++)
        {
            // One floor block per room rect. Rect fields are floats, so the offset divides in
            // floating point: width 10 gives (100 - 10 - 1) / 2 = 44.5, and a room at x 20 lands
            // at -24.5.
            Rect currentRoom = dungeonRef.GetRoomlist()[i];
            GameObject cloneblock = Instantiate(block) as GameObject;
            cloneblock.transform.SetParent(mapContainerRef, false);
            cloneblock.transform.localPosition = new Vector3(currentRoom.x - (mapWidth - currentRoom.width - 1) / 2, 0.44f, ((mapHeight - currentRoom.height - 1) / 2) - currentRoom.y);
            cloneblock.transform.localScale = Vector3.one * 1.2f;
            cloneblock.name = Singleton<WallTileManager>.Instance.GetFloorPrefab();
        }

        // Sort tiles by layer
        MyCollection.SortChildren(mapContainerRef.gameObject);

        // Combine static geometry for floor and wall prefabs for better performance
        StaticBatchingUtility.Combine(mapContainerRef.gameObject);

        // startPosition holds grid indices, not world coordinates, so it indexes groundList
        // directly.
        SpawnPlayer(groundList[(int)startPosition.x, (int)startPosition.y]);
    }

    /// <summary>
    /// Unmarks only the tiles recorded in selectableGroundList, not every tile on the grid.
    /// </summary>
    public void ClearAllSelectableGrounds()
    {
        foreach (Ground ground in selectableGroundList)
        {
            ground.SetIsSelectable(false);
        }

        selectableGroundList.Clear();
    }

    /**
    * Player signaled complete action, now make
    * all occupying characters play accordingly
    *
    * @return {void}
    **/
    void ProcessEnemyTurn()
    {
        // The plan is dropped and input locked before the board is reset, so player clicks during
        // the enemy turn return early in OnGroundSelected.
        if (selectedCharacter != null)
        {
            selectedCharacter.RemoveEntirePath();
            selectedCharacter = null;
        }

        InputManager.Instance.SetIsInputEnabled(false);
        ClearAllSelectableGrounds();

        for (int i = 0; i < mapHeight; i++)
        {
            for (int j = 0; j < mapWidth; j++)
            {
                if (groundList[j, i] != null)
                {
                    // Each tile's per-turn state is reset; null cells are skipped.
                    groundList[j, i].Reset();
                }
            }
        }

        // Ticks effects and enemies for the enemy side, then shows the enemy turn banner.
        OnOneTurnPassed(false);
        GameUiManager.Instance.ShowEnemyTurn();
    }

    /// <summary>
    /// Starts the enemy phase: statuses and buffs are processed on an array copy, so the list may
    /// change during those calls without breaking the loop; sight is refreshed and the cursor
    /// rewinds to the first enemy.
    /// </summary>
    public void EnableEnemyAction()
    {
        EnemyCharacter[] tempArray = new EnemyCharacter[enemyCharacterList.Count];
        enemyCharacterList.CopyTo(tempArray);

        foreach (EnemyCharacter enemyCharacter in tempArray)
        {
            enemyCharacter.ResetAllStatuses();
            enemyCharacter.ProcessAllBuffs();
        }

        UpdateEnemySight();

        enemyIndex = 0;
        CallEnemyToMove();
    }

    /// <summary>
    /// Each step of the enemy chain passes through here; it stops once the game has ended or the
    /// player is dead, and revival later resumes play through CompleteAllEnemyMove.
    /// </summary>
    void CallEnemyToMove()
    {
        if (isGameEnded)
        {
            return;
        }

        if (GetCurrentPlayerCharacter().GetIsDead())
        {
            return;
        }

        // Started by name, so the coroutine method must keep its name.
        StartCoroutine("RunCallingEnemyToMove");
    }

    // Since it involves updating enemy sight,
    // its better to wait for the settling board to be refreshed completely.
    IEnumerator RunCallingEnemyToMove()
    {
        while (GameUiManager.Instance.GetIsShowingSettingBoard())
        {
            yield return null;
        }

        // The previous enemy's sight is refreshed now that it has finished; the bounds check
        // covers a list that shrank through kills.
        if (enemyIndex > 0)
        {
            if (enemyIndex - 1 < enemyCharacterList.Count)
            {
                UpdateEnemySight(enemyCharacterList[enemyIndex - 1]);
            }
        }

        // With three enemies, enemyIndex becomes 1, 2 and 3 for enemies 0, 1 and 2; when it equals
        // the count, the player turn begins.
        if (enemyIndex < enemyCharacterList.Count)
        {
            enemyIndex++;

            if (gameViewCameraRef.GetIsZoomingIn())
            {
                gameViewCameraRef.ZoomOutToNormal();
            }

            EnemyCharacter currentEnemyCharacter = enemyCharacterList[enemyIndex - 1];
            gameViewCameraRef.FollowTarget(currentEnemyCharacter.gameObject);
            StartCoroutine("WaitForEnemyToMove", currentEnemyCharacter);
        }
        else
        {
            CompleteAllEnemyMove();
        }
    }

    /// <summary>
    /// Ends the enemy phase and starts the player turn; revival also calls it to hand the turn back
    /// to the player.
    /// </summary>
    public void CompleteAllEnemyMove()
    {
        gameViewCameraRef.UnfollowLastTarget();
        gameViewCameraRef.ZoomOutToNormal();

        StartPlayerTurn();
    }

    /// <summary>
    /// Waits at least one frame and then until the enemy is idle; ProcessEnemyMove calls
    /// CallEnemyToMove when done, which moves the chain on.
    /// </summary>
    IEnumerator WaitForEnemyToMove(EnemyCharacter currentEnemyCharacter)
    {
        do
        {
            yield return null;
        }
        while (!currentEnemyCharacter.GetIsIdle());

        currentEnemyCharacter.ProcessEnemyMove(CallEnemyToMove);
    }

    /// <summary>
    /// The loop stops at the first living player, so only players up to that one are cleared; with
    /// no living player the turn does not start and turnNumber stays unchanged.
    /// </summary>
    public void StartPlayerTurn()
    {
        bool isPlayerCharacterEnoughForBattle = false;

        foreach (PlayerCharacter playerCharacter in playerCharacterList)
        {
            playerCharacter.ClearCurrentAttackableGroundList();
            playerCharacter.ClearSelectedAttackTarget();
            playerCharacter.CancelAllSkills();

            if (!playerCharacter.GetIsDead())
            {
                isPlayerCharacterEnoughForBattle = true;
                break;
            }
        }

        if (!isPlayerCharacterEnoughForBattle)
        {
            return;
        }

        // Turn order: count the turn, try a door spawn next to the player, tick effects and
        // players, process statuses on an array copy, register enemy threat and sight, then
        // reselect the player with focus.
        turnNumber++;
        SpawnSystem(null, false);
        OnOneTurnPassed(true);

        PlayerCharacter[] tempArray = new PlayerCharacter[playerCharacterList.Count];

        playerCharacterList.CopyTo(tempArray);

        foreach (PlayerCharacter playerCharacter in tempArray)
        {
            playerCharacter.ResetAllStatuses();
            playerCharacter.ProcessAllBuffs();
        }

        UpdateEnemyAttackInPlayerTurn();
        UpdateEnemySight();

        gameViewCameraRef.ResetCameraPosition();

        // A non-input call, so the input checks in OnGroundSelected do not block it;
        // selectedCharacter is null here on the first turn, after ProcessEnemyTurn and after
        // revival, so this starts a fresh plan.
        OnGroundSelected(GetCurrentPlayerCharacter().CurrentGround, true, false);
        GameUiManager.Instance.UpdateSkillButtons();
        GameUiManager.Instance.UpdateSkillButtonsWithCondition();
    }

    /// <summary>
    /// Reopens input and the action buttons; a confused or stunned player skips planning because
    /// the execute button is clicked for it at once.
    /// </summary>
    public void EnablePlayerAction()
    {
        InputManager.Instance.SetIsInputEnabled(true);
        InputManager.Instance.SetIsExecuting(false);

        GameUiManager.Instance.EnableExecuteButton();
        GameUiManager.Instance.EnableUndoActionButton();
        GameUiManager.Instance.EnableInfoToggleButton();

        PlayerCharacter playerCharacter = GetCurrentPlayerCharacter();

        if (!playerCharacter.GetIsConfusing() && !playerCharacter.GetIsStunned())
        {
            OnGroundSelected(playerCharacter.CurrentGround, true, false);
        }
        else
        {
            InputManager.Instance.ClickOnExecuteButton();
        }
    }

    /// <summary>
    /// Returns null outside the grid and on Unused cells.
    /// </summary>
    public Ground GetGround(int x, int y)
    {
        Ground ground = null;
        if (x >= 0 && x < mapWidth && y >= 0 && y < mapHeight)
        {
            ground = groundList[x, y];
        }

        return ground;
    }

    /// <summary>
    /// Beyond the grid check, occupied tiles are dropped unless includeOccupier is true and blocked
    /// tiles unless includeObstacle is true; with the defaults, occupied tiles are returned and
    /// blocked ones are not.
    /// </summary>
    public Ground GetGround(Character.UnitPosition pos, bool includeOccupier = true, bool includeObstacle = false)
    {
        Ground ground = null;

        int x = pos.GetX();
        int y = pos.GetY();

        if (x >= 0 && x < mapWidth && y >= 0 && y < mapHeight)
        {
            ground = groundList[x, y];

            if (ground == null || (!includeOccupier && ground.GetOccupier() != null || (!includeObstacle && ground.GetIsBlocked())))
            {
                ground = null;
            }
        }

        return ground;
    }

    /// <summary>
    /// Every fifth kill, at 5, 10, 15 and so on, raises increaseDifficulty.
    /// </summary>
    public void AddKill()
    {
        numberOfKills++;

        if (numberOfKills % 5 == 0)
        {
            increaseDifficulty = true;
        }

        GameUiManager.Instance.ShowKillValue(numberOfKills);
    }

    public void AddBossKill()
    {
        numberOfBossKills = numberOfBossKills + 1;
    }

    // For observation
    void UpdateEnemyAttackInPlayerTurn()
    {
        foreach (EnemyCharacter enemyCharacter in enemyCharacterList)
        {
            if (enemyCharacter != null)
            {
                UpdateEnemyAttackInPlayerTurn(enemyCharacter);
            }
        }
    }

    /// <summary>
    /// Registers the enemy as an attacker on each tile it could strike this player turn, except the
    /// tile under the current player; the early return guards GetCurrentPlayerCharacter, which
    /// reads the first player.
    /// </summary>
    void UpdateEnemyAttackInPlayerTurn(EnemyCharacter targetEnemy)
    {
        if (playerCharacterList.Count == 0)
        {
            return;
        }

        targetEnemy.ClearCurrentAttackGroundList();

        if (!targetEnemy.GetIsDead() && targetEnemy.GetIsAttackEnabled())
        {
            List<Ground> _groundList = targetEnemy.GetAttackableGroundList();

            foreach (Ground ground in _groundList)
            {
                if (ground != GetCurrentPlayerCharacter().CurrentGround)
                {
                    ground.AddAttacker(targetEnemy);
                    targetEnemy.AddCurrentAttackGround(ground);
                }
            }
        }
    }

    // For seeing
    void UpdateEnemySight()
    {
        foreach (EnemyCharacter enemyCharacter in enemyCharacterList)
        {
            if (enemyCharacter != null && !enemyCharacter.GetIsDead())
            {
                UpdateEnemySight(enemyCharacter);
            }
        }
    }

    /// <summary>
    /// Old observed tiles are cleared first, so the enemy's sight is rebuilt from scratch on every
    /// call.
    /// </summary>
    void UpdateEnemySight(EnemyCharacter targetEnemy)
    {
        targetEnemy.ClearCurrentObserveGroundList();

        List<Ground> _seeableGroundList = targetEnemy.GetSeeableGroundList();

        foreach (Ground ground in _seeableGroundList)
        {
            ground.AddObserver(targetEnemy);
            targetEnemy.AddCurrentObserveGround(ground);
        }
    }

    public void AddPlayerCharacter(PlayerCharacter _playerCharacter)
    {
        playerCharacterList.Add(_playerCharacter);
    }

    public void RemovePlayerCharacter(PlayerCharacter _playerCharacter)
    {
        playerCharacterList.Remove(_playerCharacter);
    }

    /// <summary>
    /// Reads index 0; an empty list makes this throw, so it must only run after the player has been
    /// spawned.
    /// </summary>
    public PlayerCharacter GetCurrentPlayerCharacter()
    {
        return playerCharacterList[0];
    }

    public void AddEnemyCharacter(EnemyCharacter _enemyCharacter)
    {
        enemyCharacterList.Add(_enemyCharacter);
    }

    public void RemoveEnemyCharacter(EnemyCharacter _enemyCharacter)
    {
        enemyCharacterList.Remove(_enemyCharacter);
    }

    /// <summary>
    /// Returns the live list, so callers see later additions and removals.
    /// </summary>
    public List<EnemyCharacter> GetEnemyCharacterList()
    {
        return enemyCharacterList;
    }

    public void AddEffectObject(EffectObject _effectObject)
    {
        effectObjectList.Add(_effectObject);
    }

    public void RemoveEffectObject(EffectObject _effectObject)
    {
        effectObjectList.Remove(_effectObject);
    }

    public int GetNumberOfKills()
    {
        return numberOfKills;
    }

    public int GetNumberOfBossKills()
    {
        return numberOfBossKills;
    }

    public void SetNoSelectedCharacter()
    {
        selectedCharacter = null;
    }

    public Character GetSelectedCharacter()
    {
        return selectedCharacter;
    }

    public int GetMapWidth()
    {
        return mapWidth;
    }

    public int GetMapHeight()
    {
        return mapHeight;
    }

    public void SetCurrentSelectedSkill(Skill selectedSkill)
    {
        currentSelectedSkill = selectedSkill;
    }

    public Skill GetCurrentSelectedSkill()
    {
        return currentSelectedSkill;
    }

    public void SetIncreaseDifficulty(bool increase)
    {
        increaseDifficulty = increase;
    }

    public bool GetIncreaseDifficulty()
    {
        return increaseDifficulty;
    }

    /// <summary>
    /// Leaves the battle: restores normal time, stops the dungeon audio, updates the level, saves
    /// through SaveForDefeatInDungeon, cancels all tweens and loads the menu loading scene. A video
    /// ad is shown only after a victory when ad removal is not active.
    /// </summary>
    public void GoToMainMenu()
    {
        ResumeGame();
        AudioManagementSystem.Instance.StopAudio(AudioChannel.DUNGEON);

        Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().UpdateCharacterLevel();
        Singleton<PlayerManager>.Instance.SaveForDefeatInDungeon();

        LeanTween.cancelAll();
        TutorialManager.Instance.ResetConversation();
        Application.LoadLevel("LoadingToMainMenu");

        if (isVictoryInDungeon && !Singleton<PlayerManager>.Instance.IsAdsRemovalActivated())
        {
            Singleton<AdvertisementManager>.Instance.ShowAd();
        }

        AudioManagementSystem.Instance.Play_BGM_Town();
    }

    /// <summary>
    /// Ends the battle for input and the enemy chain at once, then runs WaitToCallToMissionComplete
    /// after 2 seconds; Invoke finds it by name.
    /// </summary>
    public void CallToMissionComplete()
    {
        isGameEnded = true;
        InputManager.Instance.SetIsInputEnabled(false);

        if (CompleteMissionAction != null)
        {
            CompleteMissionAction();
        }

        base.Invoke("WaitToCallToMissionComplete", 2);
    }

    /// <summary>
    /// Reports the win and, outside training, records the stage as completed, pays the collected
    /// gold, updates the level and turns the loot list into items. The list index of the artifact
    /// entry goes to the completion page, or -1 when no artifact was added.
    /// </summary>
    public void WaitToCallToMissionComplete()
    {
        int droppableItemIndex = -1; // items[No index]
        Dungeon.Mode difficulty = Singleton<DataManager>.Instance.GetDungeonDifficulty();
        string difficultyString = difficulty.ToString();
        double completeStageTime = GooglePlayServiceController.Instance.GetTimeDifference(System.DateTime.UtcNow, GooglePlayServiceController.StartSessionTime);

        GooglePlayServiceController.Instance.GATrackEvent("Duration", "Scene Duration", "Duration at Battle in " + difficultyString + " Mode (in Seconds)", (long)(completeStageTime));
        GooglePlayServiceController.Instance.GATrackEvent("Battle", "Finished Battle in " + difficultyString + " Mode", "Win");

        List<Item> appearingItemList = new List<Item>();

        // This is the same list as the field, so additions here persist.
        List<string> itemDropList = Instance.GetItemDropList();

        if (dungeonRef.GetDifficultyMode() != Dungeon.Mode.Training)
        {

            Singleton<PlayerManager>.Instance.SetCurrentStageAsLastCompletedStage();

            Singleton<PlayerManager>.Instance.AddGold(collectedGold);
            Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().UpdateCharacterLevel();

            // Falls back when nothing was added
            int artifactId = Singleton<DataManager>.Instance.GetSelectedStageInfo().GetDroppableArtifactId();

            // A stage with a droppable artifact yields one even when no kill rolled it, by adding
            // the entry here.
            if (artifactId != -1)
            {
                if (!itemDropList.Contains("Artifact"))
                {
                    itemDropList.Add("Artifact");
                }
            }

            for (var i = 0; i < itemDropList.Count; i++)
            {
                // OnEnemyKilled never adds QuestItem, counting it toward the quest instead; names
                // other than the four listed fall to the default case and give nothing.
                switch (itemDropList[i])
                {
                    case "Artifact":
                        if (artifactId != -1)
                        {
                            print("You have found a artifact");

                            Item artifactItem = Singleton<PlayerManager>.Instance.AddBrokenArtifactList(artifactId);

                            if (artifactItem != null)
                            {
                                appearingItemList.Add(artifactItem);
                                droppableItemIndex = i;
                            }
                        }

                        break;

                    case "QuestItem":
                        print("You have found a questItem");
                        break;

                    case "Equipment":

                        // Equipment is created at the current character level from the stage's
                        // droppable item list.
                        Item item = Singleton<ItemManager>.Instance.InitNewItem(Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().GetCharacterLevel(), Singleton<DataManager>.Instance.GetSelectedStageInfo().GetDroppableItemList());
                        Singleton<PlayerManager>.Instance.AddItem(item);
                        appearingItemList.Add(item);

                        print("You have found an Equipment");
                        break;

                    case "SkillScroll":
                        SkillScroll skillScroll = Singleton<ScrollManager>.Instance.InitNewScroll();
                        Singleton<PlayerManager>.Instance.AddSkillScroll(skillScroll);
                        appearingItemList.Add(skillScroll);

                        print("You have found Scroll");
                        break;

                    default:
                        print("You have found nothing");
                        break;
                }
            }
        }

        // Marks the victory that GoToMainMenu checks before showing an ad.
        isVictoryInDungeon = true;

        GameUiManager.Instance.ShowCompletionPage(appearingItemList, droppableItemIndex);

        Singleton<PlayerManager>.Instance.SaveForCompletingDungeon();
    }

    /// <summary>
    /// Locks the battle and, after 0.5 seconds, runs WaitToCallToMissionFailed, which Invoke finds
    /// by name.
    /// </summary>
    public void CallToMissionFailed()
    {
        isGameEnded = true;
        InputManager.Instance.SetIsInputEnabled(false);
        base.Invoke("WaitToCallToMissionFailed", 0.5f);
    }

    public void WaitToCallToMissionFailed()
    {
        // The revive offer appears only before the first revive attempt; afterwards the defeat
        // path runs directly.
        if (!isCharacterRevived)
        {
            MessageBox.ShowMessageYesNo(canvasRef, "Prefabs/Ui/Repeated/MessageBoxYesNo", "Revive", "Watch a video ad to revive your character?", ChooseToWatchVideoAd, ChooseNotToWatchVideoAd);
        }
        else
        {
            ChooseNotToWatchVideoAd(null);
        }
    }

    // Asked player whether to watch a video for revival
    void ChooseToWatchVideoAd(MessageEvent _event = null)
    {
        // _event is set when a message box button calls this method and null when it is called
        // directly.
        if (_event != null)
        {
            MessageBox.Close(_event);
        }

        Singleton<AdvertisementManager>.Instance.ShowRewardedAd(OnWatchingVideoAdComplete);
    }

    // Asked player whether NOT to watch a video for revival
    void ChooseNotToWatchVideoAd(MessageEvent _event = null)
    {
        // Called with null from WaitToCallToMissionFailed after a revive attempt, and with an
        // event from the message boxes.
        if (_event != null)
        {
            MessageBox.Close(_event);
        }

        // Reports the loss with the battle duration, then updates the level, shows the defeat page
        // and saves.
        Dungeon.Mode difficulty = Singleton<DataManager>.Instance.GetDungeonDifficulty();
        string difficultyString = difficulty.ToString();

        Debug.Log("Difficulty:" + difficultyString);
        double completeStageTime = GooglePlayServiceController.Instance.GetTimeDifference(System.DateTime.UtcNow, GooglePlayServiceController.StartSessionTime);

        GooglePlayServiceController.Instance.GATrackEvent("Duration", "Scene Duration", "Duration at Battle in " + difficultyString + " Mode (in Seconds)", (long)(completeStageTime));
        GooglePlayServiceController.Instance.GATrackEvent("Battle", "Finished Battle in " + difficultyString + " Mode", "Lose");

        Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().UpdateCharacterLevel();

        GameUiManager.Instance.ShowDefeatPage();
        Singleton<PlayerManager>.Instance.SaveForDefeatInDungeon();
    }

    /// <summary>
    /// On success the player returns with half of GetHitpoint rounded up, 75 giving 38; the board
    /// is reset as at the start of an enemy turn, isGameEnded is cleared and CompleteAllEnemyMove
    /// starts a fresh player turn. On failure an OK box leads to the defeat path.
    /// </summary>
    private void OnWatchingVideoAdComplete(bool success)
    {
        if (success)
        {
            PlayerCharacter character = GetCurrentPlayerCharacter();
            character.ReviveCharacter(Mathf.CeilToInt(character.GetCurrentStats().GetHitpoint() * 0.5f));
            GameUiManager.Instance.UpdateHitpoint(character);

            if (selectedCharacter != null)
            {
                selectedCharacter.RemoveEntirePath();
                selectedCharacter = null;
            }

            InputManager.Instance.SetIsInputEnabled(false);
            ClearAllSelectableGrounds();

            for (int i = 0; i < mapHeight; i++)
            {
                for (int j = 0; j < mapWidth; j++)
                {
                    if (groundList[j, i] != null)
                    {
                        groundList[j, i].Reset();
                    }
                }
            }

            isGameEnded = false;
            SetNoSelectedCharacter();
            CompleteAllEnemyMove();
        }
        else
        {
            MessageBox.ShowMessageOk(canvasRef, "Prefabs/Ui/Repeated/MessageBoxOk", "Video Unavailable", "Video temporarily unavailable. Please try again later.", ChooseNotToWatchVideoAd);
        }

        isCharacterRevived = true;
    }

    /// <summary>
    /// Removes the dungeon's removable objects, cancels tweens and reloads the game through its
    /// loading scene.
    /// </summary>
    public void RestartGame()
    {
        dungeonRef.RemoveRemovableObject();

        LeanTween.cancelAll();
        TutorialManager.Instance.ResetConversation();
        Application.LoadLevel("LoadingToGameScene");
    }

    public void CallToChallengeComplete()
    {
        isGameEnded = true;
        InputManager.Instance.SetIsInputEnabled(false);
        base.Invoke("WaitToCallChallengeComplete", 0.5f);
    }

    /// <summary>
    /// Only a new best kill count is stored and saved, then the battle is left through
    /// GoToMainMenu.
    /// </summary>
    public void WaitToCallChallengeComplete()
    {
        if (Singleton<DataManager>.Instance.GetNumberOfKill() < numberOfKills)
        {
            Singleton<DataManager>.Instance.SetNumberOfKill(numberOfKills);
            Singleton<PlayerManager>.Instance.SaveTavernData();
        }

        GoToMainMenu();
    }

    public List<string> GetItemDropList()
    {
        return itemDropList;
    }

    public void ClearItemDropList()
    {
        itemDropList.Clear();
    }

    public void OnEnemyKilled(EnemyCharacter targetEnemy, Character attacker)
    {
        // The index is taken before removal because the cursor adjustment at the end compares it
        // with enemyIndex.
        int killedIndex = enemyCharacterList.IndexOf(targetEnemy);
        targetEnemy.ClearCurrentAttackGroundList();
        RemoveEnemyCharacter(targetEnemy);

        CharacterData.CharacterTypes enemyType = targetEnemy.GetBasicInfo().GetCharacterType();

        // Check if the kill happens in the main game, not in the tutorial
        if (enemyType == CharacterData.CharacterTypes.MELEE_ENEMY || enemyType == CharacterData.CharacterTypes.RANGED_ENEMY || enemyType == CharacterData.CharacterTypes.MELEE_ENEMY_FOR_TUTORIAL)
        {
            // Regular and tutorial melee enemies and ranged enemies count toward the enemy quota,
            // the boss type toward the boss quota, and any other type toward neither.
            AddKill();
        }
        else if (enemyType == CharacterData.CharacterTypes.MELEE_ENEMY_BOSS)
        {
            AddBossKill();
        }

        // Rewards and quest progress need a non-tutorial battle and a kill by the current player;
        // kills by other attackers skip this whole block.
        if (!Singleton<DataManager>.Instance.GetIsTutorialMode() && attacker == GetCurrentPlayerCharacter())
        {
            // Kill happens by maser 
            bool questItemCollected = false;

            if (!Singleton<DataManager>.Instance.GetIsChallengeMode())
            {
                // Calculate the exp
                float multiplier = 1f;

                // Experience is reward times enemy level, halved when the attacker's level is
                // higher and rounded up: reward 10 at level 4 gives 40, or 20 halved. Gold is
                // reward times level with no halving.
                if (attacker.GetCharacterLevel() > targetEnemy.GetCharacterLevel())
                {
                    multiplier = 0.5f;
                }

                int gainedExperience = Mathf.CeilToInt(targetEnemy.GetBasicInfo().GetRewardExperience() * targetEnemy.GetCharacterLevel() * multiplier);
                int gainedGold = targetEnemy.GetBasicInfo().GetRewardGold() * targetEnemy.GetCharacterLevel();

                Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().AddExperience(gainedExperience, true);
                AddCollectedGold(gainedGold);

                // A rolled quest item only advances the quest; other loot names are queued for the
                // completion page.
                string lootedType = GetLootType();

                if (lootedType != string.Empty)
                {
                    if (lootedType == "QuestItem")
                    {
                        questItemCollected = true;
                    }
                    else
                    {
                        itemDropList.Add(lootedType);
                    }
                }
            }

            List<QuestManager.QuestData> updatedQuestList = new List<QuestManager.QuestData>();

            QuestManager.QuestData updatedQuestData = null;

            // Melee and ranged kills each report to their own quest counter; only updates that
            // return quest data reach the quest box.
            if (targetEnemy.GetBasicInfo().GetAttackType() == CharacterData.AttackTypes.MELEE)
            {
                updatedQuestData = Singleton<QuestManager>.Instance.OnMeleeMonsterKilled();

                if (updatedQuestData != null)
                {
                    updatedQuestList.Add(updatedQuestData);
                }
            }

            if (targetEnemy.GetBasicInfo().GetAttackType() == CharacterData.AttackTypes.RANGED)
            {
                updatedQuestData = Singleton<QuestManager>.Instance.OnRangedMonsterKilled();

                if (updatedQuestData != null)
                {
                    updatedQuestList.Add(updatedQuestData);
                }
            }

            // Update collections
            if (Singleton<QuestManager>.Instance.HasQuest(QuestManager.QuestType.COLLECT_ITEM) && questItemCollected)
            {
                updatedQuestData = Singleton<QuestManager>.Instance.OnItemCollected();

                if (updatedQuestData != null)
                {
                    updatedQuestList.Add(updatedQuestData);
                }
            }

            foreach (QuestManager.QuestData questData in updatedQuestList)
            {
                GameUiManager.Instance.questDescriptionBoxRef.UpdateQuest(questData);
            }

            Singleton<AchievementManager>.Instance.OnMonsterKilled();
        }

        // A win is checked on every kill until the game has ended (tutorial kills and kills by
        // non-player attackers too), so a second kill by the same blow does not complete it again.
        if (!isGameEnded && CheckForWinningCondition())
        {
            if (!Singleton<DataManager>.Instance.GetSelectedStageInfo().GetIsBossStage())
            {
                Singleton<QuestManager>.Instance.OnAllMonstersKilled(turnNumber);
            }

            CallToMissionComplete();
        }

        // A kill removes the enemy from enemyCharacterList, so every later enemy shifts down one
        // slot. Stepping the cursor back when the killed enemy sat below it keeps
        // RunCallingEnemyToMove from skipping the enemy that slid into the freed slot; a kill at or
        // past the cursor leaves it. Any other change to the list order during the enemy turn needs
        // the same adjustment.
        if (killedIndex < enemyIndex)
        {
            enemyIndex--;
        }
    }

    public void OnOneTurnPassed(bool isPlayer)
    {
        // Effects are ticked on an array copy, so they may add or remove entries in
        // effectObjectList meanwhile; then only the side named by isPlayer gets its own tick.
        EffectObject[] tempArray = new EffectObject[effectObjectList.Count];
        effectObjectList.CopyTo(tempArray);

        foreach (EffectObject effectObject in tempArray)
        {
            effectObject.OnOneTurnPassed(isPlayer);
        }

        if (isPlayer)
        {
            foreach (PlayerCharacter playerCharacter in playerCharacterList)
            {
                playerCharacter.OnOneTurnPassed();
            }
        }
        else
        {
            foreach (EnemyCharacter enemyCharacter in enemyCharacterList)
            {
                enemyCharacter.OnOneTurnPassed();
            }
        }
    }

    /// <summary>
    /// Called while an enemy moves or turns during the player's turn, so the tiles it threatens
    /// follow it.
    /// </summary>
    public void OnEnemyMovingInPlayerTurn(EnemyCharacter targetEnemy)
    {
        UpdateEnemyAttackInPlayerTurn(targetEnemy);
    }

    public void OnEnemyTurningInPlayerTurn(EnemyCharacter targetEnemy)
    {
        UpdateEnemyAttackInPlayerTurn(targetEnemy);
    }

    public int GetPreviousLevel()
    {
        return previousLevel;
    }

    public int GetPreviousExperience()
    {
        return previousExperience;
    }

    public int GetPreviousGold()
    {
        return previousGold;
    }

    public void AddCollectedGold(int amount)
    {
        collectedGold += amount;
    }

    public int GetCollectedGold()
    {
        return collectedGold;
    }

    public Vector3 GetMapCenterPosition()
    {
        return mapCenterPosition;
    }

    public Vector2 GetMapArea()
    {
        return mapArea;
    }

    /**
     * Pauses the game
     */
    public void PauseGame()
    {
        // Time.timeScale 0 freezes scaled time; anything that must keep running while paused has
        // to ignore the time scale, as StartGame's delayed call does.
        isGamePausing = true;
        GameManager.Instance.gameViewCameraRef.StopShakingCamera();
        Time.timeScale = 0.0f;
    }

    /**
     * Resumes/Unpauses the game
     */
    public void ResumeGame()
    {
        // Restores normal time; GoToMainMenu calls this first so the next scene does not start
        // frozen.
        isGamePausing = false;
        Time.timeScale = 1.0f;
    }

    // When hovering over a ground, ClearAllGroundHighlight()
    public void ClearAllGroundHighlight()
    {
        // Clears the highlight on every existing tile, skipping null cells.
        for (int i = 0; i < mapHeight; i++)
        {
            for (int j = 0; j < mapWidth; j++)
            {
                if (groundList[j, i] != null)
                {
                    groundList[j, i].ClearHighlight();
                }
            }
        }
    }

    /// <summary>
    /// The flag goes straight to SetIsClickable, so true makes every tile clickable and false locks
    /// them.
    /// </summary>
    public void LockAllGround(bool locks)
    {
        for (int i = 0; i < mapHeight; i++)
        {
            for (int j = 0; j < mapWidth; j++)
            {
                if (groundList[j, i] != null)
                {
                    groundList[j, i].SetIsClickable(locks);
                }
            }
        }
    }

    public string GetLootType()
    {
        foreach (KeyValuePair<string, float> pair in itemDropChanceList)
        {
        }

        // Weighted roll over the drop chances; index 0 means nothing is dropped
        int index = DiceRoll.Dice(itemDropChanceList);

        // Table order from Start: 1 Artifact, 2 Equipment, 3 SkillScroll and 4 QuestItem when
        // present; any index above 0 returns that name.
        if (index > 0)
        {
            return itemDropChanceList[index].Key;
        }

        return string.Empty;
    }

    public bool GetIsGamePausing()
    {
        return isGamePausing;
    }
    
    /// <summary>
    /// Compares straight-line distances to every other player and enemy; it returns null when there
    /// is no other character and, on a tie, keeps the first found, players before enemies.
    /// </summary>
    public Character GetNearestCharacter(Character fromCharacter)
    {
        Vector3 fromPosition = fromCharacter.transform.position;
        float miniumDistance = float.MaxValue;
        Character nearestCharacter = null;

        List<Character> tempCharacterList = new List<Character>();

        foreach (PlayerCharacter character in playerCharacterList)
        {
            if (character != fromCharacter)
                tempCharacterList.Add(character);
        }

        foreach (EnemyCharacter character in enemyCharacterList)
        {
            if (character != fromCharacter)
                tempCharacterList.Add(character);
        }

        foreach (Character tempCharacter in tempCharacterList)
        {
            float tempDistance = Vector3.Distance(tempCharacter.transform.position, fromCharacter.transform.position);

            if (nearestCharacter == null || tempDistance < miniumDistance)
            {
                miniumDistance = tempDistance;
                nearestCharacter = tempCharacter;
            }
        }

        return nearestCharacter;
    }

    public void ShowHighlightForAllCharacters()
    {
        ApplyHighlightForAllCharacters(true);
    }

    public void HideHighlightForAllCharacters()
    {
        ApplyHighlightForAllCharacters(false);
    }

    /// <summary>
    /// Applies one material choice to every registered player and enemy.
    /// </summary>
    private void ApplyHighlightForAllCharacters(bool hasHighlight)
    {
        List<Character> characters = new List<Character>();

        foreach (PlayerCharacter character in playerCharacterList)
        {
            characters.Add(character);
        }

        foreach (EnemyCharacter character in enemyCharacterList)
        {
            characters.Add(character);
        }

        foreach (Character character in characters)
        {
            if (hasHighlight)
            {
                character.ApplyHighlightMaterialToCharacter();
            }
            else
            {
                character.ApplyNormalMaterialToCharacter();
            }
        }
    }

    /// <summary>
    /// Quitting mid-battle saves through SaveForDefeatInDungeon.
    /// </summary>
    void OnApplicationQuit()
    {
        Singleton<PlayerManager>.Instance.SaveForDefeatInDungeon();
    }

    public UnityEngine.Object GetRunningSmokeReferenceObject()
    {
        return runningSmokeReferenceObject;
    }

    public UnityEngine.Object GetTextMissReferenceObject()
    {
        return textMissReferenceObject;
    }

    public UnityEngine.Object GetDamageTextReferenceObject()
    {
        return damageTextReferenceObject;
    }

    public UnityEngine.Object GetCriticalEffectReferenceObject()
    {
        return criticalEffectReferenceObject;
    }

    public UnityEngine.Object GetHitEffectReferenceObject()
    {
        return hitEffectReferenceObject;
    }

    /// <summary>
    /// Rebuilds the table with the same order and weights except the no-drop entry, which is set
    /// from originalChanceForNothing, so calls do not stack: 0.6 with a rate of 0.2 gives 0.4, and
    /// a second call with 0.2 still gives 0.4.
    /// </summary>
    public void ReduceChanceForNothing(float chanceReductionRate)
    {
        List<KeyValuePair<string, float>> newDropList = new List<KeyValuePair<string, float>>();

        foreach (var itemDropData in itemDropChanceList)
        {
            if (itemDropData.Key == string.Empty)
            {
                newDropList.Add(new KeyValuePair<string, float>(itemDropData.Key, originalChanceForNothing - chanceReductionRate));
            }
            else
            {
                newDropList.Add(new KeyValuePair<string, float>(itemDropData.Key, itemDropData.Value));
            }
        }

        itemDropChanceList = newDropList;
    }

    public bool GetIsGameEnded()
    {
        return isGameEnded;
    }

    /// <summary>
    /// Each toggle does nothing when its object was never assigned.
    /// </summary>
    public void ShowGodLight(bool isOn)
    {
        if(godLightEffectObject != null)
        {
            godLightEffectObject.SetActive(isOn);
        }
    }

    public void ShowMistEffect(bool isOn)
    {
        if(mistEffectObject != null)
        {
            mistEffectObject.SetActive(isOn);
        }
    }

    public void ShowDirectionalLight(bool isOn)
    {
        if(directionalLightRef != null)
        {
            directionalLightRef.gameObject.SetActive(isOn);
        }
    }
}
