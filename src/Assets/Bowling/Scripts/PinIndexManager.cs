/*
 * Shows or hides pin indicators, which are the children of this transform. Reset reactivates every
 * child, and DisablePinIndex hides the child at a zero-based index.
 */
using UnityEngine;

namespace Assets.Bowling.Scripts
{
    public class PinIndexManager : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Reset()
        {
            foreach (Transform child in transform)
                child.gameObject.SetActive(true);
        }

        public void DisablePinIndex(int index)
        {
            var pin = transform.GetChild(index);
            pin.gameObject.SetActive(false);
        }
    }
}
