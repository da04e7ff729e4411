/*
 * Drives the in-game battle HUD as a scene-wide singleton that other game code calls to announce
 * player and enemy turns, build and refresh the selected character's skill buttons, show character
 * info boxes with attack and sight ranges on ground tiles, toggle info mode, open the setting
 * board and show the victory or defeat page. Turn announcements run as coroutines that wait while
 * the setting board is open, then play a banner whose completion callback resumes the game,
 * enables the next side's actions and re-enables the setting button. Skill buttons must be created
 * with CreateSkillButtons before they are refreshed, and UpdateSkillButtons should run before
 * UpdateSkillButtonsWithCondition, which only touches buttons the first pass enabled. Marked
 * ground tiles are remembered in lists so each Hide method can unmark exactly what its Show method
 * marked.
 */
using Galretix.Framework.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameUiManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; a later duplicate destroys its own GameObject before
    /// initializing anything, so callers reach the first instance.
    /// </summary>
    public static GameUiManager Instance { get; private set; }

    public Canvas canvasRef;

    // Reference
    public GameObject playerTurnBackgroundRef;
    public GameObject enemyTurnBackgroundRef;

    public Text whoseTurnRef;
    public Button executeBtnRef;
    public Transform executionParticleContainerRef;
    public Button undoActionBtnRef;
    public Button questToggleBtnRef;
    public Button infoToggleBtnRef;
    public SkillButton skillBtnRef;
    public Transform resultPageContainerRef;
    public Button settingBtnRef;
    public SettingBoard settingBoardRef;
    public Text questLog;
    public GameObject darkLayerRef;
    public WhiteScreen whiteScreenRef;

    public GameObject loadingScreenObjectRef;

    public Animator executeButtonAnimator;
    public Animator undoButtonAnimator;

    public InGameCharacterInfo inGameCharacterInfoRef;
    public QuestDescriptionBox questDescriptionBoxRef;
    public GameObject questEnabledHighlightRef;
    public GameObject infoEnabledHighlightRef;
    public InGameCharacterInfoBox playerCharacterInfoBoxRef;
    public InGameCharacterInfoBox characterInfoBoxRef;
    public Transform characterInfoBoxMaxPosXRef;
    public Transform characterInfoBoxMinPosYRef;
    public Transform characterInfoBoxMaxPosYRef;
    public SkillDescriptionBox skillDescriptionBoxRef;
    public GameObject skillPanelRef;
    public GameObject controlPanelRef;
    public GameObject killBoardRef;
    public Text killTextRef;
    public PlayerTurnEffect playerTurnEffectRef;
    public FloatingObjectWithFriction hpBarContainerRef;
    public FloatingObjectWithFriction apBarContainerRef;

    // Data
    private Character selectedCharacter;
    /// <summary>
    /// Maps skill id to its button component; only buttons built from real skills are added, and
    /// ids must be unique because Dictionary.Add throws on a repeated key.
    /// </summary>
    private Dictionary<uint, SkillButton> skillButtonList;
    /// <summary>
    /// Every instantiated button GameObject, kept separately so RemoveSkillButtons can destroy them
    /// all; also handed out live by GetSkillButtonsList.
    /// </summary>
    private List<GameObject> skillButtonObjectList;
    private uint selectedSkillId;

    private bool isShowingCharacterInfo;
    private Vector3 characterInfoBoxPos;
    private Character infoBoxSelectedCharacter;
    /// <summary>
    /// World-space bounds read once in Start from the marker transforms; ShowCharacterInfoBox
    /// compares the box's own edge markers against them to pick an orientation.
    /// </summary>
    private float characterInfoBoxMaxPosX;
    private float characterInfoBoxMinPosY;
    private float characterInfoBoxMaxPosY;
    /// <summary>
    /// 50 units scaled by the canvas's x scale, so the edge margin and sideways shift follow the
    /// canvas size; a canvas scale of 0.5 gives 25.
    /// </summary>
    private float characterInfoBoxOffsetX;

    private SkillButton selectedSkillButton;

    private bool isInfoEnabled;
    /// <summary>
    /// Grounds marked by ShowCharacterAttackRange and ShowCharacterSightRange; each Show call
    /// appends, so repeated calls accumulate until the matching Hide unmarks them all and clears
    /// the list.
    /// </summary>
    private List<Ground> currentGroundListForAttackRange;
    private List<Ground> currentGroundListForSightRange;
    /// <summary>
    /// Last enemy whose sight range was shown; showing a non-enemy's range does not replace it.
    /// </summary>
    private Character currentViewingCharacter;

    /// <summary>
    /// Set as soon as the board starts opening and cleared only after the closing tween finishes,
    /// so the turn-announcement coroutines keep waiting through both animations.
    /// </summary>
    private bool isShowingSettingBoard;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        selectedCharacter = null;
        // Created in Awake, which runs before any Start, so methods that fill these collections
        // work even when called from another component's Start.
        skillButtonList = new Dictionary<uint, SkillButton>();
        skillButtonObjectList = new List<GameObject>();

        currentGroundListForAttackRange = new List<Ground>();
        currentGroundListForSightRange = new List<Ground>();
        currentViewingCharacter = null;

        HideDarkLayer();
        inGameCharacterInfoRef.UpdateCharacterLevel();

        isShowingCharacterInfo = false;
        infoBoxSelectedCharacter = null;
        selectedSkillButton = null;

        isShowingSettingBoard = false;
    }

	private void Start ()
    {
        // The board's close action routes back through HideSettingBoard so the dark layer, the
        // pause and isShowingSettingBoard are undone together.
        settingBoardRef.closingPageCallback = HideSettingBoard;

        // Positions are sampled once; if the marker transforms or the canvas scale change later,
        // the cached bounds and offset do not follow.
        characterInfoBoxMaxPosX = characterInfoBoxMaxPosXRef.position.x;
        characterInfoBoxMinPosY = characterInfoBoxMinPosYRef.position.y;
        characterInfoBoxMaxPosY = characterInfoBoxMaxPosYRef.position.y;
        characterInfoBoxOffsetX = 50 * canvasRef.transform.localScale.x;

        isInfoEnabled = false;
        UpdateInfoEnabledHighlight();

        skillDescriptionBoxRef.Hide();

        // In tutorial mode the quest and info toggles are hidden, so info mode cannot be entered
        // through them.
        if (Singleton<DataManager>.Instance.GetIsTutorialMode())
        {
            questToggleBtnRef.gameObject.SetActive(false);
            infoToggleBtnRef.gameObject.SetActive(false);
        }
    }

    public void HideLoadingScreen()
    {
        if (loadingScreenObjectRef != null)
        {
            Destroy(loadingScreenObjectRef);
            loadingScreenObjectRef = null;
        }
    }

    public void ShowPlayerTurn()
    {
        // The setting button stays disabled until the banner's completion callback, so the board
        // cannot be opened while an announcement plays.
        settingBtnRef.interactable = false;

        // With a pending challenge-mode difficulty increase, the flag is cleared first so the
        // extra effect plays once, and the player-turn banner follows as that effect's callback.
        if (Singleton<DataManager>.Instance.GetIsChallengeMode() && GameManager.Instance.GetIncreaseDifficulty())
        {
            GameManager.Instance.SetIncreaseDifficulty(false);
            StartCoroutine("RunShowingDifficultyIncrease");
        }
        else
        {
            ShowingPlayerTurn();
        }
    }

    private IEnumerator RunShowingDifficultyIncrease()
    {
        // Waits frame by frame while the setting board is open so the effect does not start
        // underneath it.
        while (isShowingSettingBoard)
            yield return null;

        GameManager.Instance.PauseGame();
        // ShowingPlayerTurn is passed as the completion callback, so the difficulty effect and the
        // player banner play one after the other.
        playerTurnEffectRef.PlayAnimation(false, true, 0.5f, ShowingPlayerTurn);
    }

    private void ShowingPlayerTurn()
    {
        StartCoroutine("RunShowingPlayerTurn");
    }

    private IEnumerator RunShowingPlayerTurn()
    {
        while (isShowingSettingBoard)
            yield return null;

        playerTurnEffectRef.PlayAnimation(true, false, 0.5f, OnShowingPlayerTurnComplete);
    }

    private void OnShowingPlayerTurnComplete()
    {
        GameManager.Instance.ResumeGame();

        // The tutorial check reads the selected stage's info; in tutorial mode player actions are
        // not enabled from here.
        if (!Singleton<DataManager>.Instance.GetSelectedStageInfo().GetIsTutorialMode())
        {
            GameManager.Instance.EnablePlayerAction();
        }
        settingBtnRef.interactable = true;
    }

    public void ShowEnemyTurn()
    {
        settingBtnRef.interactable = false;
        StartCoroutine("RunShowingEnemyTurn");
    }

    private IEnumerator RunShowingEnemyTurn()
    {
        while (isShowingSettingBoard)
            yield return null;

        GameManager.Instance.PauseGame();
        playerTurnEffectRef.PlayAnimation(false, false, 0.5f, OnShowingEnemyTurnComplete);
    }

    /// <summary>
    /// Resuming and enabling enemy actions wait until the banner finishes; only then is the setting
    /// button usable again.
    /// </summary>
    private void OnShowingEnemyTurnComplete()
    {
        GameManager.Instance.ResumeGame();
        GameManager.Instance.EnableEnemyAction();
        settingBtnRef.interactable = true;
    }

    /// <summary>
    /// Skill conditions are rechecked because an AP change can make a skill affordable or
    /// unaffordable.
    /// </summary>
    public void UpdateActionPoint(Character targetCharacter)
    {
        inGameCharacterInfoRef.UpdateActionPoint();
        UpdateSkillButtonsWithCondition();
    }

    public void UpdateHitpoint(Character targetCharacter)
    {
        inGameCharacterInfoRef.UpdateHitpoint();
    }

    public void EnableExecuteButton()
    {
        executeBtnRef.interactable = true;
        // The trigger names must match parameters in the button's animator controller.
        executeButtonAnimator.SetTrigger("Highlighted");
    }

    public void DisableExecuteButton()
    {
        executeBtnRef.interactable = false;
        executeButtonAnimator.SetTrigger("Disabled");
    }

    public void EnableUndoActionButton()
    {
        undoActionBtnRef.interactable = true;
        undoButtonAnimator.SetTrigger("Highlighted");
    }

    public void DisableUndoActionButton()
    {
        undoActionBtnRef.interactable = false;
        undoButtonAnimator.SetTrigger("Disabled");
    }

    public void EnableInfoToggleButton()
    {
        infoToggleBtnRef.interactable = true;
    }

    public void DisableInfoToggleButton()
    {
        infoToggleBtnRef.interactable = false;
        // Also clears the info-mode flag and its highlight.
        isInfoEnabled = false;
        UpdateInfoEnabledHighlight();
    }

    /// <summary>
    /// Returns null for an id with no button, which EnableSkillButton and DisableSkillButton treat
    /// as nothing to do.
    /// </summary>
    public SkillButton GetSkillButton(uint skillId)
    {
        SkillButton _skillButton;
        if (skillButtonList.TryGetValue(skillId, out _skillButton))
        {
            return _skillButton;
        }

        return null;
    }

    public void EnableSkillButton(uint skillId)
    {
        SkillButton _skillButton = GetSkillButton(skillId);

        if (_skillButton != null)
        {
            // Enabling and disabling only toggle the dark overlay; the enabled and condition flags
            // set by the update passes are not changed here.
            _skillButton.darkLayerRef.SetActive(false);
        }
    }

    public void DisableSkillButton(uint skillId)
    {
        SkillButton _skillButton = GetSkillButton(skillId);

        if (_skillButton != null)
        {
            _skillButton.darkLayerRef.SetActive(true);
        }
    }

    public void CreateSkillButtons(Character targetCharacter)
    {
        // Old buttons are removed first so the id dictionary is empty before new ids are added;
        // selectedCharacter is stored because the AP check in UpdateSkillButtonsWithCondition
        // reads it.
        RemoveSkillButtons();
        selectedCharacter = targetCharacter;

        // Set up a list of skill buttons
        List<Skill> skillList = selectedCharacter.GetSkillList();

        for (int i = 0; i < skillList.Count; i++)
        {
            Skill currentSkill = null;
            uint currentSkillId = 0;
            bool isValid = false;
            GameObject currentSkillButtonObj = null;

            if (i < skillList.Count)
            {
                currentSkillButtonObj = Instantiate(Resources.Load("Prefabs/Ui/InGame/SkillButton")) as GameObject;
                isValid = true;
            }
            else // for the rest of the empty skill slot
            {
                currentSkillButtonObj = Instantiate(Resources.Load("Prefabs/Ui/InGame/SkillButtonBackground")) as GameObject;
            }

            currentSkillButtonObj.transform.SetParent(skillPanelRef.transform, false);
            // Buttons are laid out left to right 150 units apart inside the skill panel, so the
            // third skill (i = 2) sits at x = 300.
            currentSkillButtonObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(i * 150, 0);

            if (isValid)
            {
                currentSkill = skillList[i];
                currentSkillId = currentSkill.GetInfo().GetSkillId();
                int currentCooldownCounter = currentSkill.GetCurrentCooldownCounter();

                SkillButton currentSkillButtonComponent = currentSkillButtonObj.GetComponent<SkillButton>();
                // The button receives the skill, its icon path, current cooldown counter, level
                // and the shared description box.
                currentSkillButtonComponent.SetUp(currentSkill, currentSkill.GetInfo().GetIconPath(), currentCooldownCounter, currentSkill.GetLevel(), skillDescriptionBoxRef);
                skillButtonList.Add(currentSkillId, currentSkillButtonComponent);
            }

            skillButtonObjectList.Add(currentSkillButtonObj);
        }
    }

    /// <summary>
    /// First pass: decides per button whether the skill is usable at all and writes the first
    /// warning line; UpdateSkillButtonsWithCondition then applies per-turn checks to the buttons
    /// enabled here.
    /// </summary>
    public void UpdateSkillButtons()
    {
        // Update whether the button is enabled or disabled
        foreach (SkillButton skillButton in skillButtonList.Values)
        {
            bool isSkillEnabled = false;
            Skill currentSkill = skillButton.GetSelectedSkill();

            if (currentSkill.GetInfo().GetSkillType() == SkillData.SkillTypes.ACTIVE)
            {
                int result = 0;

                // When the match fails, result values 1, 2 and 3 select the sword, bow and staff
                // messages; any other value leaves the first warning line unchanged.
                if (Singleton<PlayerManager>.Instance.IsSkillMatchedWithWeapon(currentSkill.GetInfo().GetSkillId(), out result))
                {
                    // A skill that matches the weapon but is cooling down stays disabled with the
                    // cooldown warning.
                    if (!currentSkill.IsCoolingDown())
                    {
                        isSkillEnabled = true;
                    }
                    else
                    {
                        skillButton.SetWarningMessage1("Skill Is Cooling Down");
                    }
                }
                else
                {
                    if (result == 1)
                    {
                        skillButton.SetWarningMessage1("Require SWORD Weapon");
                    }
                    else if (result == 2)
                    {
                        skillButton.SetWarningMessage1("Require BOW Weapon");
                    }
                    else if (result == 3)
                    {
                        skillButton.SetWarningMessage1("Require STAFF Weapon");
                    }
                }
            }
            else
            {
                // Passive skills skip the weapon and cooldown checks and are always enabled.
                isSkillEnabled = true;
            }

            // The warning line is cleared only for enabled skills, so a disabled button keeps the
            // message just set.
            skillButton.SetIsEnabled(isSkillEnabled);

            if (isSkillEnabled)
            {
                skillButton.SetNoWarningMessage1();
            }

            // The cooldown display is refreshed for every active skill, enabled or not.
            if (currentSkill.GetInfo().GetSkillType() == SkillData.SkillTypes.ACTIVE)
            {
                skillButton.UpdateCooldown();
            }
        }
    }

    public void UpdateSkillButtonsWithCondition()
    {
        foreach (SkillButton skillButton in skillButtonList.Values)
        {
            UpdateSkillButtonsWithCondition(skillButton);
        }
    }

    // Overloaded
    public void UpdateSkillButtonsWithCondition(SkillButton _skillButton)
    {
        // Disabled buttons are left untouched, so their condition flag and second warning line
        // keep whatever they held before.
        if (_skillButton.GetIsEnabled())
        {
            bool isConditionMet = false;
            // Checks run in the order used, AP, target, and only the first failing one writes its
            // warning: a skill costing 3 AP on a character with 2 AP that was already used this
            // turn shows "Skill Has Been Used". selectedCharacter must have been set by
            // CreateSkillButtons before an active skill reaches the AP check.
            Skill currentSkill = _skillButton.GetSelectedSkill();

            // Don't update the passive skill
            if (currentSkill.GetInfo().GetSkillType() == SkillData.SkillTypes.ACTIVE)
            {
                // Check if the skill is used in this turn
                if (!currentSkill.GetIsUsed())
                {
                    // Check if the skill cost is met
                    if (selectedCharacter.GetCurrentActionPoint() >= currentSkill.GetCurrentUpgradeableData().actionPointCost)
                    {
                        // Check if the skill can hit at least 1 enemy
                        if (currentSkill.IsMeetingConditionToCast())
                        {
                            isConditionMet = true;
                        }
                        else
                        {
                            _skillButton.SetWarningMessage2("No Available Target");
                        }
                    }
                    else
                    {
                        _skillButton.SetWarningMessage2("No Enough AP");
                    }
                }
                else
                {
                    _skillButton.SetWarningMessage2("Skill Has Been Used");
                }
            }
            else
            {
                isConditionMet = true;
            }

            // Passive skills are always marked as meeting the condition, and no warning is set for
            // them.
            _skillButton.SetIsMeetingCondition(isConditionMet);

            if (isConditionMet)
            {
                _skillButton.SetNoWarningMessage2();
            }
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, but both collections are cleared now, so new
    /// buttons can be registered in the same frame without id clashes.
    /// </summary>
    public void RemoveSkillButtons()
    {
        foreach (GameObject skillButtonObj in skillButtonObjectList)
        {
            Destroy(skillButtonObj);
        }

        skillButtonList.Clear();
        skillButtonObjectList.Clear();
    }

    /// <summary>
    /// Returns the live list, not a copy; RemoveSkillButtons clears this same list.
    /// </summary>
    public List<GameObject> GetSkillButtonsList()
    {
        return skillButtonObjectList;
    }

    public void ShowSettingBoard()
    {
        // Raised before anything else so any turn coroutine started from now on waits.
        isShowingSettingBoard = true;

        GameManager.Instance.PauseGame();
        ShowDarkLayer();

        // The 0.8-second tween to local Y 130 runs on unscaled time, so it is unaffected by
        // Time.timeScale.
        LeanTween.moveLocalY(settingBoardRef.gameObject, 130, 0.8f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
        AudioManagementSystem.Instance.Play_UI_Transition_Down();
    }

    public void HideSettingBoard()
    {
        // The game stays paused and the flag stays set until the 0.8-second tween to local Y 768
        // completes and calls OnSettingBoardHidingComplete.
        LeanTween.moveLocalY(settingBoardRef.gameObject, 768, 0.8f).setEase(LeanTweenType.easeInCirc).setIgnoreTimeScale(true).setOnComplete(OnSettingBoardHidingComplete);
        AudioManagementSystem.Instance.Play_UI_Transition_Up();
    }

    private void OnSettingBoardHidingComplete()
    {
        HideDarkLayer();
        GameManager.Instance.ResumeGame();

        isShowingSettingBoard = false;
    }

    public void ShowCompletionPage(List<Item> itemDataList, int index)
    {
        StartCoroutine(RunShowingCompletionPage(itemDataList, index));
    }

    /// <summary>
    /// An index of -1 means no artifact; any other index selects the item whose icon is shown first
    /// and must lie within itemDataList.
    /// </summary>
    public IEnumerator RunShowingCompletionPage(List<Item> itemDataList, int index)
    {
        ShowDarkLayer();

        if (index != -1)
        {
            GameObject discoverObj = Instantiate(Resources.Load("Prefabs/Ui/InGame/DiscoverArtifact")) as GameObject;
            discoverObj.transform.SetParent(resultPageContainerRef, false);

            Image discoverSprite = discoverObj.transform.FindChild("ArtifactSprite").GetComponent<Image>();
            Item _artifactItem = itemDataList[index];
            discoverSprite.sprite = Resources.Load<Sprite>(_artifactItem.GetInfo().GetIconPath());

            // Any guide value other than 1 requests that the treasure room be shown.
            if (Singleton<PlayerManager>.Instance.GetArtifactRestoreGuide() != 1)
            {
                Singleton<DataManager>.Instance.SetNeedToShowTreasureRoom(true);
            }

            // Blocks the completion page until a left mouse press; because the loop yields before
            // checking, the first check happens one frame later.
            while (true)
            {
                yield return null;

                if (Input.GetMouseButtonDown(0))
                {
                    Destroy(discoverObj);
                    break;
                }
            }
        }

        // The completion page and its particle are created only after the artifact overlay, if
        // any, has been dismissed.
        GameObject completionPageObj = Instantiate(Resources.Load("Prefabs/Ui/InGame/CompletionPage")) as GameObject;
        completionPageObj.transform.SetParent(resultPageContainerRef, false);
        completionPageObj.GetComponent<ResultPage>().ShowResult(itemDataList);
        GameObject completionPageParticleObj = Instantiate(Resources.Load("ParticleEffects/UiEffects/CompletionPageParticle")) as GameObject;
        // SetParent without the second argument keeps the particle's world position, unlike the
        // page above, which keeps its local layout.
        completionPageParticleObj.transform.SetParent(completionPageObj.transform);

        AudioManagementSystem.Instance.Play_Dungeon_Victory();
    }

    public void ShowDefeatPage()
    {
        ShowDarkLayer();
        GameObject defeatPageObj = Instantiate(Resources.Load("Prefabs/Ui/InGame/DefeatPage")) as GameObject;
        defeatPageObj.transform.SetParent(resultPageContainerRef, false);
        // Defeat has no item list, so ShowResult receives null.
        defeatPageObj.GetComponent<ResultPage>().ShowResult(null);
        GameObject defeatPageParticleObj = Instantiate(Resources.Load("ParticleEffects/UiEffects/DefeatPageParticle")) as GameObject;
        defeatPageParticleObj.transform.SetParent(defeatPageObj.transform);

        AudioManagementSystem.Instance.Play_Dungeon_Lose();
    }

    public void ShowDarkLayer()
    {
        darkLayerRef.SetActive(true);
    }

    public void HideDarkLayer()
    {
        darkLayerRef.SetActive(false);
    }

    public uint GetSelectedSkillId()
    {
        return selectedSkillId;
    }

    /// <summary>
    /// Shows the box, attack range and sight range together; HideCharacterInfo undoes all three.
    /// </summary>
    public void ShowCharacterInfo(Character targetCharacter)
    {
        ShowCharacterInfoBox(targetCharacter);
        ShowCharacterAttackRange(targetCharacter);
        ShowCharacterSightRange(targetCharacter);
    }

    public void HideCharacterInfo()
    {
        HideCharacterInfoBox();
        HideCharacterAttackRange();
        HideCharacterSightRange();
        // HideCharacterAttackRange unmarks every tracked ground, including the player's range
        // marked when info mode was turned on, so that range is marked again here.
        if (isInfoEnabled)
        {
            ShowCharacterAttackRange(GameManager.Instance.GetCurrentPlayerCharacter());
        }
    }

    public void ShowCharacterInfoBox(Character targetCharacter)
    {
        // Null or dead targets are ignored, leaving any existing box and isShowingCharacterInfo as
        // they were.
        if (targetCharacter != null && !targetCharacter.GetIsDead())
        {
            infoBoxSelectedCharacter = targetCharacter;

            // Anchors the box at the screen point half a unit above the character's world
            // position, then converts it to canvas space.
            Vector3 characterPos = Camera.main.WorldToScreenPoint(targetCharacter.transform.position + new Vector3(0, 0.5f, 0));

            // Set the active of info 
            characterInfoBoxRef.gameObject.SetActive(true);
            characterInfoBoxRef.transform.position = MyCollection.ConvertPosToCanvasPos(canvasRef, characterPos);

            // Get original ref transform
            characterInfoBoxRef.Reset();

            // Transform prepare
            InGameCharacterInfoBox.OrientationTypes targetOrientationType = InGameCharacterInfoBox.OrientationTypes.NONE;
            Vector3 offsetVector = Vector3.zero;

            // Set orientation
            bool isRightHalf = false;
            bool isBottomHalf = false;

            // The box has already been moved to the character and reset, so its edge markers show
            // where it would sit unshifted. It counts as the right half when its right marker
            // passes the cached maximum X minus the margin, and the bottom half when its lower
            // marker falls below the cached minimum Y.
            if (characterInfoBoxRef.maxPosXRef.position.x > characterInfoBoxMaxPosX - characterInfoBoxOffsetX)
            {
                isRightHalf = true;
            }

            if (characterInfoBoxRef.minPosYRef.position.y < characterInfoBoxMinPosY)
            {
                isBottomHalf = true;
            }

            // Right and bottom give UP_LEFT, right and top DOWN_LEFT, left and bottom UP_RIGHT,
            // left and top DOWN_RIGHT; the box is then pushed away from the side it is near.
            if (isRightHalf)
            {
                if (isBottomHalf)
                {
                    targetOrientationType = InGameCharacterInfoBox.OrientationTypes.UP_LEFT;
                }
                else
                {
                    targetOrientationType = InGameCharacterInfoBox.OrientationTypes.DOWN_LEFT;
                }

                // The shift scales with the body radius: with an offset of 25 and bodyRadius 1.2,
                // the box moves 30 units left.
                offsetVector = new Vector3(-characterInfoBoxOffsetX * targetCharacter.bodyRadius, 0, 0);
            }
            else
            {
                if (isBottomHalf)
                {
                    targetOrientationType = InGameCharacterInfoBox.OrientationTypes.UP_RIGHT;
                }
                else
                {
                    targetOrientationType = InGameCharacterInfoBox.OrientationTypes.DOWN_RIGHT;
                }

                offsetVector = new Vector3(characterInfoBoxOffsetX * targetCharacter.bodyRadius, 0, 0);
            }

            characterInfoBoxRef.transform.position += offsetVector;

            // SetUp receives the orientation after the shift, and the final position is cached in
            // characterInfoBoxPos.
            characterInfoBoxRef.SetUp(infoBoxSelectedCharacter, targetOrientationType);
            characterInfoBoxPos = characterInfoBoxRef.transform.position;

            isShowingCharacterInfo = true;
        }
    }

    /// <summary>
    /// Exposes the vertical bounds cached in Start.
    /// </summary>
    public float GetCharacterInfoBoxMinPosY()
    {
        return characterInfoBoxMinPosY;
    }

    public float GetCharacterInfoBoxMaxPosY()
    {
        return characterInfoBoxMaxPosY;
    }

    public void HideCharacterInfoBox()
    {
        characterInfoBoxRef.gameObject.SetActive(false);
        infoBoxSelectedCharacter = null;

        isShowingCharacterInfo = false;
    }

    // This function finds ground based on the attack range and mark them with texture
    public void ShowCharacterAttackRange(Character targetCharacter)
    {
        // Every returned ground is marked and recorded so HideCharacterAttackRange can unmark it.
        List<Ground> attackableList = targetCharacter.GetAttackableGroundList(true, false);

        foreach (Ground ground in attackableList)
        {
            ground.SetIsMarkedAsAttackRange(true);
            currentGroundListForAttackRange.Add(ground);
        }
    }

    // This function finds ground based on the attack range and unmarked them with texture
    public void HideCharacterAttackRange()
    {
        foreach (Ground ground in currentGroundListForAttackRange)
        {
            ground.SetIsMarkedAsAttackRange(false);
        }

        currentGroundListForAttackRange.Clear();
    }

    // This function finds ground based on the sight range(can see ground) and mark them with texture
    public void ShowCharacterSightRange(Character targetCharacter)
    {
        // Only enemies are recorded, because HideCharacterSightRange hides the recorded enemy's
        // view icon.
        if (targetCharacter is EnemyCharacter)
        {
            currentViewingCharacter = targetCharacter;
        }

        List<Ground> seeableList = targetCharacter.GetSeeableGroundList();

        foreach (Ground ground in seeableList)
        {
            ground.SetIsMarkedAsSightRange(true);
            currentGroundListForSightRange.Add(ground);
        }
    }

    // This function finds ground based on the sight range(can see ground) and unmarked them with texture
    public void HideCharacterSightRange()
    {
        // Hides the view icon of the last recorded enemy, if any, before unmarking the grounds.
        if (currentViewingCharacter != null)
        {
            if (currentViewingCharacter is EnemyCharacter)
            {
                (currentViewingCharacter as EnemyCharacter).GetEnemyHudComponent().HideViewIcon();
            }
        }

        foreach (Ground ground in currentGroundListForSightRange)
        {
            ground.SetIsMarkedAsSightRange(false);
        }

        currentGroundListForSightRange.Clear();
    }

    public void OnPointerDown()
    {
        // A press, a scroll or a long enough drag hides the info opened by ShowCharacterInfo.
        if (isShowingCharacterInfo)
        {
            HideCharacterInfo();
        }
    }

    public void OnPointerMove()
    {
        if (isShowingCharacterInfo)
        {
            // Only a drag of more than 25 screen pixels from the last press hides the info: moving
            // from (100, 100) to (120, 120) covers about 28.3 pixels and hides it, while moving to
            // (110, 110) covers about 14.1 and keeps it.
            if (Vector3.Distance(Input.mousePosition, InputManager.Instance.GetLastMouseDownPos()) > 25)
            {
                HideCharacterInfo();
            }
        }
    }

    public void OnMouseScroll()
    {
        if (isShowingCharacterInfo)
        {
            HideCharacterInfo();
        }
    }

    public void FlashWhiteScreen(float fadeDuration)
    {
        whiteScreenRef.Flash(fadeDuration);
    }

    public void ShowSkillPanel()
    {
        skillPanelRef.SetActive(true);
    }

    public void HideSkillPanel()
    {
        skillPanelRef.SetActive(false);
    }

    public void ShowControlPanel()
    {
        controlPanelRef.SetActive(true);
    }

    public void HideControlPanel()
    {
        controlPanelRef.SetActive(false);
    }

    public void ShowKillBoard()
    {
        killBoardRef.SetActive(true);
    }

    public void HideKillBoard()
    {
        killBoardRef.SetActive(false);
    }

    public void ShowKillValue(int kill)
    {
        // Zero and negative counts also use the singular form without grouping, which keeps 0 from
        // formatting as an empty string under "#,#". Larger counts are grouped, so 1500 becomes
        // "1,500 kills" with a comma separator.
        if (kill <= 1)
        {
            killTextRef.text = kill + " kill";
        }
        else
        {
            killTextRef.text = kill.ToString("#,#") + " kills";
        }
    }

    public void ShowExecutionParticle()
    {
        GameObject particleObj = Instantiate(Resources.Load("ParticleEffects/ExecutionParticle")) as GameObject;
        particleObj.transform.SetParent(executionParticleContainerRef, false);
        particleObj.transform.localPosition = Vector3.zero;

        // Started by name, so the particle is passed as the coroutine's single argument.
        StartCoroutine("HideExecutionParticle", particleObj);
    }

    private IEnumerator HideExecutionParticle(GameObject particleObj)
    {
        // WaitForSeconds counts scaled time, so the particle lives longer if the time scale is
        // lowered.
        yield return new WaitForSeconds(5f);
        Destroy(particleObj);
    }

    public void SetSelectedSkillButton(SkillButton selectedSkillButton)
    {
        this.selectedSkillButton = selectedSkillButton;
    }

    public SkillButton GetSelectedSkillButton()
    {
        return selectedSkillButton;
    }

    public void ClickToToggleInfo()
    {
        // Closes the quest box first so it is not left open over either mode.
        if (questDescriptionBoxRef.GetIsShowing())
        {
            questDescriptionBoxRef.ToggleQuestBox();
        }

        isInfoEnabled = !isInfoEnabled;

        UpdateInfoEnabledHighlight();

        // Entering info mode hides paths and both panels, highlights all characters, shows the
        // current player character's info box with no orientation and marks its attack range.
        // Leaving restores the paths and panels and removes those highlights and marks.
        if (isInfoEnabled)
        {
            // Hide related UIs
            GameManager.Instance.HidePaths(true, true);
            HideControlPanel();
            HideSkillPanel();

            // Show highlight to all other units on map
            GameManager.Instance.ShowHighlightForAllCharacters();
            playerCharacterInfoBoxRef.gameObject.SetActive(true);
            playerCharacterInfoBoxRef.SetUp(GameManager.Instance.GetCurrentPlayerCharacter(), InGameCharacterInfoBox.OrientationTypes.NONE);
            ShowCharacterAttackRange(GameManager.Instance.GetCurrentPlayerCharacter());
        }
        else
        {
            // Show related UIs
            GameManager.Instance.ShowPaths();
            ShowControlPanel();
            ShowSkillPanel();

            // Hide highlight to all other units on map
            GameManager.Instance.HideHighlightForAllCharacters();
            playerCharacterInfoBoxRef.gameObject.SetActive(false);
            HideCharacterAttackRange();
        }
    }

    private void UpdateInfoEnabledHighlight()
    {
        infoEnabledHighlightRef.SetActive(isInfoEnabled);
    }

    public bool GetIsInfoEnabled()
    {
        return isInfoEnabled;
    }

    public bool GetIsShowingSettingBoard()
    {
        return isShowingSettingBoard;
    }
}
