// Replacement for the SmartLocalization outside code: the language manager that the scripts call.
// Language files are JSON text assets in Resources/Localization, named Language.<culture>.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        private const string LanguageFilePrefix = "Localization/Language.";
        private const string DefaultLanguage = "en";

        private static LanguageManager _instance;
        private static bool _dontDestroyOnLoad;

        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        public event Action<LanguageManager> OnChangeLanguage;

        /// <summary>
        /// Created on first use, with the default language loaded.
        /// </summary>
        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    _instance.LoadLanguage(DefaultLanguage);
                    if (_dontDestroyOnLoad)
                        DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public static bool HasInstance
        {
            get { return _instance != null; }
        }

        public static void SetDontDestroyOnLoad()
        {
            _dontDestroyOnLoad = true;
            if (_instance != null)
                DontDestroyOnLoad(_instance.gameObject);
        }

        public string GetTextValue(string key)
        {
            string value;
            if (key != null && _texts.TryGetValue(key, out value))
                return value;
            Debug.LogWarning("No text for the key " + key);
            return null;
        }

        /// <summary>
        /// The device culture's name when a language file for it ships, else null.
        /// </summary>
        public string GetDeviceCultureIfSupported()
        {
            string culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return Resources.Load(LanguageFilePrefix + culture) != null ? culture : null;
        }

        public void ChangeLanguage(string language)
        {
            if (!LoadLanguage(language))
                return;
            if (OnChangeLanguage != null)
                OnChangeLanguage(this);
        }

        private bool LoadLanguage(string language)
        {
            TextAsset file = Resources.Load(LanguageFilePrefix + language) as TextAsset;
            if (file == null)
            {
                Debug.LogError("No language file for " + language);
                return false;
            }
            _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
            return true;
        }
    }
}
