// Stand-in for the game's online leaderboard server (posts a score to a table, answers a table's
// best scores of all players or of the player's friends): never reachable here, so each request
// fails and the game takes its offline path.
namespace OnlineServices
{
    public static class LeaderboardService
    {
        /// <summary>
        /// Posts one score (JSON) to the table named by leaderboardTag.
        /// </summary>
        public static ServiceRequest PostScore(string leaderboardTag, string scoreJson)
        {
            return ServiceRequest.Unreachable(nameof(LeaderboardService));
        }

        /// <summary>
        /// Asks for the best maxScores scores of a table, of all players or of the player's
        /// friends only; on success the answer is {"scores":[...]}.
        /// </summary>
        public static ServiceRequest GetScores(string leaderboardTag, bool friendsOnly, int maxScores)
        {
            return ServiceRequest.Unreachable(nameof(LeaderboardService));
        }
    }
}
