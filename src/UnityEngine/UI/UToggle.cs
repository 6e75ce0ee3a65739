using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/UToggle", 31)]
    [RequireComponent(typeof(RectTransform))]
    public class UToggle : Selectable, ICanvasElement, IPointerClickHandler, ISubmitHandler
    {
        /// <summary>
        /// Transition mode for a Toggle.
        /// </summary>
        public enum ToggleTransition
        {
            /// <summary>
            /// No visual transition.
            /// </summary>
            None,

            /// <summary>
            /// Fade between colors.
            /// </summary>
            Fade,

            Animation
        }

        /// <summary>
        /// Function definition for a toggle value change event.
        /// </summary>
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        { }

        public Graphic graphic;

        public Animator toggleTransitionAnimator;

        public string offTrigger;

        public string onTrigger;

        [SerializeField]
        private UToggleGroup m_Group;

        /// <summary>
        /// Group the toggle belongs to.
        /// </summary>
        public UToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
#if UNITY_EDITOR
                if (Application.isPlaying)
#endif
                    SetToggleGroup(m_Group, true);
                PlayEffect(true);
            }
        }

        [SerializeField]
        [Tooltip("Is the toggle currently on or off?")]
        [FormerlySerializedAs("m_IsActive")]
        private bool m_IsOn;

        public ToggleTransition toggleTransition = ToggleTransition.Fade;

        public ToggleEvent onValueChanged = new ToggleEvent();

        protected UToggle()
        {
        }

        public virtual void Rebuild(CanvasUpdate executing)
        { }

        public virtual void LayoutComplete()
        { }

        public virtual void GraphicUpdateComplete()
        { }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Force-set the on state on the toggle group - this ensures toggle work properly
            this.SetToggleGroup(m_Group, false);
            this.PlayEffect(true);
        }

        protected override void OnDisable()
        {
            // Remove toggle from group
            this.SetToggleGroup(null, false);
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            if (graphic != null)
            {
                bool oldValue = !Mathf.Approximately(graphic.canvasRenderer.GetColor().a, 0);
                if (m_IsOn != oldValue)
                {
                    m_IsOn = oldValue;
                    Set(!oldValue);
                }
            }
            base.OnDidApplyAnimationProperties();
        }

        private void SetToggleGroup(UToggleGroup newGroup, bool setMemberValue)
        {
            // Sometimes IsActive returns false in OnDisable so don't check for it.
            // Rather remove the toggle too often than too little.
            UToggleGroup oldGroup = m_Group;
            // At runtime the group variable should be set but not when calling this method from OnEnable or OnDisable.
            // The group shouldn't be set at that time either but in case it is the SetToggleGroupInternal function should fail as group is already unregistered.
            if (m_Group != null)
                m_Group.UnregisterToggle(this);

            // assign before IsActive check is performed in SetToggleGroup
            if (setMemberValue)
                m_Group = newGroup;

            if (m_Group != null && IsActive())
                m_Group.RegisterToggle(this);

            // Only tell group that we changed value if it was actually changed.
            // This may happen when re-enabling objects.
            if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
                m_Group.NotifyToggleOn(this);
        }

        /// <summary>
        /// Is the toggle on or off?
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                Set(value);
            }
        }

        /// <summary>
        /// Is toggle on.Value is private, It is to ensure that graph and group can be updated when calling isOn from the outside
        /// </summary>
        /// <param name="value">true or false</param>
        private void Set(bool value)
        {
            Set(value, true);
        }

        /// <summary>
        /// Sets the toggle state.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sendCallback">Whether a callback should be sent.</param>
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;

            // if we are in a group and set to true, do group logic
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }

            PlayEffect(toggleTransition == ToggleTransition.None);
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// Plays the appropriate effect.
        /// </summary>
        /// <param name="instant">Whether the effect should be instant.</param>
        private void PlayEffect(bool instant)
        {
            if (this.IsAnimation())
            {
                if (this.toggleTransitionAnimator == null)
                {
                    return;
                }

                this.toggleTransitionAnimator.Play(m_IsOn ? onTrigger : offTrigger, 0, instant ? 1f : 0f);
            }
            else
            {
                if (graphic == null)
                    return;
                graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
            }
        }

        /// <summary>
        /// Assume the correct visual state.
        /// </summary>
        protected override void Start()
        {
            PlayEffect(true);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;

            isOn = !isOn;
        }

        /// <summary>
        /// React to clicks.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            InternalToggle();
        }

        /// <summary>
        /// React to submit events.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            this.InternalToggle();
        }
        public bool IsAnimation()
        {
            return this.toggleTransition == ToggleTransition.Animation;
        }

        #region ICanvasElement implementation

        Transform ICanvasElement.transform
        {
            get { return transform; }
        }

        bool ICanvasElement.IsDestroyed()
        {
            return this.IsDestroyed();
        }

        #endregion
    }
}
