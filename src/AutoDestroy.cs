/*
 * Destroys its own GameObject after a delay, set either in the inspector for start-up or requested
 * later through WillDestroy.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {

	public float delayedTime = -1f;

	// Use this for initialization
	void Start () {
		// Zero or the default -1 means no timer is started.
		if( delayedTime > 0 )
			Invoke( "DestroyThis", delayedTime );
	}

	public void WillDestroy(float delay)
	{
		Invoke( "DestroyThis", delay );
	}

	void DestroyThis()
	{
		Destroy(gameObject);
	}
}
