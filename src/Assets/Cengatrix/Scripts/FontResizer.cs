/*
 * Rescales the font size of the first child Text once at start, in proportion to the screen
 * height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Cengatrix.Scripts
{
    public class FontResizer : MonoBehaviour
    {
        private int _defaultTextComponentFontSize;
        private Text _textComponent;

        public float UiBaseScreenHeight;


        // Use this for initialization
        void Start()
        {
            _textComponent = GetComponentInChildren<Text>();
            _defaultTextComponentFontSize = _textComponent.fontSize;
            _textComponent.fontSize = GetScaledFontSize(_defaultTextComponentFontSize);
        }

        // Update is called once per frame
        void Update()
        {

        }

        int GetScaledFontSize(int baseFontSize)
        {
            // Screen.height is an int divided by a float, so the ratio keeps its fraction: a 1920
            // screen over a 1080 base with size 30 gives 53.3, rounded to 53.
            var scalingFactor = Screen.height / UiBaseScreenHeight;
            return Mathf.RoundToInt(baseFontSize * scalingFactor);
        }
    }
}
