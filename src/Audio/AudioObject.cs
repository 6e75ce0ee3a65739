/*
 * One sound being played: an object with its own AudioSource, placed in the world and reused by
 * AudioManager once its sound has ended.
 */
using UnityEngine;

namespace Audio
{
    public class AudioObject : MonoBehaviour
    {
        private AudioSource source;

        public bool IsPlaying
        {
            get { return source != null && source.isPlaying; }
        }

        public void Play(AudioItem item)
        {
            if (source == null)
                source = gameObject.AddComponent<AudioSource>();
            source.clip = item.clip;
            source.volume = item.volume;
            source.Play();
        }

        public void Stop()
        {
            if (source != null)
                source.Stop();
        }
    }
}
