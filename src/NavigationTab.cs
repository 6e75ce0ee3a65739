/*
 * A component pairing a NavigationData asset with a UToggleButton, both set in the inspector and
 * exposed read-only.
 */
using UnityEngine;

using System;
using UI;

using Object = UnityEngine.Object;

[Serializable]
public class NavigationTab : MonoBehaviour
{
    [SerializeField]
    private NavigationData navigationData;
    [SerializeField]
    private UToggleButton toggleButton;

    public NavigationData NavigationData
    {
        get
        {
            return navigationData;
        }
    }

    public UToggleButton ToggleButton
    {
        get
        {
            return toggleButton;
        }
    }
}
