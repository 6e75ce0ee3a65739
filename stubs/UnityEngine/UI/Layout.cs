// Stand-in for UnityEngine.UI layout components (layout groups, LayoutElement, AspectRatioFitter, LayoutRebuilder): values held, no layout is run.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1f;
        public float minHeight = -1f;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio = 1f;
    }

    public class LayoutRebuilder
    {
        /// <summary>
        /// Empty here; Unity queues the rect's layout to rebuild at the next canvas update.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
