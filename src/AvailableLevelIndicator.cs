/*
 * Keeps exactly one of two highlight objects active: the small one when the flag is true,
 * otherwise the big one.
 */
using UnityEngine;

public class AvailableLevelIndicator : MonoBehaviour {

    public GameObject smallHighlightRef;
    public GameObject bigHighlightRef;

	public void ShowIndicator(bool isSmallHighlight)
    {
        if (isSmallHighlight)
        {
            smallHighlightRef.SetActive(true);
            bigHighlightRef.SetActive(false);
        }
        else
        {
            smallHighlightRef.SetActive(false);
            bigHighlightRef.SetActive(true);
        }
    }
}
