using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Galretix.Framework.Util;


/// <summary>
/// Horizontal scrolling page with one panel per available quest, each 320 units wide.
/// </summary>
public class QuestPage : MonoBehaviour {
    #region Public members

    public Transform availableQuestListRef;
    public Transform scrollAreaRef;
    public GameObject questPanelRef;
    public GameObject leftButtonObjectRef;
    public GameObject rightButtonObjectRef;

    #endregion // Public members

    #region Private members

    MenuController menuControllerRef;
    RectTransform availableScrollAreaTransform;
    ScrollRect availableScrollRect;
    List <GameObject> itemObjectList;

    #endregion // Private members

    #region MonoBehaviour methods

    void Start ()
    {
        availableScrollAreaTransform = scrollAreaRef.GetComponent <RectTransform>();
        availableScrollRect = availableQuestListRef.GetComponent <ScrollRect>();

        RefreshPage();
    }

    private void Update ()
    {
        // For link the right arrow button to the right edge of the scroll rect.
        if (availableScrollRect.horizontalNormalizedPosition <= 0.0f) {
            leftButtonObjectRef.SetActive(false);
        }
        else if (availableScrollRect.horizontalNormalizedPosition >= 1.0f) {
            rightButtonObjectRef.SetActive(false);
        }
        else {
            leftButtonObjectRef.SetActive(true);
            rightButtonObjectRef.SetActive(true);
        }
    }

    #endregion // MonoBehaviour methods

    #region Initialization methods

    public void SetUp (MenuController menuControllerRef)
    {
        // Save member referances in this class.
        this.menuControllerRef = menuControllerRef;
    }

    /// <summary>
    /// Caching quest data list from PlayerManager and create new quest panel according to quest data list; Set up a new quest panel according to current quest data; Put this panel to list of instantiated items; Set up scroll area.
    /// </summary>
    public void RefreshPage ()
    {
        // Remove previous quest panel items.
        if (itemObjectList != null) {
            foreach (GameObject itemObject in itemObjectList) {
                Destroy (itemObject);
            }
        }
        itemObjectList = new List <GameObject> ();

        List <QuestManager.QuestData> availableQuestList = new List<QuestManager.QuestData>();
        availableQuestList.AddRange (Singleton <QuestManager>.Instance.GetAvailableQuestList());
        int count = availableQuestList.Count;
        // Example: 3 quests give a first x of -320, so the panels sit at -320, 0 and 320, centred
        // on 0.
        float initialPosition = -160 * (count - 1);

        // Set up quest panels to present new infomation and put them in list.
        for (int i = 0; i < count; ++ i) {
            GameObject newPanelObject = Instantiate (questPanelRef) as GameObject;
            newPanelObject.transform.SetParent (scrollAreaRef, false);
            newPanelObject.GetComponent <RectTransform> ().anchoredPosition = new Vector3 (initialPosition + i * 320, -3, 0);

            QuestManager.QuestData questData = availableQuestList [i];
            QuestPanel questPanel = newPanelObject.GetComponent <QuestPanel> ();
            questPanel.SetUp (this, questData, menuControllerRef);

            itemObjectList.Add (newPanelObject);
        }

        // Calculate and Cache the elements' size.
        availableScrollAreaTransform.SetWidth (320 * count);

        // Move available scroll rect to center.
        availableScrollAreaTransform.transform.localPosition = new Vector3 (-initialPosition, -availableScrollAreaTransform.GetHeight () * 0.5f, 0);
    }

    #endregion // Initialization methods

    #region Click methods

    public void ResetAvailableQuests ()
    {
        RefreshPage ();
    }

    #endregion // Click methods
} // QuestPage class
