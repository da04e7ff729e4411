/*
 * Drives the central quest board: a fixed array of QuestBill slots filled from QuestManager's
 * available quests, a countdown to the next quest refresh, and the achievement warning. SetUp must
 * run first. It stores the menu, registers ProcessQuestRefresh with TimerManager, records where
 * each bill starts, fills the bills and handles any refresh already pending. On a refresh, the
 * unaccepted bills fall and fade; one second later the available list is regenerated and every
 * bill is put back in place at full alpha. QuestBill calls AcceptedQuest, AbortedQuest and
 * HideDescription to keep the slots in step.
 */
using Galretix.Framework.Util;

using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestBoard : MonoBehaviour
{
    #region public members

    public QuestBill[] questBillList;
    public Text questRefreshTimerRef;
    public GameObject warningForAchievementRef;

    #endregion

    #region private members

    MenuController menuController;
    Action onClosePageCallback;
    Vector3[] questBillPosList;
    private bool isReadyToUpdate;

    #endregion

    #region MonoBehaviour methods

    private void Update ()
    {
        if (isReadyToUpdate == false) {
            return;
        }

        // Only hours, minutes and seconds are shown, so days are dropped. For example, 1 day, 2 h,
        // 5 m and 9 s shows as "02 : 05 : 09".
        TimeSpan _distanceTimeSpan = Singleton <TimerManager>.Instance.GetDistanceToNextQuestRefreshTimeSpan ();

        questRefreshTimerRef.text = string.Format("{0:D2} : {1:D2} : {2:D2}", _distanceTimeSpan.Hours, _distanceTimeSpan.Minutes, _distanceTimeSpan.Seconds);
    }

    #endregion // MonoBehaviour methods

    #region public methods

    public void SetUp(MenuController menuControllerRef, Action onClosePageCallback)
    {
        /// <remarks>
        /// Save member referances in this class.
        /// </remarks>
        this.menuController = menuControllerRef;
        this.onClosePageCallback = onClosePageCallback;
        // The menu's page-closing callback is assigned, not added to, which replaces any earlier
        // value. It pairs with the registration on the next line.
        menuControllerRef.onClosingPageCallback = Singleton <TimerManager>.Instance.ClearQuestRefreshCompleteCallback;
        Singleton<TimerManager>.Instance.AddQuestRefreshCompleteCallback(ProcessQuestRefresh);

        /// <remarks>
        /// Cache quest bill transform local positions.
        /// </remarks>
        int questBillListLength = questBillList.Length;
        // These positions are read before any DropQuest tween moves a bill. RefreshAllQuests uses
        // them to undo the drop, so they must be taken while the bills are at rest.
        questBillPosList = new Vector3[questBillList.Length];
        for (int i = 0; i < questBillListLength; i++) {
            questBillPosList [i] = questBillList [i].transform.localPosition;
        }

        /// <remarks>
        /// Refresh quest bills.
        /// </remarks>
        RefreshAllQuests();

        /// <remarks>
        /// If there is isNeedToShowtQuestRefreshCompletedEvent in Timer manager, process quest refresh.
        /// </remarks>
        ProcessQuestRefresh();

        // Update reads TimerManager only after this point.
        isReadyToUpdate = true;
    }
    
    private void ProcessQuestRefresh()
    {
        // The flag is cleared before the drop, so a later call does not drop the bills again.
        if (Singleton <TimerManager>.Instance.GetNeedToShowQuestRefresh() == true) {
            Singleton <TimerManager>.Instance.SetNeedToShowQuestRefresh(false);
            RemoveAllUnselectQuest();
        }
    }

    private void RefreshAllQuests() {
        /// <remarks>
        /// Clear all quests.
        /// </remarks>
        int questBillListLength = questBillList.Length;
        for(int i = 0; i < questBillListLength; i++)
        {
            QuestBill _tempQuestBill = questBillList [i];
            // This undoes DropQuest, which moves a bill down 500 units and fades it to 0.
            _tempQuestBill.transform.localPosition = questBillPosList [i];
            _tempQuestBill.GetComponent <CanvasGroup>().alpha = 1.0f;
        }

        /// <remarks>
        /// Get AvailableQuest path from quest manager and make quest bill
        /// </remarks>
        QuestManager.QuestData[] _availableQuestList = Singleton <QuestManager>.Instance.GetAvailableQuestList();
        int _availableQuestListLenth = _availableQuestList.Length;
        // Bills are filled in index order. The available list must not be longer than
        // questBillList. Bills past its length are not set up again and keep what they showed
        // before.
        for (int i = 0; i < _availableQuestListLenth; i++)
        {
            questBillList[i].SetUp(this, _availableQuestList[i], false, menuController);
        }

        /// <remarks>
        /// Hide quest description.
        /// </remarks>
        HideDescription();

        /// <remarks>
        /// Refresh warning.
        /// </remarks>
        RefreshWarning();
    }

    public void ShowDescription(uint id)
    {
        menuController.ShowQuestDescription (this, id);
    }

    public void HideDescription()
    {
        menuController.HideQuestDescription ();
    }
    
    /// <summary>
    /// This re-checks every slot that shows the id, which turns on its stamp and sets its accepted
    /// flag.
    /// </summary>
    public void AcceptedQuest(uint id)
    {
        int lengthOfQuestBillList = questBillList.Length;
        for (int i = 0; i < lengthOfQuestBillList; i ++)
        {
            QuestManager.QuestData _currentQuestBillQuestData = questBillList[i].GetSelectedQuestData();
            if (_currentQuestBillQuestData != null)
            {
                if (_currentQuestBillQuestData.GetQuestID() == id)
                {
                    questBillList[i].CheckQuestStatus(id);
                }
            }
        }
    }

    /// <summary>
    /// This also runs after a reward is claimed. SetAsLastSibling draws the falling bill on top of
    /// its siblings.
    /// </summary>
    public void AbortedQuest(uint id)
    {
        int lengthOfQuestBillList = questBillList.Length;
        for (int i = 0; i < lengthOfQuestBillList; i ++)
        {
            QuestManager.QuestData _currentQuestBillQuestData = questBillList[i].GetSelectedQuestData();
            if (_currentQuestBillQuestData != null)
            {
                if (_currentQuestBillQuestData.GetQuestID() == id)
                {
                    QuestBill _selectedQuestBill = questBillList [i];
                    _selectedQuestBill.warningIndicatorRef.SetActive (false);
                    _selectedQuestBill.transform.SetAsLastSibling();
                    
                    DropQuest(_selectedQuestBill);
                }
            }
        }
    }

    #endregion

    #region private methods

    /// <summary>
    /// Accepted bills stay in place and the rest fall. The one-second Invoke is longer than the 0.8
    /// s tween, so the bills are rebuilt after they finish falling. The string must match the
    /// method name.
    /// </summary>
    public void RemoveAllUnselectQuest()
    {
        HideDescription();

        int lengthOfQuestBillList = questBillList.Length;
        for (int i = 0; i < lengthOfQuestBillList; i ++)
        {
            if(questBillList[i].IsQuestAcceptted () == false)
            {
                DropQuest(questBillList[i]);
            }
        }

        Invoke("ReplaceRemovedQuests", 1.0f);
    }

    private void ReplaceRemovedQuests()
    {
        ResetAvailableQuests();
    }

    private void DropQuest(QuestBill selectedQuestBill)
    {
        // The bill is faded and moved, not deactivated. RefreshAllQuests restores its alpha and
        // position.
        LeanTween.alphaCanvas(selectedQuestBill.GetComponent <CanvasGroup>(), 0.0f, 0.8f);
        LeanTween.moveLocalY(selectedQuestBill.gameObject, selectedQuestBill.transform.localPosition.y - 500.0f, 0.8f);
    }
    
    #endregion

    #region public methods

    public void ResetAvailableQuests()
    {
        // The list is regenerated before RefreshAllQuests reads it.
        Singleton <QuestManager>.Instance.ResetAvailableQuestList();

        RefreshAllQuests ();
    }

    public void RefreshWarning()
    {
        if (Singleton <PlayerManager>.Instance.HasNewUnlockedAchievement () == true)
        {
            warningForAchievementRef.SetActive (true);
        }
        else
        {
            warningForAchievementRef.SetActive (false);
        }
    }

    public void ClickToClosePage()
    {
        if (onClosePageCallback != null) {
            onClosePageCallback.Invoke ();
        }
    }

    public void ClickToShowAchievementBoard()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        menuController.ShowAchievementBoard(this);
    }

    #endregion
}
