/*
 * Forwards an animation's completion to a chosen object by sending it the named message.
 */
using UnityEngine;

public class AnimationEvent : MonoBehaviour
{
	public GameObject onCompleteCallbackTargetObject;
	public string onCompleteCallbackFunctionName;

	public void OnComplete(){
		onCompleteCallbackTargetObject.SendMessage(onCompleteCallbackFunctionName);
	}
}
