/*
 * Restarts a round: it stops the spawner, destroys the round's objects, resets block IDs and
 * clears the records, then enters MyTurn. IsPlayAgain is set first, so the round's later change to
 * None calls PlayAgain rather than PlayerMove.
 */
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    public class PlayAgain : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void RestartGame()
        {
            GameEngine.Instance.IsPlayAgain = true;

            BlockSpawner.Instance.StopSpawner();
            GameEngine.Instance.DestroyInGameObjects();
            BlockSpawner.Instance.ResetBlockId();
            PlaybackHandler.Instance.ClearBlockRecords();

            GameEngine.Instance.ChangeGameState(GameState.MyTurn);
        }
    }
}
