/*
 * Drives a dropdown list whose entries are UDropdownItem objects placed under contentObject,
 * filled from existing children, a localization bundle, raw strings, text IDs or an integer range.
 * Clicking the button runs PopList, which opens the scroll area and closes any other open dropdown
 * through the static lastDropdown. Each item click fires the shared callOnSelection event, which
 * routes to SelectionDone; that stores the chosen text and hidden value, raises
 * callOnSelectionDone, swaps the item highlight and closes the list. Awake must run before the
 * fill and select methods, since it caches the content RectTransform and wires the selection
 * event.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UDropdown : MonoBehaviour
{
    /// <summary>
    /// The autofill flags are applied in InitializeDropdownContent; if several are set, their
    /// entries are appended one after another in the order bundle, raw strings, text IDs, numeric
    /// range.
    /// </summary>
    [SerializeField]
    private bool autofillWithLocalizationBundle;
    [SerializeField]
    private bool autofillWithNumericalRange;
    [SerializeField]
    private bool autofillWithRawStrings;
    [SerializeField]
    private bool autofillWithTextIDs;
    [SerializeField]
    private bool colorInputOnSelection;
    [SerializeField]
    private bool hasAnimationTriggers;
    [SerializeField]
    private bool overrideItemDimensions;
    [SerializeField]
    private bool switchImageOnSelection;

    [SerializeField]
    [Inspector.Inspect("HasAnimationTriggers")]
    private string closeTrigger = "Close";
    [SerializeField]
    [Inspector.Inspect("HasAnimationTriggers")]
    private string forceCloseTrigger = "ForceClose";
    [Inspector.Inspect("HasAnimationTriggers")]
    [SerializeField]
    private string forceOpenTrigger = "ForceOpen";
    [Inspector.Inspect("HasAnimationTriggers")]
    [SerializeField]
    private string openTrigger = "Open";

    /// <summary>
    /// Used only when overrideItemDimensions is set; AddItemToList then passes these as both the
    /// minimum and the preferred layout size of each new item.
    /// </summary>
    [SerializeField]
    [Inspector.Inspect("OverrideItemDimensions")]
    private float itemWidth;
    [SerializeField]
    [Inspector.Inspect("OverrideItemDimensions")]
    private float itemHeight;

    [Inspector.Inspect("AutofillWithLocalizationBundle")]
    [SerializeField]
    private string localizationBundle;

    /// <summary>
    /// Inclusive bounds: minValue 1 and maxValue 3 give the entries "1", "2" and "3", each with its
    /// text as hidden value; a minimum above the maximum adds nothing.
    /// </summary>
    [Inspector.Inspect("AutofillWithNumericalRange")]
    [SerializeField]
    private int minValue;
    [Inspector.Inspect("AutofillWithNumericalRange")]
    [SerializeField]
    private int maxValue;

    [Inspector.Inspect("AutofillWithRawStrings")]
    [SerializeField]
    private List<string> rawStringEntries;

    [Inspector.Inspect("AutofillWithTextIDs")]
    [SerializeField]
    private List<Localization.TextID> textIDEntries;

    [SerializeField]
    [Inspector.Inspect("HasAnimationTriggers")]
    private Animator dropdownAnimator;

    [SerializeField]
    [Inspector.Inspect("ColorInputOnSelection")]
    private Color activeDropdownInputColor;
    [SerializeField]
    [Inspector.Inspect("ColorInputOnSelection")]
    private Color inactiveDropdownInputColor;

    [SerializeField]
    private GameObject scrollObject;
    [SerializeField]
    private GameObject contentObject;

    [SerializeField]
    [Inspector.Inspect("SwitchImageOnSelection")]
    private RawImage dropdownButtonImage;

    [SerializeField]
    private TMPro.TextMeshProUGUI input;
    [SerializeField]
    private TMPro.TextMeshProUGUI label;
    [SerializeField]
    private TMPro.TextMeshProUGUI error;
    [SerializeField]
    private TMPro.TextMeshProUGUI watermark;

    [System.Serializable]
    public class DropdownEvent : UnityEvent<UDropdownItem> { }

    /// <summary>
    /// Shown and hidden together with scrollObject each time Toggle runs.
    /// </summary>
    [SerializeField]
    private List<GameObject> scrollBoundObjects = new List<GameObject>();

    /// <summary>
    /// Raised on every selection, even when the already selected item is picked again; HasChanged
    /// tells a new choice apart.
    /// </summary>
    [SerializeField]
    private DropdownEvent callOnSelectionDone = new DropdownEvent();

    /// <summary>
    /// Runtime event handed to every item; items invoke it with themselves, and Initialize wires it
    /// to SelectionDone.
    /// </summary>
    private DropdownEvent callOnSelection = new DropdownEvent();
    private bool hasChanged;

    /// <summary>
    /// Hidden value of the current selection; empty after Reset, and null when the chosen item was
    /// given none.
    /// </summary>
    private string hiddenValue;

    [SerializeField]
    [Inspector.Inspect("SwitchImageOnSelection")]
    private TextureReference activeDropdownImage;

    [SerializeField]
    [Inspector.Inspect("SwitchImageOnSelection")]
    private TextureReference inactiveDropdownImage;

    [SerializeField]
    private UButton button;

    [SerializeField]
    private UDropdownItem itemBaseObject;

    /// <summary>
    /// Shared by all instances: the dropdown most recently opened by PopList, which is closed when
    /// another one opens.
    /// </summary>
    private static UDropdown lastDropdown;
    private string lastValue;
    private Color labelColor;
    private Color inputColor;

    private List<UDropdownItem> entries = new List<UDropdownItem>();

    private GameObject errorGameObject;

    private RectTransform ContentRectTransform;
    /// <summary>
    /// Item currently highlighted; null until the first selection and again after Reset, and its
    /// null state decides watermark visibility.
    /// </summary>
    private UDropdownItem lastSelection;

    #region Properties

    public bool AutofillWithLocalizationBundle()
    {
        return autofillWithLocalizationBundle;
    }

    public bool AutofillWithNumericalRange()
    {
        return autofillWithNumericalRange;
    }

    public bool AutofillWithRawStrings()
    {
        return autofillWithRawStrings;
    }

    public bool AutofillWithTextIDs()
    {
        return autofillWithTextIDs;
    }

    public bool ColorInputOnSelection()
    {
        return colorInputOnSelection;
    }

    public bool HasAnimationTriggers()
    {
        return hasAnimationTriggers;
    }

    public bool OverrideItemDimensions()
    {
        return overrideItemDimensions;
    }

    public bool SwitchImageOnSelection()
    {
        return switchImageOnSelection;
    }

    public TMPro.TextMeshProUGUI Input
    {
        get
        {
            return input;
        }
    }

    public TMPro.TextMeshProUGUI Label
    {
        get
        {
            return label;
        }
    }

    public TMPro.TextMeshProUGUI Error
    {
        get
        {
            return error;
        }
    }

    public TMPro.TextMeshProUGUI Watermark
    {
        get
        {
            return watermark;
        }
    }

    public bool HasChanged
    {
        get
        {
            return hasChanged;
        }
    }

    public string HiddenValue
    {
        get
        {
            return hiddenValue;
        }
    }

    #endregion Properties

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        // Registered before any item is set up, so every item, including those already under the
        // content object, reports its clicks to SelectionDone.
        callOnSelection.AddListener(SelectionDone);
        ContentRectTransform = contentObject.GetComponent<RectTransform>();
        lastValue = string.Empty;
        // These colors are what ResetColor later restores, so they are the state of input and
        // label at Awake.
        inputColor = input.color;

        if (button != null)
        {
            button.onClick.AddListener(PopList);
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
            // No selection exists yet here, so the watermark starts visible.
            watermark.gameObject.SetActive(lastSelection == null);
        }

        InitializeDropdownContent();
    }

    public void AddItemToList(string selection, string hiddenValue = null)
    {
        // The template is cloned, so itemBaseObject itself stays unchanged and may stay hidden;
        // the clone is shown by SetActive(true) below.
        var item = Instantiate<UDropdownItem>(itemBaseObject);
        // Null dimensions tell the item to keep the layout sizes from its template.
        var width = overrideItemDimensions ? itemWidth : (float?)null;
        var height = overrideItemDimensions ? itemHeight : (float?)null;

        item.Initialize(selection, callOnSelection, width, height, hiddenValue);
        // worldPositionStays is false so the clone keeps its local layout values under the content
        // object instead of being moved to preserve its world position.
        item.transform.SetParent(contentObject.transform, false);
        item.gameObject.SetActive(true);
        entries.Add(item);
    }

    /// <summary>
    /// Removes every child of the content object, including items present in the scene rather than
    /// added through AddItemToList, and forgets all entries; the shown value and selection fields
    /// are left as they are.
    /// </summary>
    public void ClearList()
    {
        if (ContentRectTransform != null)
        {
            // Unity destroys objects at the end of the frame, so childCount stays fixed during
            // this loop and indexing by i reaches every child.
            for (int i = 0; i < ContentRectTransform.childCount; i++)
            {
                Destroy(ContentRectTransform.GetChild(i).gameObject);
            }
        }
        entries.Clear();
    }

    public static void CloseActiveDropdown()
    {
        if (lastDropdown != null)
        {
            lastDropdown.Toggle(false);
        }
    }

    /// <summary>
    /// Matches the shown text, or the hidden value when hiddenValue is true, with a
    /// case-insensitive current-culture comparison; the first match in entry order wins, so "yes"
    /// finds an item shown as "Yes". Returns null when nothing matches; with selectOnFind a match
    /// is selected as if clicked, raising callOnSelectionDone and closing the list.
    /// </summary>
    public UDropdownItem Find(string value, bool hiddenValue = false, bool selectOnFind = false)
    {
        UDropdownItem itemFound = null;
        for (int i = 0; i < entries.Count; i++)
        {
            if (string.Equals(value, hiddenValue ? entries[i].HiddenValue : entries[i].Text.text, System.StringComparison.CurrentCultureIgnoreCase))
            {
                itemFound = entries[i];
                break;
            }
        }

        if (selectOnFind && itemFound!= null)
        {
            Select(itemFound);
        }

        return itemFound;
    }

    public void FillWithLocalizationBundle(string bundleID)
    {
        Localization.LocalizationBundle bundle = Localization.LocalizationManager.GetBundle(bundleID);

        // Bundle keys become hidden values and their texts the shown labels; sorting the keys
        // first makes entries appear in key order.
        bundle.Pairs.SortKeys();

        foreach (var entry in bundle.Pairs)
        {
            AddItemToList(entry.Value.Text, entry.Key);
        }
    }

    private void FillWithNumericalValues(int minValue, int maxValue)
    {
        List<string> values = new List<string>();
        for (int i = minValue; i <= maxValue; i++)
        {
            values.Add(i.ToString());
        }

        FillWithStrings(values);
    }

    public void FillWithTextIDs(List<Localization.TextID> textIDs)
    {
        for (int i = 0; i < textIDs.Count; i++)
        {
            // The TextID supplies the shown text and its id becomes the hidden value.
            AddItemToList(textIDs[i], textIDs[i].id);
        }
    }

    /// <summary>
    /// Null or empty strings are skipped; each kept string serves as both shown text and hidden
    /// value.
    /// </summary>
    public void FillWithStrings(List<string> strings)
    {
        for (int i = 0; i < strings.Count; i++)
        {
            if (!string.IsNullOrEmpty(strings[i]))
            {
                AddItemToList(strings[i], strings[i]);
            }
        }
    }

    /// <summary>
    /// Both lists must be the same length or nothing is added. Entries pair by index, so skipping
    /// an empty shown string drops its hidden value too: ["A", "", "C"] with ["1", "2", "3"] adds
    /// A/1 and C/3.
    /// </summary>
    public void FillWithStrings(List<string> strings, List<string> hiddenValue)
    {
        if (strings.Count != hiddenValue.Count)
        {
            return;
        }

        for (int i = 0; i < strings.Count; i++)
        {
            if (!string.IsNullOrEmpty(strings[i]))
            {
                AddItemToList(strings[i], hiddenValue[i]);
            }
        }
    }

    private void InitializeDropdownContent()
    {
        // Items already placed under the content object are adopted first with their current text
        // and no hidden value, so they come before any autofilled entries.
        for (int i = 0; i < ContentRectTransform.childCount; i++)
        {
            UDropdownItem item = ContentRectTransform.GetChild(i).GetComponent<UDropdownItem>();
            if (item != null)
            {
                item.Initialize(item.Text.text, callOnSelection);
                entries.Add(item);
            }
        }

        if (autofillWithLocalizationBundle && !string.IsNullOrEmpty(localizationBundle))
        {
            FillWithLocalizationBundle(localizationBundle);
        }
        if (autofillWithRawStrings)
        {
            FillWithStrings(rawStringEntries);
        }
        if (autofillWithTextIDs)
        {
            FillWithTextIDs(textIDEntries);
        }
        if (autofillWithNumericalRange)
        {
            FillWithNumericalValues(minValue, maxValue);
        }
    }

    /// <summary>
    /// With the list open, the click closes it through CloseActiveDropdown, which relies on this
    /// instance being lastDropdown. Otherwise another open dropdown is closed first: if A is open
    /// and B is clicked, A closes, B opens and becomes lastDropdown.
    /// </summary>
    private void PopList()
    {
        if (scrollObject.activeSelf)
        {
            CloseActiveDropdown();
        }
        else
        {
            if (lastDropdown != this)
            {
                CloseActiveDropdown();
            }
            Toggle(true);
            lastDropdown = this;
        }
    }

    public void ResetColor()
    {
        if (input != null)
        {
            input.color = inputColor;
        }
        if (label != null)
        {
            label.color = labelColor;
        }
    }

    /// <summary>
    /// Returns the control to its unselected state: colors restored, text, hidden value and
    /// HasChanged cleared, error hidden and no item remembered, so the next pick counts as a
    /// change.
    /// </summary>
    public void Reset()
    {
        ResetColor();
        if (input != null)
        {
            input.text = string.Empty;
        }
        hasChanged = false;
        if (error != null)
        {
            errorGameObject.SetActive(false);
        }
        hiddenValue = string.Empty;
        lastValue = string.Empty;
        lastSelection = null;
    }

    /// <summary>
    /// Items not owned by this dropdown are ignored; owned ones take the same path as a click.
    /// </summary>
    public void Select(UDropdownItem item)
    {
        if (entries.Contains(item))
        {
            SelectionDone(item);
        }
    }

    private void SelectionDone(UDropdownItem selection)
    {
        // Compared before lastSelection is updated: picking the already selected item leaves
        // hasChanged false and skips the highlight swap, but still updates the text and raises
        // callOnSelectionDone.
        hasChanged = lastSelection != selection;
        hiddenValue = selection.HiddenValue;
        Input.text = selection.Text.text;
        lastValue = selection.Text.text;
        callOnSelectionDone.Invoke(selection);

        if (hasChanged)
        {
            // The new item is highlighted before the old one is cleared; both calls change nothing
            // for items with their color options off.
            selection.Select();

            if (lastSelection != null)
            {
                lastSelection.Unselect();
            }

            lastSelection = selection;
        }

        // Closing last also refreshes the watermark, which now hides because a selection exists.
        Toggle(false);
    }

    /// <summary>
    /// Turning the error on paints input and label red; turning it off restores the colors saved at
    /// Awake. A null overrideError keeps the current message text.
    /// </summary>
    public void ShowError(bool toggle, string overrideError = null)
    {
        if (!toggle)
        {
            ResetColor();
        }
        else
        {
            input.color = Color.red;
            if (label != null)
            {
                label.color = Color.red;
            }
        }
        if (error != null)
        {
            if (overrideError != null)
            {
                error.text = overrideError;
            }
            errorGameObject.SetActive(toggle);
        }
    }

    /// <summary>
    /// Applies the open or closed visual state: watermark, button texture, input color, scroll area
    /// with its bound objects and animator trigger, each optional part gated by its flag and
    /// references.
    /// </summary>
    private void Toggle(bool toggle)
    {
        if (watermark != null)
        {
            watermark.gameObject.SetActive(lastSelection == null);
        }

        if (switchImageOnSelection && activeDropdownImage != null && inactiveDropdownImage != null && dropdownButtonImage != null)
        {
            dropdownButtonImage.texture = toggle ? activeDropdownImage.Object : inactiveDropdownImage.Object;
        }

        if (colorInputOnSelection && input != null)
        {
            input.color = toggle ? activeDropdownInputColor : inactiveDropdownInputColor;
        }

        scrollObject.SetActive(toggle);
        for (int i = 0; i < scrollBoundObjects.Count; i++)
        {
            scrollBoundObjects[i].SetActive(toggle);
        }

        if (hasAnimationTriggers && dropdownAnimator != null)
        {
            dropdownAnimator.SetTrigger(toggle ? openTrigger : closeTrigger);
        }
    }
}
