/*
 * A list row that shows a label and its value in two TextMeshPro fields.
 */
using UnityEngine;

using System;
using TMPro;

[Serializable]
public class Entry : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI data;
    [SerializeField]
    private TextMeshProUGUI label;
    // Use this for initialization
    public void Init(string label, string data)
    {
        this.label.text = label;
        this.data.text = data;
    }
}
