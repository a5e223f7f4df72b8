/*
 * Drives the curling screen's overlay. It rebuilds the rows of ball icons for each colour, shows
 * both scores, moves the score texts and icon rows to screen corners depending on whether this
 * player created the game, and toggles the win, draw and lose panels. Showing one result panel
 * hides the other two first. SetScore writes into whichever result panel is currently shown, so it
 * has an effect only after a panel has been activated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Curling.Scripts.Controllers
{
    public class UIController : MonoBehaviour
    {
        public GameObject TopLeft;
        public GameObject TopRight;
        public GameObject BottomLeft;
        public GameObject BottomRight;

        public RectTransform yellowUISlot;
        public RectTransform greenUISlot;

        public GameObject yellowUIElement;
        public GameObject greenUIElement;

        public Text GreenText;
        public Text YellowText;

        [SerializeField]
        Text _gameStateText;

        [SerializeField]
        GameObject _winLosePanel;

        [SerializeField]
        GameObject _winPanel;

        [SerializeField]
        GameObject _drawPanel;

        [SerializeField]
        GameObject _losePanel;

        [SerializeField]
        Text _winScore;

        [SerializeField]
        Text _drawScore;

        [SerializeField]
        Text _lostScore;

        [SerializeField]
        GameObject[] _shareButtons;

        public void Start()
        {
            // The share buttons start visible or hidden according to the share_active flag of the
            // bridge's init message.
            SetActive_ShareButtons(Common.Scripts.UnityJavaBridge.Instance.initMessage.share_active);
        }

        public void updateBalls(List<float> yellowBalls, List<float> greenBalls)
        {
            // Destroy is deferred to the end of the frame, so the old icons disappear then. New
            // icons are built from the list, one per float, each scaled in x and y by that value.
            foreach (Transform child in yellowUISlot.transform) {
                Destroy(child.gameObject);
            }

            foreach (float scale in yellowBalls)
            {
                GameObject newBallUI = Instantiate(yellowUIElement);
                newBallUI.transform.localScale = new Vector3(scale, scale, newBallUI.transform.localScale.z);
                // Passing false keeps the local scale just set, rather than adjusting it to
                // preserve world scale under the new parent.
                newBallUI.transform.SetParent(yellowUISlot, false);
            }

            foreach (Transform child in greenUISlot.transform) {
                Destroy(child.gameObject);
            }

            foreach (float scale in greenBalls)
            {
                GameObject newBallUI = Instantiate(greenUIElement);
                newBallUI.transform.localScale = new Vector3(scale, scale, newBallUI.transform.localScale.z);
                newBallUI.transform.SetParent(greenUISlot, false);
            }
        }

        public void UpdateScores(int greenPoints, int yellowPoints)
        {
            GreenText.text = string.Empty + greenPoints;
            YellowText.text = string.Empty + yellowPoints;
        }

        /// <summary>
        /// An isCreator of 1 puts the green score bottom-right, the yellow score top-left, the
        /// green icons bottom-left and the yellow icons top-right; any other value moves each to
        /// the opposite corner. The camera keeps the x and y components of its current rotation,
        /// and z and w are written directly.
        /// </summary>
        public void SwitchCameraTo(int isCreator)
        {
            Camera mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
            Quaternion initRotation = mainCam.transform.rotation;
            if (isCreator == 1)
            {
                mainCam.transform.rotation = new Quaternion(initRotation.x, initRotation.y, 0, 0);
                GreenText.gameObject.transform.SetParent(BottomRight.transform, false);
                YellowText.gameObject.transform.SetParent(TopLeft.transform, false);
                yellowUISlot.gameObject.transform.SetParent(TopRight.transform, false);
                greenUISlot.gameObject.transform.SetParent(BottomLeft.transform, false);
            }
            else
            {
                mainCam.transform.rotation = new Quaternion(initRotation.x, initRotation.y, 180, 0);
                GreenText.gameObject.transform.SetParent(TopLeft.transform, false);
                YellowText.gameObject.transform.SetParent(BottomRight.transform, false);
                yellowUISlot.gameObject.transform.SetParent(BottomLeft.transform, false);
                greenUISlot.gameObject.transform.SetParent(TopRight.transform, false);
            }
        }

        public void SetActive_ShareButtons(bool active)
        {
            foreach (GameObject go in _shareButtons)
            {
                go.SetActive(active);
            }
        }

        public void UpdateGameStateText(string text)
        {
            _gameStateText.text = text;
        }

        public void SetActiveWinLosePanel(bool active)
        {
            _winLosePanel.SetActive(active);
        }

        /// <summary>
        /// Showing a panel hides all three first, so at most one is left on; passing false hides
        /// only this panel.
        /// </summary>
        public void SetActiveWinScreen(bool active)
        {
            if (active)
            {
                InactivateAllScreens();
            }
            _winPanel.SetActive(active);
        }

        public void SetActiveDrawScreen(bool active)
        {
            if (active)
            {
                InactivateAllScreens();
            }
            _drawPanel.SetActive(active);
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
            _drawPanel.SetActive(false);
            _losePanel.SetActive(false);
        }

        /// <summary>
        /// Puts the creator's colour first: green for isCreator 1, yellow otherwise. For example,
        /// green 3, yellow 1 and isCreator 0 give "1 - 3". The win, draw and lose panels are
        /// checked in that order, and if none is active nothing is written.
        /// </summary>
        public void SetScore(int greenScore, int yellowScore, int isCreator)
        {
            Text scoreToChange = null;
            string score;
            if (isCreator == 1)
            {
                score = greenScore + " - " + yellowScore;
            }
            else
            {
                score = yellowScore + " - " + greenScore;
            }

            if (_winPanel.activeSelf)
            {
                scoreToChange = _winScore;
            }
            else if (_drawPanel.activeSelf)
            {
                scoreToChange = _drawScore;
            }
            else if (_losePanel.activeSelf)
            {
                scoreToChange = _lostScore;
            }

            if (scoreToChange != null)
            {
                scoreToChange.text = score;
            }
        }
    }
}
