/*
 * Plays sounds for code that has no AudioSource of its own. Each sound gets an AudioObject at the
 * asked place, optionally parented; an object whose sound has ended is reused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    public static class AudioManager
    {
        private static List<AudioObject> objects = new List<AudioObject>();

        public static AudioObject Play(AudioItem item)
        {
            return Play(item, Vector3.zero, null);
        }

        public static AudioObject Play(AudioItem item, Transform parent)
        {
            return Play(item, parent.position, parent);
        }

        public static AudioObject Play(AudioItem item, Vector3 worldPosition)
        {
            return Play(item, worldPosition, null);
        }

        /// <summary>
        /// Plays the item's clip at the position; an item without a clip is silent and gives null.
        /// </summary>
        public static AudioObject Play(AudioItem item, Vector3 worldPosition, Transform parent)
        {
            if (item == null || item.clip == null)
                return null;

            objects.RemoveAll(o => o == null);
            AudioObject audio = objects.Find(o => !o.IsPlaying);
            if (audio == null)
            {
                audio = new GameObject("AudioObject").AddComponent<AudioObject>();
                objects.Add(audio);
            }

            audio.transform.parent = parent;
            audio.transform.position = worldPosition;
            audio.Play(item);
            return audio;
        }
    }
}
