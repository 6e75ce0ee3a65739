// Stand-in for the engine's immediate-mode GUI pass (host API, not Unity's): once a frame every started script gets OnGUI;
// the controls it called are listed, and clicks or values set by a test or the device console (`gui`) reach them in the next pass.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class GUIScreen
    {
        static List<string> pass = new List<string>();
        static List<string> last = new List<string>();
        static readonly List<string> clicks = new List<string>();
        static readonly Dictionary<int, string> values = new Dictionary<int, string>();

        static GUIScreen()
        {
            DeviceConsole.Register("gui", Command);
            Input.RegisterCommands();
        }

        /// <summary>The controls of the last pass, in call order: "kind 'text'" (a field or slider shows its value).</summary>
        public static IList<string> Controls
        {
            get { return last.AsReadOnly(); }
        }

        /// <summary>In the next pass, the first enabled button, toggle or toolbar entry with this text is pressed.</summary>
        public static void Click(string text)
        {
            clicks.Add(text);
        }

        /// <summary>In the next pass, the field, toggle ("true"/"false") or slider at this index of Controls takes the value.</summary>
        public static void Set(int index, string value)
        {
            values[index] = value;
        }

        /// <summary>The index in Controls of the first control whose line starts with this text; -1 when none.</summary>
        public static int IndexOf(string start)
        {
            return last.FindIndex(c => c.StartsWith(start, StringComparison.Ordinal));
        }

        /// <summary>One pass: OnGUI to every started, live script (the engine calls it after LateUpdate).</summary>
        internal static void Run()
        {
            pass = new List<string>();
            GUI.enabled = true;
            GUI.color = Color.white;
            foreach (MonoBehaviour script in Lifecycle.behaviours.ToArray())
            {
                if (script.started && Lifecycle.Live(script))
                {
                    Messages.Send(script, "OnGUI");
                }
            }
            last = pass;
            clicks.Clear();
            values.Clear();
        }

        internal static bool Pressed(string kind, string text)
        {
            pass.Add(kind + " '" + text + "'");
            return GUI.enabled && clicks.Remove(text);
        }

        internal static string Value(string kind, string text, string shown)
        {
            pass.Add(kind + " '" + shown + "'");
            string value;
            return GUI.enabled && values.TryGetValue(pass.Count - 1, out value) ? value : text;
        }

        internal static float Slide(float value, float min, float max)
        {
            string set = Value("slider", null, value.ToString(CultureInfo.InvariantCulture));
            return set == null ? value : Mathf.Clamp(float.Parse(set, CultureInfo.InvariantCulture), min, max);
        }

        internal static void Note(string kind, string text)
        {
            pass.Add(kind + " '" + text + "'");
        }

        /// <summary>`gui`: lists the controls; `gui click TEXT`; `gui set N VALUE`.</summary>
        static void Command(string argument)
        {
            string[] parts = argument.Split(new[] { ' ' }, 2);
            if (parts[0] == "click" && parts.Length == 2)
            {
                Click(parts[1]);
            }
            else if (parts[0] == "set" && parts.Length == 2)
            {
                string[] set = parts[1].Split(new[] { ' ' }, 2);
                Set(int.Parse(set[0]), set.Length == 2 ? set[1] : string.Empty);
            }
            else
            {
                for (int i = 0; i < last.Count; i++)
                {
                    Console.WriteLine(i + " " + last[i]);
                }
            }
        }
    }
}
