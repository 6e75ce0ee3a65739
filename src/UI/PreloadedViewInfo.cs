/*
 * A preloaded screen's prefab with the canvas alpha it had before preloading hid it.
 */
using UnityEngine;

namespace UI
{
    public class PreloadedViewInfo
    {
        public GameObject viewPrefab;
        public float initialAlpha;

        public PreloadedViewInfo(GameObject viewPrefab, float initialAlpha)
        {
            this.viewPrefab = viewPrefab;
            this.initialAlpha = initialAlpha;
        }
    }
}
