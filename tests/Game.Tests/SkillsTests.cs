using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SkillsTests
{
    static GameManager Game => GameManager.Instance;

    static int battles;

    // A new game with Scarlet, saved with zone 2 open (its tougher enemies outlast the skills) and
    // its stage (2, 1, 0) done so that (2, 1, 1), the one with a trap, is open too.
    static void NewGame()
    {
        battles = 0;
        Town.NewGame(2);
        PlayerPrefs.SetString("UnlockedDungeonZoneStatusList", "2,2,0");
        PlayerPrefs.SetString("CompleteLevelDataList", "2_1_0");
        Town.Continue();
    }

    // The item of that kind owned (bought when there is none, repaired as the Market does) put on as the Armory does;
    // kind 0 empties the part.
    static void Wear(ItemData.BodyPart part, int itemId)
    {
        PlayerManager player = PlayerManager.Instance;
        EquitableItem item = player.GetItemList().OfType<EquitableItem>().FirstOrDefault(i => i.GetInfo().GetItemId() == itemId);
        if (item == null && itemId > 0) player.AddItem(item = ItemManager.Instance.InitNewItem(PlayerManager.GetNextItemId(), itemId, 0));
        if (item != null) player.RestoreItemDurability(item);
        player.EquipItem(part, item == null ? 0 : item.GetNewItemId(), false);
    }

    // The skills learned and put in the slots as the Training Hall does, plate armour, great helm and the weapon the first
    // skill needs (none for a skill of any weapon) on, then the map into stage (2, 1, stage), each battle of a test with a
    // seed of its own: the hero at its first turn.
    static Character Enter(int stage, params uint[] skillIds)
    {
        PlayerManager player = PlayerManager.Instance;
        for (int slot = 0; slot < 5; slot++)
        {
            if (slot < skillIds.Length) player.AddLearnedSkillData(skillIds[slot]);
            player.AddEquippedSkill(slot, slot < skillIds.Length ? skillIds[slot] : 0);
        }
        Wear(ItemData.BodyPart.BODY, 3);
        Wear(ItemData.BodyPart.HEAD, 9);
        SkillData.SkillWeaponTypes type = SkillManager.Instance.GetSkillInfo(skillIds[0]).GetSkillWeaponType();
        Wear(ItemData.BodyPart.RIGHT, type == SkillData.SkillWeaponTypes.BOW ? 4 : type == SkillData.SkillWeaponTypes.STAFF ? 13 : type == SkillData.SkillWeaponTypes.SWORD ? 16 : 0);
        UnityEngine.Random.seed = ++battles;
        Battle.Enter(UnityEngine.Object.FindObjectOfType<MenuController>(), 2, stage);
        return Game.GetCurrentPlayerCharacter();
    }

    // Escape, Yes to surrender: the town again.
    static void Leave()
    {
        Assert.Empty(Player.Exceptions);
        Player.PressKey(KeyCode.Escape);
        Player.Step();
        Ui.Answer();
        Boot.StepUntil(() => Player.Scene == "MainMenu");
        Player.Step(30);
    }

    // Turns toward the enemies until the skill's button takes a target: a castable tile with an enemy (an empty one for a
    // wall or a trap), or for a skill cast on its own area, an area with an enemy (else the plan is undone). Returns the
    // tile aimed at (the hero's own for a skill on itself), with the plan ready to execute.
    static Ground Aim(Skill skill)
    {
        SkillButton button = GameUiManager.Instance.GetSkillButton(skill.GetInfo().GetSkillId());
        bool empty = skill is SkillOfIcewall || skill is SkillOfStunningTrap;
        for (int turn = 0; turn < 10; turn++)
        {
            if (button.GetIsMeetingCondition())
            {
                Tap(button);
                Ground target = skill is TargetableSkill ? Battle.Grounds(Game).FirstOrDefault(g => g.GetIsCastable() && (empty ? g.GetOccupier() == null : g.GetOccupier() is EnemyCharacter))
                    : skill is CastableSkill area ? area.GetTargetGroundList().FirstOrDefault(g => g.GetOccupier() is EnemyCharacter) : skill.GetOwner().CurrentGround;
                if (target != null && skill is TargetableSkill) Game.OnGroundSelected(target, false, true, false);
                else if (target == null) InputManager.Instance.ClickOnUndoActionButton();
                Player.Step(30);
                if (target != null) return target;
            }
            Assert.True(Battle.PlayTurn(false));
        }
        throw new Exception("no target for " + skill.GetType().Name);
    }

    // A tap on a skill button: pressed (its description shown), released, clicked.
    static void Tap(SkillButton button)
    {
        button.selectableButtonRef.OnPointerDown(null);
        button.selectableButtonRef.OnPointerUp(null);
        button.selectableButtonRef.OnPointerClick(null);
        Player.Step(30);
    }

    static int Steps(Ground from, Ground to) => Character.UnitPosition.GetDistanceBetweenTwoPositions(from.GetGroundPosition(), to.GetGroundPosition());

    // Execute: frames until the plan is carried out and the enemies' turn begins.
    static void Execute()
    {
        InputManager.Instance.ClickOnExecuteButton();
        Assert.True(Boot.StepUntil(() => Game.GetSelectedCharacter() == null));
    }

    // The turns that start until one starts with the status off: the hero passes each (Execute with nothing planned), or
    // the game plays it for a hero who cannot act.
    static int TurnsUntilOff(Func<bool> on)
    {
        for (int turns = 1; ; turns++)
        {
            Assert.True(Boot.StepUntil(() => Game.GetSelectedCharacter() != null) && turns < 10);
            if (!on()) return turns;
            Boot.StepUntil(() => Game.GetSelectedCharacter() == null || InputManager.Instance.GetIsInputEnabled() && !InputManager.Instance.GetIsExecuting());
            if (Game.GetSelectedCharacter() != null) Execute();
        }
    }

    // The share of a blow's damage the character's buffs take off, as the game reckons it when one lands.
    static float Reduction(Character hero)
    {
        GameEvent.EventData hit = new GameEvent.EventData();
        hero.OnEventHappened(GameEvent.EventTypes.ON_TAKING_DAMAGE, false, ref hit);
        return 1 - hit.GetDamageAfterReduction(1);
    }

    [Fact]
    public void EachActiveSkillLandsWhatItsClassComputesAndItsBuffWearsOff()
    {
        NewGame();
        // Skill id -> the damage its class deals to the enemy aimed at (the enemies in reach all together for Gust; Blinding's
        // rate from its data, a pure hit that cannot miss).
        Dictionary<uint, Func<Skill, int>> damage = new Dictionary<uint, Func<Skill, int>>
        {
            { 1, s => s.GetOwnerAttackDamage(((SkillOfBash)s).GetStunDamageRate()) },
            { 3, s => s.GetOwnerAttackDamage(((SkillOfBleed)s).GetInitialDamageRate()) },
            { 4, s => s.GetOwnerAttackDamage(((SkillOfCrescentSlash)s).GetSlashDamageRate()) },
            { 5, s => ((SkillOfMultipleSlash)s).GetSlashAmount() * s.GetOwnerAttackDamage(((SkillOfMultipleSlash)s).GetSlashDamageRate()) },
            { 6, s => 0 },
            { 7, s => s.GetOwnerAttackDamage(((SkillOfFireball)s).GetEffectDamageRate()) },
            { 8, s => ((SkillOfGust)s).GetGustAmount() * s.GetOwnerAttackDamage(((SkillOfGust)s).GetGustDamageRate()) },
            { 9, s => s.GetOwnerAttackDamage(((SkillOfAreaDamage)s).GetAreaDamageRate()) },
            { 12, s => s.GetOwnerAttackDamage(((SkillOfPierce)s).GetDamageRate()) },
            { 13, s => s.GetOwnerAttackDamage(float.Parse(s.GetCurrentUpgradeableData().parameterList[1])) },
            { 14, s => s.GetOwnerAttackDamage(((SkillOfFatalShot)s).GetShootDamageRate()) },
        };
        // Skill id -> the turns of the buff its class puts on the target (the hero for its own), and whether the buff is on.
        Dictionary<uint, (Func<Skill, int> turns, Func<Character, bool> on)> buffs = new Dictionary<uint, (Func<Skill, int>, Func<Character, bool>)>
        {
            { 1, (s => ((SkillOfBash)s).GetStunDuration(), c => c.GetIsStunned()) },
            { 3, (s => ((SkillOfBleed)s).GetBleedDuration(), c => ((EnemyCharacter)c).GetEnemyHudComponent().bleedingBuffIconRef.activeSelf) },
            { 13, (s => ((SkillOfBlinding)s).GetEffectDuration(), c => c.GetIsConfusing()) },
            { 15, (s => ((SkillOfInvisibility)s).GetEffectDuration(), c => c.GetIsInvisible()) },
            { 16, (s => ((SkillOfEndurance)s).GetEffectDuration(), c => Reduction(c) > 0) },
        };
        int misses = 0;
        for (uint id = 1; id <= 16; id++)
        {
            Character hero = Enter(0, id);
            Skill skill = hero.GetSkill(id);
            Ground ground = Aim(skill);
            Character target = ground.GetOccupier();
            Dictionary<Character, int> hp = Game.GetEnemyCharacterList().ToDictionary(e => (Character)e, e => e.GetCurrentHitpoint());
            int gold = Game.GetCollectedGold(), carried = target is EnemyCharacter enemy ? enemy.GetInventoryGold() : 0;
            Execute();

            Assert.True(skill.IsCoolingDown());
            int dealt = id == 8 ? hp.Sum(e => e.Value - e.Key.GetCurrentHitpoint()) : target is EnemyCharacter ? hp[target] - target.GetCurrentHitpoint() : 0;
            if (damage.TryGetValue(id, out Func<Skill, int> rule))
                Assert.Contains(dealt, new[] { rule(skill), id == 14 ? rule(skill) * 2 : id == 13 ? rule(skill) : 0, hp[target] });
            switch (id)
            {
                case 2:
                    SkillOfKnockback knock = (SkillOfKnockback)skill;
                    Assert.StartsWith("Hits a target for 120% damage", skill.GetInfo().GetDescription(1));
                    int moved = Steps(ground, target.CurrentGround);
                    Assert.Equal(Steps(hero.CurrentGround, ground) + moved, Steps(hero.CurrentGround, target.CurrentGround));
                    Assert.Equal(knock.GetOwnerAttackDamage(knock.GetKnockbackDamageRate()) + (knock.GetKnockbackDistance() - moved) * knock.GetOwnerAttackDamage(knock.GetDamageRatePerDistance()), dealt);
                    break;
                case 6:
                    // All the gold the enemy carries, or none when the roll fails (then another battle).
                    bool stolen = ((EnemyCharacter)target).GetInventoryGold() == 0;
                    Assert.Equal(stolen ? gold + carried : gold, Game.GetCollectedGold());
                    if (!stolen)
                    {
                        Assert.True(++misses < 5);
                        id--;
                    }
                    break;
                case 10:
                    // The wall stands for its turns of the hero's (no turn more, unlike a buff).
                    Assert.False(ground.GetIsPenetrable());
                    Assert.Equal(((SkillOfIcewall)skill).GetEffectDuration(), TurnsUntilOff(ground.GetIsBlocked));
                    break;
                case 11: Assert.Equal(((SkillOfStunningTrap)skill).GetStunDuration(), ground.GetTrap().GetStunDuration()); break;
                case 16: Assert.Equal(((SkillOfEndurance)skill).GetDamageReduction(), Reduction(hero), 3); break;
            }
            // A buff is on at the start of each of its turns (a confusion from the enemies' turn on) and off at the next;
            // a bleeding takes its damage each of them.
            if (buffs.TryGetValue(id, out var buff))
            {
                int left = target.GetCurrentHitpoint();
                Assert.Equal(buff.turns(skill) + 1, TurnsUntilOff(() => buff.on(target)));
                if (id == 3) Assert.Equal(left - buff.turns(skill) * skill.GetOwnerAttackDamage(((SkillOfBleed)skill).GetDamageRatePerTurn()), target.GetCurrentHitpoint());
            }
            Leave();
        }
    }

    [Fact]
    public void PassivesChangeTheHerosStatsAndSkillButtonsUpgradeOrRefuse()
    {
        NewGame();
        // Skill id -> the stat it raises and by how much, as its class computes from the hero's basic stats.
        Dictionary<uint, (Func<CharacterStats, int> stat, Func<Skill, int> bonus)> boosts = new Dictionary<uint, (Func<CharacterStats, int>, Func<Skill, int>)>
        {
            { 19, (s => s.GetAttackRange(), s => ((SkillOfAttackRangeBooster)s).GetBonusAttackRange()) },
            { 17, (s => s.GetActionPoint(), s => ((SkillOfActionPointBooster)s).GetBonusActionPoint()) },
            { 18, (s => s.GetAttackDamage(), s => Mathf.RoundToInt(((SkillOfAttackDamageBooster)s).GetBonusAttackDamageRate() * s.GetOwner().GetBasicStats().GetAttackDamage())) },
            { 22, (s => s.GetDefense(), s => Mathf.RoundToInt(((SkillOfDefenceStatBooster)s).GetBonusDefenseStatRate() * s.GetOwner().GetBasicStats().GetDefense())) },
            { 24, (s => s.GetHit(), s => Mathf.RoundToInt(((SkillOfHitStatBooster)s).GetBonusHitStatRate() * s.GetOwner().GetBasicStats().GetHit())) },
        };
        Character hero = Enter(0, boosts.Keys.ToArray());
        foreach (var boost in boosts)
            Assert.Equal(boost.Value.stat(hero.GetBasicStats()) + boost.Value.bonus(hero.GetSkill(boost.Key)), boost.Value.stat(hero.GetCurrentStats()));

        Skill swiftness = hero.GetSkill(17);
        SkillButton button = GameUiManager.Instance.GetSkillButton(17);
        for (int press = 0; press < 2; press++) Ui.Press(button.upgradeButtonRef, button.ClickOnUpgradeButton);
        Assert.Equal(new[] { 2, 2 }, new[] { swiftness.GetLevel(), swiftness.GetInfo().GetMaxLevel() });
        Assert.False(button.upgradeButtonRef.interactable);
        Assert.Equal("Lv " + swiftness.GetLevel(), button.levelRef.text);
        Assert.Equal(hero.GetBasicStats().GetActionPoint() + ((SkillOfActionPointBooster)swiftness).GetBonusActionPoint(), hero.GetCurrentStats().GetActionPoint());
        Leave();

        hero = Enter(0, 29, 27, 25, 1, 12);
        SkillButton pierce = GameUiManager.Instance.GetSkillButton(12);
        Assert.Equal(new object[] { false, "Require BOW Weapon" }, new object[] { pierce.GetIsEnabled(), pierce.GetWarningMessage1() });
        SkillOfVitalityBooster vitality = (SkillOfVitalityBooster)hero.GetSkill(29);
        Assert.Equal(hero.GetBasicStats().GetHitpoint() + vitality.GetBonusHitpoint(), hero.GetCurrentHitpoint());
        SkillOfHitpointRegeneration regeneration = (SkillOfHitpointRegeneration)hero.GetSkill(25);
        Skill bash = hero.GetSkill(1);
        Character target = Aim(bash).GetOccupier();
        int hp = target.GetCurrentHitpoint();
        Execute();
        int sorcery = ((SkillOfSkillDamageBooster)hero.GetSkill(27)).GetBonusSkillDamage();
        Assert.Equal(Mathf.RoundToInt(((SkillOfBash)bash).GetStunDamageRate() * hero.GetBasicStats().GetAttackDamage()) + sorcery, hp - target.GetCurrentHitpoint());

        // Bash cools down: its button refuses the next turn, as Pierce's does without a bow.
        Assert.True(Battle.WaitForTurn());
        button = GameUiManager.Instance.GetSkillButton(1);
        Assert.Equal(new object[] { false, "Skill Is Cooling Down" }, new object[] { button.GetIsEnabled(), button.GetWarningMessage1() });
        Tap(button);
        Tap(pierce);
        Assert.Null(Game.GetCurrentSelectedSkill());

        // Over four more turns the hero's hitpoints rise only by the regeneration's rate, once every interval turns.
        int heals = 0;
        for (int turn = 0; turn < 4; turn++)
        {
            Assert.True(Battle.WaitForTurn());
            int last = hero.GetCurrentHitpoint();
            Execute();
            Boot.StepUntil(() =>
            {
                if (hero.GetCurrentHitpoint() > last)
                {
                    Assert.Equal(Math.Min(last + regeneration.GetHpRegenRate(), hero.GetCurrentStats().GetHitpoint()), hero.GetCurrentHitpoint());
                    heals++;
                }
                last = hero.GetCurrentHitpoint();
                return Game.GetSelectedCharacter() != null;
            });
        }
        Assert.Equal(4 / regeneration.GetRegenInterval(), heals);
        Leave();

        // The passives that change rolls, in a fight: no throw.
        Enter(0, 20, 21, 23, 26, 28);
        for (int turn = 0; turn < 4 && Battle.PlayTurn(); turn++) { }
        Leave();
    }

    [Fact]
    public void TheStagesTrapHurtsStunsOrConfusesTheHeroWalkingOnIt()
    {
        NewGame();
        // The trap hurts by its share of the hero's hitpoints, or stuns or confuses for its turns.
        Character hero = Enter(1, 16);
        Ground trapGround = Battle.Grounds(Game).Single(g => g.GetTrap() != null);
        Trap trap = trapGround.GetTrap();
        int before = 0;
        for (int turn = 0; turn < 10 && hero.CurrentGround != trapGround; turn++)
        {
            Assert.True(Battle.WaitForTurn());
            Player.Step(30);
            // Steps over open tiles to the trap; taps on the path tiles that bring the hero closer.
            Dictionary<Ground, int> away = new Dictionary<Ground, int> { { trapGround, 0 } };
            for (Queue<Ground> queue = new Queue<Ground>(away.Keys); queue.Count > 0;)
            {
                Ground ground = queue.Dequeue();
                foreach (Ground next in Battle.Grounds(Game).Where(g => Steps(g, ground) == 1 && !g.GetIsBlocked() && !away.ContainsKey(g)))
                {
                    away[next] = away[ground] + 1;
                    queue.Enqueue(next);
                }
            }
            Func<Ground, int> steps = g => away.GetValueOrDefault(g, int.MaxValue);
            for (Ground next; (next = Battle.Grounds(Game).Where(g => g.GetIsSelectable()).OrderBy(steps).FirstOrDefault()) != null && steps(next) < steps(hero.TempGround); Player.Step(30))
                Game.OnGroundSelected(next, false, true, false);
            before = hero.GetCurrentHitpoint();
            Execute();
        }
        Assert.Equal(trapGround, hero.CurrentGround);
        if (trap.GetTrapDamageRate() > 0) Assert.Equal(before - Mathf.FloorToInt(trap.GetTrapDamageRate() * hero.GetCurrentStats().GetHitpoint()), hero.GetCurrentHitpoint());
        else if (trap.GetStunDuration() > 0) Assert.Equal(trap.GetStunDuration() + 1, TurnsUntilOff(hero.GetIsStunned));
        else Assert.Equal(trap.GetConfusingDuration() + 1, TurnsUntilOff(hero.GetIsConfusing));
        Leave();
    }
}
