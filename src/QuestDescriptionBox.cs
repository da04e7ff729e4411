using UnityEngine;
using UnityEngine.UI;
using Galretix.Framework.Util;

/// <summary>
/// In-battle box with the quest's progress line, shown and hidden by the quest button.
/// </summary>
public class QuestDescriptionBox : MonoBehaviour
{
    public Text questDescriptionRef;

    public void UpdateQuest(QuestManager.QuestData questData)
    {
        questDescriptionRef.text = Singleton<QuestManager>.Instance.GetQuestDescriptionInGame(questData);
    }

    public bool GetIsShowing()
    {
        return gameObject.activeSelf;
    }

    public void ToggleQuestBox()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
