/*
 * Calls an optional callback when a drag begins on the ScrollRect, which RequireComponent
 * guarantees is present.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class MyDragHandler : MonoBehaviour, IBeginDragHandler
{
    // Do anything when be dragged
    public System.Action onBeingDragCallback;

    public void OnBeginDrag(PointerEventData data)
    {
        if (onBeingDragCallback != null)
        {
            onBeingDragCallback();
        }
    }
}
