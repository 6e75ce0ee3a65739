/*
 * A sound to play: its clip and the volume it plays at.
 */
using System;
using UnityEngine;

namespace Audio
{
    [Serializable]
    public class AudioItem
    {
        public AudioClip clip;
        public float volume = 1f;
    }
}
