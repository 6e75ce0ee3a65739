// Stand-in for UnityEngine.GUI: controls hold no state of their own; clicks and values come from GUIScreen, nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static bool enabled { get; set; } = true;

        public static Color color { get; set; } = Color.white;

        public static bool Button(Rect position, string text)
        {
            return GUIScreen.Pressed("button", text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return GUIScreen.Pressed("button", text);
        }

        public static void Label(Rect position, string text)
        {
            GUIScreen.Note("label", text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            GUIScreen.Note("label", text);
        }

        public static string TextField(Rect position, string text)
        {
            return GUIScreen.Value("field", text, text);
        }

        public static string TextField(Rect position, string text, GUIStyle style)
        {
            return GUIScreen.Value("field", text, text);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            string set = GUIScreen.Value("toggle " + (value ? "on" : "off"), null, text);
            return GUIScreen.Pressed("toggle", text) ? !value : set == null ? value : bool.Parse(set);
        }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            return Toggle(position, value, text);
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return GUIScreen.Slide(value, leftValue, rightValue);
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
        {
            return GUIScreen.Slide(value, leftValue, rightValue);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
        {
            GUIScreen.Note("texture", image == null ? "null" : image.name);
        }

        /// <summary>Runs the window's function at once and returns its rect unchanged.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            GUIScreen.Note("window", text);
            func(id);
            return clientRect;
        }

        public static void FocusWindow(int windowID)
        {
        }

        public static void BringWindowToFront(int windowID)
        {
        }
    }
}
