/*
 * Creates modal message boxes from prefabs and keeps the open ones in a static list. Each Show
 * overload resolves a prefab (a cached default under DefualtPath, a Resources path or a given
 * GameObject), packs its callbacks into an ordered list and calls CreateMessageEvent. That method
 * instantiates the box under the canvas and checks that the prefab's button count equals the
 * callback count. Only when they match does it bind the callbacks, set the texts, close any open
 * box with the same id and register the new box. The Close methods remove entries from the list
 * and destroy their GameObjects.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageBox : MonoBehaviour
{
    private enum MessageBoxType{
        OK = 0,
        YES_NO = 1,
        YES_NO_CANCEL = 2,
        CUSTOM
    }

    private static string DefualtPath = "Prefabs/UI/MessageBox/";
    public static GameObject YesNoPrefab;
    public static GameObject YesNoCancelPrefab;
    public static GameObject OkPrefab; 
    /// <summary>
    /// Registered boxes in creation order, newest last; CreateMessageBox creates the list lazily,
    /// so it is null until the first box is made.
    /// </summary>
    private static List<MessageEvent> MessageEventList;

    //---------------------------Start Old Version ------------------------------//
    public static MessageEvent ShowMessageYesNo(Canvas canvas ,string title ,string message,System.Action<MessageEvent> YesCallBack,System.Action<MessageEvent> NoCallBack ){   
        // The default Yes/No prefab is loaded from Resources once and cached in the static field
        // for later calls.
        if(YesNoPrefab == null){
            YesNoPrefab = (GameObject)Resources.Load(DefualtPath + "MessageBoxYesNo", typeof(GameObject));
        }
        if(YesNoPrefab == null){
            Debug.LogError("[MessageBox] Unable to load defualt path Meessage Box");
        }
        List<System.Action<MessageEvent>> callBack = new List<System.Action<MessageEvent>>();
        // Callbacks are matched to buttons by index, and MessageEvent orders its buttons Ok, Yes,
        // No, Cancel, then custom buttons. So Yes comes first and No second, and the prefab must
        // have exactly those two buttons assigned.
        callBack.Add(YesCallBack);
        callBack.Add(NoCallBack);
        MessageEvent messageEvent = CreateMessageEvent(canvas,YesNoPrefab,"DEFAULT",title,message,Vector2.zero,callBack);
        return messageEvent;
    }

    public static MessageEvent ShowMessageYesNo(Canvas canvas,string prefabPath, string title ,string message,System.Action<MessageEvent> YesCallBack,System.Action<MessageEvent> NoCallBack ){   
        // Loaded on every call and not cached, unlike the default-path overloads.
        GameObject prefab = (GameObject)Resources.Load(prefabPath, typeof(GameObject));
        if(prefab == null){
            Debug.LogError("[MessageBox] Unable to load assigned path Meessage Box");
        }
        List<System.Action<MessageEvent>> callBack = new List<System.Action<MessageEvent>>();
        callBack.Add(YesCallBack);
        callBack.Add(NoCallBack);
        MessageEvent messageEvent = CreateMessageEvent(canvas,prefab,"DEFAULT",title,message,Vector2.zero,callBack);
        return messageEvent;

    }

    /// <summary>
    /// A later box with the same id replaces this one, and pos sets the position of the Message
    /// rect inside the box.
    /// </summary>
    public static MessageEvent ShowMessageYesNo(Canvas canvas,GameObject prefab,string id,string title ,string message, Vector2 pos,System.Action<MessageEvent> YesCallBack,System.Action<MessageEvent> NoCallBack){
        List<System.Action<MessageEvent>> callBack = new List<System.Action<MessageEvent>>();
        callBack.Add(YesCallBack);
        callBack.Add(NoCallBack);
        MessageEvent messageEvent = CreateMessageEvent(canvas,prefab,id,title,message,pos,callBack);
        return messageEvent;
    }

    public static MessageEvent ShowMessageYesNoCancel(Canvas canvas,string title ,string message,System.Action<MessageEvent> YesCallBack,System.Action<MessageEvent> NoCallBack ,System.Action<MessageEvent> CancelCallBack ){  
        if(YesNoCancelPrefab == null){
            YesNoCancelPrefab = (GameObject)Resources.Load(DefualtPath + "MessageBoxYesNoCancel", typeof(GameObject));
        }
        List<System.Action<MessageEvent>> callBack = new List<System.Action<MessageEvent>>();
        callBack.Add(YesCallBack);
        callBack.Add(NoCallBack);
        // A third callback is added for Cancel, so the prefab must expose exactly the Yes, No and
        // Cancel buttons.
        callBack.Add(CancelCallBack);
        MessageEvent messageEvent = CreateMessageEvent(canvas,YesNoCancelPrefab,"DEFAULT",title,message,Vector2.zero,callBack);
        return messageEvent;
    }

    public static MessageEvent ShowMessageYesNoCancel(Canvas canvas,string prefabPath,string title ,string message,System.Action<MessageEvent> YesCallBack,System.Action<MessageEvent> NoCallBack ,System.Action<MessageEvent> CancelCallBack ){    
        GameObject prefab = (GameObject)Resources.Load(prefabPath, typeof(GameObject));
        List<System.Action<MessageEvent>> callBack = new List<System.Action<MessageEvent>>();
        callBack.Add(YesCallBack);
        callBack.Add(NoCallBack);
        callBack.Add(CancelCallBack);
        MessageEvent messageEvent = CreateMessageEvent(canvas,prefab,"DEFAULT",title,message,Vector2.zero,callBack);
        return messageEvent;
    }

    public static MessageEvent ShowMessageYesNoCancel(Canvas canvas,GameObject prefab,string id ,string title ,string message,Vector2 pos,System.Action<MessageEvent> YesCallBack,System.Action<MessageEvent> NoCallBack ,System.Action<MessageEvent> CancelCallBack ){    
        List<System.Action<MessageEvent>> callBack = new List<System.Action<MessageEvent>>();
        callBack.Add(YesCallBack);
        callBack.Add(NoCallBack);
        callBack.Add(CancelCallBack);
        MessageEvent messageEvent = CreateMessageEvent(canvas,prefab,id,title,message,pos,callBack);
        return messageEvent;
    }

    public static MessageEvent ShowMessageOk(Canvas canvas,string title ,string message,System.Action<MessageEvent> OkCallBack ){   
        if(OkPrefab == null){
            OkPrefab = (GameObject)Resources.Load(DefualtPath + "MessageBoxOk", typeof(GameObject));
        }
        List<System.Action<MessageEvent>> callBack = new List<System.Action<MessageEvent>>();
        callBack.Add(OkCallBack);
        MessageEvent messageEvent = CreateMessageEvent(canvas,OkPrefab,"DEFAULT",title,message,Vector2.zero,callBack);
        return messageEvent;
    }

    public static MessageEvent ShowMessageOk(Canvas canvas,string prefabPath, string title ,string message,System.Action<MessageEvent> OkCallBack ){   
        GameObject prefab = (GameObject)Resources.Load(prefabPath, typeof(GameObject));
        List<System.Action<MessageEvent>> callBack = new List<System.Action<MessageEvent>>();
        callBack.Add(OkCallBack);
        MessageEvent messageEvent = CreateMessageEvent(canvas,prefab,"DEFAULT",title,message,Vector2.zero,callBack);
        return messageEvent;
    }

    public static MessageEvent ShowMessageOk(Canvas canvas,GameObject prefab,string id,string title ,string message, Vector2 pos,System.Action<MessageEvent> OkCallBack){
        List<System.Action<MessageEvent>> callBack = new List<System.Action<MessageEvent>>();
        callBack.Add(OkCallBack);
        MessageEvent messageEvent = CreateMessageEvent(canvas,prefab,id,title,message,pos,callBack);
        return messageEvent;
    }

    //---------------------------End Old Version ------------------------------//


    //---------------------------Start Add more flexible button ------------------------------//
    public static MessageEvent ShowMessageBox(Canvas canvas,string title ,string message ,System.Collections.Generic.List<System.Action<MessageEvent>> callBackList){    
        // Uses OkPrefab, loading it from the default path if it has not been loaded yet.
        if(OkPrefab == null){
            OkPrefab = (GameObject)Resources.Load(DefualtPath + "MessageBoxOk", typeof(GameObject));
        }
        // The callback list is used as given, so its length and order must match the Ok prefab's
        // buttons, normally one callback for Ok.
        MessageEvent messageEvent = CreateMessageEvent(canvas,OkPrefab,"DEFAULT",title,message,Vector2.zero,callBackList);
        return messageEvent;
    }

    public static MessageEvent ShowMessageBox(Canvas canvas,string prefabPath, string title ,string message ,System.Collections.Generic.List<System.Action<MessageEvent>> callBackList) {   
        GameObject prefab = (GameObject)Resources.Load(prefabPath, typeof(GameObject));
        MessageEvent messageEvent = CreateMessageEvent(canvas,prefab,"DEFAULT",title,message,Vector2.zero,callBackList);
        return messageEvent;
    }

    /// <summary>
    /// Fully explicit form: the caller supplies the prefab, id, position and one callback per
    /// button, in button order.
    /// </summary>
    public static MessageEvent ShowMessageBox(Canvas canvas,GameObject prefab,string id ,string title ,string message, Vector2 pos ,System.Collections.Generic.List<System.Action<MessageEvent>> callBackList ){
        MessageEvent messageEvent = CreateMessageEvent(canvas,prefab,id,title,message,pos,callBackList);
        return messageEvent;
    }
    //---------------------------End Add more flexible button -------------------------------//

    public static GameObject CreateMessageBox(Canvas canvas, GameObject messageBoxPrefab)
    {
        // The list is created here with the first box, so Close(id) inside CreateMessageEvent has
        // a list to search.
        if(MessageEventList == null){
            MessageEventList = new List<MessageEvent>();
        }
        // For an active prefab, Instantiate runs MessageEvent.Awake at once, so the button list is
        // ready when CreateMessageEvent reads it.
        GameObject messageBox = (GameObject)Instantiate(messageBoxPrefab, Vector3.zero, Quaternion.identity);
        messageBox.transform.SetParent(canvas.transform);
        // After parenting, the box is centred on the canvas and its sizeDelta is set to the
        // screen's pixel width and height.
        messageBox.transform.localPosition = Vector3.zero;
        RectTransform rTransform = messageBox.GetComponent<RectTransform>();
        rTransform.sizeDelta = new Vector2(Screen.width,Screen.height);

        return messageBox;
    }

    public static MessageEvent CreateMessageEvent(Canvas canvas,GameObject messageBoxPrefab,string id,string title,string message,Vector2 pos,System.Collections.Generic.List<System.Action<MessageEvent>> CallBackList){ 
        MessageEvent messageEvent =  CreateMessageBox(canvas , messageBoxPrefab).GetComponent<MessageEvent>();
        // Message is optional; when it is set, it is moved to pos, with z set to 0 by the Vector2
        // to Vector3 conversion.
        if(messageEvent.Message != null){
            messageEvent.Message.localPosition = pos;
        }
        // A count mismatch turns the box into an error display: the title reads ERROR in red and
        // the message reports the difference. For example, two buttons and one callback log the
        // name of the second button and show a count of 1. Such a box gets no callbacks and no id,
        // and it is not added to MessageEventList.
        if(messageEvent.getButtonList.Count != CallBackList.Count){
            messageEvent.TitleField.color = Color.red;
            messageEvent.TitleField.text = "ERROR";
            messageEvent.MessageField.color = Color.red;
            if(messageEvent.getButtonList.Count > CallBackList.Count){
                for(int i=CallBackList.Count;i<messageEvent.getButtonList.Count;i++){
                    Debug.LogError("[MessageBox] Unassign Button: " + messageEvent.getButtonList[i].name);
                }
                messageEvent.MessageField.text = "Number of Unassign Button: "+(messageEvent.getButtonList.Count - CallBackList.Count);
            }else{
                // Here there are more callbacks than buttons, and the method of each surplus
                // delegate is logged.
                for(int i=messageEvent.getButtonList.Count;i<CallBackList.Count;i++){
                    Debug.LogError("[MessageBox] Unassign Action Delegate: " + CallBackList[i].Method);
                }
                messageEvent.MessageField.text = "Number of Unassign Action Delegate: "+(CallBackList.Count - messageEvent.getButtonList.Count);
            }

        }else{
            messageEvent.SetButton(CallBackList);
            messageEvent.Id = id;
            messageEvent.MessageField.text = message;
            messageEvent.TitleField.text = title;
            // By default SetParent keeps the world transform, which changes the local scale under
            // a scaled canvas; resetting the scale to one shows the prefab at its own size.
            messageEvent.gameObject.transform.localScale = new Vector3(1,1,1);
            // Runs before the Add, so the newest open box with the same id is replaced; repeated
            // calls without an id replace the previous DEFAULT box.
            Close(id);
            MessageEventList.Add(messageEvent);
            return messageEvent;
        }
        return messageEvent;
    }

    /// <summary>
    /// Used by the auto-close buttons; a box that is not in the list, such as a mismatch error box,
    /// is left alone.
    /// </summary>
    public static void Close(MessageEvent messageEvent){
        for(int i=MessageEventList.Count - 1;i>= 0;i--){
            if(MessageEventList[i] == messageEvent){
                MessageEventList.Remove(messageEvent);
                Destroy(messageEvent.gameObject);
                return;
            }
        }
    }

    public static void Close(string id){
        MessageEvent messageEvent = null;
        for(int i=MessageEventList.Count - 1;i>= 0;i--){
            // Walks from the newest entry and stops at the first one that has the id or is a
            // destroyed box (Unity's == null). That entry is removed, and its GameObject is
            // destroyed only if it is still alive.
            if(MessageEventList[i].Id == id || MessageEventList[i] == null){
                messageEvent = MessageEventList[i];
                MessageEventList.Remove(messageEvent);
                break;
            }
        }
        if(messageEvent != null)
        {
            Destroy(messageEvent.gameObject);
        }
    }

    public static void Close(){
        if(MessageEventList != null){
           for(int i=MessageEventList.Count - 1;i>= 0;i--){
                // Closes only the newest box with the id DEFAULT, which the overloads without an
                // id assign.
                if(MessageEventList[i].Id == "DEFAULT"){
                    MessageEvent messE= MessageEventList[i];
                    MessageEventList.Remove(messE);
                    Destroy(messE.gameObject); 
                    return;
                }
           }
        }
    }

    public static void CloseAll(){
        if(MessageEventList != null){
           // Destroys every box that is still alive, then replaces the list instead of removing
           // entries while looping.
           for(int i=0;i<MessageEventList.Count;i++){
               MessageEvent messE= MessageEventList[i];
               if(messE != null && messE.gameObject != null){
                   Destroy(messE.gameObject);
               }
              
           }
           MessageEventList = new List<MessageEvent>();
        }
    }

    public static bool HasMessageBox(){
        if(MessageEventList == null){
            return false;
        }
        // Counts registered entries only, so mismatch error boxes are not included.
        return MessageEventList.Count > 0;
    }
    
}
