/*
 * Turns a button and TextMesh Pro labels into a text field that is edited through a shared
 * TextInputManager keyboard rather than in place. Tapping the button runs PopKeyboard, which marks
 * the field selected, can shift a layout element and scroll view, hooks this field's update, done
 * and cancel handlers onto the manager, and shows the keyboard with the current text. The manager
 * then drives TextUpdate while typing and TextDone or TextCanceled at the end. These apply letter
 * case, keep the last committed value, fire the serialized UnityEvents and remove the layout
 * shift. A static aspect-ratio key, shared by every field, picks which offset set is applied, and
 * Awake must run first so initial colours, values and offsets are captured.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Inspector;
namespace UI
{
    /// <summary>
    /// UI input field that edits its text through the on-screen keyboard.
    /// </summary>
    public class UInputField : MonoBehaviour
    {
        /// <summary>
        /// UnityEvent carrying the sender object and the raw text, serialized so listeners can be
        /// wired in the inspector.
        /// </summary>
        [Serializable]
        public class InputFieldEvent : UnityEngine.Events.UnityEvent<object, string>
        {
        }

        /// <summary>
        /// When true, the input shows one password character per character of CurrentText, and
        /// PopKeyboard passes the flag on to the keyboard.
        /// </summary>
        [SerializeField]
        bool isSecure;

        /// <summary>
        /// When true, PopKeyboard empties CurrentText before showing the keyboard; lastValue is
        /// untouched, so cancelling brings the previous value back.
        /// </summary>
        [SerializeField]
        bool clearOnSelect;

        /// <summary>
        /// Enables the selected colours in SelectField; when false, selecting leaves every colour
        /// as it is.
        /// </summary>
        [SerializeField]
        bool colorOnSelect;

        [SerializeField]
        [Inspect("ColorOnSelect")]
        Color selectedLabelColor;

        [Inspect("ColorOnSelect")]
        [SerializeField]
        Color selectedTextColor;

        [Inspect("ColorOnSelect")]
        [SerializeField]
        Color selectedFieldColor;

        /// <summary>
        /// Enables layout shifting: PopKeyboard applies the offsets, and TextDone or TextCanceled
        /// remove them again.
        /// </summary>
        [SerializeField]
        bool adjustUI;

        /// <summary>
        /// Offsets per aspect-ratio key; GetAdjustments reads only the entry whose key is stored in
        /// the shared static key. These entries start with zero offsets, so nothing moves until
        /// offsets are filled in.
        /// </summary>
        [Inspector.Inspect("AdjustUI")]
        [SerializeField]
        AspectRatioDictionary AspectRatioAdjustments = new AspectRatioDictionary
        {
            {"4:3", new AspectRatioAdjustment(0.75f)},
            {"3:2", new AspectRatioAdjustment(0.667f)},
            {"16.9", new AspectRatioAdjustment(0.563f)}
        };

        /// <summary>
        /// RectTransform whose offsetMin and offsetMax are shifted by the chosen entry's four
        /// values while the field is being edited.
        /// </summary>
        [Inspect("AdjustUI")]
        [SerializeField]
        RectTransform adjustedUIElement;

        [Inspect("AdjustUI")]
        [SerializeField]
        ScrollRect adjustedScrollRect;

        /// <summary>
        /// Where Adjust scrolls the scroll view when editing starts; None leaves the scroll
        /// position as it was.
        /// </summary>
        [Inspect("AdjustUI")]
        [SerializeField]
        ScrollDirection adjustScrollDirection;

        [Inspect("AdjustUI")]
        [SerializeField]
        bool rememberScrollPosition;

        /// <summary>
        /// Turns off both scroll directions while the offsets are applied; the flags captured in
        /// Awake are restored afterwards.
        /// </summary>
        [Inspect("AdjustUI")]
        [SerializeField]
        bool lockScrollRect;

        /// <summary>
        /// When true, finishing this field opens nextField's keyboard through PopNextField, so
        /// nextField must then be assigned.
        /// </summary>
        [SerializeField]
        bool forceNextField;

        [Inspect("ForceNextField")]
        [SerializeField]
        UInputField nextField;

        /// <summary>
        /// Passed unchanged to the keyboard's Show call; this class never truncates text itself.
        /// </summary>
        [SerializeField]
        int maxCharacters;

        [SerializeField]
        TextMeshProUGUI error;

        [SerializeField]
        TextMeshProUGUI input;

        [SerializeField]
        TextMeshProUGUI label;

        [SerializeField]
        TextMeshProUGUI watermark;

        [SerializeField]
        UButton button;

        /// <summary>
        /// Set by TextDone when the typed text differs from lastValue; only Reset clears it.
        /// </summary>
        bool hasChanged;

        /// <summary>
        /// Raw backing text; it may be null, which the CurrentText getter turns into empty.
        /// </summary>
        string currentText;

        /// <summary>
        /// Set by ShowError; makes SelectField use red instead of the initial colours on deselect.
        /// </summary>
        bool hasError;

        /// <summary>
        /// Fired on every keyboard update with the raw text, before case conversion.
        /// </summary>
        [SerializeField]
        InputFieldEvent callOnUpdate = new InputFieldEvent();

        /// <summary>
        /// Fired once when editing ends, with the raw text, after CurrentText and lastValue are
        /// updated.
        /// </summary>
        [SerializeField]
        InputFieldEvent callOnDone = new InputFieldEvent();

        /// <summary>
        /// Determines whether the field hides input or not.
        /// </summary>
        public bool IsSecure
        {
            get
            {
                return this.isSecure;
            }

            set
            {
                this.isSecure = value;

                // The displayed text is rewritten only when there is something to mask or unmask;
                // an empty field keeps what the input shows.
                if (this.CurrentText.Length > 0)
                {
                    // For example, with "abc" and isSecure set to true the input shows "***", and
                    // setting it to false shows "abc" again.
                    this.input.text = isSecure ? new String(passwordCharacter, currentText.Length) : currentText;
                }
            }
        }

        /// <summary>
        /// The color on select.
        /// </summary>
        public bool ColorOnSelect
        {
            get
            {
                return this.colorOnSelect;
            }
        }

        /// <summary>
        /// The AdjustUI.
        /// </summary>
        public bool AdjustUI
        {
            get
            {
                return this.adjustUI;
            }
        }

        /// <summary>
        /// Applies the UI adjustment of the selected state.
        /// </summary>
        [Inspect("AdjustUI")]
        void AdjustUIAsSelected()
        {
            this.DetectRatio();
            this.GetAdjustments();
            this.Adjust(true);
        }

        /// <summary>
        /// Reverts the UI adjustment to the unselected state.
        /// </summary>
        [Inspect("AdjustUI")]
        void AdjustUIAsUnselected()
        {
            this.DetectRatio();
            this.GetAdjustments();
            this.Adjust(false);
        }

        /// <summary>
        /// The ForceNextField.
        /// </summary>
        public bool ForceNextField
        {
            get
            {
                return this.forceNextField;
            }
        }

        /// <summary>
        /// The MaxCharacters.
        /// </summary>
        public int MaxCharacters
        {
            get
            {
                return this.maxCharacters;
            }
        }

        /// <summary>
        /// The Error.
        /// </summary>
        public TextMeshProUGUI Error
        {
            get
            {
                return this.error;
            }
        }

        /// <summary>
        /// The Input.
        /// </summary>
        public TextMeshProUGUI Input
        {
            get
            {
                return this.input;
            }
        }

        /// <summary>
        /// The Label.
        /// </summary>
        public TextMeshProUGUI Label
        {
            get
            {
                return this.label;
            }
        }

        /// <summary>
        /// The Watermark.
        /// </summary>
        public TextMeshProUGUI Watermark
        {
            get
            {
                return this.watermark;
            }
        }

        /// <summary>
        /// The Button.
        /// </summary>
        public UButton Button
        {
            get
            {
                return this.button;
            }
        }

        /// <summary>
        /// The HasChanged.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                return this.hasChanged;
            }
        }

        /// <summary>
        /// The CurrentText.
        /// </summary>
        public string CurrentText
        {
            get
            {
                // Null and empty both come back as empty, so callers can read Length without a
                // null check.
                return string.IsNullOrEmpty(this.currentText) ? string.Empty : this.currentText;
            }

            set
            {
                this.currentText = value;

                if (this.input != null)
                {
                    // The real text lives only in currentText; the input shows either that text or
                    // a row of password characters of the same length.
                    this.input.text = isSecure ? new string(passwordCharacter, currentText.Length) : currentText;
                }

                if (this.watermark != null)
                {
                    // The watermark shows only when the field is empty and not being edited, so
                    // isSelected must be set before this setter runs for the selection to count.
                    this.watermark.gameObject.SetActive(string.IsNullOrEmpty(this.CurrentText) && !isSelected);
                }
            }
        }

        /// <summary>
        /// The HasError.
        /// </summary>
        public bool HasError
        {
            get
            {
                return this.hasError;
            }
        }

        /// <summary>
        /// The HasInitialValue.
        /// </summary>
        public bool HasInitialValue
        {
            get
            {
                // Compares the displayed text, after any case conversion, with the text the input
                // held at Awake.
                return this.CurrentText == this.initialValue;
            }
        }

        /// <summary>
        /// Shared by all fields: the first Awake that finds it empty sets it, and
        /// AdjustUIAsSelected or AdjustUIAsUnselected overwrite it through DetectRatio.
        /// </summary>
        static string currentAspectRatioKey = string.Empty;
        /// <summary>
        /// Static, so every field masks with the same character.
        /// </summary>
        static char passwordCharacter = '*';

        /// <summary>
        /// Last committed raw text from TextDone; TextCanceled restores it and TextDone compares
        /// against it.
        /// </summary>
        string lastValue;

        /// <summary>
        /// Captured once in Awake from the input's text; Reset and HasInitialValue use it.
        /// </summary>
        string initialValue;

        Color initialLabelColor;

        Color initialInputColor;

        Color initialButtonColor;

        GameObject errorGameObject;

        // Events

        GenericEventHandler OnCancel;

        StringEventHandler OnUpdate;

        StringEventHandler OnDone;

        /// <summary>
        /// Awake reads input.text and input.color without a null check, so input must be assigned;
        /// the other references are optional.
        /// </summary>
        void Awake()
        {
            this.initialValue = !string.IsNullOrEmpty(input.text) ? input.text : string.Empty;
            this.lastValue = this.initialValue;
            this.currentText = this.initialValue;

            this.initialInputColor = input.color;

            // The handlers are kept in this instance's own delegates so PopKeyboard can hand those
            // same delegates to the manager.
            this.OnDone += TextDone;
            this.OnUpdate += TextUpdate;
            this.OnCancel += TextCanceled;

            if (this.button != null)
            {
                this.initialButtonColor = this.button.targetGraphic.color;
                this.button.onClick.AddListener(PopKeyboard);
            }

            if (this.label != null)
            {
                this.initialLabelColor = this.label.color;
            }

            if (this.error != null)
            {
                this.errorGameObject = error.gameObject;
            }

            if (this.adjustedScrollRect != null)
            {
                // Original scroll permissions, which Adjust restores when lockScrollRect is on.
                this.scrollHorizontally = this.adjustedScrollRect.horizontal;
                this.scrollVertically = this.adjustedScrollRect.vertical;
            }

            // Only the first field to wake detects the ratio; later fields reuse the shared key.
            if (string.IsNullOrEmpty(currentAspectRatioKey))
            {
                this.DetectRatio();
            }

            if (this.AdjustUI)
            {
                this.GetAdjustments();
            }

            // Applies the unselected colours at start; with no error set, these are the captured
            // initial ones.
            this.SelectField(false);
        }

        enum ScrollDirection
        {
            None,
            Top,
            Middle,
            Bottom
        }

        /// <summary>
        /// Records whether the offsets are currently applied, so Adjust never adds or removes them
        /// twice.
        /// </summary>
        bool hasAdjusted;

        bool isSelected;

        bool scrollHorizontally;

        bool scrollVertically;

        float offsetMinX;

        float offsetMinY;

        float offsetMaxX;

        float offsetMaxY;

        Vector2 lastScrollPosition;

        /// <summary>
        /// Adds the stored offsets when toggle is true and subtracts them when it is false; a
        /// repeat call with the same state does nothing.
        /// </summary>
        void Adjust(bool toggle)
        {
            if (this.hasAdjusted == toggle)
            {
                return;
            }

            this.hasAdjusted = toggle;

            if (this.adjustedUIElement != null)
            {
                if (this.adjustedScrollRect != null && this.rememberScrollPosition && toggle)
                {
                    this.lastScrollPosition = this.adjustedScrollRect.normalizedPosition;
                }

                // For example, offsetMinY 200 and an element offsetMin.y of 0 give 200 when
                // selected and 0 again when deselected, because the same values are subtracted.
                float sign = toggle ? 1 : -1;
                this.adjustedUIElement.offsetMin = new Vector2(this.adjustedUIElement.offsetMin.x + (this.offsetMinX * sign), this.adjustedUIElement.offsetMin.y + (this.offsetMinY * sign));
                this.adjustedUIElement.offsetMax = new Vector2(this.adjustedUIElement.offsetMax.x + (this.offsetMaxX * sign), this.adjustedUIElement.offsetMax.y + (this.offsetMaxY * sign));
            }

            if (this.adjustedScrollRect != null)
            {
                if (toggle)
                {
                    if (this.lockScrollRect)
                    {
                        this.adjustedScrollRect.vertical = false;
                        this.adjustedScrollRect.horizontal = false;
                    }

                    switch (this.adjustScrollDirection)
                    {
                        case ScrollDirection.None:
                            break;
                        case ScrollDirection.Top:
                            // In Unity's normalized scroll position, (1,1) is the top-right and
                            // (0,0) the bottom-left.
                            this.adjustedScrollRect.normalizedPosition = new Vector2(1, 1);
                            break;
                        case ScrollDirection.Middle:
                            this.adjustedScrollRect.normalizedPosition = new Vector2(0.5f, 0.5f);
                            break;
                        case ScrollDirection.Bottom:
                            this.adjustedScrollRect.normalizedPosition = new Vector2(0, 0);
                            break;
                    }
                }
                else
                {
                    if (rememberScrollPosition)
                    {
                        this.adjustedScrollRect.normalizedPosition = this.lastScrollPosition;
                    }
                    else
                    {
                        this.adjustedScrollRect.normalizedPosition = this.adjustedScrollRect.normalizedPosition;
                    }

                    if (this.lockScrollRect)
                    {
                        this.adjustedScrollRect.vertical = scrollVertically;
                        this.adjustedScrollRect.horizontal = scrollHorizontally;
                    }
                }
            }

            if (this.adjustedUIElement != null)
            {
                // Changing offsets alone does not rerun layout groups, so the element is queued
                // for a layout rebuild.
                LayoutRebuilder.MarkLayoutForRebuild(this.adjustedUIElement);
            }
        }

        [Serializable]
        private class AspectRatioDictionary : UDictionary<string, AspectRatioAdjustment>
        {
        }

        /// <summary>
        /// One set of four offsets, together with the screen ratio the entry is meant for.
        /// </summary>
        [Serializable]
        private class AspectRatioAdjustment
        {
            [SerializeField]
            float screenRatio;

            [SerializeField]
            public float adjustOffsetMinX;

            [SerializeField]
            public float adjustOffsetMinY;

            [SerializeField]
            public float adjustOffsetMaxX;

            [SerializeField]
            public float adjustOffsetMaxY;

            /// <summary>
            /// UInputField cannot call this, because private members of a nested class are hidden
            /// from the enclosing class; code builds entries with the ratio constructor.
            /// </summary>
            private AspectRatioAdjustment()
            {

            }

            public AspectRatioAdjustment(float ratio)
            {
                this.screenRatio = ratio;
            }

            public float ScreenRatio
            {
                get
                {
                    return this.screenRatio;
                }
            }
        }

        /// <summary>
        /// Walks every entry, keeps the key of the last one that passes the comparison and stores
        /// it in the shared static key; if none passes, the key becomes empty. It reads
        /// Camera.main, so a camera tagged MainCamera must exist.
        /// </summary>
        private void DetectRatio()
        {
            float currentAspect = Camera.main.aspect;
            float closestScreenRatio = 1000;
            string closestAspectRatioKey = string.Empty;
            foreach (var aspectRatio in AspectRatioAdjustments)
            {
                if (System.Math.Abs(aspectRatio.Value.ScreenRatio - currentAspect) < System.Math.Abs(currentAspect - closestScreenRatio))
                {
                    closestScreenRatio = aspectRatio.Value.ScreenRatio;
                    closestAspectRatioKey = aspectRatio.Key;
                }
            }

            UInputField.currentAspectRatioKey = closestAspectRatioKey;
        }

        /// <summary>
        /// Copies the four offsets of the current key's entry; if the key is missing, the offsets
        /// from before stay in place.
        /// </summary>
        void GetAdjustments()
        {
            if (AspectRatioAdjustments.ContainsKey(UInputField.currentAspectRatioKey))
            {
                AspectRatioAdjustment adjustment = AspectRatioAdjustments[UInputField.currentAspectRatioKey];
                this.offsetMinX = adjustment.adjustOffsetMinX;
                this.offsetMinY = adjustment.adjustOffsetMinY;
                this.offsetMaxX = adjustment.adjustOffsetMaxX;
                this.offsetMaxY = adjustment.adjustOffsetMaxY;
            }
        }

        /// <summary>
        /// Letter case applied in TextUpdate and TextDone before the text is stored.
        /// </summary>
        [SerializeField]
        CapitalMode capitalMode;

        /// <summary>
        /// Passed to the keyboard so it opens with the matching key layout.
        /// </summary>
        [SerializeField]
        TouchScreenKeyboardType keyboardType;

        /// <summary>
        /// Simple method to display the keyboard, add this to the add listener of a button, and you are done!
        /// </summary>
        void PopKeyboard()
        {
            // If the manager's keyboard is already open it is switched to this field; otherwise
            // Hide is called before the Show below.
            if (Manager<TextInputManager>.Instance.keyboardIsActive)
            {
                Manager<TextInputManager>.Instance.SwitchField();
            }
            else
            {
                Manager<TextInputManager>.Instance.Hide();
            }
            // Selecting before clearing matters: the CurrentText setter reads isSelected, so the
            // watermark stays hidden while the now-empty field is edited.
            this.SelectField(true);

            if (clearOnSelect)
            {
                CurrentText = string.Empty;
            }

            if (AdjustUI)
            {
                this.Adjust(true);
            }

            // From here, the manager's keyboard events reach this field's TextDone, TextUpdate and
            // TextCanceled.
            Manager<TextInputManager>.Instance.OnDone += OnDone;
            Manager<TextInputManager>.Instance.OnUpdate += OnUpdate;
            Manager<TextInputManager>.Instance.OnCancel += OnCancel;

            if (this.ForceNextField)
            {
                // Queues PopNextField to run after the done handling; in the other branch, queued
                // post-done handlers are cleared so a previous field's chain does not fire here.
                Manager<TextInputManager>.Instance.OnPostDone += PopNextField;
            }
            else
            {
                Manager<TextInputManager>.Instance.ClearOnPostDone();
            }

            // Opens the keyboard with the current text, which is already empty if clearOnSelect
            // ran.
            Manager<TextInputManager>.Instance.Show(CurrentText, maxCharacters, keyboardType, isSecure);
        }

        /// <summary>
        /// Pops the next field.
        /// </summary>
        public void PopNextField()
        {
            // Clears the post-done handlers first so the chain moves one field at a time; the next
            // field queues its own handler if it also forces a next field.
            Manager<TextInputManager>.Instance.ClearOnPostDone();
            nextField.PopKeyboard();
        }

        /// <summary>
        /// Resets the input field color, text, flags and messages.
        /// </summary>
        public void Reset()
        {
            this.ResetColor();

            // Restores the Awake value and treats it as committed, so HasChanged becomes false and
            // HasInitialValue true.
            this.CurrentText = !string.IsNullOrEmpty(this.initialValue) ? this.initialValue : string.Empty;

            this.lastValue = !string.IsNullOrEmpty(this.initialValue) ? this.initialValue : string.Empty;
            this.hasChanged = false;

            if (this.error != null)
            {
                // Hides the error message but leaves hasError as it was.
                this.errorGameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Resets the color.
        /// </summary>
        public void ResetColor()
        {
            if (this.input != null)
            {
                this.input.color = this.initialInputColor;

                // The label colour is restored only when input exists.
                if (this.label != null)
                {
                    this.label.color = this.initialLabelColor;
                }
            }
        }

        /// <summary>
        /// Selects the field.
        /// </summary>
        void SelectField(bool select)
        {
            this.isSelected = select;

            if (this.ColorOnSelect)
            {
                // Selected colours take priority; otherwise red if an error is shown, else the
                // colours captured in Awake. The button has no error colour.
                this.input.color = select ? selectedTextColor : hasError ? Color.red : initialInputColor;

                if (this.label != null)
                {
                    this.label.color = select ? selectedLabelColor : hasError ? Color.red : initialLabelColor;
                }

                if (this.button != null)
                {
                    this.button.targetGraphic.color = select ? selectedFieldColor : initialButtonColor;
                }
            }
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        public void ShowError(bool toggle, string overrideError = null)
        {
            // ShowError(true) paints input and label red at once; ShowError(false) returns them to
            // the initial colours even while the field is selected.
            this.hasError = toggle;

            if (!toggle)
            {
                this.ResetColor();
            }
            else
            {
                this.input.color = Color.red;

                if (this.label != null)
                {
                    this.label.color = Color.red;
                }
            }

            if (error != null)
            {
                // A null overrideError keeps the message already in the error text.
                if (overrideError != null)
                {
                    error.text = overrideError;
                }
                this.errorGameObject.SetActive(toggle);
            }
        }

        void TextCanceled()
        {
            // Deselecting first lets the restored text bring the watermark back if that text is
            // empty.
            this.SelectField(false);
            // Drops whatever was typed since the keyboard opened and shows the last committed
            // value again.
            this.CurrentText = string.IsNullOrEmpty(lastValue) ? string.Empty : lastValue;

            if (AdjustUI)
            {
                this.Adjust(false);
            }
        }

        void TextDone(object sender, string text)
        {
            this.SelectField(false);
            // Compared with raw text: in UPPERCASE mode, typing "abc" shows "ABC" but stores "abc"
            // in lastValue, so typing "abc" again gives false.
            this.hasChanged = !string.Equals(text, this.lastValue);


            switch (this.capitalMode)
            {
                case CapitalMode.DEFAULT:
                    this.CurrentText = text;
                    break;
                case CapitalMode.LOWERCASE:
                    this.CurrentText = text.ToLower();
                    break;
                case CapitalMode.UPPERCASE:
                    this.CurrentText = text.ToUpper();
                    break;
            }

            // Empty text is stored as it is, whatever the case mode.
            if (string.IsNullOrEmpty(text))
            {
                this.CurrentText = text;
            }

            // lastValue keeps the raw typed text, not the case-converted CurrentText.
            this.lastValue = text;

            this.callOnDone.Invoke(sender, text);

            // The offsets are removed only after the done listeners have run.
            if (AdjustUI)
            {
                this.Adjust(false);
            }
        }

        void TextUpdate(object sender, string text)
        {
            // Each update replaces CurrentText with the keyboard's full text in the chosen case;
            // ToLower and ToUpper use the current culture.
            switch (this.capitalMode)
            {
                case CapitalMode.DEFAULT:
                    this.CurrentText = text;
                    break;
                case CapitalMode.LOWERCASE:
                    this.CurrentText = text.ToLower();
                    break;
                case CapitalMode.UPPERCASE:
                    this.CurrentText = text.ToUpper();
                    break;
            }

            this.callOnUpdate.Invoke(sender, text);
        }

        enum CapitalMode
        {
            DEFAULT,
            LOWERCASE,
            UPPERCASE
        }
    }

}
