/*
 * Lets UI items be dragged: a panel receiving event-system drag events forwards each begin, drag
 * and end phase by message to the currently selected object, where DragHandler moves it under a
 * given layer, makes it follow the mouse, and on end or app pause puts it back. DraggableItem adds
 * a DragHandler at setup and wires its start and end actions, so a floating icon is spawned from a
 * resource path, follows the pointer on the canvas each frame and is destroyed when the drag ends.
 * The static itemBeingDragged field is shared by every handler. SetUp must run before
 * EnableDragging, DisableDragging or any drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Galretix.Framework.Util;

public class DragHandler : MonoBehaviour
{
	/// <summary>
	/// Set when a drag begins and cleared in CancelDragging.
	/// </summary>
	public static GameObject itemBeingDragged;
	
	private uint id = 0;
	/// <summary>
	/// Layer the item is moved under while dragged, so it can be drawn above its original siblings.
	/// </summary>
	private Transform lastLayer;
	
	private Vector3 startPosition;
	private Transform startParent;
	private Transform startRoam;
	
	private bool isDragging;
	
	public System.Action<uint> startDragAction;
	public System.Action draggingAction;
	public System.Action endDragAction;
	
	private bool isEnabled = true;

	
	public uint ItemId
	{
		get
		{
			return id;
		}
		set
	    {
	        id = value;
	    }
	}
	
	public Transform LastLayer
	{
		get
		{
			return lastLayer;
		}
		set
		{
			lastLayer = value;
		}
	}
	
	
	/// <summary>
	/// This class does not implement the event-system drag interfaces, so DragHandlerOnParent
	/// reaches this method by name through SendMessage. The select sound plays even when dragging
	/// is disabled.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		AudioManagementSystem.Instance.Play_UI_Select();
		
		if (!isEnabled)
			return;
			
		isDragging = true;
		
		itemBeingDragged = this.gameObject;
		
		startPosition = transform.position;
		startParent = transform.parent;
		// This snapshot lets CancelDragging tell whether something else reparented the item during
		// the drag.
		startRoam = lastLayer;
		
		itemBeingDragged.transform.SetParent(startRoam);
		
		if (startDragAction != null)
			startDragAction(id);
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if (!isEnabled)
			return;
		
		
		// Input.mousePosition is in screen pixels, so the item follows the pointer only where
		// world and screen coordinates match.
		if (isDragging)
		{
			//dragging positioning
			transform.position = Input.mousePosition;
			
			if (draggingAction != null)
				draggingAction();
		}
	}	
	
	public void OnEndDrag(PointerEventData eventData)
	{
		AudioManagementSystem.Instance.Play_UI_Release();
		

		if (!isEnabled)
			return;
			
		// Only reached when enabled, while OnApplicationPause calls CancelDragging regardless of
		// isEnabled.
		CancelDragging();
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		// Unity calls this on both pause and resume, so either one ends an active drag.
		CancelDragging();
	}
	
	void CancelDragging()
	{
		// This guard makes repeated calls harmless, so endDragAction fires once per drag.
		if (isDragging)
		{
			isDragging = false;			
			
			//drop inside slot
			if (transform.parent == startRoam)
			{
				//back to left item on slot hold
				itemBeingDragged.transform.SetParent(startParent);
				// Position is restored only together with the parent; an item reparented elsewhere
				// during the drag keeps its new parent and position.
				transform.position = startPosition;
			}
			
			
			itemBeingDragged = null;
			
			if (endDragAction != null)
				endDragAction();
		}
	}
	
	public void SetIsEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
	}
	
	public bool GetIsEnabled()
	{
		return isEnabled;
	}
	
	public bool GetIsDragging()
	{
		return isDragging;
	}
	
}


// Add this script to a Trigger Event on the panel you want to drag the element from to allow the dragging.
public class DragHandlerOnParent : MonoBehaviour  , IBeginDragHandler, IDragHandler, IEndDragHandler
{
	
	private GameObject selectedObject;
	private bool isDragging;

    public void OnBeginDrag(PointerEventData data)
	{
		AudioManagementSystem.Instance.Play_UI_Select();

        // The event system's current selection may differ from the object under the pointer; with
        // no selection, the whole drag is ignored.
        selectedObject = data.selectedObject;
		
		if (selectedObject != null)
		{
			isDragging = true;
			// SendMessage calls the matching method on every component of the target and logs an
			// error if none has it.
			selectedObject.SendMessage("OnBeginDrag", data);
		}			
	}

	public void OnDrag(PointerEventData data)
	{
		if (isDragging)
			selectedObject.SendMessage("OnDrag", data);
		
	}

	public void OnEndDrag(PointerEventData data)
	{
		AudioManagementSystem.Instance.Play_UI_Release();
		
		if (isDragging)
		{
			isDragging = false;
			selectedObject.SendMessage("OnEndDrag", data);
		}		
	}
}


public class DraggableItem : MonoBehaviour
{
	private DragHandler dragHandlerComponent;
	
    private bool isDragging;
    private GameObject floatingIcon;
	
	private Transform parentTransform;
	private string iconObjectPath;
	private string iconImagePath;
	
	private bool needToDestroy;
	
	private bool isActive;
	
	private object paramObj;
	
	public System.Action startDraggingCallback;
	public System.Action<uint, object> stopDraggingCallback;
	
	/// <summary>
	/// Adds a new DragHandler component on each call. iconObjectPath names a prefab under
	/// Resources, and iconImagePath is passed to DataManager.GetSkillIcon.
	/// </summary>
	public void SetUp(uint itemId, Transform parentTransform, string iconObjectPath, string iconImagePath, bool needToDestroy, object paramObj = null)
	{			
		this.parentTransform = parentTransform;
		this.iconObjectPath = iconObjectPath;
		this.iconImagePath = iconImagePath;
		this.needToDestroy = needToDestroy;
		this.paramObj = paramObj;
		isDragging = false;

		dragHandlerComponent = this.gameObject.AddComponent<DragHandler>();
		dragHandlerComponent.ItemId = itemId;
		dragHandlerComponent.LastLayer = parentTransform;
		dragHandlerComponent.startDragAction += StartDraggingIcon;
		// The start action is chained with += and the end action replaced with =, so a SkillPage
		// hook added below runs after StartDraggingIcon on each drag start.
		dragHandlerComponent.endDragAction = StopDraggingIcon;


		//nesting call
		SkillPage skillpage = parentTransform.GetComponent<SkillPage>();
		// A SkillPage on the parent transform is also told the item id when a drag starts.
		if (skillpage != null)
		{
			dragHandlerComponent.startDragAction += skillpage.ShowDraggingSkill;
		}
		

		isActive = true;
	}
	
	public void EnableDragging()
	{
		dragHandlerComponent.SetIsEnabled(true);
	}
	
	public void DisableDragging()
	{
		dragHandlerComponent.SetIsEnabled(false);
	}
	
	void Update()
	{
		if (isDragging)
        {            
			if (floatingIcon != null)
			{
				// The screen mouse position is converted into the enclosing canvas's space each
				// frame.
				Vector3 fixedPos = MyCollection.ConvertPosToCanvasPos(this.GetComponentInParent<Canvas>(), Input.mousePosition);		

				floatingIcon.transform.position = fixedPos;
			}	
		}
	}

	public void SetIsActive(bool isActive)
	{
		this.isActive = isActive;
	}
	
	public bool GetIsActive()
	{
		return isActive;
	}

    public void StartDraggingIcon(uint itemId)
    {
        if (!isActive)
        {
            return;
        }

        // A second start while already dragging is ignored, so at most one floating icon exists at
        // a time.
        if (isDragging)
        {
            return;
        }

        floatingIcon = Instantiate(Resources.Load(iconObjectPath)) as GameObject;
		floatingIcon.transform.SetParent(parentTransform, false);
		// The icon starts at the dragged item's local position and is moved by Update from the
		// next frame on.
		floatingIcon.transform.localPosition = dragHandlerComponent.transform.localPosition;

		
		GameObject icon = Singleton<DataManager>.Instance.GetSkillIcon(iconImagePath);
		icon.transform.SetParent(floatingIcon.transform, false);


		
        isDragging = true;

        if (startDraggingCallback != null)
        {
            startDraggingCallback();
        }
    }
    
    private void StopDraggingIcon()
    {
		Destroy(floatingIcon);
        floatingIcon = null;

        isDragging = false;

        if (stopDraggingCallback != null)
        {
            // The callback gets the item id and the caller's paramObj before the optional
            // self-destroy.
            stopDraggingCallback(dragHandlerComponent.ItemId, paramObj);
        }

        if (needToDestroy)
        {
            Destroy(gameObject);
        }
    }
	
	public object GetParamObj()
	{
		return paramObj;
	}
	
	public void SetParamObj(object obj)
	{
		paramObj = obj;
	}
}
