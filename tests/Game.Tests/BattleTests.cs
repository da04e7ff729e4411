/*
 * Plays whole battles through the shared Battle steps and checks what they change. A won stage
 * saves its completion, gold, experience and loot. A defeat offers one revive, then saves no
 * progress. Combat formulas, kill rewards and level-up follow their rules; planned steps cost
 * action points and undo refunds them; a counter kill lets a move finish; and a boss and a minion
 * killed in the same frame end the mission once. Most tests start a new save with Town.NewGame,
 * and checks made after Town.Continue read the state that was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// Read through Instance at each use, so checks made after Town.Continue see whichever instance
    /// is current then.
    /// </summary>
    static PlayerManager Hero => PlayerManager.Instance;

    /// <summary>
    /// Sums items, skill scrolls and broken artifacts; the difference before and after a battle is
    /// the number of rewards the result page should list.
    /// </summary>
    static int Loot() => Hero.GetItemList().Count + Hero.GetSkillScrollIdList().Count + Hero.BrokenArtifactList.Count;

    [Fact]
    public void StageWonSavesCompletionGoldExperienceAndLoot()
    {
        Town.NewGame(1);
        MenuController menu = Town.Continue();
        int gold = Hero.GetGold(), experience = Hero.GetCurrentCharacterStatus().GetCurrentExperience(), items = Hero.GetItemList().Count, loot = Loot();
        // Seeds the game's random rolls so this battle plays out the same way on every run.
        Random.seed = 5;
        GameManager game = Battle.Enter(menu);
        Assert.Equal(new[] { 1, 1, 0 }, new[] { DataManager.Instance.GetSelectedZoneId(), DataManager.Instance.GetSelectedDungeonPageId(), DataManager.Instance.GetSelectedStageIndex() });

        // Up to 40 turns; the loop stops as soon as PlayTurn reports the battle over or the hero
        // dead.
        for (int turn = 0; turn < 40 && Battle.PlayTurn(); turn++) { }

        Assert.True(game.GetIsGameEnded());
        Assert.False(game.GetCurrentPlayerCharacter().GetIsDead());
        Assert.Equal(DataManager.Instance.GetTotalEnemies(), game.GetNumberOfKills());
        int collected = game.GetCollectedGold();
        int equipment = game.GetItemDropList().FindAll(d => d == "Equipment").Count;
        Assert.True(collected > 0);
        ResultPage page = null;
        // Pressing the mouse each frame skips through the end-of-battle animations until the
        // ResultPage exists, for at most 600 frames.
        for (int i = 0; i < 600 && (page = Object.FindObjectOfType<ResultPage>()) == null; i++)
        {
            Player.PressMouse(0);
            Player.Step();
        }
        // Each reward gained in the battle shows as one child of the page's item container.
        Assert.Equal(Loot() - loot, page.itemContainerRef.childCount);
        page.ClickToGoToTown();
        Boot.StepUntil(() => Player.Scene == "MainMenu");
        Player.Step(30);

        // After Continue, the assertions below read the saved state: the stage is marked complete,
        // gold rose by exactly what was collected, equipment drops became items, and the stage's
        // droppable artifact is owned.
        Town.Continue();
        Assert.True(Hero.IsCompletedStageAdded(new PlayerManager.DungeonStageData(1, 1, 0)));
        Assert.Equal(gold + collected, Hero.GetGold());
        Assert.True(Hero.GetCurrentCharacterStatus().GetCurrentExperience() > experience);
        Assert.Equal(items + equipment, Hero.GetItemList().Count);
        Assert.True(Hero.HaveBrokenArtifact(GameDataManager.Instance.GetSelectedStageInfo(1, 1, 0).GetDroppableArtifactId()));
    }

    [Fact]
    public void DefeatOffersOneReviveThenSavesTheDefeat()
    {
        Town.NewGame(1);
        MenuController menu = Town.Continue();
        int gold = Hero.GetGold();
        Random.seed = 2;
        GameManager game = Battle.Enter(menu);
        PlayerCharacter hero = game.GetCurrentPlayerCharacter();

        // Passing false makes the hero walk toward enemies without ever attacking, so with this
        // seed he dies within the turn limit.
        for (int turn = 0; turn < 40 && Battle.PlayTurn(false); turn++) { }
        Assert.True(hero.GetIsDead());
        Boot.StepUntil(() => MessageBox.HasMessageBox());
        // Ui.Answer says Yes and returns the question, so this checks that the revive offer
        // appeared.
        Assert.Equal("Watch a video ad to revive your character?", Ui.Answer());
        Assert.True(Boot.StepUntil(() => !hero.GetIsDead()));
        // A revive restores half the maximum hitpoints, rounded up; for example a maximum of 25
        // gives 13.
        Assert.Equal(Mathf.CeilToInt(hero.GetCurrentStats().GetHitpoint() * 0.5f), hero.GetCurrentHitpoint());
        Assert.True(Battle.WaitForTurn());

        for (int turn = 0; turn < 40 && Battle.PlayTurn(false); turn++) { }
        Assert.True(hero.GetIsDead());
        ResultPage page = null;
        Boot.StepUntil(() => (page = Object.FindObjectOfType<ResultPage>()) != null);
        // After the second death, no revive question is asked; the result page comes straight
        // away.
        Assert.False(MessageBox.HasMessageBox());
        // Experience is read at the result page, so the check after Continue shows that the defeat
        // saved no further change.
        int experience = Hero.GetCurrentCharacterStatus().GetCurrentExperience();
        page.ClickToGoToTown();
        Boot.StepUntil(() => Player.Scene == "MainMenu");
        Player.Step(30);

        Town.Continue();
        Assert.False(Hero.IsCompletedStageAdded(new PlayerManager.DungeonStageData(1, 1, 0)));
        Assert.Equal(gold, Hero.GetGold());
        Assert.Equal(experience, Hero.GetCurrentCharacterStatus().GetCurrentExperience());
    }

    [Fact]
    public void CombatRulesKillRewardsAndLevelUp()
    {
        Town.NewGame(1);
        Random.seed = 5;
        GameManager game = Battle.Enter(Town.Continue());
        PlayerCharacter hero = game.GetCurrentPlayerCharacter();
        EnemyCharacter enemy = game.GetEnemyCharacterList()[0];
        int hp = hero.GetCurrentHitpoint(), defense = hero.GetCurrentStats().GetDefense();

        // Damage is reduced by defense, so defense plus 3 costs exactly 3 hitpoints.
        hero.TakeDamage(defense + 3);
        Assert.Equal(hp - 3, hero.GetCurrentHitpoint());
        // Even a zero-damage hit costs one hitpoint.
        hero.TakeDamage(0);
        Assert.Equal(hp - 4, hero.GetCurrentHitpoint());
        // With the hero stunned and facing the same way as the enemy, the enemy's blow deals 1.5
        // times (attack minus defense), rounded and at least 1; for example, attack 6 against
        // defense 2 gives 6.
        hero.SetIsStunned(true);
        hero.SetFacingAngle(enemy.GetFacingAngle());
        enemy.Attack(hero);
        Assert.Equal(hp - 4 - System.Math.Max(1, Mathf.RoundToInt((enemy.GetCurrentStats().GetAttackDamage() - defense) * 1.5f)), hero.GetCurrentHitpoint());

        Character.CharacterStatus status = Hero.GetCurrentCharacterStatus();
        int experience = status.GetCurrentExperience(), gold = game.GetCollectedGold(), kills = game.GetNumberOfKills();
        // Experience from a kill is halved when the hero outlevels the enemy.
        float rate = hero.GetCharacterLevel() > enemy.GetCharacterLevel() ? 0.5f : 1f;
        enemy.TakeDamage(enemy.GetCurrentHitpoint(), hero, false, true);
        Assert.True(enemy.GetIsDead());
        Assert.Equal(kills + 1, game.GetNumberOfKills());
        Assert.DoesNotContain(enemy, game.GetEnemyCharacterList());
        // For example, a reward of 3 experience at enemy level 1 with rate 0.5 gives ceil(1.5) =
        // 2.
        Assert.Equal(experience + Mathf.CeilToInt(enemy.GetBasicInfo().GetRewardExperience() * enemy.GetCharacterLevel() * rate), status.GetCurrentExperience());
        Assert.Equal(gold + enemy.GetBasicInfo().GetRewardGold() * enemy.GetCharacterLevel(), game.GetCollectedGold());

        int level = status.GetCharacterLevel(), points = status.GetSkillPoint();
        // Adding exactly the missing experience returns true, raises the level by one and adds a
        // skill point. The next maximum then comes from CalculateMaxExperience of the new level.
        Assert.True(status.AddExperience(status.GetMaxExperience() - status.GetCurrentExperience(), true));
        Assert.Equal(level + 1, status.GetCharacterLevel());
        Assert.Equal(points + 1, status.GetSkillPoint());
        Assert.Equal(status.CalculateMaxExperience(level + 1), status.GetMaxExperience());

        // An enemy on patrol that sees the hero straight ahead, past an ally it cannot step through, walks another way.
        Ground[] line = Battle.Grounds(game).Select(g => Enumerable.Range(0, 3).Select(i => game.GetGround(g.GetGroundPosition().GetX() + i, g.GetGroundPosition().GetY())).ToArray())
            .First(l => l.All(g => g != null && g.GetOccupier() == null && !g.GetIsBlocked()));
        // Both spawned enemies face right, so the first one sees its ally first and the hero
        // behind it.
        game.SpawnEnemy(line[0], Character.FacingAngles.RIGHT, false);
        game.SpawnEnemy(line[1], Character.FacingAngles.RIGHT, false);
        hero.ChangeGround(line[2]);
        bool moved = false;
        // The AI move runs on another thread, so if it never returns, the test fails after five
        // seconds instead of hanging.
        Assert.True(System.Threading.Tasks.Task.Run(() => line[0].GetOccupier().ProcessMoveWithAI(() => moved = true)).Wait(5000));
        Assert.True(Boot.StepUntil(() => moved));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void PlannedStepsSpendActionPointsAndUndoGivesThemBack()
    {
        Town.NewGame(1);
        GameManager game = Battle.Enter(Town.Continue());
        Player.Step(30);
        Character hero = game.GetSelectedCharacter();
        Ground start = hero.CurrentGround;
        int points = hero.GetCurrentActionPoint();
        // This takes the first selectable tile in grid order, so the planned path is at least one
        // step long.
        Ground target = Battle.Grounds(game).First(g => g.GetIsSelectable());

        game.OnGroundSelected(target, false, true, false);
        Player.Step(30);
        Assert.Equal(target, hero.TempGround);
        // The path history starts with the hero's own tile, so the points spent equal the history
        // length minus one.
        Assert.Equal(points - (hero.GetPathHistoryCount() - 1), hero.GetCurrentActionPoint());
        Assert.True(hero.GetPathHistoryCount() > 1);
        InputManager.Instance.ClickOnUndoActionButton();
        Player.Step(30);
        Assert.Equal(start, hero.TempGround);
        // Undo leaves only the starting tile in the history.
        Assert.Equal(1, hero.GetPathHistoryCount());
        Assert.Equal(points, hero.GetCurrentActionPoint());
    }

    [Fact]
    public void CounterKillingTheAttackerOnAThreatenedStepLetsTheMoveFinish()
    {
        Town.NewGame(1);
        MenuController menu = Town.Continue();
        // The skill is learned and equipped in slot 0 before Battle.Enter, so the hero carries it
        // into the stage.
        Hero.AddLearnedSkillData(20);
        Hero.AddEquippedSkill(0, 20);
        GameManager game = Battle.Enter(menu);
        Player.Step(30);
        PlayerCharacter hero = game.GetCurrentPlayerCharacter();
        // A step the hero may take and a free tile beyond it: an enemy there at 1 hitpoint, turned to the step, swings at
        // the hero on it and falls to his Counter (which this seed makes fire).
        Character.UnitPosition p = hero.CurrentGround.GetGroundPosition();
        // Tries up, down, left and right in turn. It takes the first direction where one step away
        // is selectable and two steps away is an empty, unblocked tile.
        Ground[] line = new[] { Character.UnitPosition.Up, Character.UnitPosition.Down, Character.UnitPosition.Left, Character.UnitPosition.Right }
            .Select(d => Enumerable.Range(1, 2).Select(i => game.GetGround(p.GetX() + i * d.GetX(), p.GetY() + i * d.GetY())).ToArray())
            .First(l => l[0] != null && l[0].GetIsSelectable() && l[1] != null && l[1].GetOccupier() == null && !l[1].GetIsBlocked());
        game.SpawnEnemy(line[1], Character.FacingAngles.NONE, false);
        EnemyCharacter enemy = (EnemyCharacter)line[1].GetOccupier();
        // Turns the enemy toward the step, so the hero is in its reach once he stands there.
        enemy.UpdateFacingAngles(line[0].GetGroundPosition());
        // At 1 hitpoint, any counter hit kills it.
        enemy.SetCurrentHitpoint(1);
        // Seeded after the setup and right before the move, so the counter roll comes out the same
        // on every run.
        Random.seed = 1;
        game.OnGroundSelected(line[0], false, true, false);
        Player.Step(30);
        InputManager.Instance.ClickOnExecuteButton();

        Assert.True(Boot.StepUntil(() => game.GetSelectedCharacter() == null));
        Assert.True(enemy.GetIsDead());
        // The move still ends on the step even though the attacker died during it.
        Assert.Equal(line[0], hero.CurrentGround);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void OneBlowKillingTheBossAndAMinionCompletesTheMissionOnce()
    {
        // Sets 3 and 4 are restored and zone 3 is open, so EnterFinalBoss can reach the boss
        // stage.
        WorldMap world = Battle.OpenMapWithSetsRestored();
        int gold = Hero.GetGold();
        Battle.EnterFinalBoss(world);
        Assert.True(Battle.WaitForTurn());
        GameManager game = GameManager.Instance;
        // Single also checks that exactly one enemy is the boss.
        EnemyCharacter boss = game.GetEnemyCharacterList().Single(e => e.GetBasicInfo().GetCharacterType() == CharacterData.CharacterTypes.MELEE_ENEMY_BOSS);
        Assert.Equal(2, game.GetEnemyCharacterList().Count);

        // The hits a Fireball deals in one frame: the boss, then the minion.
        foreach (EnemyCharacter enemy in game.GetEnemyCharacterList().OrderBy(e => e != boss).ToArray())
            enemy.TakeDamage(enemy.GetCurrentHitpoint(), game.GetCurrentPlayerCharacter(), false, true, false, 1f);
        Boot.StepUntil(() => Object.FindObjectOfType<ResultPage>() != null);
        // Extra frames give a second result page time to appear if the mission were completed
        // twice.
        Player.Step(90);
        Assert.Equal(1, GameUiManager.Instance.resultPageContainerRef.childCount);
        // Gold was paid out once, for the amount collected.
        Assert.Equal(gold + game.GetCollectedGold(), Hero.GetGold());
        Assert.Empty(Player.Exceptions);
    }
}
