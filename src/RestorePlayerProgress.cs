/*
 * Restores the saved player, then loads the MainMenu scene.
 */
using UnityEngine;

using Galretix.Framework.Util;


public class RestorePlayerProgress : MonoBehaviour {
    void Start ()
    {
        Singleton <PlayerManager>.Instance.RestorePlayer();

        Application.LoadLevel("MainMenu");
    }
}
