/*
 * Puts Google Play sign-in and achievements, Google Analytics logging and session timing behind
 * one persistent component. Instance builds the component lazily from a Resources prefab. Awake
 * then starts the analytics session and initializes achievements, so googleAnalytics must be
 * assigned on that prefab. Timestamps are kept in static DateTime fields, and the first-start and
 * last-played times are saved to PlayerPrefs as ToBinary values written as strings. On quit, the
 * time since first start is sent as an event, the end time is saved and the analytics session is
 * stopped.
 */
using UnityEngine;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

using System;


public class GooglePlayServiceController : MonoBehaviour
{
    #region instance varaible 
    public static string GooglePlayServiceControllerPath = "GooglePlayGames/~GooglePlayServiceController";
    private static GooglePlayServiceController instance;
    /// <summary>
    /// Loads the prefab at GooglePlayServiceControllerPath, instantiates it and keeps it across
    /// scene loads; later calls return the same component.
    /// </summary>
    public static GooglePlayServiceController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject container = Instantiate(Resources.Load<GameObject>(GooglePlayServiceControllerPath));
                container.name = "~~GooglePlayServiceController";
                instance = container.GetComponent<GooglePlayServiceController>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }
    #endregion

    #region GA SESSION object
    public GoogleAnalyticsV4 googleAnalytics;

    // Session time values
    private static DateTime tutorialSessionTime;
    public static DateTime TutorialSessionTime { get { return tutorialSessionTime; } }
    private static DateTime startSessionTime;
    public static DateTime StartSessionTime { get { return startSessionTime; } }
    private static DateTime firstTimeDateTime;
    private static DateTime endSessionTime;
    private static DateTime lastCheckPointTime;
    public static DateTime LastCheckPointTime { get { return lastCheckPointTime; } set { lastCheckPointTime = value; } }
    #endregion

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Awake()
    {
        googleAnalytics.StartSession();
        GoogleAchievementManager.Initialize();
    }

	void Start () {
    }

    #region GOOGLE ACHIEVEMENTS
    /// <summary>
    /// Does nothing unless the local user is already authenticated, and reports full (100.0)
    /// progress for the given achievement.
    /// </summary>
    public void UnlockAchievement(string achievementID)
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportProgress(achievementID, 100.0f, (bool success) => {
                if(success)
                {

                }
            });
        }
    }

    /// <summary>
    /// The optional callback runs once authentication completes, whether it succeeded or failed, so
    /// the callback alone does not tell the caller the outcome.
    /// </summary>
    public void Login(Action callback = null)
    {
        Social.localUser.Authenticate((bool response) =>
        {
            if (response)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        });
    }

    public void GetAchievementUI()
    {
        Social.ShowAchievementsUI();
    }
    #endregion

    #region SESSION FUNCTIONS
    public void StartTutorialSession()
    {
        tutorialSessionTime = DateTime.UtcNow;
    }

    public void StartSession()
    {
        startSessionTime = DateTime.UtcNow;
    }

    /// Save the first time player starts the game use in save binary
    public void SetFirstTimeDateTime()
    {
        // The static field is refreshed on every call, but the PlayerPrefs key is written only
        // once, so the saved value keeps the earliest start. ToBinary packs the time and its kind
        // into a long, which is stored as decimal text because PlayerPrefs has no long type.
        firstTimeDateTime = DateTime.UtcNow;
        if (!PlayerPrefs.HasKey("FirstTimeDateTime"))
        {
            long dataInBinary = firstTimeDateTime.ToBinary();
            PlayerPrefs.SetString("FirstTimeDateTime", dataInBinary.ToString());
        }
    }
    public void RecordEndSessionTime()
    {
        endSessionTime = DateTime.UtcNow;
        // Overwrites LastPlayedTime on every call, in the same ToBinary string format as
        // FirstTimeDateTime.
        long dataInBinary = endSessionTime.ToBinary();
        PlayerPrefs.SetString("LastPlayedTime", dataInBinary.ToString());
    }
    public double GetTimeDifference_NowAndFirstStarted()
    {
        // With no FirstTimeDateTime saved (first start, or after Delete progress) the time counts as 0.
        if (!PlayerPrefs.HasKey("FirstTimeDateTime"))
        {
            return 0;
        }
        // Reverses SetFirstTimeDateTime: the text is parsed back to a long and FromBinary restores
        // the time. For example, a start saved 90 seconds ago returns about 90.0.
        long dataInBinary = Convert.ToInt64(PlayerPrefs.GetString("FirstTimeDateTime"));
        DateTime pastTime = DateTime.FromBinary(dataInBinary);
        double total = GetTimeDifference(DateTime.UtcNow, pastTime);
        return total;
    }

    public double GetSessionTimeDifference_StartAndEnd()
    {
        // Measured from startSessionTime, so StartSession should be called first; otherwise the
        // field is still DateTime.MinValue and the result is the whole span since that value.
        double total = GetTimeDifference(DateTime.UtcNow, startSessionTime);
        return total;
    }

    public double GetTimeDifference(DateTime now, DateTime past)
    {
        // Positive when now is later than past, with fractional seconds kept.
        return now.Subtract(past).TotalSeconds;
    }
    #endregion

    #region ANALYTICS FUNCTIONS
    public void GALogTime(string category, long time, string timeName, string timeLabel)
    {
        googleAnalytics.LogTiming(category, time, timeName, timeLabel);
    }
    public void GATrackScreen(string screenName)
    {
        googleAnalytics.LogScreen(screenName);
    }

    public void GATrackEvent(string category, string action, string label, long value = 0)
    {
        googleAnalytics.LogEvent(category, action, label, value);
    }

    public void GATrackPurchase(string IAP_item_id, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        googleAnalytics.LogTransaction(IAP_item_id, affiliation, revenue, tax, shipping, currencyCode);
    }

    private void SendAnalyticsOnQuit()
    {
        // The cast to long drops the fraction, so 3600.7 seconds is sent as 3600; with no saved
        // first start the value is 0.
        double totalGameDurationInSeconds_OverAllTime = GetTimeDifference_NowAndFirstStarted();
        GATrackEvent("Duration", "Total duration played", "total game duration", (long)totalGameDurationInSeconds_OverAllTime);
        RecordEndSessionTime();
        googleAnalytics.StopSession();
    }
    #endregion

    void OnApplicationPause(bool paused)
    {

        if (paused)
        {
            // Pausing records when the app went to the background. On resume, the seconds since
            // then are compared with the analytics session timeout, and MinValue means no pause
            // has been recorded yet.
            lastCheckPointTime = DateTime.UtcNow;
        }
        else
        {
            if (lastCheckPointTime != DateTime.MinValue)
            {
                double sessionSeconds = GetTimeDifference(DateTime.UtcNow, lastCheckPointTime);
                if (sessionSeconds > googleAnalytics.sessionTimeout)
                {
                }
            }
        }
    }

    void OnApplicationQuit()
    {
        SendAnalyticsOnQuit();
    }
}
