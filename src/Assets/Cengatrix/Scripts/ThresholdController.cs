using System.Collections.Generic;
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// Keeps the blocks that are still moving; once the game checks the tower and none is left,
    /// the tower is stable and the move is over.
    /// </summary>
    public class ThresholdController : MonoBehaviour
    {
        public static ThresholdController Instance;

        /// <summary>
        /// Seconds a block must stay still in a row before it no longer counts as moving.
        /// </summary>
        public float TimeToBeWaitedDefault;

        private List<GameObject> _movingGameObjects;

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

            _movingGameObjects = new List<GameObject>();
        }

        // Update is called once per frame
        void Update()
        {
            if (GameEngine.Instance.GameState != GameState.CheckThresholds)
                return;

            // Destroyed blocks no longer move.
            _movingGameObjects.RemoveAll(go => go == null);

            // None sends the move.
            if (_movingGameObjects.Count == 0)
                GameEngine.Instance.ChangeGameState(GameState.None);
        }

        /// <summary>
        /// Duplicates are ignored.
        /// </summary>
        public void RegisterMovingGameObject(GameObject go)
        {
            if (!_movingGameObjects.Contains(go))
                _movingGameObjects.Add(go);
        }

        public void UnregisterMovingGameObject(GameObject go)
        {
            _movingGameObjects.Remove(go);
        }
    }
}
