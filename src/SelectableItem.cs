/*
 * Forwards pointer down, up and click events on this UI object to assignable callbacks, skipping
 * any that is unassigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectableItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public System.Action pointerDownCallback;
    public System.Action pointerUpCallback;
    public System.Action pointerClickCallback;
	
    /// <summary>
    /// Unity sends OnPointerUp only to objects that also handle pointer down, so this handler is
    /// needed even without a down callback.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (pointerDownCallback != null)
        {
            pointerDownCallback();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointerUpCallback != null)
        {
            pointerUpCallback();
        }
    }
	
	public void OnPointerClick(PointerEventData eventData)
	{
		if (pointerClickCallback != null)
		{
            pointerClickCallback();
		}
	}
}
