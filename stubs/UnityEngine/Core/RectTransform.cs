// Stand-in for UnityEngine.RectTransform: holds anchors, pivot and size; rect and offsets follow Unity's formulas.
namespace UnityEngine
{
    /// <summary>
    /// Stores anchors, pivot and sizeDelta and derives rect, anchoredPosition and offsets from
    /// them, from localPosition and from the parent's rect; a parent that is not a RectTransform
    /// counts as zero size at the origin. The offset setters change sizeDelta and anchoredPosition
    /// together, and CopyPose copies the four stored values after the base pose.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        internal override void CopyPose(Transform source)
        {
            base.CopyPose(source);
            RectTransform other = source as RectTransform;
            if (!(other is null))
            {
                anchorMin = other.anchorMin;
                anchorMax = other.anchorMax;
                pivot = other.pivot;
                sizeDelta = other.sizeDelta;
            }
        }

        static Vector2 Mul(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        Vector2 ParentSize
        {
            get
            {
                RectTransform p = parentTransform as RectTransform;
                if (p is null)
                {
                    return Vector2.zero;
                }
                Rect r = p.rect;
                return new Vector2(r.width, r.height);
            }
        }

        /// <summary>The point in the parent's rect that anchoredPosition is measured from.</summary>
        Vector2 AnchorReference
        {
            get
            {
                RectTransform p = parentTransform as RectTransform;
                if (p is null)
                {
                    return Vector2.zero;
                }
                Rect r = p.rect;
                float ax = Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x);
                float ay = Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y);
                return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference;
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentSize;
                float width = sizeDelta.x + parentSize.x * (anchorMax.x - anchorMin.x);
                float height = sizeDelta.y + parentSize.y * (anchorMax.y - anchorMin.y);
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Mul(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Mul(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Mul(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Mul(offset, pivot);
            }
        }
    }
}
