// Shared steps: what the UI's event system calls for a tap, a drag and drop, a button press and a message box answer.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Ui
{
    static PointerEventData Pointer(GameObject selected) => new PointerEventData(EventSystem.current) { selectedObject = selected };

    // A new game with Scarlet, then a restart: the town with no page open.
    public static MenuController Town2()
    {
        Town.NewGame(2);
        return Town.Continue();
    }

    // A town page opened by go, once it has come down.
    public static T Open<T>(MenuController menu, Action<MenuController> go) where T : UnityEngine.Object
    {
        go(menu);
        Boot.StepUntil(() => !menu.GetIsLoading());
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    // A press on an item: its SelectableItem's pointer-down.
    public static void Tap(GameObject item)
    {
        item.GetComponent<SelectableItem>().OnPointerDown(Pointer(item));
        Player.Step();
    }

    // The icon dragged and dropped on target (null: outside any slot): the drag messages DragHandlerOnParent sends it, the drop between them.
    public static void Drag(GameObject icon, Slot target)
    {
        PointerEventData data = Pointer(icon);
        icon.SendMessage("OnBeginDrag", data);
        if (target != null) target.OnDrop(data);
        icon.SendMessage("OnEndDrag", data);
        Player.Step();
    }

    // A press on a button (click, its handler when given): nothing happens while it is not interactable.
    public static void Press(Selectable button, Action click = null)
    {
        if (button.interactable) (click ?? ((Button)button).onClick.Invoke)();
        Player.Step();
    }

    // The message box on screen answered Yes (or Ok), or No; its text, or null when none is open.
    public static string Answer(bool yes = true)
    {
        MessageEvent box = UnityEngine.Object.FindObjectOfType<MessageEvent>();
        if (box == null) return null;
        string text = box.MessageField.text;
        Press(yes ? box.YesButton ?? box.OkButton : box.NoButton);
        return text;
    }
}
