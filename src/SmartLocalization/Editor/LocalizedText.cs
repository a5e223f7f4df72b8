using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    /// <summary>
    /// This script handles changing the language on a Text object.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        /// <summary>
        /// Filled in Start from the required Text component.
        /// </summary>
        private Text textObject;

        public string localizedKey = "INSERT_KEY_HERE";

        private void Start()
        {
            textObject = GetComponent<Text>();
            LanguageManager languageManager = LanguageManager.Instance;
            languageManager.OnChangeLanguage += OnChangeLanguage;
            // Called once directly so the text is set at start, not only on a later language
            // change.
            OnChangeLanguage(languageManager);
        }

        private void OnDestroy()
        {
            // Unsubscribes so the manager never calls back into a destroyed component.
            if (LanguageManager.HasInstance)
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }

        //Change the content of the Text field when the OnChangeLanguage event is called
        private void OnChangeLanguage(LanguageManager languageManager)
        {
            // Reads the singleton rather than the argument it is given.
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }
    } //End of class
}
