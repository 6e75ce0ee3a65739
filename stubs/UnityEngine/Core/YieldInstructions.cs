// Stand-in for UnityEngine's yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitUntil, AsyncOperation, ...
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingFor;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool yieldedAtEndOfFrame;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    /// <summary>Waits in scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Waits in unscaled (real) time.</summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        /// <summary>
        /// In Unity this class is a CustomYieldInstruction with a keepWaiting property; here it is
        /// a plain YieldInstruction that only holds the time.
        /// </summary>
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A wait that lasts while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    /// <summary>Work that finishes later; coroutines that yield it wait until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressValue;

        internal AsyncOperation()
        {
        }

        /// <summary>
        /// Only isDone and progress are exposed; Unity's AsyncOperation also has completed,
        /// priority and allowSceneActivation.
        /// </summary>
        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return progressValue; }
        }

        internal void Finish()
        {
            progressValue = 1f;
            done = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly Object loaded;

        /// <summary>A request already finished with its asset (the stand-in loads at once).</summary>
        internal ResourceRequest(Object asset)
        {
            loaded = asset;
            Finish();
        }

        public Object asset
        {
            get { return loaded; }
        }
    }
}
