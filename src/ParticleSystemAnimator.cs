/*
 * Steps the attached ParticleSystem and its children by real elapsed time each frame, so it
 * animates regardless of Time.timeScale.
 */
using UnityEngine;

public class ParticleSystemAnimator : MonoBehaviour {

	double lastTime;
	ParticleSystem particle;

	void Awake()
	{
		particle = GetComponent<ParticleSystem> ();
	}

	void Start () {
		lastTime = Time.realtimeSinceStartup;
	}
	
	void Update() {
		float deltaTime = Time.realtimeSinceStartup - (float) lastTime;
		particle.Simulate(deltaTime, true, false);
		lastTime = Time.realtimeSinceStartup;
	}

}
