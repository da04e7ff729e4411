// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is always ready, none is shown, a shown video reports Finished a frame later.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady()
        {
            return true;
        }

        public static bool IsReady(string zoneId)
        {
            return true;
        }

        public static void Show()
        {
            Debug.Log("Advertisement: ad shown");
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("Advertisement: " + zoneId + " shown");
            GameObject go = new GameObject("Advertisement");
            Object.DontDestroyOnLoad(go);
            go.AddComponent<AdShowing>().options = options;
        }
    }

    // The ad's frame: the next Update reports the ad watched to the end, then the object goes.
    internal class AdShowing : MonoBehaviour
    {
        internal ShowOptions options;

        void Update()
        {
            Destroy(gameObject);
            if (options.resultCallback != null)
            {
                options.resultCallback(ShowResult.Finished);
            }
        }
    }
}
