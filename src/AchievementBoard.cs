using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;


/// <summary>
/// Scrollable list of the player's achievements, where one completed achievement can be equipped as
/// the display title.
/// </summary>
public class AchievementBoard : MonoBehaviour {
    #region Public members

    public ScrollRect scrollRectRef;
    public RectTransform achievementListRef;
    public GameObject achievementPanelRef;
    public float itemHeight = 120.0f;
    public float listOffset = 20.0f;
    #endregion // Public members

    #region Private members

    /// <summary>
    /// Cached in Awake and not read here; panels are instantiated from achievementPanelRef instead.
    /// </summary>
    private UnityEngine.Object achievementPanelReferenceObject;
    private float minListHeight;
    private AchievementPanel selectedAchievementPanel;
    private MenuController menuControllerRef;
    private QuestBoard questBoardRef;
    private bool isReadyToUpdate;

    #endregion // Private members

    #region MonoBehaviour methods

    private void Awake ()
    {
        /// <remarks>
        /// Load achievement panel prefab resource and cashing it.
        /// </remarks>
        achievementPanelReferenceObject = Resources.Load ("Prefabs/Ui/AchievementPanel") as GameObject;

        selectedAchievementPanel = null;
    }

    private void Start ()
    {
        // Taken in Start from the list's layout height, so ShowBoard never shrinks the list below
        // the authored size.
        minListHeight = achievementListRef.GetHeight ();
    }

    private void Update ()
    {
        // Stays false until ShowBoard has run, so Escape does nothing before the board has its
        // MenuController reference.
        if (isReadyToUpdate == false) {
            return;
        }

        if (Input.GetKeyDown (KeyCode.Escape) == true) {
            ClickToClose ();
        }
    }

    #endregion // MonoBehaviour methods

    #region Public methods

    /// <summary>
    /// Builds a new panel for every achievement on each call, first destroying the panels built by
    /// earlier calls.
    /// </summary>
    public void ShowBoard (MenuController menuControllerRef, QuestBoard questBoardRef)
    {
        /// <remarks>
        /// Save referances to utilize.
        /// </remarks>
        this.menuControllerRef = menuControllerRef;
        this.questBoardRef = questBoardRef;

        /// <remarks>
        /// Active game object.
        /// </remarks>
        gameObject.SetActive (true);

        /// <remarks>
        /// Caching achievement list from PlayerManager.
        /// </remarks>
        List<Achievement> achievementList = Singleton <PlayerManager>.Instance.GetAchievementList ();

        /// <remarks>
        /// Calculate board size based on the length of elements in achievementList.
        /// Set it to the achievement board
        /// </remarks>
        float calcualtedHeight = itemHeight * achievementList.Count + listOffset * 2 - 10;
        // Example: itemHeight 120, listOffset 20 and 3 achievements give 120*3 + 40 - 10 = 390; if
        // the authored height is larger, that is used instead.
        if (calcualtedHeight < minListHeight) {
            calcualtedHeight = minListHeight;
        }
        // Y position of the first panel, measured from the list's centre: half the height, minus
        // 50, minus the top offset. With a height of 390 this is 195 - 50 - 20 = 125, so the next
        // panels sit at 5 and -115.
        achievementListRef.SetHeight (calcualtedHeight);

        /// <remarks>
        /// Set an offset number on Y axis for instantiating achievement panels.
        /// </remarks>
        float instantiatingOffset = calcualtedHeight * 0.5f - 50.0f - listOffset;

        /// <remarks>
        /// Instantiate achievement panels under the achievement board game object. 
        /// Initialize each panel and find a selected one.
        /// </remarks>
        int count = 0;
        selectedAchievementPanel = null;
        foreach (AchievementPanel oldPanel in achievementListRef.GetComponentsInChildren <AchievementPanel> (true)) {
            Destroy (oldPanel.gameObject);
        }
        // Only the panel whose id matches the saved title has its equip button disabled; if no id
        // matches, selectedAchievementPanel stays null.
        uint selectedTitleId = Singleton <PlayerManager>.Instance.GetSelectedAchievementTitleId ();
        foreach (Achievement achievement in achievementList) {
            GameObject newPanelObject = Instantiate (achievementPanelRef) as GameObject;
            newPanelObject.transform.SetParent (achievementListRef, false);
            // Each panel moves down by itemHeight, in list order.
            newPanelObject.GetComponent <RectTransform>().anchoredPosition = new Vector3(0.0f, (instantiatingOffset - (count) * itemHeight), 0.0f);
			
			AchievementPanel achievementPanel = newPanelObject.GetComponent <AchievementPanel>();			
            achievementPanel.SetUp(this, menuControllerRef, questBoardRef, achievement);

            uint achievementId = achievement.GetInfo().GetAchievementId();
            if (achievementId == selectedTitleId) {
                achievementPanel.DisableEquipButton();
                selectedAchievementPanel = achievementPanel;
            }
            else {
                achievementPanel.EnableEquipButton();
            }

            count ++;
        }

        /// <remarks>
        /// Make the scroll rect location be up.
        /// </remarks>
        scrollRectRef.verticalNormalizedPosition = 1.0f;

        /// <remarks>
        /// Prepare to update.
        /// </remarks>
        isReadyToUpdate = true;
    }

    /// <summary>
    /// Not referenced in this class.
    /// </summary>
    private void OnSigningInComplete (bool success)
    {
        if (success == true) {
            Singleton <AchievementManager>.Instance.UpdateAllAchievementProgress ();
        }
    }

    #endregion // Public methods

    #region Click methods
    
    public void HideBoard ()
    {
        gameObject.SetActive (false);
    }

    public void ClickToShowGoogleAchievementsUI ()
    {
        // Progress is pushed before the platform UI opens, both on this path and after a sign-in,
        // so the UI shows current values.
        if (GoogleAchievementManager.IsUserAuthenticated () == true) {
            Singleton <AchievementManager>.Instance.UpdateAllAchievementProgress ();
            GoogleAchievementManager.ShowAchievementsUI ();
        }
        else {
            // A failed sign-in does nothing further; the achievements UI is not shown.
            GoogleAchievementManager.SignIn (OnSignInCompleteToShowAchievementsUI);
        }
    }

    private void OnSignInCompleteToShowAchievementsUI (bool success)
    {
        if (success == true) {
            Singleton <AchievementManager>.Instance.UpdateAllAchievementProgress ();
            GoogleAchievementManager.ShowAchievementsUI ();
        }
    }

    public void ClickToClose () {

        // Play sound case
        AudioManagementSystem.Instance.Play_UI_Release();

        // Cleared before hiding so Escape is not handled again while the board is closing or
        // hidden.
        isReadyToUpdate = false;
        
        menuControllerRef.HideAchievementBoard ();
    }

    public void OnTitleEquipped (AchievementPanel targetPanel, Achievement targetAchievement)
    {
        // Only one panel at a time has a disabled equip button: the one wearing the title.
        if (selectedAchievementPanel != null) {
            selectedAchievementPanel.EnableEquipButton ();
        }

        selectedAchievementPanel = targetPanel;
        selectedAchievementPanel.DisableEquipButton ();

        // Save the selected title id.
        Singleton <PlayerManager>.Instance.SetSelectedAchievementTitleId (targetAchievement.GetInfo().GetAchievementId ());
    }

    #endregion
}
