/*
 * Gives a color a pulsing alpha while running, and shows or hides its own object through Run and
 * Stop.
 */
using UnityEngine;

public class Blinking : MonoBehaviour {

	bool isRun;
	public float speed = 1f;
	public float amplitude = .5f;
	public float alphaCenter = .7f;

	void Awake(){
		isRun = false;
	}

	public Color BlinkingSystem(Color color)
	{
		if (isRun) {
			// Alpha swings over alphaCenter ± amplitude; with the defaults it runs from 0.2 to
			// 1.2.
			return new Color (color.r, color.g, color.b, (amplitude * Mathf.Cos (speed * Time.time)) + alphaCenter);
		} else {
			return color;
		}
	}

	public void Run()
	{
		isRun = true;
		gameObject.SetActive (true);
	}

	public void Stop()
	{
		isRun = false;
		gameObject.SetActive (false);
	}


}
