/*
 * Throws the bowling ball from a swipe. A press on the ball records the start time and world
 * point. The release turns the swipe into a speed-based force, changes the state to Recording,
 * locks the user and sets Shoot, which blocks later presses and releases. A collision with a
 * box-tagged object marks the ball as fallen.
 */
using System;
using Assets.Common.Scripts;
using UnityEngine;

namespace Assets.Bowling.Scripts
{
    public class BallThrower : MonoBehaviour
    {
        #region Publics
        public float Factor = 700f;
        public float AccuracyFixer = 0.6f;
        public float MinTreshold = .5f;
        public float ForceMax = 6.3f;
        public float ForceMin = 5f;
        #endregion

        #region Privates
        private float _startTime;
        private Vector3 _startPos;
        private Rigidbody _rigidbody;
        private UiControllerBowling _uiController;
        #endregion

        #region UnityCallbacks
        private void Start()
        {
            _rigidbody = GetComponent<Rigidbody>();
            _uiController = GameObject.Find("Canvas").GetComponent<UiControllerBowling>();
        }

        private void Update()
        {
        }
        #endregion

        private void OnMouseDown()
        {
            // Presses are ignored while a throw is in flight, when the frame counter is 10, or
            // outside the user's turn.
            if (GameEngine.Instance.Shoot || GameEngine.Instance.CurrentFrame == 10 || GameEngine.Instance.State != GameState.MyTurn) return;
            GameEngine.Instance.BlinkCurrentFrame(false);
            _uiController.HideScore();
            _uiController.FadeOutAdjustHelper(.5f);
            if (GameEngine.Instance.CurrentFrame == 0 && GameEngine.Instance.ShootIndex == 0)
            {
                _uiController.FadeInThrowHelper(.5f);
            }
            _startTime = Time.time;
            _startPos = Input.mousePosition;
            // Setting z to the camera-to-ball z distance makes ScreenToWorldPoint return a point
            // at the ball's depth.
            _startPos.z = transform.position.z - Camera.main.transform.position.z;
            _startPos = Camera.main.ScreenToWorldPoint(_startPos);
        }
        private void OnMouseUp()
        {
            if (GameEngine.Instance.Shoot) return;
            _uiController.FadeOutThrowHelper(.5f);
            var endPos = Input.mousePosition;
            endPos.z = transform.position.z - Camera.main.transform.position.z;
            endPos = Camera.main.ScreenToWorldPoint(endPos);
            var dir = endPos - _startPos;
            // z is replaced by the full swipe length, and dividing by the time the press was held
            // turns it into a speed.
            dir.z = dir.magnitude;
            dir /= (Time.time - _startTime);
            // The camera looks down the lane, so a swipe up the screen moves the world point along
            // z; a tap or a sideways swipe hardly does, and is dropped.
            if (Math.Abs(_startPos.z-endPos.z)<0.1)
            {
                return;
            }
            // Speeds below MinTreshold are dropped and the rest are clamped to ForceMin through
            // ForceMax. Example: a swipe of length 2 in 0.25 s gives 8, which is clamped to 6.3,
            // for a forward force of 6.3 × 700 = 4410. x is not clamped.
            if (dir.z < MinTreshold)
            {
                return;
            }
            if (dir.z > ForceMax)
            {
                dir.z = ForceMax;
            }
            if (dir.z < ForceMin)
            {
                dir.z = ForceMin;
            }
            _rigidbody.AddForce(new Vector3(dir.x, 0, dir.z)*Factor);
            GameEngine.Instance.ChangeGameState(GameState.Recording);
            GameEngine.Instance.LockUser();
            GameEngine.Instance.Shoot = true;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag("box"))
            {
                GameEngine.Instance.BallFellDown = true;
            }
        }
    }
}
