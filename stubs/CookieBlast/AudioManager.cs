// Stand-in for the bought match-3 kit's AudioManager: the scene's instance and its button click,
// which the stand-in does not play (there is no sound here).
using UnityEngine;

namespace Assets.CookieBlast.Scripts
{
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager instance;

        void Awake()
        {
            instance = this;
        }

        public void ButtonClickAudio()
        {
        }
    }
}
