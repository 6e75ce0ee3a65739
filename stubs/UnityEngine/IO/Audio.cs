// Stand-in for UnityEngine.AudioClip and AudioSource: they hold values; nothing is heard. A source plays for its clip's length in real time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        private float end;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get { return clip != null && Time.realtimeSinceStartup < end; }
        }

        public void Play()
        {
            end = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f);
        }

        public void Stop()
        {
            end = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
