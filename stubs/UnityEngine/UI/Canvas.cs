// Stand-in for UnityEngine Canvas, RenderMode, CanvasGroup and CanvasRenderer: settings held, nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;

        public Camera worldCamera;

        public float planeDistance = 100f;

        public bool overrideSorting;

        public string sortingLayerName = "Default";

        /// <summary>One screen pixel per UI unit.</summary>
        public float scaleFactor = 1f;

        /// <summary>
        /// Empty here; in Unity it runs the pending canvas and layout updates at once.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class CanvasRenderer : Component
    {
        private Color color = Color.white;

        public Color GetColor()
        {
            return color;
        }

        public void SetAlpha(float alpha)
        {
            color = new Color(color.r, color.g, color.b, alpha);
        }
    }
}
