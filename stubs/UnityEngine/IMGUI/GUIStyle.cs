// Stand-in for UnityEngine.GUIStyle: the look of a control, held only (nothing is drawn); a string names a skin style.
namespace UnityEngine
{
    [System.Serializable]
    public class GUIStyle
    {
        public string name = string.Empty;
        public FontStyle fontStyle;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fontStyle = other.fontStyle;
            fontSize = other.fontSize;
            normal = new GUIStyleState { textColor = other.normal.textColor };
            hover = new GUIStyleState { textColor = other.hover.textColor };
        }

        /// <summary>The skin's style of that name: here a plain style carrying the name.</summary>
        public static implicit operator GUIStyle(string name)
        {
            return new GUIStyle { name = name };
        }
    }

    // Stand-in for UnityEngine.GUIStyleState: the text colour of one state.
    [System.Serializable]
    public class GUIStyleState
    {
        public Color textColor = new Color(0f, 0f, 0f, 1f);
    }

    // Stand-in for UnityEngine.FontStyle.
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    // Stand-in for UnityEngine.ScaleMode.
    public enum ScaleMode
    {
        StretchToFill,
        ScaleAndCrop,
        ScaleToFit
    }
}
