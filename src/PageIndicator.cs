/*
 * A dot that shows or hides its highlight object and raises OnSelect or OnUnselect only when its
 * selected state changes.
 */
using System;
using UnityEngine;

[Serializable]
public class PageIndicator : MonoBehaviour
{
    [SerializeField]
    private GameObject indicator;

    bool isSelected;

    public UEventHandler OnSelect = new UEventHandler();
    public UEventHandler OnUnselect = new UEventHandler();

    public void Select()
    {
        // The object is activated on every call, but the event fires only on the change from
        // unselected.
        indicator.SetActive(true);

        if (!isSelected)
        {
            isSelected = true;

            if (OnSelect != null)
            {
                OnSelect.Invoke();
            }
        }
    }

    public void Unselect()
    {
        indicator.SetActive(false);

        if (isSelected)
        {
            isSelected = false;

            if (OnUnselect != null)
            {
                OnUnselect.Invoke();
            }
        }
    }
}
