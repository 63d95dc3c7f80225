/*
 * Holds the loaded language as a static JSON tree plus a TextMeshPro font, both loaded from
 * Resources by language name. The lookups search a named section first, then the "common" section,
 * and finally return the key itself, so text never comes back empty even before a language is
 * loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using TMPro;

namespace PelmeLix
{
    public class LanguageManager
    {
        public static event EventManager.eventHandler OnLoadLanguage;
        public static JSONNode languageData;
        public static TMP_FontAsset font;

        /// <summary>
        /// Loads the font from "Fonts/&lt;name&gt;" and the text from "&lt;name&gt;/&lt;name&gt;".
        /// DataManager.language is set before OnLoadLanguage fires, so handlers already see the new
        /// language; the stats are saved afterwards.
        /// </summary>
        public static void LoadLanguage(Language languageName)
        {
            font = Resources.Load("Fonts/" + languageName) as TMP_FontAsset;

            DataManager.language = languageName;
            TextAsset _txtAsset = Resources.Load<TextAsset>(languageName + "/" + languageName);
            languageData = JSON.Parse(_txtAsset.text);

            // Event of language loaded
            EventManager.EventTrigger(OnLoadLanguage);
            DataManager.SaveStats();
        }

        /// <summary>
        /// An absent key yields an empty Value in SimpleJSON, so an empty string is treated as not
        /// found and the lookup falls through to the next source.
        /// </summary>
        public static string GetWord(string _key)
        {
            if (languageData != null)
            {
                string word;
                //load specific language
                word = languageData[DataManager.currentExperiment][_key].Value; if (word != string.Empty) { return word; }

                //load common language
                word = languageData["common"][_key].Value; if (word != string.Empty) { return word; }

                //if key not found
                Debug.LogWarning("key not found : " + _key); return _key;
            }
            else { return _key; }
        }

        /// <summary>
        /// Same fallback as the other overload, but with the section given by the caller instead of
        /// DataManager.currentExperiment.
        /// </summary>
        public static string GetWord(string _key, string _experimentName)
        {
            if (languageData != null)
            {
                string word;
                //load specific language
                word = languageData[_experimentName][_key].Value; if (word != string.Empty) { return word; }

                //load common language
                word = languageData["common"][_key].Value; if (word != string.Empty) { return word; }

                //if key not found
                Debug.LogWarning("key not found : " + _key); return _key;
            }
            else { return _key; }
        }

        /// <summary>
        /// Keeps only the text after the first colon and the character after it; e.g. "Part 1:
        /// Light" becomes "Light".
        /// </summary>
        public static string GetExperimentName(string _experimentName)
        {
            if (languageData != null)
            {
                string word;
                //load specific language
                word = languageData[_experimentName]["header"].Value; if (word != string.Empty)
                {
                    if (word.Contains(":"))
                    {
                        int _indexAfterColon = word.IndexOf(':') + 2;
                        int _removeCount = word.Length - _indexAfterColon;
                        word = word.Substring(_indexAfterColon, _removeCount);
                    }
                    return word;
                }

                //if key not found
                Debug.LogWarning("key not found : " + _experimentName); return _experimentName;
            }
            else { return _experimentName; }
        }

        /// <summary>
        /// When the lookup fails or no language is loaded, returns class and chapter joined with no
        /// separator.
        /// </summary>
        public static string GetChapterName(string _class, string _chapter)
        {
            if (languageData != null)
            {
                string word;
                //load specific language
                word = languageData[_class][_chapter].Value;
                if (word != string.Empty)
                { return word; }

                //if key not found
                Debug.LogWarning("key not found for " + _class + " chapter " + _chapter);
                return _class + _chapter;
            }
            else { return _class + _chapter; }
        }
    }
}
