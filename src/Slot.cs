using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Drop target that reports which item was dropped on which slot through equipAction.
/// </summary>
public class Slot : MonoBehaviour, IDropHandler {

	public int slotID;
	public Text slotText;
	public GameObject lockRef;
	private bool isOccupied;
	public Action<int, uint> equipAction;

	public GameObject item {
		get {
			// The first child counts as the item only when more than two children exist, so the
			// slot's own fixed children are not taken for an item.
			if(transform.childCount > 2)
				return transform.GetChild(0).gameObject;
			return null;
		}
	}

	private void Awake() {
		isOccupied = false;
	}

	public void SetIsOccupied (bool isOccupied) {
		this.isOccupied = isOccupied;
	}

	public bool GetIsOccupied () {
		return isOccupied;
	}

    public void OnDrop(PointerEventData eventData) {
		GameObject objSelected = eventData.selectedObject;
		if (objSelected == null) {
			return;
		}
		DraggableItem draggableItem = objSelected.GetComponent<DraggableItem> ();
		// Drops are ignored while the dragged item is inactive or no longer dragging.
		if (draggableItem != null && !draggableItem.GetIsActive ()) {
			return;
		}
		DragHandler dragHandler = objSelected.GetComponent<DragHandler> ();
		if (dragHandler != null && !dragHandler.GetIsDragging ()) {
			return;
		}

		DragHandler selectedObj = eventData.selectedObject.GetComponent<DragHandler>();
		// Objects without a DragHandler never trigger the equip callback.
		if (selectedObj != null && equipAction != null)
			equipAction (slotID, selectedObj.ItemId);
    }
}
