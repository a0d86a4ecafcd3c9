/*
 * Starts Unity Gaming Services, configures user reporting and sends custom analytics events
 * through one static method that respects the game's send-analytics setting. Setup runs as a
 * coroutine and waits for service initialisation before it uses any service instance, so Send and
 * the opt-in methods depend on that step having succeeded. A private flag records whether data
 * collection was started, so opt-in, opt-out and quit call start or stop only when the state
 * changes, while the opted-in choice is written to the options config on every call.
 */
using System.Collections;
using System.Collections.Generic;
using Cat;
using UnityEngine;
using UnityEngine.Analytics;
using Unity.Services.Analytics;
using Unity.Services.Core;
using Unity.Services.UserReporting;
using System.Threading.Tasks;
using Unity.Services.UserReporting.Client;

public class AnalyticsHelper : MonoSingleton<AnalyticsHelper>
{
    public const bool ENABLE_OPT_IN = true;

    /// <summary>
    /// Returns true as soon as the coroutine starts; initialisation finishes on later frames, and a
    /// failure is not reported back.
    /// </summary>
    public bool SetupAnalytics()
    {
        StartCoroutine(SetupAnalyticsCO());
        return true;
    }

    IEnumerator SetupAnalyticsCO()
    {
        Task unityServicesTask = UnityServices.InitializeAsync();
        // Polls once per frame because the coroutine cannot await the task directly.
        while (!unityServicesTask.IsCompleted)
            yield return null;

        if (unityServicesTask.IsCompletedSuccessfully)
        {
            var config = new UserReportingClientConfiguration(1, 1, 5, 1, MetricsGatheringMode.Manual);
            UserReportingService.Instance.Configure(config);

            // User reporting is configured even when analytics sending is off; only the
            // session-state subscription is skipped.
            if (!GConfig.I.sendAnalytics)
            {
                yield break;   
            }

            AnalyticsSessionInfo.sessionStateChanged += OnSessionStateChanged;
        }
    }

    void OnSessionStateChanged(AnalyticsSessionState sessionState, long sessionId, long sessionElapsedTime, bool sessionChanged)
    {
        Cat.Debug.Log($"Call    {AnalyticsSessionInfo.userId} {sessionState} {sessionId} {sessionElapsedTime} {sessionChanged}");
    }
    
    public static void Send(string customEventName, Dictionary<string, object> dictionary, bool addGameplayData = true)
    {
        if (!GConfig.I.sendAnalytics)
        {
            return;
        }

        // The entries go into the caller's own dictionary, and Dictionary.Add throws if it already
        // holds a key such as "turn".
        if (addGameplayData)
        {
            dictionary.Add("turn", Game.CurrentTurn);
            dictionary.Add("difficulty", (int)Game.I.difficultyHandler.GetCurrentDifficultyChoice());
            dictionary.Add("mastery", Game.I.difficultyHandler.CurrentMasteryLevel());
            dictionary.Add("uniqueVersion", VersionChecker.GameUniqueVersion);
        }
        
        AnalyticsService.Instance.CustomData(customEventName, dictionary);
    }

    #region Optional analytics flag

    public void OnQuit()
    {
        if (collectionIsEnabled)
        {
            if (ENABLE_OPT_IN) AnalyticsService.Instance.StopDataCollection();
            collectionIsEnabled = false;
        }
    }
    
    private bool collectionIsEnabled;

    public void AnalyticsOptIn()
    {
        if (!collectionIsEnabled)
        {
            if (ENABLE_OPT_IN) AnalyticsService.Instance.StartDataCollection();
            collectionIsEnabled = true;
        }
        OConfig.Instance.analyticsOptedIn = true;
    }

    public void AnalyticsOptOut()
    {
        if (collectionIsEnabled)
        {
            if (ENABLE_OPT_IN) AnalyticsService.Instance.StopDataCollection();
            collectionIsEnabled = false;
        }
        OConfig.Instance.analyticsOptedIn = false;
    }

    #endregion
}
