/*
 * Applies one start rotation value to every particle system in particleSystemReferences.
 */
using UnityEngine;

public class SetParticleStartRotation : MonoBehaviour
{
    public ParticleSystem[] particleSystemReferences;

	public void SetStartRotation( float startRotation )
	{
        foreach ( ParticleSystem ps in particleSystemReferences )
		{
            ps.startRotation = startRotation;
		}
		
	}
}
