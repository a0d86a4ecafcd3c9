using System.Collections;
using System.Collections.Generic;
using OnlineServices;
using UnityEngine;

/// <summary>
/// The client of the online leaderboards: posts a score to its table and reads a table's best
/// scores of all players or of the player's friends. Each call sets GetLastWasError; when the
/// server cannot be reached the result stays empty and the caller keeps to the local tables.
/// </summary>
public class OnlineScoreKeeper : MonoBehaviour
{
    [System.Serializable]
    private class ScoresAnswer
    {
        public List<HighScore> scores = new List<HighScore>();
    }

    private bool lastWasError;

    public bool GetLastWasError()
    {
        return lastWasError;
    }

    public IEnumerator PostScoreCO(HighScore score)
    {
        // The avatar is not sent: the server keeps the player's own.
        Texture2D icon = score.userIcon;
        score.userIcon = null;
        string json = JsonUtility.ToJson(score);
        score.userIcon = icon;

        ServiceRequest request = LeaderboardService.PostScore(score.GetLeaderboardTag(), json);
        yield return WaitCO(request);

        lastWasError = request.isError;
        if (lastWasError && HighscoreHandler.VERBOSE)
        {
            Debug.LogWarning($"Online score not posted: {request.error}");
        }
    }

    /// <summary>
    /// Fills result with at most maxScores rows of the filter's table, best first; the friends'
    /// table for BestOfFriends, everyone's otherwise.
    /// </summary>
    public IEnumerator GetScoresCO(HighscoreResult result, HighscoreFilter filter, int maxScores)
    {
        result.highscores = new List<HighScore>();

        bool friendsOnly = filter.Source == HighscoreSource.BestOfFriends;
        ServiceRequest request = LeaderboardService.GetScores(filter.GetLeaderboardTag(), friendsOnly, maxScores);
        yield return WaitCO(request);

        lastWasError = request.isError;
        if (lastWasError)
        {
            if (HighscoreHandler.VERBOSE)
            {
                Debug.LogWarning($"Online scores not read: {request.error}");
            }
            yield break;
        }

        ScoresAnswer answer = JsonUtility.FromJson<ScoresAnswer>(request.text);
        if (answer == null || answer.scores == null)
        {
            lastWasError = true;
            yield break;
        }

        answer.scores.Sort((a, b) => b.score.CompareTo(a.score));
        for (int i = 0; i < answer.scores.Count && i < maxScores; i++)
        {
            result.highscores.Add(answer.scores[i]);
        }
    }

    private IEnumerator WaitCO(ServiceRequest request)
    {
        while (!request.isDone)
        {
            yield return null;
        }
    }
}
