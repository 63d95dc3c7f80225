using UnityEngine;
using UnityEngine.SceneManagement;

namespace PelmeLix
{
    /// <summary>The languages the platform's texts and voice-overs come in.</summary>
    public enum Language
    {
        English,
        Hindi,
        Kannada,
        Malyalam,
        Tamil
    }

    /// <summary>The user's stats kept between runs (the language), and the experiment being run.</summary>
    public static class DataManager
    {
        private const string languageKey = "language";

        public static Language language = LoadLanguage();

        /// <summary>
        /// The experiment code: the one the launcher opened, or, for a scene loaded directly, the part of the
        /// scene's name before the first '_' (GARNOVO091001_UniversalLawOfGravitation gives GARNOVO091001).
        /// </summary>
        public static string currentExperiment
        {
            get
            {
                if (!string.IsNullOrEmpty(SceneController.currentExperiment))
                    return SceneController.currentExperiment;

                string _sceneName = SceneManager.GetActiveScene().name;
                return string.IsNullOrEmpty(_sceneName) ? string.Empty : _sceneName.Split('_')[0];
            }
        }

        public static void SaveStats()
        {
            PlayerPrefs.SetString(languageKey, language.ToString());
            PlayerPrefs.Save();
        }

        private static Language LoadLanguage()
        {
            Language _language;
            if (System.Enum.TryParse(PlayerPrefs.GetString(languageKey, Language.English.ToString()), out _language))
                return _language;
            return Language.English;
        }
    }
}
