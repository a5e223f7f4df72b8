using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// Kill zone below the play area; anything entering it is destroyed.
    /// </summary>
    public class Hell : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            Block block = other.gameObject.GetComponent<Block>();

            // Replay-only blocks, and anything else that is no block, are removed without
            // affecting the game state.
            if (!block)
            {
                Destroy(other.gameObject);
                return;
            }

            // Losing the active block loses the game.
            if (block.IsActive())
            {
                Destroy(other.gameObject);
                GameEngine.Instance.ChangeGameState(GameState.LostGame);
            }

            // Any block falling while the tower is checked for stability also loses.
            if (GameEngine.Instance.GameState == GameState.CheckThresholds)
            {
                GameEngine.Instance.ChangeGameState(GameState.LostGame);
            }

            Destroy(other.gameObject);

        }
    }
}
