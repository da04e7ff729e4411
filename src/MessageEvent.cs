/*
 * Sits on each message box prefab and holds its texts and buttons. Awake gathers the assigned
 * buttons into one ordered list, and MessageBox compares that list with its callbacks before
 * calling SetButton. Callbacks are then bound by index, and the Ok, No and Cancel buttons can also
 * close the box through MessageBox.Close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public class MessageEvent : MonoBehaviour
{
    public RectTransform Message;

    [Header("------ [Text Field] ------")]
    [Tooltip("Title Text")]
    public Text TitleField;
    [Tooltip("Message Text")]
    public Text MessageField;

    [Header("------ [Default Button] ------")]
    [Tooltip("Preset Button")]
    public Button OkButton;
    [Tooltip("Preset Button")]
    public Button YesButton;
    [Tooltip("Preset Button")]
    public Button NoButton;
    [Tooltip("Preset Button")]
    public Button CancelButton;

    [Header("------ [Extra: Custom Button] ------")]
    [Tooltip("Use this Custom Button to add extra button or unrelated to preset button, Note: Do not assign the same button that assigned above")]
    public List<Button> CustomButtonList;
    
    private List<Button> ButtonList;

    [Header("------ [Extra Feature] ------")]
    [Tooltip("After press Cancel or No Button, it will auto destory the message box")]
    public bool isAutoClose = true;

    public string Id { get; set; }

    public void Awake(){
        // Callbacks are matched in this order: Ok, Yes, No, Cancel, then the non-null custom
        // buttons. Unassigned preset buttons are skipped, so a Yes/No prefab puts Yes at index 0
        // and No at index 1.
        ButtonList = new List<Button>();
        if(OkButton != null){
            ButtonList.Add(OkButton);
        }
        if(YesButton != null){
            ButtonList.Add(YesButton);
        }
        if(NoButton != null){
            ButtonList.Add(NoButton);
        }
        if(CancelButton != null){
            ButtonList.Add(CancelButton);
        }
        foreach(Button button in CustomButtonList){
            if(button != null){
                ButtonList.Add(button);
            }
        }

        
    }

    public List<Button> getButtonList{
        get{
            return ButtonList;
        }
    }

    /// <summary>
    /// Expects at least as many callbacks as buttons, which CreateMessageEvent ensures by requiring
    /// equal counts; a null callback leaves its button without a listener.
    /// </summary>
    public void SetButton(List<Action<MessageEvent>> CallBack){
        for(int i=0;i<ButtonList.Count;i++){
            if(CallBack[i] != null){
                // Copying to a local gives each lambda its own callback, whereas capturing i would
                // read its final value after the loop.
                var callback = CallBack[i]; // just copy the reference
                ButtonList[i].onClick.AddListener(() =>{
                    callback(this);
                });
            }
        }
        if(isAutoClose){
            // Added after the callbacks, so a button's own callback runs before the box is
            // destroyed; Yes and custom buttons never auto-close.
            AssignAutoClose();
        }
       
    }

    private void AssignAutoClose(){
        if(OkButton != null){
            OkButton.onClick.AddListener(AutoClose);
        }
        if(NoButton != null){
            NoButton.onClick.AddListener(AutoClose);
        }
        if(CancelButton != null){
            CancelButton.onClick.AddListener(AutoClose);
        }
    }

    private void AutoClose(){
        MessageBox.Close(this);
    }




}
