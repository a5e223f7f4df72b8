/*
 * Owns the backgammon canvas widgets and sets them: the localized game-state caption, the two hit
 * counters and the win and lose panels. Start localizes the dice button label and shows or hides
 * every share button according to the bridge's init message.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Common.Scripts;
using SmartLocalization;

namespace Assets.Backgammon.Scripts
{
    public class UIController : MonoBehaviour
    {
        #region Public References
        [SerializeField]
        private Image _gameStateTextImage;
        [SerializeField]
        private Text _gameStateText;
        [SerializeField]
        private Text _opponentHitCountText;
        [SerializeField]
        private Text _userHitCountText;
        [SerializeField]
        private GameObject _winLosePanel;
        [SerializeField]
        private GameObject _winPanel;
        [SerializeField]
        private GameObject _losePanel;
        [SerializeField]
        private Text _rollDiceText;
        [SerializeField]
        private GameObject[] _shareButtons;
        #endregion

        #region UnityCallbacks
        private void Start()
        {
            _rollDiceText.text = LanguageManager.Instance.GetTextValue("DICE");
            foreach (var shareButton in _shareButtons)
            {
                shareButton.SetActive(UnityJavaBridge.Instance.initMessage.share_active);
            }
        }

        private void Update()
        {
            
        }
        #endregion

        public void UpdateGameStateText(string text)
        {
            // The argument is a localization key, and the caption's backing image is shown only
            // when that key is non-empty.
            _gameStateTextImage.enabled = !text.Equals(string.Empty);
            _gameStateText.text = LanguageManager.Instance.GetTextValue(text);
        }

        public void UpdateOpponentHitCountText(int count)
        {
            // A count of zero shows an empty label rather than 0.
            _opponentHitCountText.text = count == 0 ? string.Empty : count.ToString();
        }

        public void UpdateUserHitCountText(int count)
        {
            _userHitCountText.text = count == 0 ? string.Empty : count.ToString();
        }

        public void SetActiveWinLosePanel(bool active)
        {
            // Only the container's active state changes; the win and lose panels keep theirs.
            _winLosePanel.SetActive(active);
        }

        public void SetActiveWinScreen(bool active)
        {
            // Showing one result panel first hides both, so win and lose are never shown together.
            // Hiding one leaves the other as it was.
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

        public void InactivateAllScreens()
        {
            _winPanel.SetActive(false);
            _losePanel.SetActive(false);
        }
    }
}
