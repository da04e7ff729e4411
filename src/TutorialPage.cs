/*
 * Pages through tutorial images loaded from Resources, keeping only the current page's sprite in
 * memory. ShowTutorial resets to the first page. The arrow handlers stay within bounds and hide
 * the left or right button at each end. ShowPage and CloseTutorial unload the old sprite before it
 * is replaced or dropped.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPage : MonoBehaviour
{
	public string[]	tutorialPagePaths;
	public Image pageImageRef;

	public GameObject leftButtonRef;
	public GameObject rightButtonRef;

	int currentPageIndex;
	Sprite pageSpriteRef;

	public void PreviousPage()
	{
		rightButtonRef.SetActive( true );
		// At the first page the index stays where it is and no sound plays, but the page is still
		// reloaded.
		if( currentPageIndex > 0 )
		{
			AudioManagementSystem.Instance.Play_UI_Select();
			currentPageIndex --;
		}

		if( currentPageIndex == 0 )
		{
			leftButtonRef.SetActive( false );
		}

		ShowPage();

	}

	public void NextPage()
	{
		leftButtonRef.SetActive( true );
		// At the last page the index stays where it is.
		if( currentPageIndex < tutorialPagePaths.Length - 1)
		{
			AudioManagementSystem.Instance.Play_UI_Select();
			currentPageIndex ++;
		}

		if( currentPageIndex == tutorialPagePaths.Length - 1 )
		{
			rightButtonRef.SetActive( false );
		}

		ShowPage();
	}

	void ShowPage()
	{
		// The Image lets go of the sprite before it is unloaded.
		pageImageRef.sprite = null;
		if( pageSpriteRef != null )
		{
			Resources.UnloadAsset( pageSpriteRef );
			Resources.UnloadUnusedAssets();
		}
		// The path comes from tutorialPagePaths at the current index, so the array must not be
		// empty.
		pageSpriteRef = Resources.Load<Sprite>(tutorialPagePaths[currentPageIndex]);

		pageImageRef.sprite = pageSpriteRef;
	}

	public void ShowTutorial()
	{
		AudioManagementSystem.Instance.Play_UI_Select();
		gameObject.SetActive( true );
		currentPageIndex = 0;

		leftButtonRef.SetActive(false);
		rightButtonRef.SetActive( true );
		ShowPage();
	}

	public void CloseTutorial()
	{
		AudioManagementSystem.Instance.Play_UI_Select();
		pageImageRef.sprite = null;
		if( pageSpriteRef != null )
		{
			Resources.UnloadAsset( pageSpriteRef );
			Resources.UnloadUnusedAssets();
		}
		pageSpriteRef = null;
		gameObject.SetActive( false );
	}
}
