// Stand-in for UnityEngine.Animation (the legacy animation component): it holds its clips by name; a played clip has
// no length to run, so it has ended at once.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

        public void AddClip(AnimationClip clip, string newName)
        {
            clips[newName] = clip;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationClip clip;
            return clips.TryGetValue(name, out clip) ? clip : null;
        }

        /// <summary>False when no clip has that name.</summary>
        public bool Play(string animation)
        {
            return clips.ContainsKey(animation);
        }

        public bool IsPlaying(string name)
        {
            return false;
        }
    }
}
