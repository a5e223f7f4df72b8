using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// Ground object; its collision handler does nothing.
    /// </summary>
    public class Floor : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnCollisionEnter2D(Collision2D col)
        {
        }
    }
}
