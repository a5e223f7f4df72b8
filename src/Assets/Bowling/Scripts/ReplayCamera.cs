using UnityEngine;

namespace Assets.Bowling.Scripts
{
    public class ReplayCamera : MonoBehaviour
    {
        public GameObject Ball;

        // Use this for initialization
        void Start()
        {
            Ball = GameEngine.Instance.Ball;
        }

        // Update is called once per frame
        void Update()
        {
            // Only aims at the ball while the engine says the camera follows; otherwise the replay
            // camera keeps its last rotation.
            if (GameEngine.Instance.CameraFollow)
                transform.LookAt(Ball.transform);
        }
    }
}
