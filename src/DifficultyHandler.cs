using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The difficulty of the story, kept in PlayerGameDetails. Each difficulty multiplies the
/// threat (and the score) by its modifier, from Resources/Config/Difficulty.json (one value per
/// DifficultyChoice, in the enum's order).
/// </summary>
public class DifficultyHandler
{
    [Serializable]
    private class Settings
    {
        public List<float> threatModifiers = new List<float>();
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
            return index >= 0 && index < settings.threatModifiers.Count ? settings.threatModifiers[index] : 1f;
        }
    }

    /// <summary>
    /// The mastery level the story was started with (see StartGameController).
    /// </summary>
    public int CurrentMasteryLevel()
    {
        return Game.I.playerGameDetails.saveData.masteryLevel;
    }
}
