using UnityEngine;

namespace Assets.Backgammon.Scripts
{
    /// <summary>
    /// Plays the board's sounds from the AudioSource on the same object.
    /// </summary>
    public class AudioManagerBackgammon : MonoBehaviour
    {
        public static AudioManagerBackgammon instance;

        #region Privates
        private AudioSource _audioSource;
        #endregion

        #region UnityCallbacks
        private void Awake()
        {
            instance = this;
            _audioSource = GetComponent<AudioSource>();
        }
        #endregion

        /// <summary>
        /// Plays the dice sound, the clip set on the AudioSource in the scene.
        /// </summary>
        public void RollDiceAudio()
        {
            _audioSource.Play();
        }
    }
}
