// Stand-in for UnityEngine.Analytics.AnalyticsSessionInfo (Unity engine): no analytics service runs, so no session starts and the event never fires.
using System;

namespace UnityEngine.Analytics
{
    public enum AnalyticsSessionState
    {
        kSessionStopped = 0,
        kSessionStarted = 1,
        kSessionPaused = 2,
        kSessionResumed = 3
    }

    public static class AnalyticsSessionInfo
    {
        public delegate void SessionStateChanged(AnalyticsSessionState sessionState, long sessionId, long sessionElapsedTime, bool sessionChanged);

        public static event SessionStateChanged sessionStateChanged;

        private static readonly string m_UserId = Guid.NewGuid().ToString("N");

        /// <summary>An id for this run of the program (nothing is sent anywhere).</summary>
        public static string userId
        {
            get { return m_UserId; }
        }
    }
}
