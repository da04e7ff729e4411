/*
 * Enumerates sound categories and playback channels, including a master one, and pairs a name with
 * an audio clip in a serializable struct.
 */
using UnityEngine;

public enum AudioType
{
	BGMAudio,
	DUNGEONAudio,
	
	UIAudio,
	
	HEROAudio,
	MONSTERAudio,	
	
	SKILLSAudio
}

public enum AudioChannel
{
	MASTER,
	
	BGM,
	DUNGEON,
	
	UI_1,
	UI_2,
	
	HERO,
	MONSTER,	
	
	SKILLS
}

[System.Serializable]
public struct AudioData
{
	public string name;
	public AudioClip audioClip;
}
