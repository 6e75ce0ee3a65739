using UnityEngine;

namespace Logic
{
    public static class GameObjectExtension
    {
        /// <summary>
        /// True for an object of a loaded scene, false for prefab assets and hidden objects.
        /// </summary>
        public static bool ActiveInScene(this GameObject go)
        {
            return go.scene.IsValid() && go.hideFlags == HideFlags.None;
        }
    }
}
