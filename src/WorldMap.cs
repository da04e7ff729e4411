/*
 * Drives the world map page: which zones are open, their highlight paths and label animations, and
 * a warning marker per zone. Awake greys and hides everything. SetUp then picks the map image and
 * how many zone buttons are available from the player's restored groups, and ShowButtonObjects
 * reveals them. SelectZone highlights a zone on the first tap; a second tap on the same zone hands
 * off to MapSelection or to the final boss.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;

public class WorldMap : MonoBehaviour
{
    public Image mapImageRef;
    public GameObject[] buttonObjects;
    public GameObject[] labelObjects;

    public GameObject pathToZone1, pathToZone2, pathToZone3;
    public Animation labelAnimationOfZone1, labelAnimationOfZone2, labelAnimationOfZone3;

    public GoToFinalBoss goToFinalBossRef;

    public GameObject[] warningIndicators;

    private MapSelection mapSelectionRef;
    private MenuController menuControllerRef;

    private int selectedZoneId;
    private GameObject currentPath;
    private Animation currentLabelAnimation;

	/// <summary>
	/// Number of available zones, from 1 to 3. Zones with an index below it get active buttons and
	/// white labels.
	/// </summary>
	private int buttonMaxIndex;

	private readonly Color GRAY_COLOR = new Color(0.2941f, 0.2941f, 0.2941f);

    void Awake()
    {
        for (int i = 0; i < buttonObjects.Length; i++)
        {
            buttonObjects[i].SetActive(false);
        }

        for (int i = 0, length = labelObjects.Length; i < length; i++)
        {
            GameObject labelObject = labelObjects[i];
			// Each label object must have a child named Label that has a Text child.
			Image labelBackground = labelObject.transform.FindChild("Label").GetComponent<Image>();
			Text labelText = labelObject.transform.FindChild("Label/Text").GetComponent<Text>();

            //Set color to gray
            labelBackground.color = GRAY_COLOR;
            labelText.color = GRAY_COLOR;
        }

        pathToZone1.SetActive(false);
        pathToZone2.SetActive(false);
        pathToZone3.SetActive(false);

        for (int i = 0; i < warningIndicators.Length; i++)
        {
            warningIndicators[i].SetActive(false);
        }
	}

    public void SetUp(MapSelection mapSelectionRef, MenuController menuControllerRef)
    {
        this.mapSelectionRef = mapSelectionRef;
        this.menuControllerRef = menuControllerRef;

		string mapImageFileName = "PM_WorldMap_01";
		buttonMaxIndex = 1;

		// The check for groups 2 and 3 comes first, so a player with both gets the third map and
		// three buttons even without groups 0 and 1. With only 0 and 1 there are two buttons;
		// otherwise there is one.
		if (Singleton<PlayerManager>.Instance.RestoreCompleteGroupIdList.Contains(2) && Singleton<PlayerManager>.Instance.RestoreCompleteGroupIdList.Contains(3))
		{
			mapImageFileName = "PM_WorldMap_03";
			buttonMaxIndex = 3;
		}
		else if (Singleton<PlayerManager>.Instance.RestoreCompleteGroupIdList.Contains(0) && Singleton<PlayerManager>.Instance.RestoreCompleteGroupIdList.Contains(1))
		{
			mapImageFileName = "PM_WorldMap_02";
			buttonMaxIndex = 2;
		}

		mapImageRef.sprite = Resources.Load<Sprite>("Images/Maps/" + mapImageFileName);
        goToFinalBossRef.SetUp(menuControllerRef);
    }

    public void UnloadMap()
    {
        mapImageRef.sprite = null;
        // The sprite is cleared first, dropping the reference, so UnloadUnusedAssets can release
        // the map image.
        Resources.UnloadUnusedAssets();
    }

    public void ShowButtonObjects(bool isShowing)
    {
		int buttonLength = buttonObjects.Length;
		for (int i = 0; i < buttonMaxIndex && i < buttonLength; i++)
		{
			buttonObjects[i].SetActive(isShowing);
		}

		int labelLength = labelObjects.Length;
		for (int i = 0; i < labelLength; i++)
		{
			// Zone index i is ready when i is below buttonMaxIndex. With buttonMaxIndex 2, labels
			// 0 and 1 turn white and the rest stay grey.
			bool isReady = false;
			if (i < buttonMaxIndex)
			{
				isReady = true;
			}

			GameObject labelObject = labelObjects[i];
			Image labelBackground = labelObject.transform.FindChild("Label").GetComponent<Image>();
			Text labelText = labelObject.transform.FindChild("Label/Text").GetComponent<Text>();

			labelBackground.color = isReady ? Color.white : GRAY_COLOR;
			labelText.color = isReady ? Color.white : GRAY_COLOR;

			// if ready, if a zone is available or not will be checked.
			if (isReady)
			{
				// Status 0 shows the warning and is saved as 1; status 1 just shows it; any other
				// value leaves it hidden. SelectZone moves 1 to 2, so the warning reappears on
				// each display until the zone is selected.
				int dungeonZoneStatus = Singleton<PlayerManager>.Instance.GetUnlockedDungeonZoneStatus(i);
				if (dungeonZoneStatus == 0)
				{
					warningIndicators[i].SetActive(true);
					Singleton<PlayerManager>.Instance.SetUnlockedDungeonZoneStatus(i, 1);
					Singleton<PlayerManager>.Instance.SaveUnlockedDungeonZoneStatusList();
				}
				else if (dungeonZoneStatus == 1)
				{
					warningIndicators[i].SetActive(true);
				}
			}
		}
	}

    public void SelectZone(int zoneId)
    {
        SelectZone(zoneId, true);
    }

    /// <summary>
    /// Zone IDs start at 1 while status and warning indices start at 0, so zone 1 uses index 0.
    /// </summary>
    public void SelectZone(int zoneId, bool playClickSound)
    {
        if (playClickSound)
        {
            AudioManagementSystem.Instance.Play_UI_Select();
        }

        if (zoneId != selectedZoneId) // Another zone is selected
        {
            if (currentPath != null)
            {
				// The old path fades out over 0.2 seconds, and HidePath then deactivates it.
				// Passing the path as the completion parameter keeps the right object even though
				// currentPath is reassigned below.
				LeanTween.alpha(currentPath.GetComponent<RectTransform>(), 0.0f, 0.2f).setOnComplete(HidePath).setOnCompleteParam(currentPath);
			}

			if (currentLabelAnimation != null)
			{
				currentLabelAnimation.Stop();
			}

            if (zoneId == 1)
            {
                currentPath = pathToZone1;
                currentLabelAnimation = labelAnimationOfZone1;

                if (Singleton<PlayerManager>.Instance.GetUnlockedDungeonZoneStatus(0) == 1)
                {
                    Singleton<PlayerManager>.Instance.SetUnlockedDungeonZoneStatus(0, 2);
                    Singleton<PlayerManager>.Instance.SaveUnlockedDungeonZoneStatusList();
                }

                warningIndicators[0].SetActive(false);
            }
            else if (zoneId == 2)
            {
                currentPath = pathToZone2;
                currentLabelAnimation = labelAnimationOfZone2;

                if (Singleton<PlayerManager>.Instance.GetUnlockedDungeonZoneStatus(1) == 1)
                {
                    Singleton<PlayerManager>.Instance.SetUnlockedDungeonZoneStatus(1, 2);
                    Singleton<PlayerManager>.Instance.SaveUnlockedDungeonZoneStatusList();
                }

                warningIndicators[1].SetActive(false);
            }
            else if (zoneId == 3)
            {
                currentPath = pathToZone3;
                currentLabelAnimation = labelAnimationOfZone3;

                if (Singleton<PlayerManager>.Instance.GetUnlockedDungeonZoneStatus(2) == 1)
                {
                    Singleton<PlayerManager>.Instance.SetUnlockedDungeonZoneStatus(2, 2);
                    Singleton<PlayerManager>.Instance.SaveUnlockedDungeonZoneStatusList();
                }

                warningIndicators[2].SetActive(false);
            }

            currentLabelAnimation.Play();
            currentPath.SetActive(true);

            // The new path starts at alpha 0 and fades to full over 0.2 seconds.
            Image imageComponent = currentPath.GetComponent<Image>();
			Color color = currentPath.GetComponent<Image>().color;
			color.a = 0.0f;
			currentPath.GetComponent<Image>().color = color;
			LeanTween.alpha(currentPath.GetComponent<RectTransform>(), 1.0f, 0.2f);

            selectedZoneId = zoneId;
        }
        else // A zone with this ID is still selected
        {
            // Selecting the already-selected zone enters it: zones 1 and 2 hide the buttons and
            // open the dungeon map, and zone 3 goes to the final boss.
            if (selectedZoneId != 3) // Go to selected zone
            {
                foreach (GameObject eachButton in buttonObjects)
                {
                    eachButton.SetActive(false);
                }
                mapSelectionRef.ShowDungeonMap(selectedZoneId);
            }
            else if (selectedZoneId == 3) // Go to boss area
            {
                ClickToEnterFinalBoss();
            }
        }
    }

    private void HidePath(object selectedPath)
    {
        (selectedPath as GameObject).SetActive(false);
    }

    public int GetSelectedZoneId()
    {
        return selectedZoneId;
    }

    public void ClickToEnterFinalBoss()
    {
        // The zone is stored before the handoff, in the same way MapSelection.ShowDungeonMap
        // stores it for the other zones.
        Singleton<DataManager>.Instance.SetSelectedZoneId(selectedZoneId);
        Singleton<DataManager>.Instance.SetSelectedDungeonPageId(1); //NOTE: Select the "first page" as default

        goToFinalBossRef.ClickToEnterFinalBoss();
    }
}
