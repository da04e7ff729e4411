/*
 * Runs a two-level map menu with a world map page and a dungeon zone page. Only one of them exists
 * at a time under contentRef, and both come from prefabs loaded in SetUp, which must run first.
 * ShowWorldMap builds the world map and enables input only after it fades in; choosing a zone
 * swaps pages through a fade-out, destroy and fade-in chain. pageMode records the live page and
 * decides what closing does: from a dungeon zone it returns to the world map, and from the world
 * map it closes the menu and fires the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;

public class MapSelection : MonoBehaviour
{
    public Button closeButtonRef;
    public Transform contentRef;

	public float fadingInDuration = 0.3f;

    private Action onClosingPageCallback;
    private MenuController menuControllerRef;
    private List<GameObject> availableLevelIndicatorObjList;
    private List<LevelButton> levelButtonList;

    private int pageMode; // 0: ---, 1: World map, 2: Dungeon zone
    private GameObject currentPageObject;

    private WorldMap worldMapComponent;
    private DungeonZone dungeonZoneComponent;
    /// <summary>
    /// Zone chosen on the world map, where 0 means none. ShowWorldMapButtons uses it to restore the
    /// selection when the world map is rebuilt after leaving a dungeon zone.
    /// </summary>
    private int selectedZoneId;

    private UnityEngine.Object worldMapUiReferenceObject;
    private UnityEngine.Object dungeonZoneUiReferenceObject;

    /// <summary>
    /// Cleared at the start of each page change and set again only in the fade-in completion
    /// handlers, so Escape cannot start a second close while a fade is running.
    /// </summary>
    private bool isReadyToUpdate;

    void Awake()
    {
        availableLevelIndicatorObjList = new List<GameObject>();
        HideCloseButton(false);
    }

    void Update()
    {
        if (!isReadyToUpdate)
        {
            return;
        }

        if (MessageBox.HasMessageBox())
        {
            return;
        }


        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClickToClosePage();
        }
    }

    public void SetUp(MenuController menuControllerRef)
    {
        this.menuControllerRef = menuControllerRef;
        menuControllerRef.DisableBackButton();

        pageMode = 0;
        selectedZoneId = 0; // No zone is selected

        // Both prefabs are loaded here and cleared in CloseMapSelection, so SetUp has to run again
        // before the menu is reopened.
        worldMapUiReferenceObject = Resources.Load("Prefabs/Ui/MapSelection/WorldMap");
        dungeonZoneUiReferenceObject = Resources.Load("Prefabs/Ui/MapSelection/DungeonZone");
    }

    public void FadeInPage(Action onCompleteCallback = null)
    {
        // Alpha is forced to 0 before the tween starts so the freshly instantiated page does not
        // show at full opacity for a frame.
        UpdatePageAlpha(0);

        LeanTween.value(this.gameObject, 0f, 1f, fadingInDuration)
            .setOnUpdate(UpdatePageAlpha)
            .setOnComplete(() =>
            {
                if (onCompleteCallback != null)
                {
                    onCompleteCallback();
                }
            });
    }

    public void FadeOutPage(Action onCompleteCallback = null)
    {
        UpdatePageAlpha(1);

        LeanTween.value(this.gameObject, 1f, 0f, fadingInDuration)
            .setOnUpdate(UpdatePageAlpha)
            .setOnComplete(() =>
            {
                if (onCompleteCallback != null)
                {
                    onCompleteCallback();
                }
            });
    }

    private void UpdatePageAlpha(float alphaValue)
    {
        // Needs currentPageObject to exist. Every Image and Text under it gets the new alpha,
        // except objects tagged InvisibleButton, which keep their own.
        Image[] imageComponents = currentPageObject.GetComponentsInChildren<Image>();
        foreach (Image image in imageComponents)
        {
            if (image.gameObject.CompareTag("InvisibleButton")) // Skip
            {
                continue;
            }

            Color color = image.color;
            color.a = alphaValue;
            image.color = color;
        }

        Text[] textComponents = currentPageObject.GetComponentsInChildren<Text>();
        foreach (Text text in textComponents)
        {
            if (text.gameObject.CompareTag("InvisibleButton")) // Skip
            {
                continue;
            }

            Color color = text.color;
            color.a = alphaValue;
            text.color = color;
        }
    }

    public void ShowWorldMap()
    {
        isReadyToUpdate = false;

        if (currentPageObject != null)
        {
            Destroy(currentPageObject);
        }
        pageMode = 1;

		currentPageObject = Instantiate(worldMapUiReferenceObject) as GameObject;
		currentPageObject.transform.SetParent(contentRef, false);

		worldMapComponent = currentPageObject.GetComponent<WorldMap>();
		worldMapComponent.SetUp(this, menuControllerRef);

        FadeInPage(ShowWorldMapButtons);
    }

    private void ShowWorldMapButtons()
    {
		isReadyToUpdate = true;

        worldMapComponent.ShowButtonObjects(true);

        // On first entry the close button was deactivated in Awake and is faded in. When returning
        // from a dungeon zone it is already active and only needs to become interactable again.
        if (!closeButtonRef.gameObject.activeSelf)
        {
            ShowCloseButton(true);
        }
        else
        {
            EnableCloseButton();
        }

        if (selectedZoneId != 0) // A zone is selected, perform the selecting action with the playing animation
        {
            // This check matters because WorldMap.SelectZone on the already-selected ID enters
            // that zone instead of highlighting it. A new WorldMap starts with ID 0, so restoring
            // onto a freshly built map highlights the zone.
            if (worldMapComponent.GetSelectedZoneId() != selectedZoneId)
            {
                worldMapComponent.SelectZone(selectedZoneId, false);
            }
            
        }
        else // No zone is selected, select the last completed zone
        {
			int lastCompletedZoneId = Singleton<PlayerManager>.Instance.GetLastCompletedZoneId();

			// A value of -1 from GetLastCompletedZoneId is taken as no completed zone, and nothing
			// is highlighted.
			if (lastCompletedZoneId != -1)
			{
				worldMapComponent.SelectZone(lastCompletedZoneId, false);
			}
		}
    }

    public void ShowDungeonMap(int zoneId)
    {
		isReadyToUpdate = false;

		// The stored dungeon page resets to 1 when none is stored or when the zone differs from
		// the stored one, so a page index never carries over between zones.
		if ((Singleton<DataManager>.Instance.GetSelectedDungeonPageId() == -1) || (zoneId != Singleton<DataManager>.Instance.GetSelectedZoneId()))
		{
			//NOTE: Select the "first page" as default
			Singleton<DataManager>.Instance.SetSelectedDungeonPageId(1);
		}

		Singleton<DataManager>.Instance.SetSelectedZoneId(zoneId);
		selectedZoneId = zoneId;

		if (!Singleton<DataManager>.Instance.GetNeedToShowMapSelection()) // After 'Dungeon complete'
        {
			FadeOutPage(OnWorldMapFadingOutComplete);
        }
        else
		{
			//NOTE: After 'Switch dungeon'
			Singleton<DataManager>.Instance.SetNeedToShowMapSelection(false);

			// No world map is faded out on this path. The close button is shown at once and stays
			// non-interactable until the dungeon zone finishes fading in.
			ShowCloseButton();
			CallToShowDungeonZone();
		}
    }

	public void ShowLastSelectedDungeonMap()
	{
		int currentDungeonZoneId = Singleton<DataManager>.Instance.GetSelectedZoneId();
		// Zone 3 has no dungeon page. Instead the world map is reopened with zone 3 preset, so
		// ShowWorldMapButtons highlights it and a second tap leads to the final boss through
		// WorldMap.
		if (currentDungeonZoneId != 3)
		{
			ShowDungeonMap(currentDungeonZoneId);
		}
		else
		{
			Singleton<DataManager>.Instance.SetNeedToShowMapSelection(false);
			selectedZoneId = 3;

			ShowWorldMap();
		}
	}

	private void OnWorldMapFadingOutComplete()
	{
        Destroy(currentPageObject);
        CallToShowDungeonZone();
	}

    private void CallToShowDungeonZone()
	{
        DisableCloseButton();

		pageMode = 2;

		// Instantiate dungeon zone
		currentPageObject = Instantiate(dungeonZoneUiReferenceObject) as GameObject;
		currentPageObject.transform.SetParent(contentRef, false);

		dungeonZoneComponent = currentPageObject.GetComponent<DungeonZone>();
		dungeonZoneComponent.SetUp(menuControllerRef);

        FadeInPage(OnDungeonZoneFadingInComplete);
	}

    private void OnDungeonZoneFadingInComplete()
    {
        isReadyToUpdate = true;
        EnableCloseButton();
    }

    public void ClickToClosePage()
    {
        isReadyToUpdate = false;

		AudioManagementSystem.Instance.Play_UI_Release();

        // From the world map the whole menu closes. From a dungeon zone, its indicators and
        // blinking are cleared first, and the fade-out ends in ShowWorldMap, which destroys the
        // dungeon page and rebuilds the world map.
        if (pageMode == 1)
		{
            HideCloseButton(true);
            FadeOutPage(CloseMapSelection);
        }
		else if (pageMode == 2)
		{
            DisableCloseButton();

			dungeonZoneComponent.RemoveAllAvailableLevelIndicators();
            dungeonZoneComponent.HideCurrentPositionButtonBlinking();

            FadeOutPage(ShowWorldMap);
        }
    }

	public void ForceToCloseAll()
	{
		isReadyToUpdate = false;

		AudioManagementSystem.Instance.Play_UI_Release();

		// Unlike ClickToClosePage, this closes the whole menu from either page, clearing dungeon
		// zone state first when that page is live.
		if (pageMode == 2)
		{
			DisableCloseButton();

			dungeonZoneComponent.RemoveAllAvailableLevelIndicators();
			dungeonZoneComponent.HideCurrentPositionButtonBlinking();
		}

		HideCloseButton(true);
		FadeOutPage(CloseMapSelection);
	}

	private void CloseMapSelection()
	{
        if (worldMapComponent != null)
        {
            worldMapComponent.UnloadMap();
        }
        worldMapUiReferenceObject = null;
        dungeonZoneUiReferenceObject = null;

		menuControllerRef.EnableBackButton();

		if (onClosingPageCallback != null)
		{
			onClosingPageCallback();
		}
	}

    // Close button functions

    private void ShowCloseButton()
    {
        closeButtonRef.gameObject.SetActive(true);
    }

    /// <summary>
    /// When fading, the button is made non-interactable, set to alpha 0, tweened to full alpha over
    /// 0.2 seconds, and only then made interactable again.
    /// </summary>
    private void ShowCloseButton(bool isFading)
    {
        ShowCloseButton();
        if (isFading)
        {
            DisableCloseButton();

            Image imageComponent = closeButtonRef.GetComponent<Image>();
			Color color = closeButtonRef.GetComponent<Image>().color;
			color.a = 0.0f;
			closeButtonRef.GetComponent<Image>().color = color;
			LeanTween.alpha(closeButtonRef.GetComponent<RectTransform>(), 1.0f, 0.2f)
                .setOnComplete(EnableCloseButton);
        }
        else
        {
            EnableCloseButton();
        }
    }

    private void HideCloseButton()
    {
        closeButtonRef.gameObject.SetActive(false);
    }

    /// <summary>
    /// Interaction is turned off first in both cases. With fading, alpha goes from 1 to 0 over 0.2
    /// seconds before the object is deactivated.
    /// </summary>
    private void HideCloseButton(bool isFading)
    {
        DisableCloseButton();

        if (isFading)
        {
			Image imageComponent = closeButtonRef.GetComponent<Image>();
			Color color = closeButtonRef.GetComponent<Image>().color;
			color.a = 1.0f;
			closeButtonRef.GetComponent<Image>().color = color;
			LeanTween.alpha(closeButtonRef.GetComponent<RectTransform>(), 0.0f, 0.2f)
                .setOnComplete(HideCloseButton);
        }
        else
        {
            HideCloseButton();
        }
    }

    private void EnableCloseButton()
    {
        closeButtonRef.interactable = true;
    }

    private void DisableCloseButton()
    {
        closeButtonRef.interactable = false;
    }

    public void SetOnClosingPageCallback(Action onClosingPageCallback)
    {
        this.onClosingPageCallback = onClosingPageCallback;
    }
}
