/*
 * Plays sounds for code that has no AudioSource of its own, through one shared source on an object
 * that survives scene loads and is created at the first sound.
 */
using UnityEngine;

namespace Audio
{
    public static class AudioManager
    {
        private static AudioSource source;

        /// <summary>
        /// Plays the item's clip once, over any sound already playing; an item without a clip is
        /// silent.
        /// </summary>
        public static AudioSource Play(AudioItem item)
        {
            if (item == null || item.clip == null)
                return null;

            if (source == null)
            {
                GameObject holder = new GameObject("AudioManager");
                Object.DontDestroyOnLoad(holder);
                source = holder.AddComponent<AudioSource>();
            }

            source.PlayOneShot(item.clip, item.volume);
            return source;
        }
    }
}
