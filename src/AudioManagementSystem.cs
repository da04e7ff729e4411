/*
 * A lazily created singleton routes game sound requests to per-channel AudioSources and mixer
 * groups. The first read of Instance builds everything: it creates a persistent host object, finds
 * or instantiates the AudioController object, and loads six AudioDatabase assets from Resources.
 * Every other member reads those static fields, so Instance must be read before any other call.
 * The named Play_ helpers pass a fixed channel, database and clip name to PlayAudio or
 * PlayOneShotAudio. Those methods look up the clip by name in the database list, assign it to the
 * channel's source, and record the clip's name in currentList, which UnpauseAudio and
 * GetCurrentPlayingAudio read back.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System;

public class AudioManagementSystem : MonoBehaviour
{
    /// <summary>
    /// Set only by the Instance getter; all other state below is static and is filled in the same
    /// step.
    /// </summary>
    static AudioManagementSystem instance;
    /// <summary>
    /// Both controllers come from the same GameObject, either the instantiated prefab or an
    /// existing object named "AudioController".
    /// </summary>
    static AudioController audioController;
    static AudioMixerController audioMixerController;

	static AudioDatabase bgmAudioData;
	static AudioDatabase heroAudioData;
	static AudioDatabase dungeonAudioData;
	static AudioDatabase skillsAudioData;
	static AudioDatabase monsterAudioData;
	static AudioDatabase uiAudioData;

	/// <summary>
	/// Holds the name of the clip last assigned to each channel, taken from AudioClip.name rather
	/// than the lookup key passed to the play methods.
	/// </summary>
	static Dictionary<AudioChannel, string> currentList =  new Dictionary<AudioChannel, string>();

	public static AudioManagementSystem Instance
	{
		get
		{
			// Unity's overloaded == also treats a destroyed component as null.
			if (instance == null)
			{
				GameObject instanceObj = new GameObject();
				instanceObj.name = "~AudioManagementSystem";
				instance = instanceObj.AddComponent<AudioManagementSystem>();

				// GameObject.Find returns null when no active object has the name, and
				// UnityEngine.Object's bool conversion turns null into false, so the prefab is
				// loaded only when no such object exists.
				if(GameObject.Find("AudioController") == false)
				{
					GameObject audioControllerObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Audio/AudioController"));
					// The rename lets a later Find by this name locate the instance instead of the
					// default "(Clone)" name.
					audioControllerObj.name = "AudioController";
					audioController = audioControllerObj.GetComponent<AudioController>();
					audioMixerController = audioControllerObj.GetComponent<AudioMixerController>();
				}
				else
				{
					audioController = GameObject.Find("AudioController").GetComponent<AudioController>();
					audioMixerController = GameObject.Find("AudioController").GetComponent<AudioMixerController>();
				}

				//AudioDatabase.
				bgmAudioData = Resources.Load<AudioDatabase>("Data/Audio/BGM");
				heroAudioData = Resources.Load<AudioDatabase>("Data/Audio/Hero");
				dungeonAudioData = Resources.Load<AudioDatabase>("Data/Audio/Dungeon");
				skillsAudioData = Resources.Load<AudioDatabase>("Data/Audio/Skills");
				monsterAudioData = Resources.Load<AudioDatabase>("Data/Audio/Monster");
				uiAudioData = Resources.Load<AudioDatabase>("Data/Audio/UI");

				// Only the host object is marked to survive scene loads; the AudioController
				// object is not passed here.
				DontDestroyOnLoad(instanceObj);

				//Adds Dictionary to Track what audio are playing.
				for(int i=0; i<4;i++)
				{
					currentList.Add((AudioChannel)i, string.Empty);
				}
			}
			
			return instance;
		}
	}

	//----------------------------------------------------------------------------------------------------
	//                                      USINGS: VOLUME CONTROL                                        |
	//----------------------------------------------------------------------------------------------------
	public void SetVolume(AudioChannel _channel, float _volume)
	{
		AudioSource audioSource = audioController.GetAudioSource(_channel);
		audioSource.volume = _volume;
	}

	/// <summary>
	/// _toggle is the mute state itself, so true mutes and false unmutes rather than flipping the
	/// current state.
	/// </summary>
	public void ToggleBGMVolume(bool _toggle)
	{
		AudioChannel channel = AudioChannel.BGM;
		
		AudioSource audioSource = audioController.GetAudioSource(channel);
		audioSource.mute = _toggle;
	}

	/// <summary>
	/// Applies one mute flag to the six effect channels listed here; BGM is left as it is.
	/// </summary>
	public void ToggleSFXVolume(bool _toggle)
	{
		List<AudioChannel> listOfChannel = new List<AudioChannel>();
		listOfChannel.Add(AudioChannel.DUNGEON);
		listOfChannel.Add(AudioChannel.HERO);
		listOfChannel.Add(AudioChannel.MONSTER);
		listOfChannel.Add(AudioChannel.SKILLS);
		listOfChannel.Add(AudioChannel.UI_1);
		listOfChannel.Add(AudioChannel.UI_2);

		for(int i=0;i<listOfChannel.Count;i++)
		{
			AudioSource audioSource = audioController.GetAudioSource(listOfChannel[i]);
			audioSource.mute = _toggle;
		}
	}

	/// <summary>
	/// Returns true when the BGM source is muted.
	/// </summary>
	public bool GetBGMVolumeBool()
	{
		AudioChannel channel = AudioChannel.BGM;
		AudioSource audioSource = audioController.GetAudioSource(channel);
		return audioSource.mute;
	}

	/// <summary>
	/// Reports UI_1 alone as the effects state; this matches the other effect channels when only
	/// ToggleSFXVolume has changed their mute flags.
	/// </summary>
	public bool GetSFXVolumeBool()
	{
		AudioChannel channel = AudioChannel.UI_1;
		AudioSource audioSource = audioController.GetAudioSource(channel);
		return audioSource.mute;
	}

	//----------------------------------------------------------------------------------------------------
	//                                      USINGS: MIXER CONTROL                                         |
	//----------------------------------------------------------------------------------------------------
	
	public void FadeIN(AudioChannel _channel)
	{
		audioMixerController.FadeIn(_channel.ToString());
	}
	
	/// <summary>
	/// Fades the parameter to -40 dB over three seconds with no completion callback.
	/// </summary>
	public void FadeOut(AudioChannel _channel)
	{
		audioMixerController.FadeOut(_channel.ToString());
	}

	//----------------------------------------------------------------------------------------------------
	//                                      USINGS: AUDIO CONTROL                                         |
	//----------------------------------------------------------------------------------------------------    
	//GetData: Return List by type.
	public List<AudioData> GetAudioData(AudioType _type)
	{
		switch(_type)
		{
		case AudioType.BGMAudio:
			return bgmAudioData.data;
		case AudioType.DUNGEONAudio:
			return dungeonAudioData.data;
		case AudioType.UIAudio:
			return uiAudioData.data;
		case AudioType.HEROAudio:
			return heroAudioData.data;
		case AudioType.MONSTERAudio:
			return monsterAudioData.data;
		case AudioType.SKILLSAudio:
			return skillsAudioData.data;
		}

		return null;
	}

	//PlayAudio: Play Audio in different Channels.
	public void PlayAudio(AudioChannel _channel, AudioType _type, string _name)
	{
		AudioClip temp = null;
		List<AudioData> tempData = GetAudioData(_type);

		foreach(AudioData q in tempData)
		{
			if(q.name == _name)
			{
				temp = q.audioClip;
			}
		}

		// Assigning the clip and calling Play restarts the channel from the beginning of the new
		// clip.
		audioController.GetAudioSource(_channel).clip = temp;
		audioController.GetAudioSource(_channel).Play();
		currentList[_channel] = temp.name;
	}
	
	//PlayOneShotAudio: Play OneShot audio in different Channels.
	public void PlayOneShotAudio(AudioChannel _channel, AudioType _type, string _name)
	{
		AudioClip temp = null;
		List<AudioData> tempData = GetAudioData(_type);
		
		foreach(AudioData q in tempData)
		{
			if(q.name == _name)
			{
				temp = q.audioClip;
			}
		}
		
		audioController.GetAudioSource(_channel).clip = temp;
		currentList[_channel] = temp.name;
		audioController.GetAudioSource(_channel).PlayOneShot(temp);
	}

	//PauseAudio: Pause Audio in different Channels.
	public void PauseAudio(AudioChannel _channel)
	{
		audioController.GetAudioSource(_channel).Pause();
	}

	//UnpauseAudio: Resume Audio in different Channels.
	public void UnpauseAudio(AudioChannel _channel)
	{
		// Resumes only when the source still holds the clip recorded for the channel; a null clip
		// throws here.
		if(audioController.GetAudioSource(_channel).clip.name == GetCurrentPlayingAudio(_channel))
		{
			audioController.GetAudioSource(_channel).Play();
		}
	}

	//StopAudio: Stop Audio in different Channels.
	public void StopAudio(AudioChannel _channel)
	{
		audioController.GetAudioSource(_channel).Stop();
	}

	/// <summary>
	/// The indexer throws KeyNotFoundException for a channel outside the seeded 0 to 3 that has
	/// never been played.
	/// </summary>
	public string GetCurrentPlayingAudio(AudioChannel _channel)
	{
		return currentList[_channel];
	}

	//----------------------------------------------------------------------------------------------------
	//                                  Audio Specific Functions                                          |
	//----------------------------------------------------------------------------------------------------
	//BGM
	public void Play_BGM_Town()
	{
		PlayAudio(AudioChannel.BGM, AudioType.BGMAudio, AudioName.TOWN_BGM);
	}

	public void Play_BGM_Dungeon()
	{
		PlayAudio(AudioChannel.BGM, AudioType.BGMAudio, AudioName.DUNGEON_BGM);
	}

	//UI
	public void Play_UI_Select()
	{
		PlayOneShotAudio(AudioChannel.UI_1, AudioType.UIAudio, AudioName.C1_SELECT);
	}                                   
	 
	public void Play_UI_Release()
	{
		PlayOneShotAudio(AudioChannel.UI_1, AudioType.UIAudio, AudioName.C2_RELEASE);
	}

	public void Play_UI_Transition_Up()
	{
		PlayOneShotAudio(AudioChannel.UI_2, AudioType.UIAudio, AudioName.C3_CHAIN_UP);
	}

	public void Play_UI_Transition_Down()
	{
		PlayOneShotAudio(AudioChannel.UI_2, AudioType.UIAudio, AudioName.C4_CHAIN_DOWN);
	}

	//HERO
	public void Play_Hero_SwordAttack()
	{
		PlayOneShotAudio(AudioChannel.HERO, AudioType.HEROAudio, AudioName.A1_SWORD_ATTACK);
	}   
	 
	public void Play_Hero_BowAttack()
	{
		PlayOneShotAudio(AudioChannel.HERO, AudioType.HEROAudio, AudioName.A2_BOW_ATTACK);
	}  
	 
	public void Play_Hero_StaffAttack()
	{
		PlayOneShotAudio(AudioChannel.HERO, AudioType.HEROAudio, AudioName.A3_STAFF_ATTACK);
	}
	 
	public void Play_Hero_Defense()
	{
		PlayOneShotAudio(AudioChannel.HERO, AudioType.HEROAudio, AudioName.A4_DEFENSE);
	}   
	 
	public void Play_Hero_Hit()
	{
		PlayOneShotAudio(AudioChannel.HERO, AudioType.HEROAudio, AudioName.A5_BEING_HIT);
	} 
	 
	public void Play_Hero_WeaponBroken()
	{
		PlayOneShotAudio(AudioChannel.HERO, AudioType.HEROAudio, AudioName.A6_WEAPON_BROKEN);
	} 

	//Monster
	public void Play_Monster_Punch()
	{
		PlayOneShotAudio(AudioChannel.MONSTER, AudioType.MONSTERAudio, AudioName.B1_PUNCH);
	} 
	 
	public void Play_Monster_Throw()
	{
		PlayOneShotAudio(AudioChannel.MONSTER, AudioType.MONSTERAudio, AudioName.B2_THROW);
	} 
	 
	public void Play_Monster_Hit()
	{
		PlayOneShotAudio(AudioChannel.MONSTER, AudioType.MONSTERAudio, AudioName.B3_BEINGHIT);
	}  
	 
	public void Play_Monster_Die()
	{
		PlayOneShotAudio(AudioChannel.MONSTER, AudioType.MONSTERAudio, AudioName.B4_DIE);
	}  
	 
	public void Play_Monster_Walk()
	{
		PlayOneShotAudio(AudioChannel.MONSTER, AudioType.MONSTERAudio, AudioName.B5_WALK);
	}  

	//Dungeon
	public void Play_Dungeon_Victory()
	{
		PlayOneShotAudio(AudioChannel.BGM, AudioType.DUNGEONAudio, AudioName.D1_WIN);
	}

	public void Play_Dungeon_Lose()
	{
		PlayOneShotAudio(AudioChannel.BGM, AudioType.DUNGEONAudio, AudioName.D2_LOSE);
	}   

	//Skills
	public void Play_Skills_Bash()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E1_BASH);
	}   
	 
	public void Play_Skills_Knockback()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E2_KNOCKBACK);
	} 
	 
	public void Play_Skills_Bleed()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E3_BLEED);
	}
	 
	public void Play_Skills_CrescentSlash()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E4_CRESCENTSLASH);
	}
	 
	public void Play_Skills_DoubleSlash()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E5_DOUBLESLASH);
	} 
	 
	public void Play_Skills_Steal()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E6_STEAL);
	} 
	 
	public void Play_Skills_Fireball()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E7_FIREBALL);
	}
	 
	public void Play_Skills_Gust()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E8_GUST);
	}
	 
	public void Play_Skills_EarthSpike()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E9_EARTHSPIKE);
	}
	 
	public void Play_Skills_FootTrap()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E10_FOOTTRAP);
	}
	 
	public void Play_Skills_Pierce()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E11_PIERCE);
	}
	 
	public void Play_Skills_BlindingArrow()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E12_BLINDINGARROW);
	} 
	 
	public void Play_Skills_IceWall()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E13_ICEWALL);
	}
	 
	public void Play_Skills_FatalShot()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E14_FATALSHOT);
	} 
	 
	public void Play_Skills_ShadowWalk()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E15_SHADOWWALK);
	} 

	public void Play_Skills_Endure()
	{
		PlayOneShotAudio(AudioChannel.SKILLS, AudioType.SKILLSAudio, AudioName.E16_ENDURE);
	} 

	/// <summary>
	/// Draws from _min up to _max * 5 - 1 (the int overload of Random.Range excludes its maximum),
	/// then folds the draw into _min to _min + _max - 1. For example, _min 1 and _max 3 draws 1 to
	/// 14, and 14 becomes 14 % 3 + 1 = 3. A draw of 0, possible only when _min is 0 or less, is
	/// returned unchanged.
	/// </summary>
	int RandomRange(int _min, int _max)
	{
		int randomNumber = UnityEngine.Random.Range(_min, _max * 5);

		if(randomNumber != 0)
		{
			randomNumber %= _max;
			randomNumber += _min;
		}

		return randomNumber;
	}
}
