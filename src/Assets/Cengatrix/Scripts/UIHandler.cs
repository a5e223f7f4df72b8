using UnityEngine;
using UnityEngine.UI;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// Shows one message at a time on the canvas: the tap text (orange or blue) or the blue, red or
    /// green background with its text; and the replay speed control while replaying.
    /// </summary>
    public class UIHandler : MonoBehaviour
    {
        public static UIHandler Instance;

        [Header("Tap Text")]
        public GameObject TapText;
        public Text TapTextText;
        public Color OrangeColor = new Color(1f, 0.55f, 0f);
        public Color BlueColor = new Color(0.2f, 0.5f, 1f);

        [Header("Backgrounds")]
        public GameObject BlueBg;
        public Text BlueBgText;
        public GameObject RedBg;
        public Text RedBgText;
        public GameObject GreenBg;
        public Text GreenBgText;

        [Header("Replay Speed")]
        public GameObject ReplaySpeed;
        public Text ReplaySpeedText;
        /// <summary>
        /// The control goes round from 0 (every sample) up to this factor.
        /// </summary>
        public int MaxReplaySpeedFactor;

        // Use this for initialization
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            InactivateAll();
        }

        public void InactivateAll()
        {
            TapText.SetActive(false);
            BlueBg.SetActive(false);
            RedBg.SetActive(false);
            GreenBg.SetActive(false);
            ReplaySpeed.SetActive(false);
        }

        #region Tap Text

        /// <summary>
        /// Showing it hides the other messages.
        /// </summary>
        public void SetActiveTapText(bool active)
        {
            if (active)
                InactivateAll();

            TapText.SetActive(active);
        }

        public void SetTapTextOrangeText(string text)
        {
            TapTextText.color = OrangeColor;
            TapTextText.text = text;
        }

        public void SetTapTextBlueText(string text)
        {
            TapTextText.color = BlueColor;
            TapTextText.text = text;
        }

        #endregion

        #region Backgrounds

        public void SetActiveBlueBg(bool active)
        {
            if (active)
                InactivateAll();

            BlueBg.SetActive(active);
        }

        public void SetBlueBgText(string text)
        {
            BlueBgText.text = text;
        }

        public void SetActiveRedBg(bool active)
        {
            if (active)
                InactivateAll();

            RedBg.SetActive(active);
        }

        public void SetRedBgText(string text)
        {
            RedBgText.text = text;
        }

        public void SetActiveGreenBg(bool active)
        {
            if (active)
                InactivateAll();

            GreenBg.SetActive(active);
        }

        public void SetGreenBgText(string text)
        {
            GreenBgText.text = text;
        }

        #endregion

        #region Replay Speed

        public void SetActiveReplaySpeed(bool active)
        {
            ReplaySpeed.SetActive(active);

            if (active)
                ShowReplaySpeed();
        }

        /// <summary>
        /// Called by the replay speed button: the next factor (after the highest, back to 0),
        /// saved for the next start.
        /// </summary>
        public void ChangeReplaySpeed()
        {
            var factor = PlaybackHandler.Instance.ReplaySpeedFactor + 1;
            PlaybackHandler.Instance.ReplaySpeedFactor = factor > MaxReplaySpeedFactor ? 0 : factor;

            GameData.Instance.SaveGameData();

            ShowReplaySpeed();
        }

        /// <summary>
        /// Factor 0 is shown as x1, factor 1 as x2, and so on.
        /// </summary>
        private void ShowReplaySpeed()
        {
            ReplaySpeedText.text = "x" + (PlaybackHandler.Instance.ReplaySpeedFactor + 1);
        }

        #endregion
    }
}
