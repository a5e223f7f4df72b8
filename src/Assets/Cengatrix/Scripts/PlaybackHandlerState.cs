using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// The Playback state.
    /// </summary>
    public enum PlaybackHandlerState
    {
        /// <summary>
        /// The idle.
        /// </summary>
        Idle,

        /// <summary>
        /// The recording.
        /// </summary>
        Recording,

        /// <summary>
        /// The playing.
        /// </summary>
        Playing
    }
}
