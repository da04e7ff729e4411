using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Receiver for the drag messages DragHandlerOnParent sends to an icon that must not be dragged;
/// it ignores them.
/// </summary>
public class DragWithNoFunction : MonoBehaviour
{
    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
