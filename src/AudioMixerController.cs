/*
 * Drives the exposed parameters of an AudioMixer by name. SetVolume maps a volume value to
 * decibels, FadeIn and FadeOut start LeanTween value tweens, and Fade writes each tweened value
 * back to the named parameter.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;

public class AudioMixerController : MonoBehaviour
{
	public AudioMixer audioMixer;

	Dictionary<string, string> fadingDic;

	#region Volume
	public void SetVolume(string _name, float _volume)
	{
		// Maps 0 to 100 linearly onto -80 to 0 dB, with out-of-range results clamped; 50 gives 50
		// / 1.25 - 80 = -40.
		_volume = (_volume/1.25f) - 80f;
		
		if(_volume >= 0)
		{
			_volume = 0;
		}
		else if(_volume <= -80f)
		{
			_volume = -80f;
		}
		
		audioMixer.SetFloat(_name, _volume);
	}
	#endregion

	//FadeIn: Fading In
	public void FadeIn(string _name)
	{
		float from = 0;
		
		if(audioMixer.GetFloat(_name, out from))
		{
			LeanTween.value(this.gameObject, Fade, from, 0, 1f).setOnUpdateParam(_name);
		}
	}

	//FadeOut: Fading Out
	public void FadeOut(string _name)
	{
		FadeOut(_name, null);
	}

	public void FadeOut(string _name, Action _callback)
	{
		float from = 0;
		
		if(audioMixer.GetFloat(_name, out from))
		{
			LeanTween.value(this.gameObject, Fade, from, -40f, 3f).setOnUpdateParam(_name).setOnComplete(_callback);;
		}
	}

	//Fade: Fading Function
	void Fade(float _value, object _name)
	{
		audioMixer.SetFloat((string)_name, _value);
	}
}
