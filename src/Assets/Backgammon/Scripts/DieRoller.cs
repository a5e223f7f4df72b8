using System.Collections;
using UnityEngine;

namespace Assets.Backgammon.Scripts
{
    /// <summary>
    /// One die: shows a short roll, settles on a value 1-6 and hands it to the GameEngine.
    /// </summary>
    public class DieRoller : MonoBehaviour
    {
        #region Public References
        /// <summary>
        /// 1 or 2: the die's place in GameEngine.AddMove. The opponent's dice only show sprites.
        /// </summary>
        public int DieNo;
        public SpriteRenderer SpriteRenderer;
        /// <summary>
        /// The faces 1-6 in order, so value v shows DiceSprites[v - 1].
        /// </summary>
        public Sprite[] DiceSprites;
        #endregion

        #region UnityCallbacks
        private void Start()
        {

        }

        private void Update()
        {

        }
        #endregion

        public void Roll()
        {
            StartCoroutine(RollCoroutine());
        }

        /// <summary>
        /// Cycles the faces for half a second before the value is known. The value reaches
        /// AddMove only after that, so the roll button has already switched to DiceRolling.
        /// </summary>
        private IEnumerator RollCoroutine()
        {
            for (var i = 0; i < 10; i++)
            {
                SpriteRenderer.sprite = DiceSprites[i % DiceSprites.Length];
                yield return new WaitForSeconds(0.05f);
            }
            var value = Random.Range(1, 7);
            SpriteRenderer.sprite = DiceSprites[value - 1];
            GameEngine.Instance.AddMove(value, DieNo);
        }
    }
}
