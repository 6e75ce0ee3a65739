// Stand-in for UnityEngine.Input: keys held, mouse position, axes and touches, set by a test or the device console
// (`keys`, `mouse`, `axis`, `touches`); nothing reads real devices.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] current = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static Touch[] touches
        {
            get { return (Touch[])current.Clone(); }
        }

        public static int touchCount
        {
            get { return current.Length; }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>Host API (not Unity's): holds the key down, or lets it go.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        /// <summary>Host API (not Unity's): the value GetAxis gives for that axis.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        /// <summary>Host API (not Unity's): the touches on the screen now.</summary>
        public static void SetTouches(params Touch[] on)
        {
            current = on ?? new Touch[0];
        }

        /// <summary>Device console: `keys [K ...]` holds exactly those keys; `mouse X Y`; `axis NAME VALUE`; `touches N [X Y DX DY]`.</summary>
        internal static void RegisterCommands()
        {
            DeviceConsole.Register("keys", line =>
            {
                held.Clear();
                foreach (string key in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    held.Add((KeyCode)Enum.Parse(typeof(KeyCode), key, true));
                }
            });
            DeviceConsole.Register("mouse", line =>
            {
                float[] v = Numbers(line);
                mousePosition = new Vector3(v[0], v[1], 0f);
            });
            DeviceConsole.Register("axis", line =>
            {
                string[] parts = line.Split(' ');
                SetAxis(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
            });
            DeviceConsole.Register("touches", line =>
            {
                float[] v = Numbers(line);
                Touch[] on = new Touch[v.Length == 0 ? 0 : (int)v[0]];
                for (int i = 0; i < on.Length; i++)
                {
                    on[i].fingerId = i;
                    on[i].phase = v.Length >= 5 ? TouchPhase.Moved : TouchPhase.Stationary;
                    on[i].position = v.Length >= 5 ? new Vector2(v[1], v[2]) : Vector2.zero;
                    on[i].deltaPosition = v.Length >= 5 ? new Vector2(v[3], v[4]) : Vector2.zero;
                }
                current = on;
            });
        }

        static float[] Numbers(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return Array.ConvertAll(parts, p => float.Parse(p, CultureInfo.InvariantCulture));
        }
    }
}
