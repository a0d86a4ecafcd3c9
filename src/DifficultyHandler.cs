using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The difficulty of the story, kept in PlayerGameDetails. Each difficulty multiplies the score
/// by its threat modifier, raised by GConfig's EventScoreDifficultyAdaptation per point of the
/// live score (below 1 it also slows the events' growth with the village's size, see
/// EventSelector.PercentFromFormula), and registers its group of modifiers (DifficultyModifiers)
/// while it is played, from Resources/Config/Difficulty.json (one entry per DifficultyChoice, in
/// the enum's order).
/// </summary>
public class DifficultyHandler
{
    [Serializable]
    private class Settings
    {
        public List<float> threatModifiers = new List<float>();
        public List<DifficultyModifiers> modifiers = new List<DifficultyModifiers>();
    }

    private Settings settings;

    public DifficultyHandler()
    {
        TextAsset asset = Resources.Load<TextAsset>("Config/Difficulty");
        settings = asset != null ? JsonUtility.FromJson<Settings>(asset.text) : new Settings();
    }

    public DifficultyChoice GetCurrentDifficultyChoice()
    {
        return Game.I.playerGameDetails.difficulty;
    }

    public void SetDifficultyChoice(DifficultyChoice choice)
    {
        Game.I.playerGameDetails.difficulty = choice;
    }

    public float DifficultyThreatModifier
    {
        get
        {
            int index = (int)GetCurrentDifficultyChoice();
            float modifier = index >= 0 && index < settings.threatModifiers.Count ? settings.threatModifiers[index] : 1f;
            // It adapts to the live score, which leaves the difficulty out.
            return modifier + GConfig.I.EventScoreDifficultyAdaptation * Game.I.highScoreHandler.ComputeCurrentGameScore(true);
        }
    }

    /// <summary>
    /// The modifiers of the story's difficulty replace those of the other difficulties (a new game,
    /// a load).
    /// </summary>
    public void RegisterCurrentModifiers()
    {
        foreach (var modifiers in settings.modifiers) modifiers.Unregister();
        settings.modifiers[(int)GetCurrentDifficultyChoice()].Register();
    }

    /// <summary>
    /// The mastery level the story was started with (see StartGameController).
    /// </summary>
    public int CurrentMasteryLevel()
    {
        return Game.I.playerGameDetails.saveData.masteryLevel;
    }
}
