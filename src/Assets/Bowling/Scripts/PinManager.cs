using UnityEngine;

namespace Assets.Bowling.Scripts
{
    public class PinManager : MonoBehaviour
    {
        public int PinNo;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Only a hit by the ball starts pin recording; pin-on-pin or lane contacts leave
        /// RecordPins unchanged.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject == GameEngine.Instance.Ball)
            {
                GameEngine.Instance.RecordPins = true;
            }
        }
    }
}
