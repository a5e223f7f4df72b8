/*
 * Drives the bowling screen's UI. It localizes the game-state text, shows at most one of the win,
 * lose or draw panels, and writes the same score to all three. It fades the adjust, throw and tilt
 * helper images in and out, and slides "spare" and "strike" banners across the screen. Start sets
 * each share button's visibility from UnityJavaBridge's init message, so that bridge must exist
 * when this starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Assets.Common.Scripts;

namespace Assets.Bowling.Scripts
{
    public class UiControllerBowling : MonoBehaviour
    {

        [SerializeField]
        Text _gameStateText;

        [SerializeField]
        GameObject _winLosePanel;

        [SerializeField]
        GameObject _winPanel;

        [SerializeField]
        GameObject _losePanel;

        [SerializeField]
        GameObject _drawPanel;

        [SerializeField]
        GameObject[] _shareButtons;

        [SerializeField]
        Text _winScoreText;

        [SerializeField]
        Text _loseScoreText;

        [SerializeField]
        Text _drawScoreText;

        [SerializeField]
        public Image AdjustHelper;

        [SerializeField]
        public Image AdjustHelperLane;

        [SerializeField]
        public Image ThrowHelper;

        [SerializeField]
        public Image TiltHelper;

        [SerializeField]
        public Image SpareImage;

        [SerializeField]
        public Image StrikeImage;

        [SerializeField]
        private GameObject _scores;

        // Use this for initialization
        void Start()
        {
            foreach (var shareButton in _shareButtons)
            {
                shareButton.SetActive(UnityJavaBridge.Instance.initMessage.share_active);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Text must not be null. A blank or whitespace string clears the label, and any other
        /// string is used as a localization key rather than shown as is.
        /// </summary>
        public void UpdateGameStateText(string text)
        {
            if (text.Trim().Equals(string.Empty))
            {
                _gameStateText.text = string.Empty;
            }
            else
            {
                _gameStateText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(text);
            }
        }

        public void SetActiveWinLosePanel(bool active)
        {
            _winLosePanel.SetActive(active);
        }

        public void SetActiveWinScreen(bool active)
        {
            // Showing a panel first hides all three, so at most one result panel is visible.
            // Hiding only affects this panel.
            if (active)
            {
                InactivateAllScreens();
            }

            _winPanel.SetActive(active);
        }

        public void SetActiveLoseScreen(bool active)
        {
            if (active)
            {
                InactivateAllScreens();
            }

            _losePanel.SetActive(active);
        }

        public void SetActiveDrawScreen(bool active)
        {
            if (active)
            {
                InactivateAllScreens();
            }

            _drawPanel.SetActive(active);
        }

        public void InactivateAllScreens()
        {
            _winPanel.SetActive(false);
            _losePanel.SetActive(false);
            _drawPanel.SetActive(false);
        }

        /// <summary>
        /// All three labels get the score, so whichever panel is shown later is already current.
        /// </summary>
        public void UpdateScoreText(string score)
        {
            _winScoreText.text = score;
            _drawScoreText.text = score;
            _loseScoreText.text = score;
        }

        public void FadeOutAdjustHelper(float time)
        {
            // Alpha 0 hides the image and alpha 1 shows it, over time seconds and unaffected by
            // the time scale.
            AdjustHelper.CrossFadeAlpha(0, time, true);
            AdjustHelperLane.CrossFadeAlpha(0, time, true);
        }

        public void FadeInAdjustHelper(float time)
        {
            AdjustHelper.CrossFadeAlpha(1, time, true);
            AdjustHelperLane.CrossFadeAlpha(1, time, true);
        }

        public void FadeOutThrowHelper(float time)
        {
            ThrowHelper.CrossFadeAlpha(0, time, true);
        }

        public void FadeInThrowHelper(float time)
        {
            ThrowHelper.CrossFadeAlpha(1, time, true);
        }

        public void FadeOutTiltHelper(float time)
        {
            TiltHelper.CrossFadeAlpha(0, time, true);
        }

        public void FadeInTiltHelper(float time)
        {
            TiltHelper.CrossFadeAlpha(1, time, true);
        }

        public void HideScore()
        {
            // Scaling to zero hides the scores while their GameObject stays active.
            _scores.transform.localScale = Vector3.zero;
        }

        public void MoveInSpare()
        {
            // Starts fully transparent so the fade-in in the coroutine begins from nothing.
            SpareImage.CrossFadeAlpha(0f, 0f, true);
            StartCoroutine(MoveInSpareEnumerator());
        }

        /// <summary>
        /// The banner slides in from 400 units left over 0.5 s while fading in. The 1 s wait counts
        /// from that start, so it rests at the centre for about 0.5 s. It then slides 400 units
        /// right while fading out.
        /// </summary>
        IEnumerator MoveInSpareEnumerator()
        {
            StartCoroutine(Translation(SpareImage.transform, new Vector3(-400f, 0, 0), Vector3.zero, 0.5f));
            SpareImage.CrossFadeAlpha(1f, 0.5f, true);

            yield return new WaitForSeconds(1f);

            StartCoroutine(Translation(SpareImage.transform, Vector3.zero, new Vector3(400f, 0, 0), 0.5f));
            SpareImage.CrossFadeAlpha(0f, 0.5f, true);
        }

        public void MoveInStrike()
        {
            StrikeImage.CrossFadeAlpha(0f, 0f, true);
            StartCoroutine(MoveInStrikeEnumerator());
        }

        IEnumerator MoveInStrikeEnumerator()
        {
            StartCoroutine(Translation(StrikeImage.transform, new Vector3(-400f, 0, 0), Vector3.zero, 0.5f));
            StrikeImage.CrossFadeAlpha(1f, 0.5f, true);

            yield return new WaitForSeconds(1f);

            StartCoroutine(Translation(StrikeImage.transform, Vector3.zero, new Vector3(400f, 0, 0), 0.5f));
            StrikeImage.CrossFadeAlpha(0f, 0.5f, true);
        }

        IEnumerator Translation(Transform thisTransform, Vector3 startPos, Vector3 endPos, float time)
        {
            // For time 0.5 the rate is 2, so at 60 frames per second t grows by about 0.033 each
            // frame and the move takes about 30 frames. SmoothStep clamps t at 1, so the last
            // frame lands exactly on endPos even when t overshoots.
            var rate = 1.0f / time;

            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime * rate;
                thisTransform.localPosition = Vector3.Lerp(startPos, endPos, Mathf.SmoothStep(0f, 1f, t));
                yield return null;
            }
        }
    }
}
