using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;


/// <summary>
/// One row of the achievement board; shows progress and lets a completed achievement be equipped as
/// the title.
/// </summary>
public class AchievementPanel : MonoBehaviour {
    #region Public members

    public Text titleRef;
    public Text descriptionRef;
    public Text recordRef;
    public Button equipButtonRef;
    public Text equipButtonTextRef;
    public GameObject completedStampObjectRef;
    public GameObject warningObjectRef;
    public GameObject unlockedBgRef;
    public GameObject lockedBgRef;
    #endregion // Public members

    #region Private members

    AchievementBoard achievementBoardRef;
    MenuController menuControllerRef;
    QuestBoard questBoardRef;
    Achievement selectedAchievement;
    bool isNewAchievement;

    #endregion // Private members

    #region Public methods

    /// <summary>
    /// Status index values used here: 0 completed but not yet seen, 1 flagged as new, 2 seen.
    /// </summary>
    public void SetUp(AchievementBoard achievementBoardRef, MenuController menuControllerRef, QuestBoard questBoardRef, Achievement selectedAchievement)
    {
        /// <remarks>
        /// Save referances and current data.
        /// </remarks>
        this.achievementBoardRef = achievementBoardRef;
        this.menuControllerRef = menuControllerRef;
        this.questBoardRef = questBoardRef;
        this.selectedAchievement = selectedAchievement;

        /// <remarks>
        /// Make an placeholder for achievements.
        /// </remarks>
        titleRef.text = selectedAchievement.GetInfo().GetAchievementTitle();
        descriptionRef.text = selectedAchievement.GetInfo().GetAchievementDescription();

        int currentNumber = selectedAchievement.GetCurrentNumber();
        string recordText = string.Empty;
        string targetText = string.Empty;
        // The "#,#" format prints nothing for zero, so zero and negative values use the plain
        // format to keep a visible "0".
        if (currentNumber > 0) {
            recordText = currentNumber.ToString("#,#");
        }
        else {
            recordText = currentNumber.ToString();
        }

        int targetRecord = selectedAchievement.GetInfo().GetAchievementTarget();
        if (targetRecord > 0) {
            targetText = targetRecord.ToString("#,#");
        }
        else {
            targetText = targetRecord.ToString();
        }

        recordRef.text = recordText + " / " + targetText;

        /// <remarks>
        /// Devide the panel status by the level of completion.
        /// </remarks>
        bool isCompleted = selectedAchievement.IsAchievementCompleted();
        if (isCompleted == true) {
            equipButtonRef.gameObject.SetActive(true);
            completedStampObjectRef.SetActive(true);
            unlockedBgRef.SetActive(true);
            lockedBgRef.SetActive(false);

            /// <remarks>
            /// If statusIndex is completed but not awarded, save it.
            /// </remarks>
            if (selectedAchievement.GetStatusIndex() == 0) {
                selectedAchievement.SetStatusIndex(1);
                Singleton <PlayerManager>.Instance.SaveForUpdatingAchievements();
            }
        }
        else {
            equipButtonRef.gameObject.SetActive(false);
            completedStampObjectRef.SetActive(false);
            unlockedBgRef.SetActive(false);
            lockedBgRef.SetActive(true);
        }

        /// <remarks>
        /// If statusIndex is equal to 'deliverd's', show warning sign.
        /// </remarks>
        if (selectedAchievement.GetStatusIndex() == 1) {
            ShowWarning();
        }
        else {
            HideWarning();
        }
    }

    #endregion // Public methods

    #region Click methods

    /// <summary>
    /// The title text is copied before the board records the choice, so the header and the saved id
    /// change together.
    /// </summary>
    public void ClickToEquipTitle () {
        /// <remarks>
        /// Set the title in menu controller referance over the title text in current panel.
        /// </remarks>
        menuControllerRef.achievementTitleRef.text = titleRef.text;

        /// <remarks>
        /// Call a callback event handler in caller achievement board referance.
        /// </remarks>
        achievementBoardRef.OnTitleEquipped (this, selectedAchievement);

        // isNewAchievement is set only by ShowWarning, so the status moves to 2 and is saved only
        // when the warning was showing.
        if (isNewAchievement == true) {
            /// <remarks>
            /// Update achievement status.
            /// </remarks>
            selectedAchievement.SetStatusIndex(2);

            /// <remarks>
            /// Save for updating achievement statuses.
            /// </remarks>
            Singleton <PlayerManager>.Instance.SaveForUpdatingAchievements();
            
            /// <remarks>
            /// Hide warning.
            /// </remarks>
            HideWarning ();

            /// <remarks>
            /// Hide main page warning.
            /// </remarks>
            questBoardRef.RefreshWarning ();
        }
    }

    public void EnableEquipButton ()
    {
        equipButtonRef.interactable = true;
        equipButtonTextRef.color = Color.white;
    }

    public void DisableEquipButton ()
    {
        equipButtonRef.interactable = false;
        equipButtonTextRef.color = Color.black;
    }

    public void ShowWarning ()
    {
        warningObjectRef.SetActive (true);
        isNewAchievement = true;
    }

    public void HideWarning ()
    {
        warningObjectRef.SetActive (false);
        isNewAchievement = false;
    }

    #endregion // Click methods
}
