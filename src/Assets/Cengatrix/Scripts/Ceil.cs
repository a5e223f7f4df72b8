/*
 * Follows the same top-centre viewport point as the spawner every frame; its stay-trigger handler
 * returns early for any collider whose object is not tagged T_Block.
 */
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    public class Ceil : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
        
        }

        // Update is called once per frame
        void Update()
        {
            transform.position =
                SmoothCamera2D.Instance.gameObject.GetComponent<Camera>().ViewportToWorldPoint(
                new Vector3(0.5f, 1, 10));
        }

        void OnTriggerStay2D(Collider2D other)
        {
            if (other.gameObject.tag != "T_Block")
                return;
        }
    }
}
