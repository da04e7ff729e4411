/*
 * Manages quests offered by NPCs and progress on quests the player holds. Offers live in a
 * four-slot array where null marks a free slot. GetRandomQuest builds a quest of random type and
 * amount and puts it in the first free slot. ResetAvailableQuestList refills every slot whose
 * quest the player has not taken. Taken quests come from PlayerManager.Instance.QuestList, and the
 * On... event methods advance the first quest of the matching type and save through PlayerManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Galretix.Framework.Util;

public class QuestManager : Singleton<QuestManager>
{
    /// <summary>
    /// Order matters: GetRandomQuest picks from value 1 upward, so NONE at 0 is never rolled, and
    /// the count of values sets the upper bound.
    /// </summary>
    public enum QuestType
    {
        NONE,
        KILL_MELEE_MONSTER,
        KILL_RANGED_MONSTER,
        COLLECT_ITEM,
        TURN_LIMIT
    }

    public class QuestData
    {
        private uint questID;
        private int npcID;
        private QuestType questMode;
        private int requiredAmount;
        private int currentAmount;
        private bool isCompleted;
        private bool isFailed;
        private int experienceEarned;
        private int goldEarned;

        /// <summary>
        /// Copies the fixed fields of another quest but takes progress and completion from the
        /// arguments; isFailed starts false.
        /// </summary>
        public QuestData(QuestData referencedQuest, int curAmount = 0, bool questComplete = false)
        {
            questID = referencedQuest.GetQuestID();
            npcID = referencedQuest.GetNpcID();
            questMode = referencedQuest.GetQuestMode();
            requiredAmount = referencedQuest.GetRequiredAmount();
            experienceEarned = referencedQuest.GetExperienceEarned();
            goldEarned = referencedQuest.GetGoldEarned();
            currentAmount = curAmount;
            isCompleted = questComplete;
        }

        public QuestData(uint qID, int idNPC, QuestType questMode, int reqAmount, int experienceEarned, int goldEarned, int curAmount = 0, bool questComplete = false)
        {
            questID = qID;
            npcID = idNPC;
            this.questMode = questMode;
            requiredAmount = reqAmount;
            this.experienceEarned = experienceEarned;
            this.goldEarned = goldEarned;
            currentAmount = curAmount;
            isCompleted = questComplete;
        }

        public uint GetQuestID()
        {
            return questID;
        }

        public int GetNpcID()
        {
            return npcID;
        }

        public QuestType GetQuestMode()
        {
            return questMode;
        }

        public int GetRequiredAmount()
        {
            return requiredAmount;
        }

        public int GetCurrentAmount()
        {
            return currentAmount;
        }

        /// <summary>
        /// No cap here; CheckQuestCondition stops adding once the required amount is reached.
        /// </summary>
        public void AddCurrentAmount()
        {
            currentAmount++;
        }

        public void SetIsCompleted(bool isCompleted)
        {
            this.isCompleted = isCompleted;
        }

        public bool GetIsCompleted()
        {
            return isCompleted;
        }

        public void SetIsFailed(bool isFailed)
        {
            this.isFailed = isFailed;
        }

        public bool GetIsFailed()
        {
            return isFailed;
        }

        public int GetExperienceEarned()
        {
            return experienceEarned;
        }

        public int GetGoldEarned()
        {
            return goldEarned;
        }
    }

    /// <summary>
    /// Fixed slots, with null marking a free one; Start allocates four.
    /// </summary>
    private QuestData[] availableQuestList;

    private void Update()
    {
        // Pressing A adds a random quest for NPC ID 0 to the first free slot.
        if (Input.GetKeyDown(KeyCode.A))
        {
            GetRandomQuest(0);
        }
    }
    // Use this for initialization
    void Start()
    {
        // Initialize the available quest list.
        availableQuestList = new QuestData[4];
    }

    /// <summary>
    /// When no slot is null, the quest is not added and nothing reports it.
    /// </summary>
    public void AddAvailableQuest(QuestData availableQuest)
    {
        for (int i = 0; i < availableQuestList.Length; i++)
        {
            if (availableQuestList[i] == null)
            {
                availableQuestList[i] = availableQuest;
                break;
            }
        }
    }

    public void AddAvailableQuestList(QuestData[] _availableQuestList) {        
        // Replaces the array reference, so the slot count follows the passed array rather than
        // four.
        availableQuestList = _availableQuestList;     
    }

    public QuestData[] GetAvailableQuestList() {
        return availableQuestList;
    }

    public void ClearAvailableQuestList() {
        availableQuestList = new QuestData[4];
    }

    /// <summary>
    /// Clears every slot holding that ID, not just the first, then saves the offer list through
    /// PlayerManager.
    /// </summary>
    public void RemoveAvailableQuest(uint questId)
        {
            for (int i = 0; i < availableQuestList.Length; i++)
            {
                if (availableQuestList[i] != null)
                {
                    if (availableQuestList[i].GetQuestID() == questId)
                    {
                        availableQuestList[i] = null;
                    }
                }
            }

            PlayerManager.Instance.SaveForAvailableQuests();
        }

        public void ResetAvailableQuestList()
        {
            // NPC IDs already tied to quests the player has taken, so new offers avoid them.
            List<int> identifiedNpcIdList = new List<int>();

            for (int i = 0; i < availableQuestList.Length; i++)
            {
                if (availableQuestList[i] != null && PlayerManager.Instance.IsQuestTaken(availableQuestList[i].GetQuestID()))
                {
                    identifiedNpcIdList.Add(availableQuestList[i].GetNpcID());
                }
            }

            int npcIDCounter = 1;
            for (int i = 0; i < availableQuestList.Length; i++)
            {
                // Empty slots and offers the player has not taken are rerolled; taken ones stay.
                if (availableQuestList[i] == null || !PlayerManager.Instance.IsQuestTaken(availableQuestList[i].GetQuestID()))
                {
                    availableQuestList[i] = null;

                    // Advances past reserved IDs: with taken quests on NPCs 1 and 2, the counter
                    // moves to 3.
                    while (identifiedNpcIdList.Contains(npcIDCounter))
                    {
                        npcIDCounter++;
                    }

                    // This slot was just cleared and the earlier slots are all filled, so
                    // GetRandomQuest's first-free search lands in this same slot.
                    GetRandomQuest(npcIDCounter);
                }
            }

            PlayerManager.Instance.SaveForAvailableQuests();
        }

    /// <summary>
    /// Rich-text label by type; both kill types share "Hunt", and NONE gives an empty string.
    /// </summary>
    public string GetQuestName(QuestData selectedQuestData) {
        string questPopup = string.Empty;
        switch (selectedQuestData.GetQuestMode())
        {
            case QuestType.KILL_MELEE_MONSTER:
            case QuestType.KILL_RANGED_MONSTER:
                questPopup = "<color=#801200FF>Hunt</color>";
                break;
            case QuestType.COLLECT_ITEM:
                questPopup = "<color=#801200FF>Collect</color>";
                break;
            case QuestType.TURN_LIMIT:
                questPopup = "<color=#67317FFF>Time</color>";
                break;
        }

        return questPopup;
    }

    public string GetQuestDescription(QuestData selectedQuestData) {
        string questName = string.Empty;
        switch (selectedQuestData.GetQuestMode())
        {
            case QuestType.KILL_MELEE_MONSTER:
                questName = "Kill " + selectedQuestData.GetRequiredAmount() + " MELEE monsters.";
                break;
            case QuestType.KILL_RANGED_MONSTER:
                questName = "Kill " + selectedQuestData.GetRequiredAmount() + " RANGED monsters.";
                break;
            case QuestType.COLLECT_ITEM:
                questName = "Collect " + selectedQuestData.GetRequiredAmount() + " items.";
                break;
            case QuestType.TURN_LIMIT:
                questName = "Defeat all the enemies within " + selectedQuestData.GetRequiredAmount() + " turn(s).";
                break;
        }

        return questName;
    }

    /// <summary>
    /// Shows progress as current/required, for example "Kill 2/5 MELEE monsters"; the turn-limit
    /// text has no current count.
    /// </summary>
    public string GetQuestDescriptionInGame(QuestData selectedQuestData)
    {
        string desc = string.Empty;
        switch (selectedQuestData.GetQuestMode())
        {
            case QuestType.KILL_MELEE_MONSTER:
                desc = "Kill " + selectedQuestData.GetCurrentAmount() + "/" + selectedQuestData.GetRequiredAmount() + " MELEE monsters";
                break;
            case QuestType.KILL_RANGED_MONSTER:
                desc = "Kill " + selectedQuestData.GetCurrentAmount() + "/" + selectedQuestData.GetRequiredAmount() + " RANGED monsters";
                break;
            case QuestType.COLLECT_ITEM:
                desc = "Collect " + selectedQuestData.GetCurrentAmount() + "/" + selectedQuestData.GetRequiredAmount() + " items";
                break;
            case QuestType.TURN_LIMIT:
                desc = "Defeat all by turn " + selectedQuestData.GetRequiredAmount();
                break;
        }

        return desc;
    }

    /// <summary>
    /// Unity's integer Random.Range excludes the maximum: kills need 3 to 5, items 2 to 4, turn
    /// limits 4 to 6, and NONE yields 0.
    /// </summary>
    int RandomAmountByQuestType(QuestType selectedQuestType)
    {
        int amount = 0;
        switch (selectedQuestType)
        {
            case QuestType.KILL_MELEE_MONSTER:
                amount = UnityEngine.Random.Range(3, 6);
                break;
            case QuestType.KILL_RANGED_MONSTER:
                amount = UnityEngine.Random.Range(3, 6);
                break;
            case QuestType.COLLECT_ITEM:
                amount = UnityEngine.Random.Range(2, 5);
                break;
            case QuestType.TURN_LIMIT:
                amount = UnityEngine.Random.Range(4, 7);
                break;
        }

        return amount;
    }

    public void GetRandomQuest(int npcID) {
        // With five enum values this is Random.Range(1, 5), giving 1 to 4 and never NONE.
        QuestType randomType = (QuestType)UnityEngine.Random.Range(1, System.Enum.GetValues(typeof(QuestType)).Length);
            int randomAmount = RandomAmountByQuestType(randomType);
            uint randomQuestID = PlayerManager.GetNextQuestId();
            // Every random quest rewards 100 experience and 50 gold.
            QuestData quest = new QuestData(randomQuestID, npcID, randomType, randomAmount, 100, 50);

            AddAvailableQuest(quest);
    }

    public QuestData OnMeleeMonsterKilled() {
        return CheckQuestCondition(QuestType.KILL_MELEE_MONSTER);
    }

    public QuestData OnRangedMonsterKilled()
    {
        return CheckQuestCondition(QuestType.KILL_RANGED_MONSTER);
    }

    public QuestData OnItemCollected()
    {
        return CheckQuestCondition(QuestType.COLLECT_ITEM);
    }

    /// <summary>
    /// Only the first TURN_LIMIT quest is checked: with a requirement of 5, finishing on turn 5
    /// completes it, while finishing on turn 6 leaves it incomplete; it is returned either way and
    /// isFailed stays untouched.
    /// </summary>
    public QuestData OnAllMonstersKilled(int turnNumber) {
        QuestData quest = null;
        foreach (QuestData handledQuest in PlayerManager.Instance.QuestList) {

            if (handledQuest.GetQuestMode() == QuestType.TURN_LIMIT) {

                if (turnNumber <= handledQuest.GetRequiredAmount())
                {
                    handledQuest.SetIsCompleted(true);
                }
                quest = handledQuest;
                break;
            }
        }

        // Saves only when a turn-limit quest was found.
        if (quest != null) {
            PlayerManager.Instance.SaveForUpdatingQuest();
        }

        return quest;
    }

    /// <summary>
    /// Advances only the first held quest of the given type; others of the same type are untouched.
    /// </summary>
    QuestData CheckQuestCondition(QuestType selectedQuestType) {
        QuestData quest = null;

        foreach (QuestData handledQuest in PlayerManager.Instance.QuestList)
        {

            if (handledQuest.GetQuestMode() == selectedQuestType)
            {

                // Caps progress: with 3 required and 2 done, the count goes to 3 and the quest
                // completes; later calls leave it at 3 but still return it and save.
                if (handledQuest.GetCurrentAmount() < handledQuest.GetRequiredAmount())
                {
                    handledQuest.AddCurrentAmount();
                }

                if (handledQuest.GetCurrentAmount() >= handledQuest.GetRequiredAmount())
                {
                    handledQuest.SetIsCompleted(true);
                }

                quest = handledQuest;
                break;
            }
        }

        if (quest != null)
        {
            PlayerManager.Instance.SaveForUpdatingQuest();
        }


        return quest;
    }

    /// <summary>
    /// Checks the player's taken quests, not the offer slots.
    /// </summary>
    public bool HasQuest(QuestType selectedQuestType) {

        foreach (QuestData quest in PlayerManager.Instance.QuestList)
        {
            if (quest.GetQuestMode() == selectedQuestType)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks only in the offer slots and skips null ones, so a taken quest held in PlayerManager is
    /// not found here.
    /// </summary>
    public QuestData GetQuestData(uint id) {
            
            foreach (QuestData quest in availableQuestList) {

                if (quest != null && quest.GetQuestID() == id)
                {
                    return quest;
                }
            }

            return null;
    }
}
