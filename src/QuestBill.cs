/*
 * A QuestBill is a quest card that serves two roles: a slot in the central board list
 * (questDescriptionMenu false), where a click asks the board to open the detail view, and the
 * detail view itself (true), where its one button accepts, aborts or claims the quest. SetUp first
 * wipes the card's earlier state and listeners, then reads PlayerManager's taken and completed
 * status to pick the stamps and the button wiring. Accept, abort and claim update PlayerManager
 * and QuestManager, then call back into QuestBoard so the matching list slots follow. Escape is
 * handled only after SetUp has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Galretix.Framework.Util;


public class QuestBill : MonoBehaviour
{
    #region Public members
    
    public Button questButton;
    public Image acceptStamp;
    public Image completeMark;
    public Text questTypeText;
    public Text questDescriptionText;
    public Text questExperinceText;
    public Text questItemText;
    public GameObject warningIndicatorRef;
    
    #endregion
	
    #region Private members
    
    bool questAccept = false;
    bool questDescriptionMenu = false;
    QuestManager.QuestData selectedQuestData;
    MenuController menuControllerRef;
    QuestBoard board;
    bool isReadyToUpdate;
    
    #endregion
    
    #region public method
    
    public void SetUp(QuestBoard board, QuestManager.QuestData questData, bool questDescriptionMenu, MenuController menuControllerRef)
    {
        // A null quest hides the card and returns early, so its earlier fields and listeners are
        // left as they were.
        if (questData == null) {
            gameObject.SetActive (false);
            return;
        }
        
        // SetUp can run again on the same card, and this call strips every onClick listener;
        // without it each call would stack one more handler on the button. It also hides the
        // accept stamp, which CheckQuestStatus turns back on if needed.
        CloseDescriptionMenu();
        gameObject.SetActive(true);
        
        // Board, Description, Menu setup
        this.board = board;
        // This has to be set before CheckQuestStatus runs, because that method greys the button
        // only when the flag is false.
        this.questDescriptionMenu = questDescriptionMenu;
        this.menuControllerRef = menuControllerRef;
        
        // Save current Quest Data
        selectedQuestData = questData;
        
        // Check Accepted Quest
        CheckQuestStatus (questData.GetQuestID());
        
        // Common texts set up
        if (questTypeText != null) {
            questTypeText.text = Singleton <QuestManager>.Instance.GetQuestName (questData);
        }
        if (questDescriptionText != null) {
            questDescriptionText.text = Singleton <QuestManager>.Instance.GetQuestDescription (questData);
        }
        if (questExperinceText != null) {
            questExperinceText.text = questData.GetExperienceEarned().ToString() + " Exp";
        }
        if (questItemText != null) {
            questItemText.text = questData.GetGoldEarned().ToString() + " Gold";
        }

        // Listing Quest List --> List of Quest Button in MenuController
        // Main Menu --> Select Button Handler
        if (questDescriptionMenu == true) {
            // In the detail view, a taken quest reads the player's own copy of the quest data,
            // which holds the live progress and completion, rather than selectedQuestData.
            bool isQuestTaken = Singleton <PlayerManager>.Instance.IsQuestTaken (selectedQuestData.GetQuestID ());
            if (isQuestTaken == true)
            {
                QuestManager.QuestData _targetQuestData = Singleton <PlayerManager>.Instance.GetQuestData(selectedQuestData.GetQuestID ());
                UpdateQuestDescription (_targetQuestData);

                if (_targetQuestData.GetIsCompleted ())
                {
                    // Claim pays out and then hides the detail view through
                    // ShowDescriptionMenu(false).
                    questButton.onClick.AddListener( () => { ClickToClaimReward(); ShowDescriptionMenu (false); });
                    questButton.GetComponentInChildren <Text>().text = "Claim";
                }
                else
                {
                    // Abort is wired only while the button is active. An inactive button gets
                    // neither a label nor a listener.
                    if (questButton.gameObject.activeSelf)
                    {
                        questButton.onClick.AddListener( () => { ClickToAbortQuest(); });
                        questButton.GetComponentInChildren <Text> ().text = "Abort";
                    }
                }
            }
            else
            {
                // The handler records the quest, lets the board re-check the list slot with the
                // same id, and then hides the button so it cannot be pressed a second time.
                questButton.onClick.AddListener( () => { ClickToAcceptQuest(); board.AcceptedQuest (selectedQuestData.GetQuestID ()); questButton.gameObject.SetActive (false); });
                questButton.GetComponentInChildren <Text>().text = "Accept";
            }
        }
        // Listing in Central Board
        // Board --> Click EventHandler
        else {
            // In a list slot, a taken and completed quest turns the warning indicator on. SetUp
            // never turns it off; QuestBoard.AbortedQuest does that.
            bool isQuestTaken = Singleton <PlayerManager>.Instance.IsQuestTaken (selectedQuestData.GetQuestID ());
            if (isQuestTaken == true)
            {
                QuestManager.QuestData _targetQuestData = Singleton <PlayerManager>.Instance.GetQuestData (selectedQuestData.GetQuestID ());

                if (_targetQuestData.GetIsCompleted ())
                {
                    warningIndicatorRef.SetActive (true);
                }
            }
            
            // The lambda reads selectedQuestData when it is clicked, not when it is added.
            questButton.onClick.AddListener (() => { board.ShowDescription(selectedQuestData.GetQuestID()); });
        }
        
        // This lets Update handle Escape. ClickToClose clears it again.
        isReadyToUpdate = true;
    }
    
    #endregion
    
    #region MonoBehaviour methods

    /// <summary>
    /// Escape closes only the detail view, never the list slots, and not under an open message box.
    /// </summary>
    private void Update ()
    {
        if (isReadyToUpdate == false) {
            return;
        }

        if (questDescriptionMenu == false) {
            return;
        }

        if (Input.GetKeyDown (KeyCode.Escape) == true && MessageBox.HasMessageBox () == false) {
            ClickToClose ();
        }
    }

    #endregion // MonoBehaviour methods

    #region public methods
    
    /// <summary>
    /// Takes an object; it must turn into "True" or "False" for bool.Parse.
    /// </summary>
    public void ShowDescriptionMenu(object show)
    {
        gameObject.SetActive(bool.Parse (show.ToString()));
        questButton.gameObject.SetActive(true);
    }
    
    public void UpdateQuestDescription (QuestManager.QuestData targetQuestData)
    {
        string description = Singleton <QuestManager>.Instance.GetQuestDescription (targetQuestData);

        // TURN_LIMIT quests show no count. Any other mode appends its progress; for example,
        // current 3 and required 10 give " ( 3 / 10 )".
        if (targetQuestData.GetQuestMode() != QuestManager.QuestType.TURN_LIMIT) {
            description += " ( " + targetQuestData.GetCurrentAmount () + " / " + targetQuestData.GetRequiredAmount () + " )";
        }
        
        questDescriptionText.text = description;
    }

    #endregion

    #region Click methods

    public void ClickToAcceptQuest()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        
        // Accepted Stamp Setup
        acceptStamp.gameObject.SetActive(true);
        // The stamp starts at 3x scale and shrinks to 1 in 0.1 s; after a further 1 s the menu
        // hides the detail view (and enables the back key) if it still shows this quest.
        acceptStamp.rectTransform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
        
        // This marks only this card as accepted. List slots get the same flag through
        // CheckQuestStatus when the board's AcceptedQuest runs.
        questAccept = true;
        // The quest is kept here so the delayed callback can compare it by reference. If the view
        // was cleared or reused for another quest during the 1.1 s, the callback does not hide it.
        QuestManager.QuestData acceptedQuestData = selectedQuestData;
        
        UpdateQuestDescription (selectedQuestData);

        // Current mode set accepted and earn amount to 0
        QuestManager.QuestData _newQuestData = new QuestManager.QuestData(selectedQuestData, 0, false);
        
        // Current Quest Add
        Singleton <PlayerManager>.Instance.AddQuest(_newQuestData);
        
        LeanTween.scale(acceptStamp.gameObject, Vector3.one, 0.1f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
        { LeanTween.delayedCall(1.0f, () => { if (selectedQuestData == acceptedQuestData) { menuControllerRef.HideQuestDescription (); } }); });
    }

    public void ClickToAbortQuest ()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        
        // ConfirmAbortingQuest is the Yes handler. It receives the MessageEvent, which it uses to
        // close the box.
        MessageBox.ShowMessageYesNo(menuControllerRef.canvasRef, "Prefabs/Ui/Repeated/MessageBoxYesNo", "Abort Quest", 
            "Are you sure you want to abort \"" + questTypeText.text + "\" quest?", ConfirmAbortingQuest, null);
    }

    /// <summary>
    /// The reward values come from selectedQuestData before ConfirmAbortingQuest removes the quest,
    /// and the save runs after both steps.
    /// </summary>
    public void ClickToClaimReward ()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        
        /// <remarks>
        /// Add gold and exp to the character.
        /// </remarks>
        Singleton <PlayerManager>.Instance.GetCurrentCharacterStatus().AddExperience(selectedQuestData.GetExperienceEarned(), true);
        Singleton <PlayerManager>.Instance.AddGold(selectedQuestData.GetGoldEarned());

        /// <remarks>
        /// Remove from questData.
        /// </remarks>
        ConfirmAbortingQuest();

        /// <remarks>
        /// Save for updating lastquestRefreshDay variable and others.
        /// </remarks>
        Singleton <PlayerManager>.Instance.SaveForClaimingQuestReward();
    }

    /// <summary>
    /// Abort and claim both use this method. The claim path passes no event, so a message box is
    /// closed only on the confirmation path.
    /// </summary>
    private void ConfirmAbortingQuest(MessageEvent _event = null) {
        Singleton <PlayerManager>.Instance.RemoveQuest(selectedQuestData);
        Singleton <QuestManager>.Instance.RemoveAvailableQuest(selectedQuestData.GetQuestID());
        // The board finds every list slot with this id and makes it fall and fade.
        board.AbortedQuest (selectedQuestData.GetQuestID());

        if (_event != null) {
            MessageBox.Close (_event);
        }

        board.HideDescription();
    }

    
    /// <summary>
    /// Resetting the scale to 1 means a stamp stopped in the middle of its 3x tween does not come
    /// back oversized.
    /// </summary>
    public void CloseDescriptionMenu()
    {
        // Setting Clear
        acceptStamp.rectTransform.localScale = Vector3.one;
        acceptStamp.gameObject.SetActive(false);
        
        questDescriptionMenu = false;
        selectedQuestData = null;
        questAccept = false;
        
        questButton.onClick.RemoveAllListeners();
    }
    
    /// <summary>
    /// Taken and not completed: the stamp shows and the mark is hidden. Taken and completed: the
    /// mark shows and the stamp is hidden. When PlayerManager returns no data for the id, both stay
    /// hidden. The 0.6863 grey tint is applied to list slots only.
    /// </summary>
    public void CheckQuestStatus (uint id)
    {
        bool stampCheck = false;
        bool completeCheck = false;
        
        // First Check
        if (Singleton <PlayerManager>.Instance.IsQuestTaken(id) == true)
        {
            stampCheck = true;
            // This method only ever sets questAccept to true. CloseDescriptionMenu clears it at
            // the start of each SetUp.
            questAccept = true;
            
            if(questDescriptionMenu == false)
            {
                questButton.GetComponent <Image>().color = new Color(0.6863f, 0.6863f, 0.6863f);
            }
        }
        
        if (completeMark != null)
        {
            // Second Check --> same data for each quest
            QuestManager.QuestData _targetQuestData = Singleton <PlayerManager>.Instance.GetQuestData (id);
            if (_targetQuestData != null)
            {
                if (_targetQuestData.GetIsCompleted())
                {
                    completeCheck = true;
                    stampCheck = false;
                    
                    if(questDescriptionMenu == false)
                    {
                        questButton.GetComponent <Image>().color = new Color(0.6863f, 0.6863f, 0.6863f);
                    }
                }
            }
        }
        
        acceptStamp.gameObject.SetActive (stampCheck);
        completeMark.gameObject.SetActive (completeCheck);
    }
    
    public QuestManager.QuestData GetSelectedQuestData()
    {
        return selectedQuestData;
    }
    
    /// <summary>
    /// QuestBoard.RemoveAllUnselectQuest reads this to decide which slots it keeps.
    /// </summary>
    public bool IsQuestAcceptted()
    {
        return questAccept;
    }

    #endregion

    #region MonoBehaviour methods

    /// <summary>
    /// Only the detail view asks the menu to hide itself. A list slot just stops handling Escape.
    /// </summary>
    public void ClickToClose ()
    {
        isReadyToUpdate = false;
        
        if (questDescriptionMenu == true) {
            menuControllerRef.HideQuestDescription ();
        }
    }

    #endregion
}
