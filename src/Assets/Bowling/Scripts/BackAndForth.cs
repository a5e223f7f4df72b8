/*
 * Swings an object around the pose it had at Start, by Delta times the sine of time times Speed,
 * along y, along x or on its rotation. Each frame is computed from the stored start pose rather
 * than from the previous frame, so the motion does not drift.
 */
using UnityEngine;

namespace Assets.Bowling.Scripts
{
    public class BackAndForth : MonoBehaviour
    {
        #region Enum

        public enum Movement
        {
            Vertical,
            Horizontal,
            Rotate
        }

        #endregion
        #region Privates
        private Vector3 _startPos;
        private Quaternion _startRot;
        #endregion

        #region Publics
        public Movement MyMovement;
        public float Delta = 100;
        public float Speed = 2f;
        #endregion

        #region UnityCallbacks
        private void Start()
        {
            _startPos = transform.position;
            _startRot = transform.rotation;
        }
        private void Update()
        {
            if (MyMovement == Movement.Vertical)
            {
                var newPos = _startPos;
                // Speed is in radians per second: the default of 2 gives a period of about 3.14
                // seconds, swinging by plus or minus Delta.
                newPos.y += Delta * Mathf.Sin(Time.time * Speed);
                transform.position = newPos;
            }
            else if (MyMovement == Movement.Horizontal)
            {
                var newPos = _startPos;
                newPos.x += Delta*Mathf.Sin(Time.time*Speed);
                transform.position = newPos;
            }
            else
            {
                var newRot = _startRot;
                newRot.z += Delta * Mathf.Sin(Time.time * Speed);
                transform.rotation = newRot;
            }
        }
        #endregion
    }
}
