// Stand-in for the engine's coroutine scheduler: steps each running coroutine when what it yielded is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Phase
        {
            Fixed,
            Update,
            EndOfFrame
        }

        static readonly List<Coroutine> running = new List<Coroutine>();
        static bool atEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null)
            {
                throw new NullReferenceException("routine is null");
            }
            co.done = true;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in running)
            {
                if (co.owner == owner && co.routine == routine)
                {
                    co.done = true;
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in running)
            {
                co.done = true;
            }
            running.Clear();
        }

        /// <summary>Runs the routine to its next yield and notes what it waits for.</summary>
        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.done)
            {
                return;
            }
            if (!more)
            {
                Finish(co);
                return;
            }
            object yielded = co.routine.Current;
            co.yieldFrame = Time.frameCount;
            co.yieldedAtEndOfFrame = atEndOfFrame;
            if (yielded is WaitForSeconds)
            {
                co.resumeAt = Time.time + ((WaitForSeconds)yielded).seconds;
            }
            else if (yielded is WaitForSecondsRealtime)
            {
                co.resumeAt = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)yielded).waitTime;
            }
            else if (yielded is IEnumerator && !(yielded is CustomYieldInstruction))
            {
                yielded = Start(co.owner, (IEnumerator)yielded);
            }
            co.waitingFor = yielded;
        }

        /// <summary>Ends the coroutine and resumes at once those that waited for it.</summary>
        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine waiter in running.ToArray())
            {
                if (!waiter.done && ReferenceEquals(waiter.waitingFor, co))
                {
                    Advance(waiter);
                }
            }
        }

        internal static void Run(Phase phase)
        {
            atEndOfFrame = phase == Phase.EndOfFrame;
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner == null)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, phase))
                {
                    Advance(co);
                }
            }
            atEndOfFrame = false;
            running.RemoveAll(co => co.done);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object waitingFor = co.waitingFor;
            bool laterFrame = Time.frameCount > co.yieldFrame;
            if (waitingFor is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame && (laterFrame || !co.yieldedAtEndOfFrame);
            }
            if (waitingFor is WaitForFixedUpdate)
            {
                // A WaitForFixedUpdate resumes only in a fixed step of a later frame in this stub,
                // so a loop that yields it steps at most once a frame, however many fixed steps
                // that frame runs. Unity instead resumes it after the next fixed step, even one in
                // the same frame.
                return phase == Phase.Fixed && laterFrame;
            }
            if (phase != Phase.Update || !laterFrame)
            {
                return false;
            }
            if (waitingFor is WaitForSeconds)
            {
                return Time.time >= co.resumeAt;
            }
            if (waitingFor is WaitForSecondsRealtime)
            {
                return Time.realtimeSinceStartup >= co.resumeAt;
            }
            if (waitingFor is Coroutine)
            {
                return ((Coroutine)waitingFor).done;
            }
            if (waitingFor is AsyncOperation)
            {
                return ((AsyncOperation)waitingFor).isDone;
            }
            if (waitingFor is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)waitingFor).keepWaiting;
            }
            return true;
        }
    }
}
