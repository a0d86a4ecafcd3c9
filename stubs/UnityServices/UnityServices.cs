// Stand-in for Unity Gaming Services (Unity.Services.Core / .Analytics / .UserReporting): the services are never
// reachable. InitializeAsync ends as a faulted task (offline), so callers take their not-initialised path;
// analytics and user-reporting calls do nothing.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Unity.Services.UserReporting.Client;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initializing,
        Initialized
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; } = ServicesInitializationState.Uninitialized;

        public static Task InitializeAsync()
        {
            // State is reset to Uninitialized and the task returned is already faulted, so State
            // never reads Initializing or Initialized here, unlike the real service, which reports
            // Initializing while it connects.
            State = ServicesInitializationState.Uninitialized;
            return Task.FromException(new HttpRequestException("Unity Services are unreachable (offline)."));
        }
    }
}

namespace Unity.Services.Analytics
{
    public interface IAnalyticsService
    {
        void StartDataCollection();
        void StopDataCollection();
        void CustomData(string eventName, IDictionary<string, object> eventParams);
    }

    public static class AnalyticsService
    {
        public static IAnalyticsService Instance { get; } = new OfflineAnalyticsService();

        private class OfflineAnalyticsService : IAnalyticsService
        {
            public void StartDataCollection()
            {
            }

            public void StopDataCollection()
            {
            }

            public void CustomData(string eventName, IDictionary<string, object> eventParams)
            {
            }
        }
    }
}

namespace Unity.Services.UserReporting
{
    public interface IUserReportingService
    {
        void Configure(UserReportingClientConfiguration configuration);
    }

    public static class UserReportingService
    {
        public static IUserReportingService Instance { get; } = new OfflineUserReportingService();

        private class OfflineUserReportingService : IUserReportingService
        {
            public void Configure(UserReportingClientConfiguration configuration)
            {
            }
        }
    }
}

namespace Unity.Services.UserReporting.Client
{
    public enum MetricsGatheringMode
    {
        Automatic,
        Manual,
        Disabled
    }

    public class UserReportingClientConfiguration
    {
        public UserReportingClientConfiguration(int maximumEventCount, int maximumMeasureCount, int framesPerMeasure,
            int maximumScreenshotCount, MetricsGatheringMode metricsGatheringMode)
        {
        }
    }
}
