/*
 * Starts every active ParticleSystem on the given object or on any of its descendants.
 */
using UnityEngine;

public class ParticleSystemHandler {
	
	public static void PlayAllParticleSystems(GameObject particleSystemContainer)
	{
		ParticleSystem[] particlesPlaying = particleSystemContainer.GetComponentsInChildren<ParticleSystem> ();
		foreach (ParticleSystem particle in particlesPlaying)
		{
			particle.Play();
		}
	}

}
