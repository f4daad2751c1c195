using UnityEngine;

namespace Game.Manager
{
    /// <summary>
    /// One dedicated audio channel handed out by AudioManager.CreateAudioPlayer. The AudioSource
    /// sits on AudioManager's own GameObject; the owner may change its volume freely, AudioManager
    /// never touches it after creation.
    /// </summary>
    public class AudioPlayer
    {
        /// <summary>
        /// The player's source. Null (destroyed) once RemoveAudio or AudioManager.Clear freed it.
        /// </summary>
        public AudioSource source;

        public AudioPlayer(AudioSource source)
        {
            this.source = source;
        }
    }
}
