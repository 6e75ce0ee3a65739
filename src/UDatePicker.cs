/*
 * Drives a date field from a platform date picker. Awake hooks the button to PopDatePicker, which
 * passes the configured default, minimum and maximum dates to MiscWrapper.ShowDatePicker, along
 * with this object's name and the method name "OnDateSelected". OnDateSelected stores the picked
 * text, records whether it differs from the previous pick, and raises callOnDatePicked with this
 * component and the value. CurrentText keeps the input text and watermark in step. Reset,
 * ResetColor and ShowError restore or tint the colors captured in Awake and toggle the error
 * object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class UDatePicker : MonoBehaviour
{
    /* Default Settings fields */
    [SerializeField]
    private int defaultDay, defaultMonth, defaultYear, maxDay, maxMonth, maxYear, minDay, minMonth, minYear;

    [SerializeField]
    bool colorInputOnSelection;

    public bool ColorInputOnSelection() { return colorInputOnSelection; }

    [SerializeField]
    Localization.TextID cancelTextID, submitTextID;

    private bool hasChanged;

    [Serializable]
    public class DatePickerEvent : UnityEvent<object, string>
    {
    }

    /* Scene Objects */
    [SerializeField]
    TextMeshProUGUI input, label, error, watermark;
    private string currentText;

    [SerializeField]
    UI.UButton button;

    /* Events */
    [SerializeField]
    DatePickerEvent callOnDatePicked = new DatePickerEvent();
    /* Saved Values*/
    private string lastValue;

    /* Colors */
    private Color labelColor, inputColor;
    GameObject errorGameObject;

    public bool HasChanged { get { return hasChanged; } }
    public TextMeshProUGUI Input { get { return input; } }
    public TextMeshProUGUI Label { get { return label; } }
    public TextMeshProUGUI Error { get { return error; } }
    public TextMeshProUGUI Watermark { get { return watermark; } }
    /// <summary>
    /// A null backing value reads as an empty string, so the watermark shows for both null and ""
    /// text.
    /// </summary>
    public string CurrentText
    {
        get { return string.IsNullOrEmpty(currentText) ? string.Empty : currentText; }
        set
        {
            currentText = value;
            if (input != null)
            {
                input.text = currentText;
            }
            if (watermark != null)
            {
                watermark.gameObject.SetActive(string.IsNullOrEmpty(CurrentText));
            }
        }
    }

    private void Awake()
    {
        /* Initializations */
        lastValue = string.Empty;
        // input must be assigned, since its color is read here without a null check and ResetColor
        // later restores it.
        inputColor = input.color;

        if (button != null)
        {
            /* Adds Pop Date Picker as an event to button */
            button.onClick.AddListener(PopDatePicker);
        }
        if (label != null)
        {
            labelColor = label.color;
        }
        if (error != null)
        {
            errorGameObject = error.gameObject;
        }
        if (watermark != null)
        {
            watermark.gameObject.SetActive(string.IsNullOrEmpty(CurrentText));
        }
    }

    /* Events */
    public void OnDateSelected(string value)
    {
        /* If the returned value from date picker is equal to previous, set to not changed else changed */
        hasChanged = lastValue != value;
        // hasChanged is computed before lastValue is overwritten, so picking the same value twice
        // leaves hasChanged false on the second pick.
        CurrentText = value;
        lastValue = value;
        // Fire Off Event for UI The date value text and object reference (this)

        callOnDatePicked.Invoke(this, value);
    }

    public void PopDatePicker()
    {
        // The callback method is named by a string, so renaming OnDateSelected must be matched
        // here.
        MiscWrapper.ShowDatePicker(submitTextID, cancelTextID, defaultYear, defaultMonth, defaultDay, minYear, minMonth, minDay, maxYear, maxMonth, maxDay, gameObject.name, "OnDateSelected");
    }

    public void Reset()
    {
        ResetColor();
        // Clearing the text shows the watermark again. lastValue is kept, so re-picking the
        // previous value after a Reset still counts as unchanged.
        if (input != null) CurrentText = string.Empty;
        hasChanged = false;
        if (error != null) errorGameObject.SetActive(false);
    }

    public void ResetColor()
    {
        if (input != null) input.color = inputColor;
        if (label != null) label.color = labelColor;
    }

    public void ShowError(bool toggle, string overrideError = null)
    {
        if (!toggle) ResetColor();

        else
        {
            input.color = Color.red;
            if (label != null)
                label.color = Color.red;
        }
        if (error != null)
        {
            // A null overrideError keeps whatever error text is already set.
            if (overrideError != null)
            {
                error.text = overrideError;
            }
            errorGameObject.SetActive(toggle);
        }
    }
}
