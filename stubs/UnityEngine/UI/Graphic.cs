// Stand-in for UnityEngine.UI Graphic, Image and RawImage: they hold colour and picture; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        private CanvasRenderer cachedRenderer;

        /// <summary>The CanvasRenderer of this object, added when missing.</summary>
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (cachedRenderer == null)
                {
                    cachedRenderer = GetComponent<CanvasRenderer>();
                }
                if (cachedRenderer == null)
                {
                    cachedRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return cachedRenderer;
            }
        }

        /// <summary>Nothing is animated: the renderer takes the target alpha at once.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}
