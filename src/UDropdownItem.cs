/*
 * Represents one entry of a UDropdown: it stores the shown text and an optional hidden value, can
 * fix its size through a LayoutElement, and swaps image and text colors between default and
 * selected states. A click on its button invokes the dropdown's shared selection event with the
 * item itself, which the dropdown turns into a selection.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class UDropdownItem : MonoBehaviour
{
    [SerializeField]
    private bool colorTextOnSelect;
    [SerializeField]
    private bool colorImageOnSelect;
    /// <summary>
    /// Value carried beside the shown text, such as a bundle key; null when Initialize gets none.
    /// </summary>
    private string hiddenValue;

    [Inspector.Inspect("ColorImageOnSelect")]
    [SerializeField]
    private Color imageColorOnSelect;
    [SerializeField]
    [Inspector.Inspect("ColorImageOnSelect")]
    private Color imageColorDefault;

    [SerializeField]
    [Inspector.Inspect("ColorTextOnSelect")]
    private Color textColorOnSelect;
    [Inspector.Inspect("ColorTextOnSelect")]
    [SerializeField]
    private Color textColorDefault;

    [SerializeField]
    private Image image;
    [SerializeField]
    private LayoutElement layoutElement;
    [SerializeField]
    private TMPro.TextMeshProUGUI text;

    [SerializeField]
    private UButton button;

    /// <summary>
    /// Event owned by the dropdown and shared by all its items; set in Initialize, so SelectItem
    /// needs Initialize to have run.
    /// </summary>
    private UDropdown.DropdownEvent onSelect;

    #region Properties

    private bool ColorTextOnSelect
    {
        get
        {
            return colorTextOnSelect;
        }
    }

    private bool ColorImageOnSelect
    {
        get
        {
            return colorImageOnSelect;
        }
    }

    public string HiddenValue
    {
        get
        {
            return hiddenValue;
        }
    }

    public TMPro.TextMeshProUGUI Text
    {
        get
        {
            return text;
        }
    }

    #endregion Properties

    /// <summary>
    /// Null overrides keep the template's layout sizes; a given value sets both minimum and
    /// preferred size, so 40 makes minHeight and preferredHeight 40. Colors start at their
    /// defaults, and each call adds another click listener.
    /// </summary>
    public void Initialize(string text, UDropdown.DropdownEvent selectionEvent, float? overrideWidth = null, float? overrideHeight = null, string hiddenValue = null)
    {
        this.text.text = text;
        this.hiddenValue = hiddenValue;

        if (overrideWidth.HasValue)
        {
            layoutElement.minWidth = overrideWidth.Value;
            layoutElement.preferredWidth = overrideWidth.Value;
        }

        if (overrideHeight.HasValue)
        {
            layoutElement.minHeight = overrideHeight.Value;
            layoutElement.preferredHeight = overrideHeight.Value;
        }

        if (image != null && colorImageOnSelect)
        {
            image.color = imageColorDefault;
        }
        if (name != null && colorTextOnSelect)
        {
            this.text.color = textColorDefault;
        }

        onSelect = selectionEvent;
        button.onClick.AddListener(SelectItem);
    }

    /// <summary>
    /// Colors change only when the matching option is on; with both off, Select and Unselect do
    /// nothing.
    /// </summary>
    public void Select()
    {
        if (image != null && colorImageOnSelect)
        {
            image.color = imageColorOnSelect;
        }
        if (name != null && colorTextOnSelect)
        {
            text.color = textColorOnSelect;
        }
    }

    /// <summary>
    /// Hooked to the button click; forwards this item so the dropdown knows which one was picked.
    /// </summary>
    public void SelectItem()
    {
        onSelect.Invoke(this);
    }

    public void Unselect()
    {
        if (image != null && colorImageOnSelect)
        {
            image.color = imageColorDefault;
        }
        if (name != null && colorTextOnSelect)
        {
            text.color = textColorDefault;
        }
    }
}
