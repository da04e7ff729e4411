/*
 * Loads the scene named in the inspector about 0.1 seconds after this object starts.
 */
using UnityEngine;

public class ChangeScene : MonoBehaviour
{
	public string sceneName;

	void Start ()
	{
		Invoke( "GoToScene", 0.1f );
	}

	void GoToScene()
	{
		Application.LoadLevel( sceneName );
	}

}
