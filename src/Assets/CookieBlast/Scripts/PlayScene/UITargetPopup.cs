/*
 * Fills the target popup once the game engine reports that its start has finished. It sets the
 * localized title and hides all four target objects. Then it shows Target1 for a blue player or
 * Target2 for a red one.
 */
using System.Collections;
using Assets.CookieBlast.Scripts.MyScripts;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Assets.CookieBlast.Scripts.PlayScene
{
    public class UITargetPopup : MonoBehaviour
    {
        public GameObject Target1, Target2, Target3, Target4;
        public Text TargetTitle;

        // Use this for initialization
        void Start()
        {
            StartCoroutine(StartCo());
        }

        IEnumerator StartCo()
        {
            // Polls once per frame. If StartFinished never becomes true, the popup is never
            // filled.
            while (!GameEngine.Instance.StartFinished)
                yield return null;

            TargetTitle.text = LanguageManager.Instance.GetTextValue("Target");
            Target1.SetActive(false);
            Target2.SetActive(false);
            Target3.SetActive(false);
            Target4.SetActive(false);

            // Any other color leaves every target hidden.
            switch (GameEngine.Instance.PlayerColor)
            {
                case PLAYER_COLOR.BLUE:
                    Target1.SetActive(true);
                    break;
                case PLAYER_COLOR.RED:
                    Target2.SetActive(true);
                    break;
            }
        }
    }
}
