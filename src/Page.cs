/*
 * Manages a row of PageIndicator copies under a container. AddIndicator clones a template, Select
 * highlights one indicator and unselects the one before it, and Clear destroys them all.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[Serializable]
public class Page : MonoBehaviour
{
    [SerializeField]
    private PageIndicator pageIndicatorTemplate;
    [SerializeField]
    private RectTransform pageIndicatorContainer;
    
    private PageIndicator activeIndicator;
    private System.Collections.Generic.List<PageIndicator> indicators = new System.Collections.Generic.List<PageIndicator>();

    public void AddIndicator(int amount = 1, PageIndicator indicator = null)
    {
        // A passed indicator replaces the template for this call only.
        indicator = indicator ?? pageIndicatorTemplate;

        for (int i = 0; i < amount; ++i)
        {
            var indicatorObject = UnityEngine.Object.Instantiate(indicator.gameObject);

            indicators.Add(indicatorObject.GetComponent<PageIndicator>());
            
            indicatorObject.transform.SetParent(this.pageIndicatorContainer.transform, false);
            indicatorObject.transform.localPosition = UnityEngine.Vector3.zero;
            // Names count across the whole list from 1: with two existing indicators, the next one
            // is named "[3]".
            indicatorObject.name = "[" + indicators.Count + "]";
        }
    }
    
    public void Clear()
    {
        activeIndicator = null;

        for (int i = 0; i < this.pageIndicatorContainer.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays the same during
            // this loop. Every child of the container is removed, including ones that are not in
            // the list.
            UnityEngine.Object.Destroy(this.pageIndicatorContainer.transform.GetChild(i).gameObject);
        }

        indicators.Clear();
    }

    public void Select(int index)
    {
        // Out-of-range indexes are ignored. Selecting the active indicator again calls only its
        // Select.
        if (index >= 0 && index < indicators.Count)
        {
            if (activeIndicator != null
                && activeIndicator != indicators[index])
            {
                activeIndicator.Unselect();
            }
            
            indicators[index].Select();
            activeIndicator = indicators[index];
        }
    }
}
