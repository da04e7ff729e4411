/*
 * Damps the inherited float speed every frame after Update.
 */
using UnityEngine;

public class FloatingObjectWithFriction : FloatingObject
{
    public float frictionRate = 0.5f;

    public void StartFloating(float startingSpeed)
    {
        speed = startingSpeed;
    }

    void LateUpdate()
    {
        // With frictionRate 0.5, speed 8 drops to 4, then 2, and so on.
        speed *= frictionRate;
        if (Mathf.Approximately(speed, 0.0f))
        {
            speed = 0.0f;
        }
    }
}
