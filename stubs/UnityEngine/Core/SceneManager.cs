// Stand-in for UnityEngine.SceneManagement: scenes have no content here; loading destroys what is not DontDestroyOnLoad.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal bool valid;

        public bool IsValid()
        {
            return valid;
        }

        public string name { get; internal set; }

        /// <summary>The index given to LoadScene(int); -1 for a scene loaded by name (there are no build settings).</summary>
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The starting scene has an empty name and index 0 here, while in Unity it carries the
        /// name and index of the scene that was first loaded.
        /// </summary>
        static Scene active = new Scene { name = "", buildIndex = 0, valid = true };
        static Scene? pending;
        static AsyncOperation pendingOperation;

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            // The scene's name is the index as text, while Unity names it after the scene file at
            // that index.
            Queue(new Scene { name = sceneBuildIndex.ToString(), buildIndex = sceneBuildIndex, valid = true });
        }

        public static void LoadScene(string sceneName)
        {
            Queue(new Scene { name = sceneName, buildIndex = -1, valid = true });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return pendingOperation;
        }

        /// <summary>The load happens at the start of the next frame, as in the engine.</summary>
        static void Queue(Scene scene)
        {
            pending = scene;
            pendingOperation = new AsyncOperation();
        }

        internal static void RunPendingLoad()
        {
            if (pending == null)
            {
                return;
            }
            active = pending.Value;
            Time.LevelLoaded();
            AsyncOperation operation = pendingOperation;
            pending = null;
            pendingOperation = null;
            foreach (GameObject root in Lifecycle.SceneRoots())
            {
                if (!root.dontDestroy)
                {
                    Lifecycle.DestroyNow(root);
                }
            }
            foreach (GameObject root in Lifecycle.SceneRoots())
            {
                foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (!script.destroyed)
                    {
                        Messages.Send(script, "OnLevelWasLoaded", active.buildIndex);
                    }
                }
            }
            operation.Finish();
        }

        internal static void Reset()
        {
            active = new Scene { name = "", buildIndex = 0, valid = true };
            pending = null;
            pendingOperation = null;
        }
    }
}
