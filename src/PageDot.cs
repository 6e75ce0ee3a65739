/*
 * Shows or hides a serialized child object to mark a page dot active or inactive.
 */
using UnityEngine;

public class PageDot : MonoBehaviour
{
    [SerializeField] GameObject onState;

    public void Toggle(bool value)
    {
        onState.SetActive(value);
    }
}
