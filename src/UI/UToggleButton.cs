/*
 * A two-state button built on UButton: each accepted click flips a boolean, refreshes the on, off
 * and disabled objects and one visual effect, then raises a toggle event with the new value. Start
 * seeds the state from the default and renders it once. The ToggleState and Disabled setters
 * re-render only when the value changes. A click must pass several gates (a pending click delay, a
 * screen transition, interactability, block-when-active) before the base handler, the sound and
 * the flip run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Inspector;

namespace UI {
	
	// Button that can contain states. It can be a toggle button or an option button if the true state icon is disabled.
	public class UToggleButton : UButton{

		/// <summary>
		/// Selects the one effect ChangeState applies; fields that belong to the other types are
		/// ignored.
		/// </summary>
		[Inspect(Priority = -26)] public EToggleType toggleType;
		[Inspect(Priority = -28)] public GameObject stateOn;
		[Inspect(Priority = -27)] public GameObject stateOff;
		[Inspect(Priority = -27)] public GameObject stateDisabled;

		/// <summary>
		/// In POSITION mode this image is moved to the world position of positionOn or positionOff,
		/// and only when all three are assigned.
		/// </summary>
		[Inspect(Priority = -25, MethodName = "IsPosition")] public RawImage toggleImage;
		[Inspect(Priority = -24, MethodName = "IsPosition")] public GameObject positionOn;
		[Inspect(Priority = -23, MethodName = "IsPosition")] public GameObject positionOff;
		[Inspect(Priority = -24, MethodName = "IsColor")] public Color 	colorOn = Color.green;
		[Inspect(Priority = -23, MethodName = "IsColor")] public Color 	colorOff = Color.red;

		[Inspect(Priority = -25, MethodName = "IsColor")] public RawImage targetImage;
		[Inspect(Priority = -25, MethodName = "IsAnimation")] public Animator animator;
		/// <summary>
		/// Invoked only from a click toggle, never from the ToggleState setter, so setting the
		/// state from code does not notify listeners.
		/// </summary>
		[SerializeField, Inspect(10)] Toggle.ToggleEvent m_OnToggleEvent = new Toggle.ToggleEvent();
		protected bool disabled = false;

		#region Properties --------------------------------------------------------

		/// <summary>
		/// Property to access to the event.
		/// </summary>
		public Toggle.ToggleEvent toggleEvent { get{ return m_OnToggleEvent; } set{ m_OnToggleEvent = value; } }

		/// <summary>
		/// Exposes the inherited audio item, which is played on every accepted click.
		/// </summary>
		[Inspect] public Audio.AudioItem AudioFX { get{ return audio; } set{ audio = value; } }

		/// <summary>
		/// Navigation of the object when used with mouse or keyboard.
		/// </summary>
		[Inspect(15)] Navigation.Mode Navigation { get{ return navigation.mode; } set{ Navigation nav = navigation; nav.mode = value; navigation = nav; } }

		/// <summary>
		/// If not active, clicks are ignored.
		/// </summary>
		[Inspect(-10)] public bool Interactable{ get{ return interactable; } set{ interactable = value; } }

		/// <summary>
		/// Indicates the next option in navigation UP.
		/// </summary>
		[Inspect("IsExplicit", 16)] Selectable SelectOnUp{ get { return navigation.selectOnUp; } set{ Navigation nav = navigation; nav.selectOnUp = value; navigation = nav; } }

		/// <summary>
		/// Indicates the next option in navigation DOWN.
		/// </summary>
		[Inspect("IsExplicit", 17)] Selectable SelectOnDown{ get{ return navigation.selectOnDown; } set{ Navigation nav = navigation; nav.selectOnDown = value; navigation = nav; } }

		/// <summary>
		/// Indicates the next option in navigation LEFT.
		/// </summary>
		[Inspect("IsExplicit", 18)] Selectable SelectOnLeft{ get{ return navigation.selectOnLeft; } set{ Navigation nav = navigation; nav.selectOnLeft = value; navigation = nav; } }

		/// <summary>
		/// Indicates the next option in navigation RIGHT.
		/// </summary>
		[Inspect("IsExplicit", 19)] Selectable SelectOnRight{ get{ return navigation.selectOnRight; } set{ Navigation nav = navigation; nav.selectOnRight = value; navigation = nav; } }

		/// <summary>
		/// The current state.
		/// </summary>
		protected bool toggleState = true; 

		public bool ToggleState{ get{ return toggleState; } 
			// ChangeState runs only on a real change, so assigning the current value repaints
			// nothing.
			set{ if (toggleState != value) { toggleState = value; ChangeState(); } else { toggleState = value; } } 
		}

		/// <summary>
		/// While true, ChangeState shows only stateDisabled and hides both stateOn and stateOff,
		/// but the position, colour or animation effect still follows toggleState.
		/// </summary>
		public bool Disabled { get { return disabled; } set { if (disabled != value) { disabled = value; ChangeState(); } else { disabled = value; } } }

		public bool BlockSelectionWhenActive { get { return blockSelectionWhenActive; } }

		/// <summary>
		/// When true, clicks are ignored while the state is on, so a click can only switch the
		/// button on, like an option button.
		/// </summary>
		[SerializeField] bool blockSelectionWhenActive = false;


		/// <summary>
		/// Gets or sets the interactability of the button when a panel is transitioning.
		/// </summary>
		[Inspect] public bool DisabledOnTransition{ get{ return disabledOnTransition; } set{ disabledOnTransition = value; } }

		/// <summary>
		/// Gets or sets if the button is disabled when a prompt is active.
		/// </summary>
		[Inspect] public bool DisabledWhenPromptActive{ get{ return disabledWhenPromptActive; } set{ disabledWhenPromptActive = value; } }

		/// <summary>
		/// Gets or sets the delay between clicks.
		/// </summary>
		[Inspect] public float DelayBetweenClicks { 
			get{ return delayBetweenClicks; }
			set{ delayBetweenClicks = value; }
		}
		/// <summary>
		/// Copied into toggleState in Start, replacing the field's initial true.
		/// </summary>
		[SerializeField] bool defaultState = false;
		/// <summary>
		/// Gets or sets the default state of the toggle.
		/// </summary>
		public bool DefaultState {
			get{ return defaultState;}
			set{ defaultState = value;}
		}


		#endregion Properties

		#region Regular functions -------------------------------------------------

		protected override void Start () {
			base.Start (); 
			// Assigning the field directly skips the setter's change check, so ChangeState is
			// called explicitly to paint the starting state even when it equals the old value.
			toggleState = DefaultState;
			ChangeState ();
		}

		public override void OnPointerClick (PointerEventData eventData) {
			// While a delay coroutine from an earlier click is still held, further clicks are
			// dropped.
			if (clickDelayCoroutine != null) { return; }
			if (disabledOnTransition && UIManager.Transitioning) { return; }
			// Example: with blockSelectionWhenActive set and the state on, the click returns here;
			// with the state off it goes on and turns the button on.
			if (!Interactable || (BlockSelectionWhenActive && Interactable && toggleState)) { return; }
			base.OnPointerClick (eventData);
			hasSingleClicked = true;
			// A delay of zero or less starts no coroutine, so every click is accepted.
			if (delayBetweenClicks > 0) {
				clickDelayCoroutine = StartCoroutine (WaitForClickAsync ());
			}
			if (audio != null) {
				Audio.AudioManager.Play (audio);
			}
			ToggleFunction ();
		}

		protected void ChangeState() {
			if (stateDisabled != null) {
				stateDisabled.SetActive (disabled);
			}
			if (stateOn != null) {
				// Example: toggleState true and disabled true leave only stateDisabled active.
				stateOn.SetActive (toggleState && !disabled);
			}
			if (stateOff != null) {
				stateOff.SetActive (!toggleState && !disabled);
			}

			// The effect is applied whatever the disabled flag is.
			switch (toggleType) {
				case EToggleType.POSITION:
					if (toggleImage != null && positionOn != null && positionOff != null) {
						toggleImage.transform.position = toggleState ? positionOn.transform.position : positionOff.transform.position;
					}
					break;
				case EToggleType.COLOR:
					if (targetImage != null) {
						targetImage.color = toggleState ? colorOn : colorOff;
					}
					break;
				case EToggleType.ANIMATION:
					if (animator != null) {
						animator.SetTrigger (toggleState ? "On" : "Off");
					}
					break;
				default:
					break;
			}
		}



		/// <summary>
		/// Toggles active the objects.
		/// </summary>
		void ToggleFunction() {
			// The field is flipped without the setter, so ChangeState is called once here, and
			// listeners receive the value after the flip.
			toggleState = !toggleState;
			ChangeState ();
			m_OnToggleEvent.Invoke (toggleState);
		}
		#endregion Regular functions

		#region Auxiliar functions ----------------------------------------------------
		/// <summary>
		/// These checks are named by the Inspect attributes, which tie each effect's fields to the
		/// chosen toggle type.
		/// </summary>
		public bool IsPosition(){ return toggleType == EToggleType.POSITION; }
		public bool IsColor(){ return toggleType == EToggleType.COLOR; }
		public bool IsAnimation(){ return toggleType == EToggleType.ANIMATION; }
		#endregion


	}
}
