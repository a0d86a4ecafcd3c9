using System.Collections.Generic;

/// <summary>
/// Filled by the loading coroutines of HighscoreHandler (local or online) with one table's rows,
/// best first; an empty slot of a local table is null.
/// </summary>
public class HighscoreResult
{
    public List<HighScore> highscores = new List<HighScore>();
}
