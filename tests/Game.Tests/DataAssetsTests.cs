// The data job: the managers started by the Init scene hold the data assets under src/Resources.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots a fresh start, enters Init through New Game, then checks the data the managers
/// loaded.
/// </summary>
public class DataAssetsTests
{
    /// <summary>
    /// Three frames after New Game let the Init scene's managers load their assets; failing on any
    /// exception keeps later asserts from reading half-loaded data.
    /// </summary>
    static void StartInit()
    {
        Boot.Start();
        Player.Step();
        UnityEngine.Object.FindObjectOfType<StartingScene>().ClickToNewGame();
        Player.Step(3);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void InitManagersHoldTheGameData()
    {
        StartInit();

        GameDataManager.GameInfo game = GameDataManager.Instance.GetSelectedGameInfo();
        // The initial storage sets times the slots per set gives 12 slots.
        Assert.Equal(12, game.GetInitialStorageSet() * game.GetSizeInStorageSet());
        Assert.Equal(9, game.GetMaximumStorageSet());
        Assert.Equal(2000, game.GetUnlockingSlotPrice(3));

        // Zones 1 and 2: two pages of five stages, each dropping one artifact; zone 3: the final boss.
        Assert.Equal(new[] { 1, 2, 3 }, GameDataManager.Instance.GetZoneInfoDictionary().Keys.OrderBy(k => k));
        // Collects every artifact a stage can drop; -1 marks a stage without one.
        List<int> dropped = new List<int>();
        foreach (GameDataManager.ZoneInfo zone in GameDataManager.Instance.GetZoneInfoDictionary().Values)
        {
            // Zone 3 has a single page; the other zones each have two.
            Assert.Equal(zone.GetZoneId() == 3 ? 1 : 2, zone.GetPageAmount());
            foreach (GameDataManager.DungeonPageInfo page in zone.GetDungeonPageInfoDictionary().Values)
            {
                // Each page's map prefab carries the level buttons, whose order must match the
                // stage data.
                List<LevelButton> buttons = Resources.Load<GameObject>(page.GetMapPrefabPath()).GetComponent<DungeonMap>().levelButtonList;
                Assert.Equal(zone.GetZoneId() == 3 ? 1 : 5, buttons.Count);
                for (int i = 0; i < buttons.Count; i++)
                {
                    GameDataManager.StageInfo stage = page.GetStageInfo(i);
                    Assert.Equal(i, buttons[i].level);
                    Assert.Equal(i, stage.GetStageIndex());
                    // Every monster a stage spawns must resolve to a character.
                    Assert.All(stage.GetMonsterIdList(), id => Assert.NotNull(CharacterManager.Instance.GetCharacterInfo(id)));
                    if (stage.GetDroppableArtifactId() != -1) dropped.Add(stage.GetDroppableArtifactId());
                }
            }
        }
        // Stage 1-1-0 branches only to stage 1, and finishing stage 4 of page 1 unlocks page 2 to
        // the right.
        Assert.Equal(new List<int> { 1 }, GameDataManager.Instance.GetSelectedStageInfo(1, 1, 0).GetStageBranchList());
        Assert.Equal(2, GameDataManager.Instance.GetSelectedDungeonPageInfo(1, 1).GetUnlockedPageIdForRight());
        Assert.Equal(4, GameDataManager.Instance.GetSelectedDungeonPageInfo(1, 1).GetStageIndexToCompleteForRight());
        Assert.Equal(StageData.RoomType.BIG, GameDataManager.Instance.GetSelectedStageInfo(1, 2, 4).GetStageRoomType());
        GameDataManager.StageInfo boss = GameDataManager.Instance.GetSelectedStageInfo(3, 1, 0);
        Assert.True(boss.GetIsBossStage());
        Assert.Equal(CharacterData.CharacterTypes.MELEE_ENEMY_BOSS, CharacterManager.Instance.GetCharacterInfo(boss.GetBossMonsterId()).GetCharacterType());
        Assert.Equal(3, GameDataManager.Instance.GetChallengeStageInfo().GetTrapAmount());
        for (int t = 1; t <= 2; t++)
        {
            GameDataManager.StageInfo tutorial = GameDataManager.Instance.GetTutorialStageInfo(t);
            Assert.True(tutorial.GetIsTutorialMode());
            Assert.Equal(CharacterData.CharacterTypes.MELEE_ENEMY_FOR_TUTORIAL, CharacterManager.Instance.GetCharacterInfo(tutorial.GetMonsterIdList()[0]).GetCharacterType());
        }

        // Characters: the two heroes, a melee and a ranged enemy in the enemy pool.
        Assert.Equal("Crimson", CharacterManager.Instance.GetCharacterInfo(1).GetCharacterName());
        Assert.Equal("Scarlet", CharacterManager.Instance.GetCharacterInfo(2).GetCharacterName());
        Assert.Equal(CharacterData.AttackTypes.BASED_ON_WEAPON, CharacterManager.Instance.GetCharacterInfo(2).GetAttackType());
        Assert.Equal(3f, CharacterManager.Instance.GetCharacterInfo(1).GetStatsPerLevel().GetHitpoint());
        // The enemy pool holds exactly ids 101 and 102.
        Assert.Equal(new uint[] { 101, 102 }, CharacterManager.Instance.GetAllEnemyIdList().OrderBy(id => id));

        // Artifacts: four groups of five, every one dropped by a stage, restorable from one part.
        List<ArtifactGroup> groups = ArtifactManager.Instance.GetArtifactGroupList();
        Assert.Equal(new[] { 0, 1, 2, 3 }, groups.Select(g => g.GetGroupId()).OrderBy(g => g));
        Assert.Equal(20, ArtifactManager.Instance.GetTotalArtifacts());
        // The sorted lists match entry for entry, so each of the 20 artifacts is dropped by
        // exactly one stage.
        Assert.Equal(groups.SelectMany(g => g.GetArtifactList()).Select(a => a.artifactId).OrderBy(a => a), dropped.OrderBy(a => a));
        Assert.All(dropped, id => Assert.Equal(1, ArtifactManager.Instance.GetArtifactPartsRequirement(id)));
        Assert.Equal(10, ArtifactManager.Instance.GetGroupStatus(0).GetHitpoint());

        // Achievements: one of each class, made by reflection as a new save does.
        Assert.Equal(6, AchievementManager.Instance.GetAchievementDictionary().Count);
        // Six achievements of six distinct classes means one instance per class.
        Assert.Equal(6, AchievementManager.Instance.GetAllDefaultAchievements().Select(a => a.GetType()).Distinct().Count());
        Assert.Equal("Trainee", AchievementManager.Instance.GetAchievementInfo(3).GetAchievementTitle());
    }

    [Fact]
    public void SkillsAndItemsRollFromTheirData()
    {
        StartInit();

        // Skills: one per SkillOf class, each class reading its parameters at every level.
        List<Skill.SkillInfo> skills = SkillManager.Instance.skillInfoList;
        // Finds the skill classes by their name prefix through reflection.
        Type[] skillClasses = typeof(Skill).Assembly.GetTypes().Where(t => t.Name.StartsWith("SkillOf")).ToArray();
        Assert.Equal(skillClasses.Length, skills.Count);
        // Skill ids run from 1 to the count with no gaps or duplicates.
        Assert.Equal(Enumerable.Range(1, skills.Count).Select(i => (uint)i), skills.Select(s => s.GetSkillId()).OrderBy(i => i));
        Assert.Equal(skillClasses.Select(t => t.Name).OrderBy(n => n), skills.Select(s => s.GetSkillClass()).OrderBy(n => n));
        Assert.True(SkillManager.Instance.GetSkillInfoListInMarket().Count >= 4);
        Assert.Equal("SkillOfBash", SkillManager.Instance.GetSkillInfo(1).GetSkillClass());
        Assert.Equal("Strikes a target for 150% damage and stuns it for 1 turn(s).", SkillManager.Instance.GetSkillInfo(1).GetDescription(1));
        foreach (Skill.SkillInfo info in skills)
        {
            Assert.True(info.GetMaxLevel() >= 2);
            // Builds each skill the way the game does, by reflection from its class name, passing
            // its info.
            Skill skill = (Skill)Activator.CreateInstance(typeof(Skill).Assembly.GetType(info.GetSkillClass()), info);
            // Only the parameterless int or float getters declared on the class itself are
            // collected.
            MethodInfo[] getters = skill.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.Name.StartsWith("Get") && m.GetParameters().Length == 0 && (m.ReturnType == typeof(int) || m.ReturnType == typeof(float))).ToArray();
            // Every getter and description is called at every level, so any level missing a
            // parameter throws and fails the test.
            for (int level = 1; level <= info.GetMaxLevel(); level++)
            {
                skill.SetLevel(level);
                info.GetDescription(level);
                foreach (MethodInfo getter in getters) getter.Invoke(skill, null);
            }
        }

        // Items 1-19: the weapon kinds keyed by id, every rarity rolling its nine stat rows.
        Assert.Equal(ItemData.ItemType.sword, ItemManager.Instance.GetItemInfo(16).GetItemType());
        Assert.Equal(ItemData.ItemType.Bow, ItemManager.Instance.GetItemInfo(19).GetItemType());
        Assert.Equal(ItemData.ItemType.staff, ItemManager.Instance.GetItemInfo(13).GetItemType());
        Assert.Equal(ItemData.ItemType.shield, ItemManager.Instance.GetItemInfo(10).GetItemType());
        Assert.Equal(ItemData.BodyPart.BOTH, ItemManager.Instance.GetItemInfo(4).GetBodyPart());
        for (int id = 1; id <= 19; id++)
        {
            Item.ItemInfo info = ItemManager.Instance.GetItemInfo(id);
            Assert.True(info.GetItemRarityList().Count >= 2);
            // Each rarity of each item must have nine stat rows and must build a new item without
            // throwing.
            for (int rarity = 0; rarity < info.GetItemRarityList().Count; rarity++)
            {
                Assert.Equal(9, info.GetItemStatus(rarity).Count);
                ItemManager.Instance.InitNewItem(1u, id, rarity);
            }
        }
        int swordDamage = ItemManager.Instance.InitNewItem(1u, 16, 0).GetEquitableItemStats().GetAttackDamage();
        // A rarity-0 sword rolls its attack damage between 2 and 3.
        Assert.InRange(swordDamage, 2, 3);
        Assert.Equal(1, ItemManager.Instance.InitNewItem(1).GetInfo().GetItemRarityList()[0].itemLevel);
    }

    [Fact]
    public void EnvironmentsAudioAndConversationsLoad()
    {
        StartInit();

        // Environments: each dungeon id builds its rooms with its walls and props.
        Assert.Equal(new Vector2(6, 6), WallTileManager.Instance.GetWallTileData(0).roomSize);
        // Dungeon id 0 is built in Training mode, and ids 1 to 3 in Normal mode.
        for (int id = 0; id <= 3; id++)
        {
            Dungeon dungeon = new Dungeon(0, 0, 0, 0, id == 0 ? Dungeon.Mode.Training : Dungeon.Mode.Normal);
            dungeon.Init(3, id);
            Assert.NotEmpty(dungeon.GetRoomlist());
            Assert.Equal(20, WallTileManager.Instance.GetWallTileList().Count);
            // The floor prefab's name ends with the dungeon id, for example Floor_2.
            Assert.Equal("Floor_" + id, WallTileManager.Instance.GetFloorPrefab());
            // The flag passed in decides whether a prop area is placed on a wall.
            Assert.False(PropsManager.Instance.GeneratePropsBaseArea(Vector2.one, false).onWall);
            Assert.True(PropsManager.Instance.GeneratePropsBaseArea(Vector2.one, true).onWall);
        }

        // Audio: every name in AudioName is in a database, each with its clip.
        AudioManagementSystem audio = AudioManagementSystem.Instance;
        // Gathers the audio data of every AudioType, so a name can be found in any database.
        List<AudioData> all = Enum.GetValues(typeof(AudioType)).Cast<AudioType>().SelectMany(t => audio.GetAudioData(t)).ToList();
        // Each public static string in AudioName must name an entry that has a clip.
        foreach (FieldInfo f in typeof(AudioName).GetFields(BindingFlags.Public | BindingFlags.Static))
            Assert.Contains(all, d => d.name == (string)f.GetValue(null) && d.audioClip != null);
        audio.Play_BGM_Town();
        Assert.Equal("TownBGM", audio.GetCurrentPlayingAudio(AudioChannel.BGM));

        // Conversations 1-9: the tutorials' weapon and skill, the drag and zoom steps where the camera code looks.
        for (int id = 1; id <= 9; id++) Assert.NotEmpty(TutorialManager.Instance.GetConversation(id).conversation);
        ConversationData tutorial = TutorialManager.Instance.GetConversation(1);
        // The tutorial's weapon id is cast to int to look up the item.
        Assert.Equal(ItemData.ItemType.sword, ItemManager.Instance.GetItemInfo((int)tutorial.weaponID).GetItemType());
        Assert.Equal(1u, tutorial.skillID);
        // Only the steps at the DRAG and ZOOM indices have a positive distance.
        for (int step = 0; step < tutorial.conversation.Count; step++)
            Assert.Equal(step == Helper.TutDialogEventTypes.DRAG || step == Helper.TutDialogEventTypes.ZOOM, tutorial.conversation[step].distant > 0);
        // The second tutorial conversation holds an event object named StartBattle.
        Assert.Contains(TutorialManager.Instance.GetConversation(2).conversation.SelectMany(s => s.eventObjects), e => e.name == "StartBattle");
        Assert.Empty(Player.Exceptions);
    }
}
