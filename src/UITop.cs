/*
 * Labels the two target texts from the player's color using localized strings: red gets "You" on
 * the right and "Opponent" on the left, and blue the reverse. SetGameStateText replaces the state
 * text.
 */
using Assets.CookieBlast.Scripts.MyScripts;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UITop : MonoBehaviour
{
    public Text stateText, leftTargetText, rightTargetText;

    float progress1 = 0.33f, progress2 = 0.66f, progress3 = 1f, duration = 0.5f;

    float progress;
    int star1, star2, star3;
    bool greeting1, greeting2, greeting3;

    int start;
    int moves;

    // Use this for initialization
    void Start()
    {
        // Any other color leaves both labels as set in the scene.
        switch (GameEngine.Instance.PlayerColor)
        {
            case PLAYER_COLOR.RED:
                rightTargetText.text = LanguageManager.Instance.GetTextValue("You");

                leftTargetText.text = LanguageManager.Instance.GetTextValue("Opponent");
                break;
            case PLAYER_COLOR.BLUE:
                rightTargetText.text = LanguageManager.Instance.GetTextValue("Opponent");
                leftTargetText.text = LanguageManager.Instance.GetTextValue("You");
                break;
        }
    }

    public void SetGameStateText(string text)
    {
        stateText.text = text;
    }
}
