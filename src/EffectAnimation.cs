/*
 * Lets a caller destroy the GameObject carrying this component.
 */
using UnityEngine;

public class EffectAnimation : MonoBehaviour
{
    public void DestroyThisObject()
    {
        Destroy(this.gameObject);
    }
}
