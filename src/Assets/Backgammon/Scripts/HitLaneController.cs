/*
 * Keeps a hit lane in step with the UI. The object's tag picks whether the user's or the
 * opponent's hit counter shows its child count, and every child checker is flagged as hit and
 * passed to Move with the same fixed vector. The canvas UIController is found in Awake, so it must
 * exist before Start runs the first adjustment.
 */
using UnityEngine;

namespace Assets.Backgammon.Scripts
{
    public class HitLaneController : MonoBehaviour
    {
        #region Privates
        private UIController _uiController;
        #endregion

        #region UnityCallbacks
        private void Awake()
        {
            _uiController = GameObject.Find("Canvas").GetComponent<UIController>();
        }

        private void Start()
        {
            AdjustChildren(0.01f);
        }

        private void Update()
        {

        }
        #endregion

        public void AdjustChildren(float time)
        {
            if (transform.CompareTag("HitLaneUser"))
            {
                _uiController.UpdateUserHitCountText(transform.childCount);
            }
            else
            {
                _uiController.UpdateOpponentHitCountText(transform.childCount);
            }

            // The counter is updated before this check, so a lane that has just emptied clears its
            // label.
            if (transform.childCount == 0)
            {
                return;
            }

            foreach (Transform child in transform)
            {
                child.GetComponent<CheckerController>().IsHit = true;
                child.GetComponent<CheckerController>().Move(new Vector3(-0.35f, 0, -1f), time);
            }
        }
    }
}
