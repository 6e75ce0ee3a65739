using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Audio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// This class lets unity buttons handle images changes with transition enum having image option
    /// By enabling transition with image and normal etc we can assign sprites for normal and highlight etc
    /// It also enforces the animation from Button class for normal/disabled sprite
    /// This button also supports unique navigation
    /// </summary>
    [Inspector.IgnoreBase]
    public class UButton : Button
    {
        [Inspector.Inspect("IsSprite")]
        [SerializeField]
        private bool colorWhenDisabled;
        [Inspector.Inspect("ColorWhenDisabled")]
        [SerializeField]
        Color initialColor = new Color(1, 1, 1, 1);
        [SerializeField, Inspector.Inspect("ColorWhenDisabled")]
        Color adjustedColor = new Color(1, 1, 1, 0.5f);
        [SerializeField, Inspector.Inspect("ColorWhenDisabled")]
        List<Graphic> adjustedGraphics = new List<Graphic>();

        public string analyticButtonClick = string.Empty;
        public delegate void ButtonClickAnalyticEventHandler(string tag);
        public static event ButtonClickAnalyticEventHandler OnButtonClicked;

        [Inspector.Expandable(false)]
        [SerializeField]
        protected AudioItem audio;

        [SerializeField]
        bool closeView;

        [Inspector.Inspect]
        [SerializeField]
        protected bool disabledOnTransition;

        [SerializeField, Inspector.Inspect]
        protected bool disabledWhenPromptActive;

        [SerializeField, Inspector.Inspect]
        protected bool singleClickOnly;
        protected bool hasSingleClicked;

        [SerializeField, Inspector.Inspect]
        protected float delayBetweenClicks;
        protected Coroutine clickDelayCoroutine;

        [Inspector.Inspect(3)]
        [SerializeField]
        ViewLayers layer = ViewLayers.Main;

        [SerializeField, HideInInspector]
        string menu;

        void Awake()
        {
            if (colorWhenDisabled)
            {
                Colorize();
            }

            if(analyticButtonClick != string.Empty)
            {
                onClick.AddListener(() => { SendAnalyticButtonClicked(analyticButtonClick); });
            }
        }

        void SendAnalyticButtonClicked(string tag)
        {
            if(OnButtonClicked != null)
            {
                OnButtonClicked(tag);
            }
        }

        void Colorize()
        {
            for (int i = 0; i < adjustedGraphics.Count; i++)
            {
                adjustedGraphics[i].color = Interactable ? initialColor : adjustedColor;
            }
        }

        #region Button Modification

        [Inspector.Inspect(-10)]
        public bool Interactable
        {
            get
            {
                return interactable;
            }

            set
            {
                interactable = value;

                if (colorWhenDisabled)
                {
                    Colorize();
                }
            }
        }

        [Inspector.Inspect(-9)]
        Transition Transition
        {
            get
            {
                return transition;
            }

            set
            {
                transition = value;
            }
        }

        [Inspector.Inspect("IsColorOrSprite")]
        Graphic TargetGraphic
        {
            get
            {
                return targetGraphic;
            }

            set
            {
                targetGraphic = value;
            }
        }

        [Inspector.Inspect("IsColor")]
        Color NormalColor
        {
            get
            {
                return colors.normalColor;
            }

            set
            {
                var col = colors;
                col.normalColor = value;

                colors = col;
            }
        }

        [Inspector.Inspect("IsColor")]
        Color HighlightedColor
        {
            get
            {
                return colors.highlightedColor;
            }

            set
            {
                var col = colors;
                col.highlightedColor = value;

                colors = col;
            }
        }

        [Inspector.Inspect("IsColor")]
        Color PressedColor
        {
            get
            {
                return colors.pressedColor;
            }

            set
            {
                var col = colors;
                col.pressedColor = value;

                colors = col;
            }
        }

        [Inspector.Inspect("IsColor")]
        Color DisabledColor
        {
            get
            {
                return colors.disabledColor;
            }

            set
            {
                var col = colors;
                col.disabledColor = value;

                colors = col;
            }
        }

        [Inspector.Inspect("IsColor"), Inspector.RangeValue(1f, 5f)]
        float ColorMultiplier
        {
            get
            {
                return colors.colorMultiplier;
            }

            set
            {
                var col = colors;
                col.colorMultiplier = value;

                colors = col;
            }
        }

        [Inspector.Inspect("IsColor")]
        float FadeDuration
        {
            get
            {
                return colors.fadeDuration;
            }

            set
            {
                var col = colors;
                col.fadeDuration = value;

                colors = col;
            }
        }

        [Inspector.Inspect("IsSprite")]
        Sprite HighlightedSprite
        {
            get
            {
                return spriteState.highlightedSprite;
            }

            set
            {
                var spr = spriteState;
                spr.highlightedSprite = value;

                spriteState = spr;
            }
        }

        [Inspector.Inspect("IsSprite")]
        Sprite PressedSprite
        {
            get
            {
                return spriteState.pressedSprite;
            }

            set
            {
                var spr = spriteState;
                spr.pressedSprite = value;

                spriteState = spr;
            }
        }

        [Inspector.Inspect("IsSprite")]
        Sprite DisabledSprite
        {
            get
            {
                return spriteState.disabledSprite;
            }

            set
            {
                var spr = spriteState;
                spr.disabledSprite = value;

                spriteState = spr;
            }
        }

        bool ColorWhenDisabled
        {
            get
            {
                return colorWhenDisabled;
            }
        }

        [Inspector.Inspect("IsAnimation", -8)]
        string NormalTrigger
        {
            get
            {
                return animationTriggers.normalTrigger;
            }

            set
            {
                var ani = animationTriggers;
                ani.normalTrigger = value;

                animationTriggers = ani;
            }
        }

        [Inspector.Inspect("IsAnimation", -8)]
        string HighlightedTrigger
        {
            get
            {
                return animationTriggers.highlightedTrigger;
            }

            set
            {
                var ani = animationTriggers;
                ani.highlightedTrigger = value;

                animationTriggers = ani;
            }
        }

        [Inspector.Inspect("IsAnimation", -8)]
        string PressedTrigger
        {
            get
            {
                return animationTriggers.pressedTrigger;
            }

            set
            {
                var ani = animationTriggers;
                ani.pressedTrigger = value;

                animationTriggers = ani;
            }
        }

        [Inspector.Inspect("IsAnimation", -8)]
        string DisabledTrigger
        {
            get
            {
                return animationTriggers.disabledTrigger;
            }

            set
            {
                var ani = animationTriggers;
                ani.disabledTrigger = value;

                animationTriggers = ani;
            }
        }

        [Inspector.Inspect]
        Navigation.Mode Navigation
        {
            get
            {
                return navigation.mode;
            }

            set
            {
                var nav = navigation;
                nav.mode = value;

                navigation = nav;
            }
        }

        [Inspector.Inspect("IsExplicit")]
        Selectable SelectOnUp
        {
            get
            {
                return navigation.selectOnUp;
            }

            set
            {
                var nav = navigation;
                nav.selectOnUp = value;

                navigation = nav;
            }
        }

        [Inspector.Inspect("IsExplicit")]
        Selectable SelectOnDown
        {
            get
            {
                return navigation.selectOnDown;
            }

            set
            {
                var nav = navigation;
                nav.selectOnDown = value;

                navigation = nav;
            }
        }

        [Inspector.Inspect("IsExplicit")]
        Selectable SelectOnLeft
        {
            get
            {
                return navigation.selectOnLeft;
            }

            set
            {
                var nav = navigation;
                nav.selectOnLeft = value;

                navigation = nav;
            }
        }

        [Inspector.Inspect("IsExplicit")]
        Selectable SelectOnRight
        {
            get
            {
                return navigation.selectOnRight;
            }

            set
            {
                var nav = navigation;
                nav.selectOnRight = value;

                navigation = nav;
            }
        }

        [Inspector.Inspect(10)]
        ButtonClickedEvent m_OnClick
        {
            get
            {
                return onClick;
            }

            set
            {
                onClick = value;
            }
        }

        /// <summary>
        /// Allows showing a menu upon click (can be null).
        /// </summary>
        [Inspector.Inspect(2)]
        [Inspector.Restrict("GetMenuType")]
        [Inspector.Expandable(false)]
        Type Menu
        {
            get
            {
                if (string.IsNullOrEmpty(menu)) return null;
                return Type.GetType(menu);
            }

            set
            {
                if (value == null) menu = string.Empty;
                else menu = value.AssemblyQualifiedName;
            }
        }

        /// <summary>
        /// Gathers the types of views in case assigned in-editor.
        /// </summary>
        /// <returns>The menu type.</returns>
        System.Collections.IList GetMenuType()
        {
            // Create a new list.
            var list = new List<Type> { null };

            // Loop over all loaded assemblies.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Check which types are matching our criteria.
                var matches = from type in assembly.GetTypes()
                              where typeof(View).IsAssignableFrom(type)
                              select type;

                // Add to the list.
                list.AddRange(matches);
            }

            // Return the list.
            return list;
        }

        #endregion

        /// <summary>
        /// Whenever this UButton is enabled, the click counter is reset.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            ResetClick();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // Do not trigger anything, because it is delayed.
            if (clickDelayCoroutine != null)
            {
                return;
            }

            // Only works when we are not transitioning, provided it is set to be important.
            if (disabledOnTransition && UIManager.Transitioning)
            {
                return;
            }

            // Do not work when a prompt is active.
            if (disabledWhenPromptActive && UIManager.PromptOnScreen)
            {
                return;
            }

            // Do not interact if it was clicked already and is set it for only be interacted once.
            if (singleClickOnly && hasSingleClicked)
            {
                return;
            }

            base.OnPointerDown(eventData);
        }

        /// <summary>
        /// Cannot be faked, only handled by the user.
        /// Calls the functionality that should happen when this button is clicked.
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerClick(PointerEventData eventData)
        {
            // Do not trigger anything, because it is delayed.
            if (clickDelayCoroutine != null)
            {
                return;
            }

            // Only works when we are not transitioning, provided it is set to be important.
            if (disabledOnTransition && UIManager.Transitioning)
            {
                return;
            }

            // Do not work when a prompt is active.
            if (disabledWhenPromptActive && UIManager.PromptOnScreen)
            {
                return;
            }

            // Do not interact if it was clicked already and is set it for only be interacted once.
            if (singleClickOnly && hasSingleClicked)
            {
                return;
            }

            base.OnPointerClick(eventData);

            // Do not interact if it is disabled.
            if (!Interactable)
            {
                return;
            }

            hasSingleClicked = true;

            if (delayBetweenClicks > 0)
            {
                clickDelayCoroutine = StartCoroutine(WaitForClickAsync());
            }

            // On interact, play the attached sound.
            if (audio != null)
            {
                AudioManager.Play(audio);
            }

            // Determine if it should close the parent view.
            if (closeView)
            {
                // Find the parent view.
                var view = GetComponentInParent<View>();

                // If found, close it.
                if (view != null)
                {
                    UIManager.CloseView(view);
                }
            }

            // If a new view type has been assigned in editor,
            var type = Menu;
            if (type != null)
            {
                // Show this view.
                UIManager.ShowView(type, layer);
            }
        }

        /// <summary>
        /// A submit (keyboard or gamepad) is handled as a click, through the same guards.
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnSubmit(BaseEventData eventData)
        {
            OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// Used for inspector.  Controls when Color is show.
        /// </summary>
        /// <returns><c>true</c>, if color was ised, <c>false</c> otherwise.</returns>
        bool IsColor()
        {
            return transition == Transition.ColorTint;
        }

        /// <summary>
        /// Used for inspector.  Controls when the target graphic is shown.
        /// </summary>
        /// <returns><c>true</c>, if color or sprite is being used, <c>false</c> otherwise.</returns>
        bool IsColorOrSprite()
        {
            return transition == Transition.ColorTint || transition == Transition.SpriteSwap;
        }

        /// <summary>
        /// Used for inspector.  Used to control when sprite settings are shown.
        /// </summary>
        /// <returns><c>true</c>, if sprite was ised, <c>false</c> otherwise.</returns>
        bool IsSprite()
        {
            return transition == Transition.SpriteSwap;
        }

        /// <summary>
        /// Used for inspector.  Used to control when animation is visible.
        /// </summary>
        /// <returns><c>true</c>, if animation was ised, <c>false</c> otherwise.</returns>
        bool IsAnimation()
        {
            return transition == Transition.Animation;
        }

        /// <summary>
        /// Used for inspector.
        /// </summary>
        /// <returns><c>true</c>, if explicit was ised, <c>false</c> otherwise.</returns>
        protected bool IsExplicit()
        {
            return navigation.mode == UnityEngine.UI.Navigation.Mode.Explicit;
        }

        /// <summary>
        /// Resets the click counter, allowing it to be clicked again if <cref="singleClicKOnly"></cref> is true.
        /// </summary>
        public void ResetClick()
        {
            hasSingleClicked = false;

            // If the player quickly exits and enters the same view during a delay-between-clicks period, we should reset the delay as well.
            if (clickDelayCoroutine != null)
            {
                StopCoroutine(clickDelayCoroutine);
                clickDelayCoroutine = null;
            }
        }

        /// <summary>
        /// Waits for the delay between clicks (see <cref="delayBetweenClicks"></cref>).
        /// </summary>
        /// <returns>Coroutine to start waiting for.</returns>
        protected IEnumerator WaitForClickAsync()
        {
            yield return new WaitForSeconds(delayBetweenClicks);

            clickDelayCoroutine = null;
        }
    }
}
