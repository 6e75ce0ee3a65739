// Stand-in for the device's touch screen: `clickn N NAME[/B...]` taps the Nth (from 1, in `show` order) active
// object of that name, or B below it, for lists whose items share one name (a grid's tiles, a filter's rows).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class DeviceConsoleNth
    {
        [ModuleInitializer]
        internal static void Init()
        {
            DeviceConsole.Register("clickn", Command);
        }

        static void Command(string argument)
        {
            string[] parts = argument.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            int n;
            if (parts.Length < 2 || !int.TryParse(parts[0], out n) || n < 1)
            {
                Console.WriteLine("usage: clickn N NAME[/CHILD]");
                return;
            }
            int slash = parts[1].IndexOf('/');
            string name = slash < 0 ? parts[1] : parts[1].Substring(0, slash);
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject root in Engine.SceneRoots)
            {
                Collect(root.transform, name, found);
            }
            if (found.Count < n)
            {
                Console.WriteLine("no active object '" + name + "' number " + n);
                return;
            }
            // The item gets a name of its own for the one tap, then takes its name back.
            GameObject item = found[n - 1];
            item.name = "clickn#" + n;
            DeviceConsole.Execute("click " + item.name + (slash < 0 ? "" : parts[1].Substring(slash)));
            item.name = name;
        }

        static void Collect(Transform t, string name, List<GameObject> found)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            if (t.gameObject.name == name)
            {
                found.Add(t.gameObject);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), name, found);
            }
        }
    }
}
