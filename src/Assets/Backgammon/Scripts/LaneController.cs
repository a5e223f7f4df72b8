/*
 * Manages one board lane. The first child checker sets the lane's color, which is Gray when the
 * lane is empty. The children are stacked from one end of the lane and squeezed together when they
 * would overflow it. A helper sprite shows a possible, done or hidden state. Awake hides the
 * helper, measures the lane and helper from their renderer bounds, lays out the starting checkers,
 * and then places the helper at the end where the stack begins. Lanes numbered below 12 are
 * mirrored: they stack downward from the +y end, and their helper is rotated half a turn.
 */
using UnityEngine;

namespace Assets.Backgammon.Scripts
{
    public class LaneController : MonoBehaviour
    {
        #region Enums
        public enum SpriteState
        {
            Possible,
            Done,
            Neutral
        }
        #endregion

        #region Publics
        public int LaneNo;
        public GameColor LaneColor;
        public GameObject LaneHelper;
        public Sprite LanePossibleSprite;
        public Sprite LaneDoneSprite;
        #endregion

        #region Privates
        private float _laneHeight;
        private float _laneHelperHeight;
        private SpriteState _spriteState;
        #endregion

        #region UnityCallbacks
        private void Awake()
        {
            SetLaneSprite(SpriteState.Neutral);
            // Both heights must be read before AdjustChildren, which divides by _laneHeight.
            _laneHeight = transform.GetComponent<SpriteRenderer>().bounds.size.y;
            _laneHelperHeight = LaneHelper.transform.GetComponent<SpriteRenderer>().bounds.size.y;
            AdjustChildren(0.01f);
            if (LaneNo < 12)
            {
                LaneHelper.transform.Rotate(Vector3.forward * 180);
                // The helper stays on the lane's x and is shifted by half the height difference
                // toward the lane's +y end, at z -20.
                LaneHelper.transform.position = new Vector3(transform.position.x,
                    transform.position.y + (_laneHeight - _laneHelperHeight) / 2, -20);
            }
            else
            {
                LaneHelper.transform.position = new Vector3(transform.position.x,
                    transform.position.y - (_laneHeight - _laneHelperHeight) / 2, -20);
            }
        }

        private void Update()
        {
            
        }
        #endregion

        /// <summary>
        /// Possible and Done swap in their own sprite at full opacity. Neutral only makes the
        /// helper transparent and keeps whatever sprite it last had.
        /// </summary>
        public void SetLaneSprite(SpriteState spriteState)
        {
            if (spriteState.Equals(SpriteState.Possible))
            {
                LaneHelper.transform.GetComponent<SpriteRenderer>().sprite = LanePossibleSprite;
                LaneHelper.transform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                _spriteState = SpriteState.Possible;
            }
            else if (spriteState.Equals(SpriteState.Done))
            {
                LaneHelper.transform.GetComponent<SpriteRenderer>().sprite = LaneDoneSprite;
                LaneHelper.transform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                _spriteState = SpriteState.Done;
            }
            else
            {
                LaneHelper.transform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                _spriteState = SpriteState.Neutral;
            }
        }

        public void AdjustChildren(float time)
        {
            if (transform.childCount == 0)
            {
                LaneColor = GameColor.Gray;
                return;
            }
            LaneColor = transform.GetChild(0).GetComponent<CheckerController>().Color;
            var childHeight = transform.GetChild(0).transform.GetComponent<SpriteRenderer>().bounds.size.y;
            var i = 0;
            // Height beyond the lane is shared among the gaps between checkers. Example: a lane of
            // 10, checkers of 2 and seven checkers give (14 - 10) / 6 ≈ 0.667, a step of ≈1.333,
            // so centers run from 4 to -4 and the stack fits exactly. Five or fewer checkers give
            // zero overlap, and the divisor of 1 for a single checker avoids dividing by zero.
            var overlap = Mathf.Max(0, childHeight * transform.childCount - _laneHeight) / (transform.childCount == 1 ? 1 : transform.childCount - 1);
            foreach (Transform child in transform)
            {
                if (LaneNo < 12)
                {
                    // The y value is the offset from the lane center as a fraction of the lane
                    // height, and each later checker gets a z one step further negative.
                    child.GetComponent<CheckerController>().Move(new Vector3(0,
                        ((_laneHeight / 2) - (i * (childHeight - overlap)) - (childHeight / 2)) / _laneHeight,
                        -1 * (i + 2)), time);
                }
                else
                {
                    child.GetComponent<CheckerController>().Move(new Vector3(0,
                        ((-1 * _laneHeight / 2) + (i * (childHeight - overlap)) + (childHeight / 2)) / _laneHeight,
                        -1 * (i + 2)), time);
                }
                i++;
            }
        }

        public SpriteState GetSpriteState()
        {
            return _spriteState;
        }
    }
}
