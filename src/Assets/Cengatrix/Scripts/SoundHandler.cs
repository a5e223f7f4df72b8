/*
 * Plays the game's sound effects: each public Play method hands its Inspector-assigned clip to one
 * private helper, which plays it on the AudioSource fetched in Awake, so Awake must run before any
 * sound is played.
 */
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// Plays the game's sound effects through the AudioSource on its object.
    /// </summary>
    public class SoundHandler : MonoBehaviour
    {
        /// <summary>
        /// The first SoundHandler to wake keeps this slot; a later copy destroys its own object, so
        /// callers reach the first one's clips and source.
        /// </summary>
        public static SoundHandler Instance;

        public AudioClip RotateSound;
        public AudioClip SwipeSound;
        public AudioClip BlockTouchSound;
        public AudioClip TapToContinueSound;
        public AudioClip LoseSound;
        public AudioClip WinSound;

        private AudioSource _audioSource;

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

            // PlaySound plays through this source, so the object needs an AudioSource component.
            _audioSource = GetComponent<AudioSource>();
        }

        public void PlayRotateSound()
        {
            PlaySound(RotateSound);
        }

        public void PlaySwipeSound()
        {
            PlaySound(SwipeSound);
        }

        public void PlayBlockTouchSound()
        {
            PlaySound(BlockTouchSound);
        }

        public void PlayTapToContinueSound()
        {
            PlaySound(TapToContinueSound);
        }

        public void PlayLoseSound()
        {
            PlaySound(LoseSound);
        }

        public void PlayWinSound()
        {
            PlaySound(WinSound);
        }

        /// <summary>
        /// A sound without a clip is skipped.
        /// </summary>
        private void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets sounds overlap rather than cutting off one still playing.
            if (clip != null)
                _audioSource.PlayOneShot(clip);
        }
    }
}
