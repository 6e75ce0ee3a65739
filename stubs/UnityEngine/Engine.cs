// Stand-in for the engine's player loop (host API, not Unity's): the player and tests step frames with it.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// One frame: Time advances, a queued scene load runs, then pending Start, FixedUpdate (then trigger stays), Update,
        /// coroutines, LateUpdate, OnGUI, end-of-frame coroutines and the destroys that are due.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManager.RunPendingLoad();
            foreach (MonoBehaviour script in Lifecycle.behaviours.ToArray())
            {
                if (!script.started && Lifecycle.Live(script))
                {
                    script.started = true;
                    IEnumerator routine = Messages.Send(script, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        script.StartCoroutine(routine);
                    }
                }
            }
            if (Time.timeScale > 0f)
            {
                float frameDelta = Time.BeginFixed();
                SendToStarted("FixedUpdate");
                Physics.SendTriggerStays();
                Coroutines.Run(Coroutines.Phase.Fixed);
                Time.EndFixed(frameDelta);
            }
            SendToStarted("Update");
            Coroutines.Run(Coroutines.Phase.Update);
            SendToStarted("LateUpdate");
            GUIScreen.Run();
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            Lifecycle.FlushDestroys();
            Lifecycle.Sweep();
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour script in Lifecycle.behaviours.ToArray())
            {
                if (script.started && Lifecycle.Live(script))
                {
                    Messages.Send(script, message);
                }
            }
        }

        /// <summary>Destroys every scene object (OnDestroy runs), drops coroutines and pending work; Time starts again at 0; no input, no GUI controls.</summary>
        public static void Reset()
        {
            Lifecycle.Reset();
            Coroutines.Clear();
            SceneManager.Reset();
            Time.Reset();
            GUIScreen.Reset();
            Input.Reset();
        }

        /// <summary>The live root objects that are not assets, in creation order.</summary>
        public static IEnumerable<GameObject> SceneRoots
        {
            get { return Lifecycle.SceneRoots(); }
        }
    }
}
