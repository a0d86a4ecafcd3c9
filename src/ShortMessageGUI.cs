using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// Short messages of what happens in the village (a building in ruins, an event witnessed, a
/// screenshot taken): they go to the game logs in the scene, and the last ones are kept.
/// </summary>
public static class ShortMessageGUI
{
    public const int MAX_KEPT = 50;

    /// <summary>
    /// A short message: its text (or a localisation key), its icon (a definition's, or the general
    /// icon named spriteKey), and the element it tells of.
    /// </summary>
    public class Message
    {
        public string key;
        public string spriteKey;
        public List<GameElementDefinition> targetDefs = new List<GameElementDefinition>();
        public IGameplayElement targetGe;
        public bool logged;

        private string shownText;

        /// <summary>
        /// The text given, else the localised text of the key (the key itself when it has none).
        /// </summary>
        public string text
        {
            get
            {
                if (shownText != null || string.IsNullOrEmpty(key))
                {
                    return shownText ?? string.Empty;
                }
                return LocalizationEngine.HasKey(key) ? LocalizationEngine.GetText(key) : key;
            }
            set { shownText = value; }
        }

        public Sprite Icon
        {
            get
            {
                if (targetDefs.Count > 0 && targetDefs[0] != null)
                {
                    return targetDefs[0].SpecificIcon;
                }
                return string.IsNullOrEmpty(spriteKey) ? null : SpritesHandler.Instance.GetGeneralIcon(spriteKey);
            }
        }
    }

    private static readonly List<Message> messages = new List<Message>();

    public static void AddMessage(string text, GameElementDefinition def, IGameplayElement targetGe = null, bool logged = false)
    {
        var message = new Message { text = text, targetGe = targetGe, logged = logged };
        if (def != null)
        {
            message.targetDefs.Add(def);
        }
        AddMessage(message);
    }

    public static void AddMessage(string text, string spriteKey, IGameplayElement targetGe = null, bool logged = false)
    {
        AddMessage(new Message { text = text, spriteKey = spriteKey, targetGe = targetGe, logged = logged });
    }

    public static void AddMessage(Message message)
    {
        // What a load rebuilds (a building built, a state taken) happened before the save: it is
        // not told again.
        if (message == null || (Game.I != null && Game.I.IsCurrentlyLoading))
        {
            return;
        }
        messages.Add(message);
        if (messages.Count > MAX_KEPT)
        {
            messages.RemoveAt(0);
        }
        Debug.Log("Message: " + message.text);

        foreach (var log in Object.FindObjectsOfType<GameLogGUI>(true))
        {
            log.AddMessage(message);
        }
    }
}
