using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// Moves the camera up and down after the top of the tower (GameEngine.TopPosition).
    /// </summary>
    public class SmoothCamera2D : MonoBehaviour
    {
        public static SmoothCamera2D Instance;

        /// <summary>
        /// Share of the remaining distance covered each second.
        /// </summary>
        public float FollowSpeed;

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
        }

        // Update is called once per frame
        void Update()
        {
            if (GameEngine.Instance == null)
                return;

            Vector3 position = transform.position;
            position.y = Mathf.Lerp(position.y, GameEngine.Instance.TopPosition, FollowSpeed * Time.deltaTime);
            transform.position = position;
        }
    }
}
