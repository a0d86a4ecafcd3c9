// Stand-in for a request to one of the game's online services (leaderboard server, mail server):
// the services cannot be had here, so every request ends at once as unreachable.
namespace OnlineServices
{
    /// <summary>
    /// One call to a service: done when the answer (or the failure) is in.
    /// </summary>
    public class ServiceRequest
    {
        public bool isDone;
        /// <summary>
        /// Null when the call succeeded.
        /// </summary>
        public string error;
        /// <summary>
        /// The service's answer (JSON) when the call succeeded.
        /// </summary>
        public string text;

        public bool isError => error != null;

        internal static ServiceRequest Unreachable(string service)
        {
            return new ServiceRequest
            {
                isDone = true,
                error = $"{service} is not reachable",
                text = null
            };
        }
    }
}
