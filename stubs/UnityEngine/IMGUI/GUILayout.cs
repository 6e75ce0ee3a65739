// Stand-in for UnityEngine.GUILayout: the automatically laid out controls, through GUIScreen like GUI's; groups do nothing.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUIScreen.Note("label", text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIScreen.Note("label", text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUIScreen.Pressed("button", text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUIScreen.Pressed("button", text);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return GUIScreen.Value("field", text, text);
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            return GUIScreen.Value("area", text, text);
        }

        /// <summary>A click on one of the texts selects that entry.</summary>
        public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIScreen.Note("toolbar", string.Join("|", texts));
            for (int i = 0; i < texts.Length; i++)
            {
                if (GUIScreen.Pressed("tab", texts[i]))
                {
                    selected = i;
                }
            }
            return selected;
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption ExpandWidth(bool expand)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return new GUILayoutOption();
        }
    }
}
