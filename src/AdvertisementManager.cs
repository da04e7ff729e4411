/*
 * Wraps Unity Ads. A plain ad is shown only when the default placement is ready. A rewarded ad
 * reports a success flag through a callback stored until the ad result arrives.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Galretix.Framework.Util;

public class AdvertisementManager : Singleton<AdvertisementManager> 
{
    const string REWARDED_VIDEO_ZONE_ID = "rewardedVideo";
    Action<bool> onRewardedAdResultCallback;

    public void ShowAd()
    {
        if(Advertisement.IsReady())
        {
            Advertisement.Show();
        }
    }

    public void ShowRewardedAd(Action<bool> onResultCallback)
    {
        // The callback is kept in a field because HandleShowResult runs later. A second call
        // before the first ad finishes replaces it.
        onRewardedAdResultCallback = onResultCallback;

        if(Advertisement.IsReady(REWARDED_VIDEO_ZONE_ID))
        {
            var options = new ShowOptions{ resultCallback = HandleShowResult};
            Advertisement.Show(REWARDED_VIDEO_ZONE_ID,options);
        }
        else
        {
            // When the rewarded placement is not ready, the caller gets false at once and no ad is
            // shown.
            onRewardedAdResultCallback(false);
        }
    }

    private void HandleShowResult(ShowResult result) 
    {
        // Only Finished counts as success; Skipped and Failed both leave the flag false.
        bool isSuccess = false;

        switch (result) 
        {
            case ShowResult.Finished:
                Debug.Log ("Video completed. User rewarded credits.");
                 isSuccess = true;
                break;
            case ShowResult.Skipped:
                Debug.LogWarning ("Video was skipped.");
                break;
            case ShowResult.Failed:
                Debug.LogError ("Video failed to show.");
                break;
        }

        if(onRewardedAdResultCallback != null)
        {
            onRewardedAdResultCallback(isSuccess);
        }
    }
}
