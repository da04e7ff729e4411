using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Galretix.Framework.Util;

/// <summary>
/// Tavern menu page that opens tutorials, the challenge, story cutscenes and queued chats.
/// </summary>
public class TavernPage : MonoBehaviour {
	private MenuController menuController;
	public GameObject[] character;
	public Button[] tavernBtn;
	public List<GameObject> ConversationBubble = new List<GameObject>();
	public Button[] StorySceneBtn;
	public Text highscoreText;
	GameObject characterObj;
	private Action onClosePageCallback;
	private bool isShowingSelectedPanel;

	public void SetUp (MenuController controller, Action onClosePageCallback) {
		// Character ids start at 1, so id 0 would index outside the array.
		characterObj = character[PlayerManager.Instance.GetCurrentSelectedCharacterId()-1];
		characterObj.SetActive (true);
		InitCutScene ();
		InitHighScore ();
        ShowPreviousSelection();
        // A queued chat takes priority over showing a default panel.
        if (DataManager.Instance.GetOnChat() != -1) {
            InitChat(DataManager.Instance.GetOnChat());
		}
		else if (!isShowingSelectedPanel) {
			ShowSelectedPanel (0);
		}
		this.menuController = controller;
		this.onClosePageCallback = onClosePageCallback;
	}

    /// <summary>
    /// Reopens the panel for the mode just finished and clears that mode's flag so it applies only
    /// once.
    /// </summary>
    public void ShowPreviousSelection() {
        if (DataManager.Instance.GetIsChallengeMode()) {
            ShowSelectedPanel(1);
            DataManager.Instance.SetIsChallengeMode(false);
        }
        if (DataManager.Instance.GetIsTutorialMode()) {
            ShowSelectedPanel(0);
            DataManager.Instance.SetIsTutorialMode(false);
        }
        if (DataManager.Instance.GetIsCutSceneMode()) {
            ShowSelectedPanel(2);
            // Story scene id -1 means no scene is selected.
            DataManager.Instance.SetStorySceneId(-1);
            DataManager.Instance.SetIsCutSceneMode(false);
        }
    }

    public void ShowSelectedPanel(int index) {
        isShowingSelectedPanel = true;
        HideConversationPanel();
        tavernBtn[index].interactable = false;
        ConversationBubble[index].SetActive(true);
    }

	public void HideConversationPanel () {
		for (int i = 0; i < ConversationBubble.Count; ++i) {
            // The two arrays can have different lengths, so each is checked on its own.
            if (i < tavernBtn.Length) {
                tavernBtn[i].interactable = true;
            }
            if (ConversationBubble[i] != null) {
                ConversationBubble[i].SetActive(false);
            }
		}
	}

	public void TutorialSelection (int tutorialId) {

        DataManager.Instance.SetIsTutorialMode(true);
        DataManager.Instance.ResetGoal();
        // A training dungeon with one enemy, no traps, and the enemies placed around the centre of
        // room 1.
        Dungeon dungeon = new Dungeon(0,0,0,0, Dungeon.Mode.Training);

        int totalEnemies = 1;
        int enemies = 1;
        int trap = 0;
        dungeon.SetTrap(trap);
        dungeon.SetEnemies(enemies);
        DataManager.Instance.SetTotalEnemies(totalEnemies);
        dungeon.Init(1,0,3);
        Vector2 startPoint = dungeon.GetRoomRect(1).center;
        dungeon.GenerateEnemiesPos(startPoint);

        DataManager.Instance.SetDungeonData(dungeon, dungeon.GetDifficultyMode(), GameDataManager.Instance.GetTutorialStageInfo(tutorialId));
        DataManager.Instance.SetSpawnEnemies(true);

        // The tutorial's fixed skills, items and level 1 replace the player's own loadout.
        if (dungeon.GetDifficultyMode() == Dungeon.Mode.Training) {
            TutorialManager.Instance.Setup(tutorialId);
            DataManager.Instance.SetSkillList(TutorialManager.Instance.GetSkillList());
            DataManager.Instance.SetItemOwnedList(TutorialManager.Instance.GetItemOwnedList());
            DataManager.Instance.SetEquippedItemList(TutorialManager.Instance.GetEquippedWeaponList());
            DataManager.Instance.SetCharacterLevel(1);
        }

        menuController.StartGame();
	}

    public void ShowTutorial() {
        menuController.tutorialPageRef.ShowTutorial();
    }

	void InitCutScene () {
		int numOfScene = DataManager.Instance.GetNumberOfStoryScene ();
		for (int i = 0; i < numOfScene; ++i) {
			// Only the first numOfScene buttons are unlocked; the count must not exceed the array
			// length.
			StorySceneBtn[i].interactable = true;
			StorySceneBtn[i].GetComponentInChildren<Text>().color = Color.white;
		}
	}

	public void PlayCutScene (int id) {
		DataManager.Instance.SetStorySceneId (id);
		DataManager.Instance.SetIsCutSceneMode (true);
		AudioManagementSystem.Instance.Play_BGM_Town();
		// The town music is played quietly before the story loads.
		AudioManagementSystem.Instance.SetVolume(AudioChannel.BGM, 0.2f);

		Application.LoadLevel("LoadingToStoryPage");
	}

	public void AcceptChallenge () {
        DataManager.Instance.SetIsChallengeMode(true);
        DataManager.Instance.ResetGoal();
        Dungeon dungeon = new Dungeon (0, 0, 0, 0, Dungeon.Mode.Normal);

        // Challenge: three traps, no regular enemies and a single boss.
        int trap = 3;
        int enemies = 0;
        int totalBosses = 1;
        dungeon.SetTrap(trap);
        dungeon.SetEnemies(enemies);
        DataManager.Instance.SetTotalBosses(totalBosses);

        // Rounding a float between 1 and 2 gives a scale of 1 or 2.
        int difficultyScale = Mathf.RoundToInt(UnityEngine.Random.Range(1.0f, 2.0f));
        dungeon.Init(1, difficultyScale);

        // The challenge uses the player's real items, skills and level.
        DataManager.Instance.SetItemOwnedList(PlayerManager.Instance.GetItemList());
        DataManager.Instance.SetEquippedItemList(PlayerManager.Instance.GetPlayerEquipmentIdList());
        DataManager.Instance.SetSkillList(PlayerManager.Instance.GetEquippedSkillIdList());
        DataManager.Instance.SetCharacterLevel(PlayerManager.Instance.GetCurrentCharacterStatus().GetCharacterLevel());
        DataManager.Instance.SetDungeonData(dungeon, dungeon.GetDifficultyMode(), GameDataManager.Instance.GetChallengeStageInfo());
        DataManager.Instance.SetSpawnEnemies(true);

        menuController.StartGame();
	}

	void InitHighScore () {
		highscoreText.text = DataManager.Instance.GetNumberOfKill().ToString();
	}

	public void ClickToClosePage () {
		if (onClosePageCallback != null) {
			onClosePageCallback ();
		}
	}

    public void InitChat(int id) {
        HideConversationPanel();
        TutorialManager.Instance.Setup(id);
        TutorialManager.Instance.SetConversationCompleteCallback(EndChat);
    }

    public void EndChat() {
        TutorialManager.Instance.ResetConversationCompleteCallback();
        // Chat 9 is the one queued before character selection, and it leads straight into tutorial
        // 1.
        if (DataManager.Instance.GetOnChat() == 9) {
            TutorialSelection(1);
        } else {
            ShowSelectedPanel (2);
        }
        // Cleared last, because the check above still reads the old chat id.
        DataManager.Instance.SetOnChat(-1);
    }
}
