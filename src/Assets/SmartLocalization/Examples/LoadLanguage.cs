using UnityEngine;
using SmartLocalization;

namespace SmartLocalization.Examples
{
    public class LoadLanguage : MonoBehaviour
    {
        public string EditorDefaultLang;
        public bool SetToEditorDefault = false;

        // Use this for initialization
        void Awake()
        {
            // Keeps the language manager alive across scene loads.
            LanguageManager.SetDontDestroyOnLoad();

            //get the language manager instance
            var languageManager = LanguageManager.Instance;

            //check if the device's language is supported by the application, if so use it
            var thisLanguage = languageManager.GetDeviceCultureIfSupported();
            // Uses the device culture when the app supports it, otherwise keeps the manager's
            // default. SetToEditorDefault below runs last and overrides either choice.
            if (thisLanguage != null)
            {
                languageManager.ChangeLanguage(thisLanguage);
            }
            else
            {
                Debug.Log("The device language is not available in the current application. Loading default.");
            }

            //override the device's language setting and always load in a pre-set language (for debugging purposes)
            if (SetToEditorDefault)
                languageManager.ChangeLanguage(EditorDefaultLang);

        }

        void OnDestroy()
        {
            // HasInstance is checked first so teardown does not go through Instance when no
            // manager exists.
            if (LanguageManager.HasInstance)
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }

        void OnChangeLanguage(LanguageManager thisLanguageManager)
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
