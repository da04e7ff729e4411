/*
 * Drives the tavern's features through the running game: the first chat leading into tutorial 1,
 * tutorial 2 picked in the tavern, the endless challenge, and a story replay. PlayTutorial plays a
 * tutorial step by step. It acts on the letter for the step shown, then learns the next step by
 * finding the panel's text among the conversation's instructions. BackInTown waits out the return
 * to MainMenu after a battle or story. The tests read game singletons and PlayerPrefs rather than
 * keeping their own state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TavernTests
{
    /// <summary>
    /// Re-reads Instance on every use, so after a restart it gives the new PlayerManager rather
    /// than the one from before.
    /// </summary>
    static PlayerManager Hero => PlayerManager.Instance;

    /// <summary>
    /// Every touch sits at height 360 and moves only along x; dx defaults to 0 for Began and Ended
    /// touches.
    /// </summary>
    static Touch Finger(TouchPhase phase, float x, float dx = 0) => new Touch { phase = phase, position = new Vector2(x, 360), deltaPosition = new Vector2(dx, 0) };

    // A finger (two for a pinch) down, moved over ten frames, lifted.
    static void Gesture(bool pinch)
    {
        // A pinch starts with two fingers 280 apart, a drag with one finger at 400.
        Player.Touch(pinch ? new[] { Finger(TouchPhase.Began, 500), Finger(TouchPhase.Began, 780) } : new[] { Finger(TouchPhase.Began, 400) });
        for (int i = 1; i <= 10; i++)
        {
            Player.Step();
            // Per frame a pinch moves each finger 10 outward, ending at 400 and 880 after ten
            // frames; a drag moves its finger 40 right, from 400 to 800.
            Player.Touch(pinch ? new[] { Finger(TouchPhase.Moved, 500 - 10 * i, -10), Finger(TouchPhase.Moved, 780 + 10 * i, 10) } : new[] { Finger(TouchPhase.Moved, 400 + 40 * i) });
        }
        Player.Step();
        Player.Touch(Finger(TouchPhase.Ended, 800), Finger(TouchPhase.Ended, 880));
    }

    // The tiles InputManager lets a tap through to: clickable and marked for a move, an attack or a skill.
    static List<Ground> Marked(GameManager game) => Enumerable.Range(0, game.GetMapWidth()).SelectMany(x => Enumerable.Range(0, game.GetMapHeight()).Select(y => game.GetGround(x, y)))
        .Where(g => g != null && g.GetIsClickable() && (g.GetIsSelectable() || g.GetIsAttackable() || g.GetIsCastable())).ToList();

    // The tutorial battle played doing what each step asks (asks[k + 1] for step k, -1 before the first): N next, D drag,
    // P pinch, T a tap on the one marked tile (2: two taps), U undo, S the skill button, X execute, W wait. The steps seen.
    static List<int> PlayTutorial(int id, string asks)
    {
        TutorialManager tutorial = TutorialManager.Instance;
        // A step is known only by its index in this list, which is found from the panel's text.
        List<ConversationData.Instruction> steps = tutorial.GetConversation(id).conversation;
        TutorialPanel panel = tutorial.GetComponentInChildren<TutorialPanel>();
        GameManager game = GameManager.Instance;
        List<int> seen = new List<int>();
        // k is the step shown, -1 before the first; seen.Add runs after the body has set k to the
        // step now shown, and the loop stops once the last index is reached, so asks needs one
        // letter per step.
        for (int k = -1; k < steps.Count - 1; seen.Add(k))
        {
            // Thirty frames pass before each action.
            Player.Step(30);
            switch (asks[k + 1])
            {
                case 'N': Ui.Press(panel.talkNext); break;
                case 'D': case 'P': Gesture(asks[k + 1] == 'P'); break;
                case 'T': case '2':
                    // Assert.Single fails unless exactly one tile is marked, so each tap step also
                    // checks that the tutorial leaves a single target; '2' taps it twice, 15
                    // frames apart.
                    for (int i = asks[k + 1] == '2' ? 2 : 1; i > 0; i--) { game.OnGroundSelected(Assert.Single(Marked(game)), false, true, false); Player.Step(15); }
                    break;
                case 'U': Ui.Press(GameUiManager.Instance.undoActionBtnRef, InputManager.Instance.ClickOnUndoActionButton); break;
                // The first skill button is clicked through its selectable with a null pointer
                // event.
                case 'S': GameUiManager.Instance.GetSkillButtonsList()[0].GetComponent<SkillButton>().selectableButtonRef.OnPointerClick(null); break;
                case 'X': Ui.Press(GameUiManager.Instance.executeBtnRef, InputManager.Instance.ClickOnExecuteButton); break;
            }
            int shown = k;
            // The step is passed once the panel shows another instruction, or text matching none
            // (FindIndex gives -1), within 600 frames; the message names the step that stalled.
            Assert.True(Boot.StepUntil(() => steps.FindIndex(s => s.instruction == panel.conversationText.text) != shown, 600), "step " + k);
            // Duplicate instruction texts would resolve to their first index.
            k = steps.FindIndex(s => s.instruction == panel.conversationText.text);
        }
        Player.Step();
        return seen;
    }

    /// <summary>
    /// Returns the TavernPage on the page open after loading, or null when that page has no such
    /// component.
    /// </summary>
    static TavernPage BackInTown()
    {
        Boot.StepUntil(() => Player.Scene == "MainMenu");
        MenuController menu = Object.FindObjectOfType<MenuController>();
        Player.Step();
        Boot.StepUntil(() => !menu.GetIsLoading());
        return menu.GetCurrentPage().GetComponent<TavernPage>();
    }

    [Fact]
    public void FirstChatLeadsIntoTutorialOnePlayedStepByStepThenRecordedBackInTheTavern()
    {
        // The new game as hero 2 ends in the tavern with chat 9 running.
        MenuController menu = Town.NewGame(2);
        // Kept to check that the tutorial battle gives no gold or experience.
        int gold = Hero.GetGold(), experience = Hero.GetCurrentCharacterStatus().GetCurrentExperience();
        TutorialPanel chat = Object.FindObjectOfType<TutorialPanel>();
        Assert.Equal(9, TutorialManager.Instance.GetCurrentConversationId());
        // Presses Next at most ten times, 30 frames apart, stopping once the panel is destroyed.
        for (int i = 0; i < 10 && chat != null; i++)
        {
            Player.Step(30);
            Ui.Press(chat.talkNext);
        }
        Assert.True(Boot.StepUntil(() => Player.Scene == "GameScene"));
        // The chat id goes back to -1 once the chat hands over to the tutorial battle.
        Assert.Equal(-1, DataManager.Instance.GetOnChat());
        ConversationData conversation = TutorialManager.Instance.GetConversation(1);
        Assert.Equal(1, TutorialManager.Instance.GetCurrentConversationId());
        Player.Step(30);
        GameManager game = GameManager.Instance;
        // Tutorial 1 sets up one enemy, a level 1 hero, the conversation's weapon as the only
        // owned item and its skill as the only skill.
        Assert.Single(game.GetEnemyCharacterList());
        Assert.Equal(1, game.GetCurrentPlayerCharacter().GetCharacterLevel());
        Assert.Equal((int)conversation.weaponID, DataManager.Instance.GetItemOwnedList().Single().GetInfo().GetItemId());
        Assert.Equal(new List<uint> { conversation.skillID }, DataManager.Instance.GetSkillList());

        // For example the first three steps each ask for Next, the fourth for a drag and the fifth
        // for a pinch; passing every step in order yields 0 to Count - 1.
        Assert.Equal(Enumerable.Range(0, conversation.conversation.Count), PlayTutorial(1, "NNNDPTTXWSTTXWW"));
        Assert.Empty(game.GetEnemyCharacterList());
        // Completed tutorial ids are saved as a string, here just "1".
        Assert.Equal("1", PlayerPrefs.GetString("CompletedTutorialIDs"));
        Assert.True(AchievementManager.Instance.GetAllDefaultAchievements().OfType<AchievementOfCompletingTutorial>().Single().IsAchievementCompleted());
        ResultPage page = null;
        Assert.True(Boot.StepUntil(() => (page = Object.FindObjectOfType<ResultPage>()) != null));
        page.ClickToGoToTown();
        TavernPage tavern = BackInTown();
        Assert.True(tavern.ConversationBubble[0].activeSelf);
        Assert.False(DataManager.Instance.GetIsTutorialMode());
        Assert.Equal(gold, Hero.GetGold());
        Assert.Equal(experience, Hero.GetCurrentCharacterStatus().GetCurrentExperience());

        // Previous on the first picture stays on Tutorial_1, and the third Next stays on
        // Tutorial_3 with the right button hidden.
        TutorialPage pictures = menu.tutorialPageRef;
        tavern.ShowTutorial();
        string[] shown = new string[4];
        pictures.PreviousPage();
        shown[0] = pictures.pageImageRef.sprite.name;
        for (int i = 1; i < 4; i++)
        {
            pictures.NextPage();
            shown[i] = pictures.pageImageRef.sprite.name;
        }
        Assert.Equal(new[] { "Tutorial_1", "Tutorial_2", "Tutorial_3", "Tutorial_3" }, shown);
        Assert.False(pictures.rightButtonRef.activeSelf);
        pictures.CloseTutorial();
        Assert.False(pictures.gameObject.activeSelf);
        // Unexpected exceptions logged during the run are collected in Player.Exceptions.
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TutorialTwoArmsBothHandsWithTheBowAndWaitsForAnUndo()
    {
        MenuController menu = Ui.Town2();
        // Tutorial 2 is chosen from the tavern instead of through a chat.
        Ui.Open<TavernPage>(menu, m => m.GoToTavernPage()).TutorialSelection(2);
        Boot.StepUntil(() => Player.Scene == "GameScene");
        Player.Step(30);
        ConversationData conversation = TutorialManager.Instance.GetConversation(2);
        // The single owned item is the bow, so its new id is what the equipment slots hold.
        uint bow = ((EquitableItem)DataManager.Instance.GetItemOwnedList().Single()).GetNewItemId();
        // The bow fills the last two equipment slots and the first two stay 0.
        Assert.Equal(new List<uint> { 0, 0, bow, bow }, DataManager.Instance.GetEquippedItemList());

        // U is an undo asked right after a tap, and 2 marks the steps that need two taps.
        Assert.Equal(Enumerable.Range(0, conversation.conversation.Count), PlayTutorial(2, "NNTUT2XW2XWW"));
        Assert.Equal("2", PlayerPrefs.GetString("CompletedTutorialIDs"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ChallengeRunsUntilTheHeroDiesAndKeepsTheBestKillCount()
    {
        Town.NewGame(2);
        // Written before Continue, so the restart loads this save.
        PlayerPrefs.SetString("2_CharacterInfo", "2__8_10_0_0"); // the save at level 8: the hero outlasts five kills
        MenuController menu = Town.Continue();
        // Baselines used after each run to check that the challenge gives no gold, experience or
        // items.
        int gold = Hero.GetGold(), experience = Hero.GetCurrentCharacterStatus().GetCurrentExperience(), items = Hero.GetItemList().Count;
        int record = 0;
        // Two runs, the hero attacking and then not; record carries the best kill count from one
        // to the next.
        foreach (bool attack in new[] { true, false })
        {
            TavernPage tavern = Ui.Open<TavernPage>(menu, m => m.GoToTavernPage());
            // The first run shows 0, and the second shows the first run's kills.
            Assert.Equal(record.ToString(), tavern.highscoreText.text);
            // Seeding Unity's Random gives both runs the same random draws.
            Random.seed = 1;
            tavern.AcceptChallenge();
            Boot.StepUntil(() => Player.Scene == "GameScene");
            Battle.WaitForTurn();
            GameManager game = GameManager.Instance;
            Assert.Equal(8, game.GetCurrentPlayerCharacter().GetCharacterLevel());
            Assert.Equal(Hero.GetEquippedSkillIdList(), DataManager.Instance.GetSkillList());
            int level = GameDataManager.Instance.GetChallengeStageInfo().GetMonsterLevelMinimum();
            // Each enemy is checked once, at the moment it is first seen.
            HashSet<EnemyCharacter> met = new HashSet<EnemyCharacter>();
            do
            {
                // An enemy's level is the stage minimum plus one per five kills so far; with a
                // minimum of 3 and 7 kills, a new enemy is level 4.
                foreach (EnemyCharacter enemy in game.GetEnemyCharacterList())
                    if (met.Add(enemy)) Assert.Equal(level + game.GetNumberOfKills() / 5, enemy.GetCharacterLevel());
            } while (Battle.PlayTurn(attack));
            Assert.True(game.GetCurrentPlayerCharacter().GetIsDead());
            // An enemy above the minimum level appears only after five kills, which only the
            // attacking run reaches.
            Assert.Equal(attack, met.Any(e => e.GetCharacterLevel() > level));
            Assert.False(MessageBox.HasMessageBox());
            // Keeping the maximum means a weaker second run does not lower the expected best.
            record = System.Math.Max(record, game.GetNumberOfKills());
            tavern = BackInTown();
            Assert.True(tavern.ConversationBubble[1].activeSelf);
            Assert.Equal(record.ToString(), tavern.highscoreText.text);
            // The best count is the first underscore-separated field of TavernData.
            Assert.Equal(record.ToString(), PlayerPrefs.GetString("TavernData").Split('_')[0]);
            Assert.Equal(gold, Hero.GetGold());
            Assert.Equal(experience, Hero.GetCurrentCharacterStatus().GetCurrentExperience());
            Assert.Equal(items, Hero.GetItemList().Count);
            // Each run ends with a restart, so the next run and the final check read the saved
            // state.
            menu = Town.Continue();
        }
        // After the last restart the tavern still shows the best count, read back from the save.
        Assert.Equal(record.ToString(), Ui.Open<TavernPage>(menu, m => m.GoToTavernPage()).highscoreText.text);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void StoryReplayFromTheTavernComesBackToItsStoryPanel()
    {
        MenuController menu = Ui.Town2();
        TavernPage page = Ui.Open<TavernPage>(menu, m => m.GoToTavernPage());
        // A new save has two stories unlocked: a later one's button does nothing.
        Ui.Press(page.StorySceneBtn[5], () => page.PlayCutScene(5));
        // The locked story's button leaves the game in MainMenu for ten frames.
        Assert.False(Boot.StepUntil(() => Player.Scene != "MainMenu", 10));
        Ui.Press(page.StorySceneBtn[1], () => page.PlayCutScene(1));
        Assert.True(Boot.StepUntil(() => Player.Scene == "StoryPage", 60));
        // The replayed story's id is set while StoryPage plays and reset to -1 on the way back.
        Assert.Equal(1, DataManager.Instance.GetStorySceneId());
        TavernPage tavern = BackInTown();
        Assert.True(tavern.ConversationBubble[2].activeSelf);
        Assert.Equal(-1, DataManager.Instance.GetStorySceneId());
        Assert.False(DataManager.Instance.GetIsCutSceneMode());
        Assert.Empty(Player.Exceptions);
    }
}
