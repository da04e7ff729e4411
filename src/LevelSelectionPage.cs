/*
 * Fills a stage page from player and quest state and forwards difficulty picks. SetUp must run
 * before SelectLevel or ClosePage, since both use the menu controller it stores. It also shows
 * either the single boss button or the normal and hard pair, and writes the quest list as bullet
 * lines.
 */
using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;

public class LevelSelectionPage : MonoBehaviour 
{
	private MenuController menuControllerRef;
	public Text pageTitleRef;
    public Button normalLevel;
    public Button hardLevel;
    public Button bossLevel;
	public Text questDescriptionTextRef;

    private int map_width;
    private int map_height;

    private int room_min;
    private int room_max;

    private int total_Room;
    private int enemies;
    
	private int levelIndex;
	private int spawnRate;

    public void SetUp(MenuController menuControllerRef, string pageTitle)
	{
		this.menuControllerRef = menuControllerRef;
		pageTitleRef.text = "Stage " + pageTitle;

        Debug.Log(Singleton<PlayerManager>.Instance.BossLevel);
        // The boss flag hides both regular difficulty buttons, so after SetUp exactly one of the
        // two button sets is visible.
        if (Singleton<PlayerManager>.Instance.BossLevel)
        {
            normalLevel.gameObject.SetActive(false);
            hardLevel.gameObject.SetActive(false);
            bossLevel.gameObject.SetActive(true);
        }
        else
        {
            normalLevel.gameObject.SetActive(true);
            hardLevel.gameObject.SetActive(true);
            bossLevel.gameObject.SetActive(false);
        }

        string allDescription = string.Empty;
		int questCounter = 0;
		foreach(QuestManager.QuestData eachQuest in Singleton<PlayerManager>.Instance.QuestList)
		{
			// A newline goes before every entry except the first, so two quests give "• A", a
			// newline, then "• B", with no trailing newline.
			if (questCounter > 0)
			{
				allDescription += "\n";
			}
			allDescription += "• " + Singleton<QuestManager>.Instance.GetQuestDescription(eachQuest);
			questCounter++;
		}
		questDescriptionTextRef.text = allDescription;
	}

    /// <summary>
    /// The int comes from the button and is cast to Dungeon.Mode at the end. The method returns
    /// early, changing nothing, while the menu is loading or while stamina is below zero.
    /// </summary>
    public void SelectLevel(int _difficult)
    {
        if (menuControllerRef.GetIsLoading())
        {
            return;
        }
		if (Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().GetCurrentStamina() <0)
		{
			return;
		}
		Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus().MinusStamina(0);

		Singleton<PlayerManager>.Instance.SaveForEnteringDungeon();

        switch(levelIndex)
        {
            case 1:
                {
                    total_Room = 1;
                    
                    break;
                }
            case 2:
                {
                    break;
                }
        }
        SetMapBackground((Dungeon.Mode)_difficult);
    }

    public void SetMapBackground(Dungeon.Mode _difficult)
    {
	}

	public void ClosePage()
	{
		menuControllerRef.ClosePage();
	}
}
