// Shared steps of a battle as a player plays it: from the town through the map into a stage, then turns of taps and Execute.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Battle
{
    // From the town: the map (a warning answered Yes), the world map once its zone buttons show.
    public static WorldMap OpenMap(MenuController menu)
    {
        menu.GoToMapSelectionPage();
        Player.Step();
        Ui.Answer();
        WorldMap world = null;
        Boot.StepUntil(() => (world = Object.FindObjectOfType<WorldMap>()) != null && world.buttonObjects[0].activeSelf);
        return world;
    }

    // A zone's button tapped twice (select, enter): its page of stage buttons.
    public static DungeonZone OpenZone(WorldMap world, int zoneId)
    {
        world.SelectZone(zoneId);
        Player.Step();
        world.SelectZone(zoneId);
        DungeonZone zone = null;
        Boot.StepUntil(() => (zone = Object.FindObjectOfType<DungeonZone>()) != null);
        return zone;
    }

    // A new save with every relic of sets 3 and 4 restored, on the world map: zone 3 leads to the final boss.
    public static WorldMap OpenMapWithSetsRestored()
    {
        Town.NewGame(1);
        PlayerPrefs.SetString("BrokenArtifactDataList", string.Join(",", Enumerable.Range(31, 5).Concat(Enumerable.Range(41, 5)).Select(id => (id / 10 - 1) + "_" + id + "_0_1_True")));
        return OpenMap(Town.Continue());
    }

    // Zone 3 tapped twice and the question answered: the final boss's GameScene. Returns the question.
    public static string EnterFinalBoss(WorldMap world)
    {
        world.SelectZone(3);
        Player.Step();
        world.SelectZone(3);
        string question = Ui.Answer();
        Boot.StepUntil(() => Player.Scene == "GameScene");
        return question;
    }

    // The map, the zone, the stage's button and its Yes: GameScene at the first turn.
    public static GameManager Enter(MenuController menu, int zoneId = 1, int stageIndex = 0)
    {
        OpenZone(OpenMap(menu), zoneId);
        Ui.Press(PlayerManager.Instance.LevelButtonList[stageIndex].selectButtonRef);
        Ui.Answer();
        Boot.StepUntil(() => Player.Scene == "GameScene");
        WaitForTurn();
        return GameManager.Instance;
    }

    // Frames until the player may plan a turn; false when the battle ended or the hero died first.
    public static bool WaitForTurn()
    {
        GameManager game = GameManager.Instance;
        Boot.StepUntil(() => game.GetIsGameEnded() || InputManager.Instance.GetIsInputEnabled() && !InputManager.Instance.GetIsExecuting() && game.GetSelectedCharacter() != null);
        return !game.GetIsGameEnded();
    }

    // One turn toward the nearest enemy: taps on the path tiles that bring the hero closer, a tap on an enemy in reach
    // (unless attack is false), Execute, then frames until the next turn. False once the battle is over or the hero died.
    public static bool PlayTurn(bool attack = true)
    {
        GameManager game = GameManager.Instance;
        Character hero = game.GetSelectedCharacter();
        Player.Step(30);
        for (int taps = 0; taps < 10; taps++)
        {
            Ground target = null;
            int best = Distance(game, hero.TempGround);
            foreach (Ground ground in Grounds(game))
            {
                if (attack && ground.GetIsAttackable() && ground.GetOccupier() is EnemyCharacter) { target = ground; best = -1; }
                else if (best >= 0 && ground.GetIsSelectable() && Distance(game, ground) < best) { target = ground; best = Distance(game, ground); }
            }
            if (target == null) break;
            game.OnGroundSelected(target, false, true, false);
            Player.Step(30);
            if (best < 0) break;
        }
        InputManager.Instance.ClickOnExecuteButton();
        Boot.StepUntil(() => game.GetSelectedCharacter() == null || game.GetIsGameEnded());
        return WaitForTurn();
    }

    public static IEnumerable<Ground> Grounds(GameManager game)
    {
        for (int x = 0; x < game.GetMapWidth(); x++)
            for (int y = 0; y < game.GetMapHeight(); y++)
                if (game.GetGround(x, y) != null) yield return game.GetGround(x, y);
    }

    // Steps over open tiles from a tile to the nearest enemy.
    static int Distance(GameManager game, Ground from)
    {
        Dictionary<Ground, int> seen = new Dictionary<Ground, int> { { from, 0 } };
        Queue<Ground> queue = new Queue<Ground>();
        queue.Enqueue(from);
        while (queue.Count > 0)
        {
            Ground ground = queue.Dequeue();
            if (ground.GetOccupier() is EnemyCharacter) return seen[ground];
            Character.UnitPosition p = ground.GetGroundPosition();
            foreach (Character.UnitPosition d in new[] { Character.UnitPosition.Up, Character.UnitPosition.Down, Character.UnitPosition.Left, Character.UnitPosition.Right })
            {
                Ground next = game.GetGround(p.GetX() + d.GetX(), p.GetY() + d.GetY());
                if (next != null && !seen.ContainsKey(next) && (!next.GetIsBlocked() || next.GetOccupier() is EnemyCharacter))
                {
                    seen[next] = seen[ground] + 1;
                    queue.Enqueue(next);
                }
            }
        }
        return int.MaxValue;
    }
}
