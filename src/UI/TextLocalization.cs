/*
 * Fills the TextMeshProUGUI on the same object with the text for its TextID when the component
 * starts, and Localize can be called again to refresh it.
 */
using UnityEngine;
using Localization;
using TMPro;

namespace UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextLocalization : MonoBehaviour
    {
        public TextID text = new TextID();

        private void Start()
        {
            Localize();
        }

        [Inspector.Inspect]
        public void Localize()
        {
            var tmPro = GetComponent<TextMeshProUGUI>();
            // Assigning a TextID to a string property relies on an implicit conversion defined on
            // TextID.
            tmPro.text = text;
        }

        private string ReverseText(string source)
        {
            var arr = new char[source.Length];

            for (int i = 0; i < source.Length; i++)
            {
                arr[arr.Length - 1 - i] = source[i];
            }

            return new string(arr);
        }
    }
}
