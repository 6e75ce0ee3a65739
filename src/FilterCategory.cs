/*
 * Drives one category row of a filter list: a brand logo, a checkbox and a collapsible panel of
 * FilterSubcategory children. Checking the category passes the value down to the children in the
 * panel. Children report back through ToggleFromSubCategory, so the category shows whether any
 * child is on. The toggleSubCategoryLock flag marks changes made in code, so that such a change
 * does not pass back down to the children.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FilterCategory : MonoBehaviour
{
    [SerializeField]
    Toggle checkBox;

    [SerializeField]
    RawImage logo;

    [SerializeField]
    GameObject openButton;

    [SerializeField]
    GameObject closeButton;

    [SerializeField]
    GameObject SubcategoryPanel;

    [SerializeField]
    Sprite backgroundTexture;

    FilterInfo filter;

    /// <summary>
    /// Set just before code changes checkBox.isOn; OnValueChanged reads it once to skip the cascade
    /// and then clears it.
    /// </summary>
    bool toggleSubCategoryLock;

    Action onCloseSubcategory;

    /// <summary>
    /// The logo comes from mapping the filter's Hierarchy string to a brand through BrandManager.
    /// </summary>
    public void SetInfo(FilterInfo filter, bool state, Action onCloseSubcategory)
    {
        this.onCloseSubcategory = onCloseSubcategory;

        this.filter = filter;
        EBrand currentBrand = BrandManager.Instance.GetBrandFromHierarchy(filter.Hierarchy);
        logo.texture = BrandManager.Instance.GetBrand(currentBrand).Logo;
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

    public void OnCheckValueChanged(bool value)
    {
        checkBox.isOn = value;
        ToggleChildren(value);
    }

    public void OnValueChanged()
    {
        // A change made by Toggle or ToggleFromSubCategory leaves the lock set, so only other
        // changes reach the children.
        if(!toggleSubCategoryLock)
        {
            ToggleChildren(checkBox.isOn);
        }

        // Cleared every time so the next change is treated as a normal one.
        toggleSubCategoryLock = false;
    }

    void ToggleChildren(bool value)
    {
        FilterSubcategory[] childList = SubcategoryPanel.GetComponentsInChildren< FilterSubcategory>();
        for(int i = 0; i < childList.Length; i++)
        {
            childList[i].Toggle(value);
        }
    }

    public void OnOpenClicked()
    {
        openButton.SetActive(false);
        closeButton.SetActive(true);
        SubcategoryPanel.SetActive(true);
    }

    public void OnCloseClicked()
    {
        openButton.SetActive(true);
        closeButton.SetActive(false);
        SubcategoryPanel.SetActive(false);
        onCloseSubcategory?.Invoke();
    }

    /// <summary>
    /// Same visibility switch as open and close, but it never invokes the close callback.
    /// </summary>
    public void ToggleSubPanel(bool value)
    {
        openButton.SetActive(!value);
        closeButton.SetActive(value);
        SubcategoryPanel.SetActive(value);
    }

    public GameObject GetSubCategoryPanel()
    {
        return SubcategoryPanel;
    }

    public void Toggle(bool value)
    {
        // The lock is set only when the value really changes, because an unchanged value raises no
        // change event that would clear it.
        if (checkBox.isOn != value)
        {
            toggleSubCategoryLock = true;
            checkBox.isOn = value;
        }
    }

    public void ToggleFromSubCategory(bool value)
    {
        // A child turned on while the category is off switches the category on without touching
        // the other children.
        if(!checkBox.isOn && value)
        {
            toggleSubCategoryLock = true;
            checkBox.isOn = value;
        }
        else if(checkBox.isOn && !value)
        {
            // Example: with two of three children on, turning one off leaves one still on, so the
            // category stays on; turning off the last one clears it.
            bool otherToggled = false;

            FilterSubcategory[] childList = SubcategoryPanel.GetComponentsInChildren<FilterSubcategory>();
            for (int i = 0; i < childList.Length; i++)
            {
                if (childList[i].isOn())
                {
                    otherToggled = true;
                }
            }

            if (!otherToggled)
            {
                toggleSubCategoryLock = true;
                checkBox.isOn = false;
            }
        }
    }
}
