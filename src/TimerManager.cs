/*
 * Tracks wall-clock timers for stamina restoration, periodic quest refreshes and per-key artifact
 * restorations, and keeps their start times in PlayerPrefs as invariant-culture strings. SetUp
 * must run first: it reloads saved times, catches up on intervals that passed while the game was
 * closed and registers QuestManager's quest reset. Only after that does it let Update proceed.
 * Update then polls every frame, fires the quest and stamina callbacks once an interval has
 * passed, and marks finished artifact timers, which RemoveRestoredArtifact later removes and
 * saves. All elapsed times are measured against DateTime.UtcNow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galretix.Framework.Util;
using UnityEngine;

public class TimerManager : Singleton<TimerManager> 
{
	private const string LAST_RESTORATION_TIME = "LastRestorationTime";
	private const string LAST_STAMINA_RESTORATION_TIME = "LastStaminaRestorationTime";
	private const string LAST_QUEST_REFRESH_TIME = "LastQuestRefreshTime";
	private const float timeIntervalInSeconds = 1.0f;

	/// <summary>
	/// Artifact timers keyed by string hold the start time here and the duration in seconds, as a
	/// boxed int, in restorationValue under the same key; the two tables gain and lose keys
	/// together.
	/// </summary>
	private Hashtable lastArtifactRestorationTime = new Hashtable();
	private Hashtable restorationValue = new Hashtable();
	/// <summary>
	/// Keys whose timers have finished, collected by Update and removed in RemoveRestoredArtifact.
	/// </summary>
	private List<string> keyList = new List<string>();

	private DateTime lastStaminaRestorationTime;
	private DateTime lastQuestRefreshTime;

	private Action<int> staminaRestorationCompleteCallback;
	private Action questRefreshCompleteCallback;

	private bool isStaminaRestoring;
	private bool needToShowQuestRefresh;

	private bool isReadyToProceed;

	public void SetUp()
	{
		if(PlayerPrefs.HasKey(LAST_RESTORATION_TIME))
		{
			string rawString = PlayerPrefs.GetString(LAST_RESTORATION_TIME);

			if (!string.IsNullOrEmpty (rawString)) {
				// The saved format is entries joined by commas, each written as key_time_seconds,
				// so keys must not contain ',' or '_'; the invariant date text contains neither.
				string[] allKeyList = rawString.Split (','); 
				foreach (string key in allKeyList) {
					string[] value = key.Split ('_'); 
					// needToSave is false because this data has just been read from storage.
					InitRestorationTimer (DateTime.Parse (value [1], System.Globalization.CultureInfo.InvariantCulture), int.Parse (value [2]), value [0], false);
				}
			}
		}

		if(PlayerPrefs.HasKey(LAST_QUEST_REFRESH_TIME))
		{
			string rawString = PlayerPrefs.GetString (LAST_QUEST_REFRESH_TIME);
			SetLastQuestRefreshTime (DateTime.Parse (rawString, System.Globalization.CultureInfo.InvariantCulture), false);
		}
		else
		{
			SetLastQuestRefreshTime (DateTime.UtcNow, true);
		}

		double totalSecondsFromQuestRefreshTime = GetDistanceFromLastTimeInSeconds (lastQuestRefreshTime);
		// Counts whole intervals missed, e.g. an interval of 3600 and 9000 seconds elapsed gives
		// 2.
		int totalRefreshCountFromQuestRefreshTime = Mathf.FloorToInt ((float)(totalSecondsFromQuestRefreshTime / DataManager.QUEST_RESET_INTERVAL));
		if(totalRefreshCountFromQuestRefreshTime > 0)
		{
			// Catch-up fires the callback once regardless of the count, and only callbacks
			// registered before SetUp receive it, since QuestManager's reset is added below.
			if(questRefreshCompleteCallback != null)
			{
				questRefreshCompleteCallback ();
			}

			needToShowQuestRefresh = true;

			// Advancing by whole intervals keeps the schedule's phase: in the example the saved
			// time moves 7200 seconds forward, leaving 1800 seconds already counted toward the
			// next refresh.
			SetLastQuestRefreshTime (lastQuestRefreshTime.AddSeconds(totalRefreshCountFromQuestRefreshTime * DataManager.QUEST_RESET_INTERVAL), true);
		}

		TimerManager.Instance.AddQuestRefreshCompleteCallback (QuestManager.Instance.ResetAvailableQuestList);

		if(PlayerPrefs.HasKey(LAST_STAMINA_RESTORATION_TIME))
		{
			string rawString = PlayerPrefs.GetString (LAST_STAMINA_RESTORATION_TIME);
			SetLastStaminaRestorationTime (DateTime.Parse (rawString, System.Globalization.CultureInfo.InvariantCulture), false);
		}
		else
		{
			SetLastStaminaRestorationTime (DateTime.UtcNow, true);
		}

		double totalSecondsFromStaminaRestorationTime = GetDistanceFromLastTimeInSeconds (lastStaminaRestorationTime);
		int totalRestorationCountFromStaminaRestorationTime = Mathf.FloorToInt((float)(totalSecondsFromStaminaRestorationTime / DataManager.STAMINA_RESTORATION_INTERVAL));
		if(totalRestorationCountFromStaminaRestorationTime > 0)
		{
			// Unlike the quest case, this callback receives the number of missed restorations, and
			// it is invoked without a null check, so a stamina callback must be registered before
			// SetUp.
			staminaRestorationCompleteCallback (totalRestorationCountFromStaminaRestorationTime);
			SetLastStaminaRestorationTime (lastStaminaRestorationTime.AddSeconds(totalRestorationCountFromStaminaRestorationTime * DataManager.STAMINA_RESTORATION_INTERVAL), true);
		}
			
		// Restoration is turned on only while current stamina is below max, as read after the
		// catch-up callback above has run.
		if(PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentStamina() < PlayerManager.Instance.GetCurrentCharacterStatus().GetMaxStamina())
		{
			isStaminaRestoring = true;
		}
		else
		{
			isStaminaRestoring = false;
		}

		isReadyToProceed = true;
	}

	private void Update()
	{
		if(!isReadyToProceed)
		{
			return;
		}

		if(lastArtifactRestorationTime.Count != 0)
		{
			// Finished keys are only recorded here, because removing entries from a Hashtable
			// while enumerating its Keys throws.
			foreach(string key in lastArtifactRestorationTime.Keys)
			{
				double distance = GetDistanceFromTimeInSeconds (key);

				if(distance >= (int)restorationValue[key])
				{
					if(!keyList.Contains(key))
					{
						keyList.Add (key);
					}
				}
			}
		}

		double questRefreshTimeDistance = GetDistanceFromLastTimeInSeconds (lastQuestRefreshTime);
		if(questRefreshTimeDistance >= DataManager.QUEST_RESET_INTERVAL)
		{
			needToShowQuestRefresh = true;
			// Unlike SetUp, this restarts the interval from now instead of advancing by whole
			// intervals, so the time between the due moment and this frame is not carried over.
			SetLastQuestRefreshTime (DateTime.UtcNow, true);

			if(questRefreshCompleteCallback != null)
			{
				questRefreshCompleteCallback ();
			}
		}

		if(!isStaminaRestoring)
		{
			return;
		}

		if(staminaRestorationCompleteCallback != null)
		{
			double distance = GetDistanceFromLastTimeInSeconds (lastStaminaRestorationTime);

			if(distance >= DataManager.STAMINA_RESTORATION_INTERVAL)
			{
				// Each due interval grants one restoration and restarts the interval from now.
				staminaRestorationCompleteCallback (1);
				SetLastStaminaRestorationTime (DateTime.UtcNow, true);
			}
		}
	}

	public void SetLastStaminaRestorationTime(DateTime lastStaminaRestorationTime, bool needToSave)
	{
		this.lastStaminaRestorationTime = lastStaminaRestorationTime;

		if(needToSave)
		{
			SaveLastStaminaRestorationTime ();
		}
	}

	public double GetDistanceFromLastTimeInSeconds(DateTime lastTime)
	{
		TimeSpan timeDifference = DateTime.UtcNow - lastTime;
		return timeDifference.TotalSeconds;
	}

	public TimeSpan GetDistanceToNextStaminaRestorationTimeSpan()
	{
		// Becomes negative once the interval has passed but Update has not yet fired.
		return lastStaminaRestorationTime.AddSeconds (DataManager.STAMINA_RESTORATION_INTERVAL) - DateTime.UtcNow;
	}

	public void SaveLastStaminaRestorationTime()
	{
		// Saved and read back (DateTime.Parse in SetUp) in the invariant culture, so the saved text
		// does not depend on the device's language.
		PlayerPrefs.SetString (LAST_STAMINA_RESTORATION_TIME, lastStaminaRestorationTime.ToString (System.Globalization.CultureInfo.InvariantCulture));
	}

	public void AddStaminaRestorationCompleteCallback(Action<int> callbackFunction)
	{
		staminaRestorationCompleteCallback += callbackFunction;
	}

	public void RemoveStaminaRestorationCompleteCallback(Action<int> callbackFunction)
	{
		staminaRestorationCompleteCallback -= callbackFunction;
	}

	public void SetIsStaminaRestoring(bool isStaminaRestoring)
	{
		// Only a switch from off to on restarts the interval, so the first restoration comes a
		// full interval after restoring begins; repeated true calls leave the running timer alone.
		if(isStaminaRestoring && !this.isStaminaRestoring)
		{
			SetLastStaminaRestorationTime (DateTime.UtcNow, true);
		}

		this.isStaminaRestoring = isStaminaRestoring;
	}

	public bool GetIsStaminaRestoring()
	{
		return isStaminaRestoring;
	}

	public void InitRestorationTimer(DateTime lastRestorationTime, int restoreTime, string key, bool needToSave = true)
	{
		// A key that is already being timed keeps its original start and duration and the new
		// values are ignored, but the save below still happens.
		if (!lastArtifactRestorationTime.Contains (key)) {
			lastArtifactRestorationTime.Add (key, lastRestorationTime);
			restorationValue.Add (key, restoreTime);
		}

		if (needToSave) {
			SaveLastRestorationTime ();
		}
	}

	public void SaveLastRestorationTime()
	{
		string rawString = string.Empty;
		int count = 0;

		// An empty table saves an empty string, which SetUp skips on load.
		foreach(string key in lastArtifactRestorationTime.Keys)
		{
			if(count > 0)
				rawString += ",";

			rawString += key + "_" + ((DateTime)lastArtifactRestorationTime[key]).ToString (System.Globalization.CultureInfo.InvariantCulture) + "_" + restorationValue[key];
			count++;
		}

		PlayerPrefs.SetString (LAST_RESTORATION_TIME, rawString);
	}

	public TimeSpan GetDistanceToNextRestorationTimeSpan(string key)
	{
		DateTime target;

		if(lastArtifactRestorationTime.Contains(key))
		{
			target = (DateTime)lastArtifactRestorationTime [key];
			return target.AddSeconds ((int)restorationValue [key]) - DateTime.UtcNow;
		}
		else
		{
			// Keys that are not being timed report zero remaining.
			return TimeSpan.Zero;	
		}
	}

	public double GetDistanceFromTimeInSeconds(string name)
	{
		// The key must be present: for a missing key the Hashtable yields null, and the cast to
		// DateTime then fails.
		DateTime pastTIme = (DateTime)lastArtifactRestorationTime[name];

		TimeSpan timeDifference = DateTime.UtcNow - pastTIme;
		return timeDifference.TotalSeconds;
	}

	public bool CheckIsRestoring(string key)
	{
		return lastArtifactRestorationTime.Contains (key);
	}

	public void RemoveRestoredArtifact()
	{		
		if (keyList.Count != 0) {
			for (int i = 0; i < keyList.Count; i++) {
				lastArtifactRestorationTime.Remove (keyList [i]);
				restorationValue.Remove (keyList [i]);
			}
			keyList.Clear ();
			SaveLastRestorationTime ();
		}
	}

	public void SetLastQuestRefreshTime(DateTime lastQuestRefreshTime, bool needToSave)
	{
		this.lastQuestRefreshTime = lastQuestRefreshTime;

		if(needToSave)
		{
			SaveLastQuestRefreshTime ();
		}
	}

	public void SaveLastQuestRefreshTime()
	{
		PlayerPrefs.SetString (LAST_QUEST_REFRESH_TIME, lastQuestRefreshTime.ToString (System.Globalization.CultureInfo.InvariantCulture));
	}

	public TimeSpan GetDistanceToNextQuestRefreshTimeSpan()
	{
		return lastQuestRefreshTime.AddSeconds (DataManager.QUEST_RESET_INTERVAL) - DateTime.UtcNow;
	}

	public void AddQuestRefreshCompleteCallback(Action callbackFunction)
	{
		questRefreshCompleteCallback += callbackFunction;
	}

	public void RemoveQuestRefreshCompleteCallback(Action callbackFunction)
	{
		questRefreshCompleteCallback -= callbackFunction;
	}

	public void ClearQuestRefreshCompleteCallback()
	{
		questRefreshCompleteCallback = null;
	}

	public void SetNeedToShowQuestRefresh(bool needToShowQuestRefresh)
	{
		this.needToShowQuestRefresh = needToShowQuestRefresh;
	}

	public bool GetNeedToShowQuestRefresh()
	{
		return needToShowQuestRefresh;
	}

	public void ClearAllCallbacks()
	{
		// Only the quest callbacks are cleared; stamina callbacks stay registered.
		ClearQuestRefreshCompleteCallback ();
	}
}
