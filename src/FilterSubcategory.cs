/*
 * Shows one child filter row with its name and checkbox, and reports each checkbox change up to
 * its FilterCategory.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FilterSubcategory : MonoBehaviour
{
    [SerializeField]
    Toggle checkBox;

    [SerializeField]
    TextMeshProUGUI displayName;

    FilterCategory parentCategory;
    FilterInfo filter;
    
    public void SetInfo(FilterInfo filter, bool state, FilterCategory parent = null)
    {
        // The parent is set before the checkbox, so a change event raised by the assignment below
        // already sees it.
        parentCategory = parent;
        this.filter = filter;
        displayName.text = filter.DisplayName;

        checkBox.isOn = state;
    }

    public bool isOn()
    {
        return checkBox.isOn;
    }

    public string GetBrandId()
    {
        return filter.Hierarchy;
    }

    public void Toggle(bool value)
    {
        checkBox.isOn = value;
    }

    public void Toggle()
    {
        checkBox.isOn = !checkBox.isOn;
    }

    /// <summary>
    /// With no parent nothing is reported; otherwise the new state goes up to keep the category in
    /// step.
    /// </summary>
    public void OnValueChanged()
    {
        if (parentCategory != null && isOn())
        {
            parentCategory.ToggleFromSubCategory(true);
        }

        if (parentCategory != null && !isOn())
        {
            parentCategory.ToggleFromSubCategory(false);
        }
    }
}
