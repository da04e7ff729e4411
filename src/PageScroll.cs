/*
 * Animates a UI page panel with LeanTween value tweens. Fading sets the alpha of the background
 * and roller images to go between transparent and opaque white. Opening and closing drive the
 * RectTransform width between pageMinimumWidth and pageMaximumWidth through SetWidth. Closing
 * turns the roller and the mask image back on and ensures a Mask component exists; a finished
 * opening hides the roller, destroys that Mask and disables the mask image. When a tween ends, its
 * optional callback runs, so callers should register callbacks before starting the animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageScroll : MonoBehaviour {

	public Image backgroundRef;
	public Image rollerRef;
    public GameObject bgMaskObjectRef;

    /// <summary>
    /// Each callback stays null until its setter is called, and the completion handlers skip a null
    /// callback.
    /// </summary>
    System.Action onFadingInCompleteCallback, onFadingOutCompleteCallback, onOpeningPageCompleteCallback, onClosingPageCompleteCallback;
	GameObject thisGameObject;
	Transform thisTransform;
	RectTransform thisRectTransform;

	public float fadingInDuration = 0.3f;
	public float fadingOutDuration = 0.3f;
	public float openingPageDuration = 0.5f;
	public float closingPageDuration = 0.5f;

	public float pageMinimumWidth = 120.0f;
	public float pageMaximumWidth = 1050.0f;

	/// <summary>
	/// Both flags are read only in Awake to pick the starting state; the animation methods never
	/// update them.
	/// </summary>
	public bool isHidden = true;
	public bool isClosed = true;

	void Awake()
    {
		thisGameObject = gameObject;
		thisTransform = transform;
		thisRectTransform = GetComponent<RectTransform>();

		// A hidden page starts as fully transparent white, matching the 0 start value of
		// FadeInPage, and is placed at its anchor origin.
		if(isHidden)
        {
            Color c = Color.white;
            c.a = 0.0f;
            backgroundRef.color = c;
			rollerRef.color = c;
			thisRectTransform.anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}

		// The default widths are 120 closed and 1050 open, the same endpoints the width tweens
		// use.
		if(isClosed)
			thisRectTransform.SetWidth(pageMinimumWidth);
		else
			thisRectTransform.SetWidth(pageMaximumWidth);
    }

	public void FadeInPage()
    {
        LeanTween.value (gameObject, 0.0f, 1.0f, fadingInDuration)
		.setOnUpdate ((float alphaValue) =>
		{
			UpdatePageAlpha (alphaValue);
		})
		.setOnComplete (OnFadingInComplete);
    }

	public void FadeOutPage()
    {
        LeanTween.value (gameObject, 1.0f, 0.0f, fadingOutDuration)
		.setOnUpdate ((float alphaValue) =>
		{
			UpdatePageAlpha (alphaValue);
		})
		.setOnComplete (OnFadingOutComplete);
    }

	private void UpdatePageAlpha(float alphaValue)
    {
        // The colour is rebuilt from white each update, so any tint set on the images is replaced
        // by white.
        Color c = Color.white;
        c.a = alphaValue;
        backgroundRef.color = c;
        rollerRef.color = c;
    }

	public void OpenPage()
    {
		// The tween always starts at the minimum width, so calling this on a page that is partly
		// open makes it snap back to 120 first.
		LeanTween.value (thisGameObject, pageMinimumWidth, pageMaximumWidth, openingPageDuration)
		.setOnUpdate ((float pageWidth) =>
		{
			UpdatePageWidth(pageWidth);
		})
		.setOnComplete (OnOpeningPageComplete);
    }

	public void ClosePage()
    {
		// Restores the roller and mask image, because OnOpeningPageComplete switches them off.
		rollerRef.gameObject.SetActive(true);
        bgMaskObjectRef.GetComponent<Image>().enabled = true;

        Mask m = bgMaskObjectRef.GetComponent<Mask>();
        // A Mask is added only when none exists, so repeated closes don't stack masks; with
        // showMaskGraphic false, children are clipped without drawing the mask image.
        if (m == null)
        {
            m = bgMaskObjectRef.AddComponent<Mask>();
            m.showMaskGraphic = false;
        }

		LeanTween.value (thisGameObject, pageMaximumWidth, pageMinimumWidth, closingPageDuration)
		.setOnUpdate ((float pageWidth) =>
		{
			UpdatePageWidth(pageWidth);
		})
		.setOnComplete (OnClosingPageComplete);
    }

	private void UpdatePageWidth(float widthValue)
    {
		thisRectTransform.SetWidth(widthValue);
    }

    public void SetOnFadingInCompleteCallback(System.Action onFadingInCompleteCallback)
    {
        this.onFadingInCompleteCallback = onFadingInCompleteCallback;
    }

    public void SetOnFadingOutCompleteCallback(System.Action onFadingOutCompleteCallback)
    {
        this.onFadingOutCompleteCallback = onFadingOutCompleteCallback;
    }

	public void SetOnOpeningPageCompleteCallback(System.Action onOpeningPageCompleteCallback)
    {
        this.onOpeningPageCompleteCallback = onOpeningPageCompleteCallback;
    }

	public void SetOnClosingPageCompleteCallback(System.Action onClosingPageCompleteCallback)
    {
        this.onClosingPageCompleteCallback = onClosingPageCompleteCallback;
    }

    private void OnFadingInComplete()
    {
        if(onFadingInCompleteCallback != null)
            onFadingInCompleteCallback();
    }

    private void OnFadingOutComplete()
    {
        if(onFadingOutCompleteCallback != null)
            onFadingOutCompleteCallback();
    }

	private void OnOpeningPageComplete()
	{
		// Undoes the setup from ClosePage once the page is fully open.
		rollerRef.gameObject.SetActive(false);

		Mask m = bgMaskObjectRef.GetComponent<Mask>();
		if(m != null)
			Destroy(m);

		bgMaskObjectRef.GetComponent<Image>().enabled = false;

		if (onOpeningPageCompleteCallback != null)
			onOpeningPageCompleteCallback ();
	}

	private void OnClosingPageComplete()
	{
		if (onClosingPageCompleteCallback != null)
			onClosingPageCompleteCallback ();
	}

}
