using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Cat.Localization
{
    /// <summary>
    /// Texts by key for the current language. Each language is one strings file,
    /// Resources/Localization/&lt;Language&gt;.json, a JSON object of key -> text. Texts take their
    /// parameters at {0}, {1}... Until a language is chosen the texts come from English.
    /// </summary>
    public static class LocalizationEngine
    {
        private const string FOLDER = "Localization/";
        private const string DEFAULT_LANGUAGE = "English";

        private static Dictionary<string, string> texts;
        private static string currentLanguage;
        private static readonly HashSet<string> reportedMissing = new HashSet<string>();

        /// <summary>
        /// True once SetLanguage has been called.
        /// </summary>
        public static bool LanguageChosen { get; private set; }

        /// <summary>
        /// Loads the strings of the language (a capitalized name, e.g. "English"). The file is read
        /// again only when the language changes or forceReload is set. A language without a strings
        /// file falls back to English.
        /// </summary>
        public static void SetLanguage(string language, bool forceReload)
        {
            LanguageChosen = true;
            if (!forceReload && texts != null && language == currentLanguage)
            {
                return;
            }
            Load(language);
        }

        public static bool HasKey(string key)
        {
            return key != null && Texts.ContainsKey(key);
        }

        /// <summary>
        /// The text of the key with its parameters in place. A missing key shows as [key].
        /// </summary>
        public static string GetText(string key, params string[] parameters)
        {
            string text;
            if (key == null || !Texts.TryGetValue(key, out text))
            {
                if (reportedMissing.Add(key ?? string.Empty))
                {
                    UnityEngine.Debug.LogWarning("Missing localization key [" + key + "] in " + currentLanguage);
                }
                return "[" + key + "]";
            }
            return Format(text, parameters);
        }

        /// <summary>
        /// The text of the key, or an empty string when the key does not exist.
        /// </summary>
        public static string GetTextOrNone(string key, params string[] parameters)
        {
            string text;
            if (key == null || !Texts.TryGetValue(key, out text))
            {
                return string.Empty;
            }
            return Format(text, parameters);
        }

        private static Dictionary<string, string> Texts
        {
            get
            {
                if (texts == null)
                {
                    Load(DEFAULT_LANGUAGE);
                }
                return texts;
            }
        }

        private static void Load(string language)
        {
            TextAsset asset = Resources.Load<TextAsset>(FOLDER + language);
            if (asset == null && language != DEFAULT_LANGUAGE)
            {
                UnityEngine.Debug.LogWarning("No strings for language " + language + ": using " + DEFAULT_LANGUAGE);
                language = DEFAULT_LANGUAGE;
                asset = Resources.Load<TextAsset>(FOLDER + language);
            }
            currentLanguage = language;
            texts = asset == null
                ? null
                : JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
            if (texts == null)
            {
                UnityEngine.Debug.LogError("No strings file at Resources/" + FOLDER + language);
                texts = new Dictionary<string, string>();
            }
            reportedMissing.Clear();
        }

        /// <summary>
        /// Puts parameter i at every {i}; other braces stay as they are.
        /// </summary>
        private static string Format(string text, string[] parameters)
        {
            if (parameters == null)
            {
                return text;
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                text = text.Replace("{" + i + "}", parameters[i]);
            }
            return text;
        }
    }
}
