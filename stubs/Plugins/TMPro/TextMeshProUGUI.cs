// Stand-in for TextMesh Pro's UI text component: holds the text and colour; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField]
        private string m_text = string.Empty;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public void SetText(string text)
        {
            this.text = text;
        }
    }
}
