/*
 * A quest card on the horizontally scrolling QuestPage. SetUp fills its texts from QuestManager
 * and picks its buttons and background from the player's status: a completed taken quest shows
 * claim, a taken quest shows abort, and any other quest shows accept. SetIsAccepted switches
 * between the accept and abort states; the claim state is set directly in SetUp. Accept changes
 * the card in place, while abort and claim go through ConfirmAbortingQuest, which rebuilds the
 * whole page.
 */
using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;


public class QuestPanel : MonoBehaviour {
    #region Public members

    public Text titleRef;
    public Text descriptionRef;
    public Text experienceEarnedRef;
    public Text goldEarnedRef;
    public GameObject selectedBackgroundRef;
    public GameObject unselectedBackgroundRef;
    public GameObject acceptButtonRef;
    public GameObject abortQuestButtonRef;
    public GameObject claimRewardButtonRef;

    #endregion // Public members

    #region Private members

    QuestPage questPageRef;
    QuestManager.QuestData selectedQuestData;
    MenuController menuControllerRef;
    bool isAccepted;

    #endregion // Private members

    #region Public methods

    public void SetUp (QuestPage questPageRef, QuestManager.QuestData selectedQuestData, MenuController menuControllerRef) {
        // Save member referances in this class.
        this.questPageRef = questPageRef;
        this.selectedQuestData = selectedQuestData;
        this.menuControllerRef = menuControllerRef;

        // Set infomation by localization files.
        titleRef.text = Singleton <QuestManager>.Instance.GetQuestName (selectedQuestData);
        descriptionRef.text = Singleton <QuestManager>.Instance.GetQuestDescription (selectedQuestData);
        experienceEarnedRef.text = selectedQuestData.GetExperienceEarned().ToString();
        goldEarnedRef.text = selectedQuestData.GetGoldEarned().ToString();

        // Checking current quest status.
        bool isQuestTaken = Singleton <PlayerManager>.Instance.IsQuestTaken (selectedQuestData.GetQuestID ());
        if (isQuestTaken == true) {
            /// <remarks>
            /// Find current taken quest from list to grab current progress.
            /// Returns null value if no elements match the predicate.
            /// </remarks>
            QuestManager.QuestData targetQuestData = null;
            // The loop does not break, so if several entries share the id, the last one wins.
            foreach (QuestManager.QuestData temp in Singleton <PlayerManager>.Instance.QuestList) {
                if (temp.GetQuestID () == selectedQuestData.GetQuestID ()) {
                    targetQuestData = temp;
                }
            }
            // The claim state is set here by hand, because SetIsAccepted always hides the claim
            // button.
            if (targetQuestData.GetIsCompleted () == true) {
                acceptButtonRef.SetActive (false);
                abortQuestButtonRef.SetActive (false);
                unselectedBackgroundRef.SetActive (false);
                claimRewardButtonRef.SetActive (true);
                selectedBackgroundRef.SetActive (true);
            }
            else {
                SetIsAccepted (true);
                UpdateQuestDescription (targetQuestData);
            }
        }
        else {
            SetIsAccepted (false);
        }
    }

    public void UpdateQuestDescription (QuestManager.QuestData targetQuestData)
    {
        string description = Singleton <QuestManager>.Instance.GetQuestDescription (targetQuestData);

        if (targetQuestData.GetQuestMode() != QuestManager.QuestType.TURN_LIMIT) {
            // Unlike QuestBill, the count goes on its own line; for example, current 3 and
            // required 10 add "( 3 / 10 )" on a second line.
            description += "\n( " + targetQuestData.GetCurrentAmount () + " / " + targetQuestData.GetRequiredAmount () + " )";
        }
        
        descriptionRef.text = description;
    }

    #endregion // Public methods

    #region Click methods

    public void ClickToAcceptQuest ()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        SetIsAccepted (true);
        
        UpdateQuestDescription (selectedQuestData);
        
        // The player gets a fresh copy built with 0 and false. Accepting does not rebuild the
        // page.
        QuestManager.QuestData _currentQuestData = new QuestManager.QuestData (selectedQuestData, 0, false);
        Singleton <PlayerManager>.Instance.AddQuest (_currentQuestData);
    }
    
    public void ClickToAbortQuest ()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        
        MessageBox.ShowMessageYesNo(menuControllerRef.canvasRef, "Prefabs/Ui/Repeated/MessageBoxYesNo", "Abort Quest", 
            "Are you sure you want to abort \"" + titleRef.text + "\" quest?", ConfirmAbortingQuest, null);
    }
    
    public void ClickToClaimReward ()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        
        /// <remarks>
        /// Add gold and exp to the character.
        /// </remarks>
        Singleton <PlayerManager>.Instance.GetCurrentCharacterStatus().AddExperience(selectedQuestData.GetExperienceEarned (), true);
        Singleton <PlayerManager>.Instance.AddGold (selectedQuestData.GetGoldEarned ());
        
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
    /// The claim path passes no event, so only the confirmation path closes a box.
    /// </summary>
    private void ConfirmAbortingQuest(MessageEvent _event = null) {
        SetIsAccepted (false);

        Singleton <PlayerManager>.Instance.RemoveQuest (selectedQuestData);
        Singleton <QuestManager>.Instance.RemoveAvailableQuest(selectedQuestData.GetQuestID());

        // RefreshPage destroys every card, this one included. Unity's Destroy takes effect at the
        // end of the frame, so the lines after this still run.
        questPageRef.RefreshPage ();

        if (_event != null) {
            MessageBox.Close (_event);
        }
    }

    /// <summary>
    /// Exactly one of the accept and abort buttons is shown. Claim is hidden in both states.
    /// </summary>
    private void SetIsAccepted (bool isAccepted) {
        this.isAccepted = isAccepted;
        
        if (isAccepted == true)
        {
            acceptButtonRef.SetActive (false);
            claimRewardButtonRef.SetActive (false);
            unselectedBackgroundRef.SetActive (false);
            abortQuestButtonRef.SetActive (true);
            selectedBackgroundRef.SetActive (true);
        }
        else
        {
            abortQuestButtonRef.SetActive (false);
            claimRewardButtonRef.SetActive (false);
            selectedBackgroundRef.SetActive (false);
            acceptButtonRef.SetActive (true);
            unselectedBackgroundRef.SetActive (true);
        }
    }

    #endregion // Click methods
} // QuestPanel class
