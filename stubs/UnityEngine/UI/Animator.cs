// Stand-in for UnityEngine.Animator (with AnimatorStateInfo, AnimatorClipInfo, AnimationClip): no controller, so every transition ends at once.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// There is no controller to run, so the animator records what it is asked and is always settled:
    /// never in transition, and its current state answers to any state name (a view that sets "Intro"
    /// and waits for "Idle", or "Outro" and waits for "Done", goes on at once), at normalized time 1.
    /// The current clip is named after the state last started with Play on that layer, or "Normal",
    /// the rest state of a selectable's animator, when none was.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>The trigger last set; nothing consumes it.</summary>
        internal string lastTrigger;

        private Dictionary<int, string> playedStates;

        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (playedStates == null)
            {
                playedStates = new Dictionary<int, string>();
            }
            playedStates[layer < 0 ? 0 : layer] = stateName;
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            string state;
            if (playedStates == null || !playedStates.TryGetValue(layerIndex, out state))
            {
                state = "Normal";
            }
            AnimationClip clip = new AnimationClip();
            clip.name = state;
            return new AnimatorClipInfo[] { new AnimatorClipInfo(clip) };
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>The state has always finished playing.</summary>
        public float normalizedTime
        {
            get { return 1f; }
        }

        /// <summary>True for any name: the animator is taken to be in the state the caller waits for.</summary>
        public bool IsName(string name)
        {
            return true;
        }
    }

    public struct AnimatorClipInfo
    {
        private readonly AnimationClip playing;

        internal AnimatorClipInfo(AnimationClip clip)
        {
            playing = clip;
        }

        public AnimationClip clip
        {
            get { return playing; }
        }
    }

    public class AnimationClip : Object
    {
    }
}
