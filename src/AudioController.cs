/*
 * Collects every child AudioSource at startup into a map keyed by the child's name, and hands them
 * out by name or by AudioChannel value; the object survives scene loads, so the map stays valid
 * across scenes.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioController : MonoBehaviour
{
    public Dictionary<string,AudioSource> channelList = new Dictionary<string, AudioSource>();

	void Awake ()
    {
        DontDestroyOnLoad(gameObject);
        for (int i = 0; i < transform.childCount; i++ )
        {
            if(transform.GetChild(i).GetComponent<AudioSource>())
            {
                // Child names must be unique, because Dictionary.Add throws on a duplicate key.
                channelList.Add(transform.GetChild(i).name, transform.GetChild(i).GetComponent<AudioSource>());
            }
        }
	}
	
    public AudioSource GetAudioSource(AudioChannel _channel)
    {
        // The enum value's name must match a child's name exactly.
        return GetAudioSource(_channel.ToString());
    }

    public AudioSource GetAudioSource(string _channel)
    {
        if (!channelList.ContainsKey(_channel))
        {
            Debug.LogError(_channel + " not found.");
        }
        else
        {
            return channelList[_channel];
        }
        return null;
    }
}
