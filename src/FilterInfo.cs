/*
 * A filter node with its display and request data, and a list of child filters that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class FilterInfo
{
    public string DisplayName;
    public string RestName;
    public int Count;
    public string Hierarchy;
    public string Href;
    public bool MainBrand;

    public List<FilterInfo> childrens = new List<FilterInfo>();
}
