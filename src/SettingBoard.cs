using UnityEngine;

/// <summary>
/// In-battle settings board; its close button hands the closing back to the owner through
/// closingPageCallback.
/// </summary>
public class SettingBoard : MonoBehaviour
{
    public System.Action closingPageCallback;

    public void ClickToClose()
    {
        if (closingPageCallback != null)
        {
            closingPageCallback();
        }
    }
}
