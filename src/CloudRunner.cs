using UnityEngine;

/// <summary>
/// Scrolls a cloud left at speed units per second and wraps it back to startPosX once it passes
/// endPosX.
/// </summary>
public class CloudRunner : MonoBehaviour 
{
    // ================================================================================================================

    // Current position X of the cloud
    private float currentPosX;

    // Temporary X
    private float tempX;

    // Reference of the cloud speed
    public float speed = 10f;

    // Reference of a number represents the starting X position of the cloud
    public float startPosX = 1100f;

    // Reference of a number represents the ending X position of the cloud
    public float endPosX = -1100f;

    // ================================================================================================================

    // Initialization for MonoBehaviour
    void Start() 
    {
        currentPosX = transform.localPosition.x;
    }

    // ================================================================================================================

    // Update is called once per frame
    void Update() 
    {
        Vector3 pos = transform.localPosition;

        if ( pos.x < endPosX ) {

            // The offset resets when wrapping so the next frames move the cloud from startPosX
            // instead of from the old offset.
            tempX = 0f;
            currentPosX = startPosX;
            transform.localPosition = new Vector3( startPosX, pos.y, pos.z );
        } 
        else {

            // Movement builds up in tempX from the first position. Changing the transform from
            // elsewhere is overwritten on the next frame.
            tempX += ( speed * Time.deltaTime );
            transform.localPosition = new Vector3( currentPosX - tempX, pos.y, pos.z );
        }
    }

    // ================================================================================================================
} // end class CloudRunner
