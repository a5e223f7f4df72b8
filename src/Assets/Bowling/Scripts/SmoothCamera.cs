/*
 * Moves a camera after a target on each physics step. Follow eases the camera toward the target
 * plus the offset in _delta, which SetDeltaFollow or SetDeltaInitial chooses. Reset snaps the
 * camera back to its starting pose beside the target.
 */
using UnityEngine;

namespace Assets.Bowling.Scripts
{
    public class SmoothCamera : MonoBehaviour
    {
        public GameObject FollowCameraObject;
        public Transform Target;
        public float Speed = 1f;

        bool _lookForward = false;


        Vector3 _deltaFollow = new Vector3(0, 0.5f, -2f);
        Vector3 _deltaInitial = new Vector3(0, 1.8f, -1.7f);
        Quaternion _rotationInitial = new Quaternion(0.2f, 0f, 0f, 1f);

        /// <summary>
        /// Stays zero until SetDeltaFollow or SetDeltaInitial runs, so until then the camera eases
        /// onto the target itself.
        /// </summary>
        Vector3 _delta;

        // Use this for initialization
        void Start()
        {
        }

        void FixedUpdate()
        {
            // This runs before Target is tested, so past z 17 or below y -1 the camera stops
            // moving until Reset moves it back.
            if (transform.position.z >= 17f || transform.position.y <= -1)
            {
                GameEngine.Instance.UiController.FadeOutTiltHelper(0.3f);
                return;
            }

            if (Target)
            {
                Follow();
                if (_lookForward)
                    transform.LookAt(FollowCameraObject.transform);
            }
        }

        public void SetDeltaFollow()
        {
            _delta = _deltaFollow;
        }

        public void SetDeltaInitial()
        {
            _delta = _deltaInitial;
            _lookForward = false;
        }

        void Follow()
        {
            if (GameEngine.Instance.CameraFollow)
            {
                // Speed has no effect on motion here: the lerps use a fixed 0.1.
                Vector3 newPosition = transform.position;
                    
                Vector3 targetPosition = (Target.position + _delta);

                // Each step closes 10% of the remaining gap on each axis. From z 0 toward 10, the
                // camera goes to 1.0, then 1.9, then 2.71.
                newPosition.x = Mathf.Lerp(transform.position.x, targetPosition.x, 0.1f);
                newPosition.y = Mathf.Lerp(transform.position.y, targetPosition.y, 0.1f);
                newPosition.z = Mathf.Lerp(transform.position.z, targetPosition.z, 0.1f);

                // While recording, each followed step lowers the rotation's x by 0.002, so the
                // tilt grows with every fixed step.
                if (GameEngine.Instance.State == GameState.Recording)
                    transform.rotation = new Quaternion(transform.rotation.x - 0.002f, 
                                                        transform.rotation.y, 
                                                        transform.rotation.z, 
                                                        transform.rotation.w);

                transform.position = newPosition;
            }
        }

        public void Reset()
        {
            _lookForward = false;
            // Target must be set. The pose uses _deltaInitial directly, whatever _delta holds.
            transform.position = Target.position + _deltaInitial;
            transform.rotation = _rotationInitial;
        }
    }
}
