using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Logs scroll and pointer-down events and, on each left click, raycasts the UI to find whether a
/// button, canvas or input field sits over the background catcher.
/// </summary>
public class ScrollHandler : MonoBehaviour, IPointerDownHandler, IScrollHandler {

	public void OnScroll (PointerEventData eventData) { 
		Debug.Log("pos = " + eventData.position);
	}


	void Update() {
		//call this code when mouse left button was pressed
		if (Input.GetMouseButtonDown(0)) {
			//use PointerEventData to store current mouse position
			PointerEventData pointerData = new PointerEventData (EventSystem.current);
			pointerData.position = Input.mousePosition;
			
			List<RaycastResult> results = new List<RaycastResult> ();
			//raycast all GameObjects at current position and record results
			EventSystem.current.RaycastAll (pointerData, results);
			
			//check wether any button intersect with this position
			bool blockBgEvent = false;
			string gos = "gos: ";
			
			foreach (var result in results) {
				GameObject uiGo = result.gameObject;
				Debug.Log("hit = " + uiGo.name);
				gos += (uiGo + "  ");
				// Each hit overwrites the flag, so only the first matching object ends the loop;
				// hits are checked in the raycast result order.
				blockBgEvent = (uiGo.name != "BackgroundEventCatcher") && 
					( ((bool)uiGo.GetComponent<Button> ()) || 
					 ((bool)uiGo.GetComponent<Canvas> ()) || 
					 ((bool)uiGo.GetComponent<InputField> ())) ;
				if (blockBgEvent) {  //stop iterating the results once you find the first button hit
					break;
				}
			}
		}
	}


	public void OnPointerDown(PointerEventData data) {
        Debug.Log("obj = " + data.selectedObject);
	}
}
