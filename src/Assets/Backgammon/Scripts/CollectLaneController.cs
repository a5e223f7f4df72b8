using UnityEngine;

namespace Assets.Backgammon.Scripts
{
    /// <summary>
    /// The borne-off stack of one colour; stacks its child checkers from its bottom edge and shows a
    /// highlight helper sprite while bearing off is possible.
    /// </summary>
    public class CollectLaneController : MonoBehaviour
    {
        #region Publics
        public GameColor LaneColor;
        public GameObject LaneHelper;
        public Sprite LanePossibleSprite;
        public Sprite LaneDoneSprite;
        #endregion

        #region Privates
        private LaneController.SpriteState _spriteState;
        #endregion

        #region UnityCallbacks
        private void Awake()
        {
            SetSpriteState(LaneController.SpriteState.Neutral);
        }

        private void Update()
        {

        }
        #endregion

        public void SetSpriteState(LaneController.SpriteState spriteState)
        {
            if (spriteState.Equals(LaneController.SpriteState.Possible))
            {
                LaneHelper.transform.GetComponent<SpriteRenderer>().sprite = LanePossibleSprite;
                LaneHelper.transform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
            else if (spriteState.Equals(LaneController.SpriteState.Done))
            {
                LaneHelper.transform.GetComponent<SpriteRenderer>().sprite = LaneDoneSprite;
                LaneHelper.transform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
            else
            {
                LaneHelper.transform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            }
            _spriteState = spriteState;
        }

        public LaneController.SpriteState GetSpriteState()
        {
            return _spriteState;
        }

        public void AdjustChildren(float time)
        {
            // As on the points, local y is relative to the lane: -0.5 is the bottom edge and 0.5
            // the top, so 15 checkers fill it in equal slices; later ones draw on top.
            var i = 0;
            foreach (Transform child in transform)
            {
                child.GetComponent<CheckerController>().Move(new Vector3(0, -0.5f + (i + 0.5f) / 15f, -1 * (i + 2)), time);
                i++;
            }
        }
    }
}
