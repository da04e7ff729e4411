/*
 * Jitters this object's position randomly in X and Y around a rest point, fades the jitter out
 * over the last quarter of the duration, and then returns the object to rest. Shake stores the
 * duration and magnitudes for the coroutine to read. StopShaking ends the coroutine by name and
 * snaps the object back.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour
{
	public float			shakeDuration = .25f;
	public float			magnitudeX = .1f;
	public float			magnitudeY = .1f;

	float					currentShakeDuration;
	float					currentMagnitudeX;
	float					currentMagnitudeY;
	Vector3					originalCamPos;
	bool					isShaking;


	public void Shake()
	{
		Shake( shakeDuration, magnitudeX, magnitudeY );
	}

	public void Shake( float duration, float magnitudeX, float magnitudeY )
	{
		currentShakeDuration = duration;
		currentMagnitudeX = magnitudeX;
		currentMagnitudeY = magnitudeY;

		if (isShaking)
			StopShaking();

		// Started by name so that StopCoroutine in StopShaking can find it by the same name.
		StartCoroutine("RunShaking");
	}

	/// <summary>
	/// The start position is captured at each run; a shake that is still running is stopped and
	/// its rest point restored before a new one starts.
	/// </summary>
	IEnumerator RunShaking() {
		float elapsed = 0.0f;
		originalCamPos = transform.position;
		isShaking = true;

		// Each frame advances elapsed by the frame time, so the shake lasts about
		// currentShakeDuration seconds whatever the frame rate.
		while (elapsed < currentShakeDuration) {

			elapsed += Time.deltaTime;          
			float percentComplete = elapsed / currentShakeDuration;         
			// damper stays 1 until 75% complete, then falls linearly to 0; for example, at 0.875
			// it is 1 - clamp(0.5) = 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			// Each axis gets a random factor in [-1, 1], scaled by its magnitude and the damper.
			float x = Random.value * 2.0f - 1.0f;
			float y = Random.value * 2.0f - 1.0f;
			x *= currentMagnitudeX * damper;
			y *= currentMagnitudeY * damper;

			transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

			yield return null;
		}

		// Restores the exact rest point after the loop so no leftover offset remains.
		transform.position = originalCamPos;
		isShaking = false;
	}

	public void StopShaking(){

		StopCoroutine("RunShaking");
		isShaking = false;
		transform.position = originalCamPos;

	}

}
