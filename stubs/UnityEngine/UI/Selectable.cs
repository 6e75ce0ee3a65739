// Stand-in for UnityEngine.UI.Selectable and its settings (ColorBlock, SpriteState, AnimationTriggers, Navigation): held, not drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        public bool interactable = true;

        public Transition transition = Transition.ColorTint;

        public Graphic targetGraphic;

        /// <summary>
        /// Left all zero here; Unity starts it as its default block, with multiplier 1 and a 0.1
        /// second fade.
        /// </summary>
        public ColorBlock colors;

        public SpriteState spriteState;

        public AnimationTriggers animationTriggers = new AnimationTriggers();

        public Navigation navigation;

        protected Selectable()
        {
        }

        /// <summary>
        /// Only the interactable field counts here; Unity also requires every parent CanvasGroup to
        /// allow interaction.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return interactable;
        }

        /// <summary>Only the visual state would change here, and nothing is drawn.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger = "Normal";
        public string highlightedTrigger = "Highlighted";
        public string pressedTrigger = "Pressed";
        public string disabledTrigger = "Disabled";
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode
        {
            None,
            Horizontal,
            Vertical,
            Automatic,
            Explicit
        }

        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }
}
