/*
 * At startup, converts a physical drag distance in centimetres into the EventSystem's pixel drag
 * threshold.
 */
using UnityEngine;

public class PhysicalDragThreshold : MonoBehaviour {

    public const float inchToCm = 2.54f; 

    [SerializeField]
    private UnityEngine.EventSystems.EventSystem eventSystem;
    [SerializeField]
    private float dragThresholdCM = 0.5f;

    void Start()
    {
        if (eventSystem == null)  
            eventSystem = this.GetComponent<UnityEngine.EventSystems.EventSystem>();  

        SetDragThreshold();
    }

    private void SetDragThreshold()
    {
        if (eventSystem != null)
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm); 
    }

}
