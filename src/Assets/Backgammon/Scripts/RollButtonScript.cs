/*
 * Rolls both dice when the button is clicked during the user's turn, after playing the roll sound
 * and clearing the engine's available moves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Backgammon.Scripts
{
    public class RollButtonScript : MonoBehaviour
    {
        #region Public References
        public DieRoller Die1Roller;
        public DieRoller Die2Roller;
        #endregion

        #region UnityCallbacks
        private void Start()
        {
            
        }

        private void Update()
        {
            
        }

        private void OnMouseDown()
        {
            if (GameEngine.Instance.GetGameState().Equals(GameState.MyTurn))
            {
                AudioManagerBackgammon.instance.RollDiceAudio();
                GameEngine.Instance.AvailableMoves.Clear();
                Die1Roller.Roll();
                Die2Roller.Roll();
                // Switching to DiceRolling ends the MyTurn state, so later clicks are ignored
                // until the engine returns to MyTurn.
                GameEngine.Instance.ChangeGameState(GameState.DiceRolling);
            }
        }
        #endregion
    }
}
