// Stand-in for the device's screen, touch and dialogs: commands read from the host's console (show, click, call, key, network, wait, quit).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Runs one command line at a time, on the thread that runs the frames, between frames.
    /// `wait SECONDS` runs frames itself (about 30 a second, in real time) until the time has passed,
    /// so that in any host the commands after it see that much time gone by. A host that handles
    /// `wait` in its own frame loop (the Player does, to keep its clock) never passes it here.
    /// </summary>
    public static class DeviceConsole
    {
        private const string Help = "commands: show, click NAME|A/B, drag NAME|A/B DX [DY], call Type.Method [ARG...], key [TEXT], network on|off, wait SECONDS, quit";

        private static readonly Dictionary<string, Action<string>> commands = new Dictionary<string, Action<string>>
        {
            { "show", Show },
            { "click", Click },
            { "drag", Drag },
            { "call", Call },
            { "key", Key },
            { "network", Network },
            { "wait", Wait },
        };

        private static readonly List<string> added = new List<string>();

        /// <summary>Runs a command line; false on `quit`.</summary>
        public static bool Execute(string line)
        {
            line = (line ?? string.Empty).Trim();
            if (line.Length == 0)
            {
                return true;
            }
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            if (command == "quit")
            {
                return false;
            }
            Action<string> handler;
            if (!commands.TryGetValue(command, out handler))
            {
                Console.WriteLine("unknown command '" + command + "'; " + Help + (added.Count > 0 ? ", " + string.Join(", ", added) : ""));
                return true;
            }
            try
            {
                handler(argument);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        /// <summary>Adds a command; the handler gets the rest of the line (empty when none).</summary>
        public static void Register(string command, Action<string> handler)
        {
            if (!commands.ContainsKey(command))
            {
                added.Add(command);
            }
            commands[command] = handler;
        }

        /// <summary>Prints every active object under a canvas, indented by depth, with what a person reads or uses on it.</summary>
        static void Show(string argument)
        {
            int lines = 0;
            foreach (GameObject root in Engine.SceneRoots)
            {
                lines += ShowObject(root.transform, -1);
            }
            if (lines == 0)
            {
                Console.WriteLine("(no canvas on screen)");
            }
        }

        /// <summary>depth is below zero until a Canvas is met on the way down.</summary>
        static int ShowObject(Transform transform, int depth)
        {
            GameObject go = transform.gameObject;
            if (!go.activeInHierarchy)
            {
                return 0;
            }
            int lines = 0;
            if (depth < 0 && go.GetComponent<Canvas>() != null)
            {
                depth = 0;
            }
            if (depth >= 0)
            {
                Console.WriteLine(new string(' ', depth * 2) + go.name + Describe(go));
                lines++;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                lines += ShowObject(transform.GetChild(i), depth < 0 ? -1 : depth + 1);
            }
            return lines;
        }

        /// <summary>
        /// Texts (any public string property `text`, so components compiled elsewhere show too), buttons,
        /// toggles (any public bool property `isOn` or `ToggleState`), input fields (components named *InputField) and images
        /// (a raw image's texture by name, or by size when it has none, as a downloaded one).
        /// </summary>
        static string Describe(GameObject go)
        {
            StringBuilder line = new StringBuilder();
            foreach (Component component in go.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (component == null || (behaviour != null && !behaviour.enabled))
                {
                    continue;
                }
                Type type = component.GetType();
                PropertyInfo text = type.GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                PropertyInfo isOn = type.GetProperty("isOn", BindingFlags.Public | BindingFlags.Instance) ?? type.GetProperty("ToggleState", BindingFlags.Public | BindingFlags.Instance);
                Selectable selectable = component as Selectable;
                string disabled = selectable != null && !selectable.IsInteractable() ? ", disabled" : string.Empty;
                if (text != null && text.PropertyType == typeof(string) && text.CanRead)
                {
                    string value = (string)text.GetValue(component) ?? string.Empty;
                    line.Append(" \"").Append(value.Replace("\n", "\\n")).Append('"');
                }
                if (isOn != null && isOn.PropertyType == typeof(bool) && isOn.CanRead)
                {
                    line.Append(" [toggle ").Append((bool)isOn.GetValue(component) ? "on" : "off").Append(disabled).Append(']');
                }
                else if (component is Button)
                {
                    line.Append(" [button").Append(disabled).Append(']');
                }
                if (type.Name.EndsWith("InputField", StringComparison.Ordinal))
                {
                    line.Append(" [input]");
                }
                Image image = component as Image;
                RawImage rawImage = component as RawImage;
                if (image != null)
                {
                    line.Append(" [image").Append(image.sprite != null ? " " + image.sprite.name : string.Empty).Append(']');
                }
                else if (rawImage != null)
                {
                    Texture texture = rawImage.texture;
                    line.Append(" [image").Append(texture == null ? string.Empty : " " + (string.IsNullOrEmpty(texture.name) ? texture.width + "x" + texture.height : texture.name)).Append(']');
                }
            }
            return line.ToString();
        }

        /// <summary>A pointer down, up and click on the first active object of that name, as a touch would give.</summary>
        static void Click(string path)
        {
            GameObject target = Find(path);
            if (target == null)
            {
                Console.WriteLine("no active object '" + path + "'");
                return;
            }
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.button = PointerEventData.InputButton.Left;
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (pressed != null)
            {
                ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            }
            if (ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler) == null)
            {
                Console.WriteLine("'" + path + "' takes no click");
            }
        }

        /// <summary>`drag NAME DX [DY]`: a swipe on the object (or its parents) that takes drags, moving DX, DY points over a few frames.</summary>
        static void Drag(string argument)
        {
            string[] parts = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float dx, dy = 0f;
            if (parts.Length < 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                || (parts.Length > 2 && !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dy)))
            {
                Console.WriteLine("usage: drag NAME DX [DY]");
                return;
            }
            GameObject target = Find(parts[0]);
            GameObject handler = target == null ? null : ExecuteEvents.ExecuteHierarchy(target, new PointerEventData(EventSystem.current), ExecuteEvents.beginDragHandler);
            if (handler == null)
            {
                Console.WriteLine(target == null ? "no active object '" + parts[0] + "'" : "'" + parts[0] + "' takes no drag");
                return;
            }
            const int Steps = 5;
            for (int i = 0; i < Steps; i++)
            {
                Engine.Step(1f / 30f);
                PointerEventData data = new PointerEventData(EventSystem.current);
                data.delta = new Vector2(dx / Steps, dy / Steps);
                ExecuteEvents.Execute(handler, data, ExecuteEvents.dragHandler);
            }
            ExecuteEvents.Execute(handler, new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
        }

        /// <summary>The first active object, depth first in creation order, whose name and parents' names end with the path's parts.</summary>
        static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            foreach (GameObject root in Engine.SceneRoots)
            {
                GameObject found = FindUnder(root.transform, names);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static GameObject FindUnder(Transform transform, string[] names)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                return null;
            }
            Transform t = transform;
            int i = names.Length - 1;
            while (i >= 0 && t != null && t.gameObject.name == names[i])
            {
                t = t.parent;
                i--;
            }
            if (i < 0)
            {
                return transform.gameObject;
            }
            for (int c = 0; c < transform.childCount; c++)
            {
                GameObject found = FindUnder(transform.GetChild(c), names);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls a public method of the first active, enabled component whose type (or a base type) has that
        /// simple name, as a prefab's button wired to it would; the argument is converted to the parameter type; optional parameters not given take their defaults.
        /// </summary>
        static void Call(string argument)
        {
            int space = argument.IndexOf(' ');
            string spec = space < 0 ? argument : argument.Substring(0, space);
            string[] values = space < 0 ? new string[0] : argument.Substring(space + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int dot = spec.LastIndexOf('.');
            if (dot <= 0)
            {
                Console.WriteLine("usage: call Type.Method [ARG...]");
                return;
            }
            string typeName = spec.Substring(0, dot);
            string methodName = spec.Substring(dot + 1);
            Component target = FindComponent(typeName);
            if (target == null)
            {
                Console.WriteLine("no active " + typeName);
                return;
            }
            int count = values.Length;
            // Static methods too (`call UIManager.ShowView BackendTestingScreen` shows a view that only a scene opens).
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                ParameterInfo[] parameters = method.GetParameters();
                int required = Array.FindAll(parameters, p => !p.IsOptional).Length;
                if (method.Name != methodName || method.ContainsGenericParameters || count < required || count > parameters.Length)
                {
                    continue;
                }
                // The arguments fill the parameters in order; optional parameters not given take their defaults.
                object[] args = Array.ConvertAll(parameters, p => p.IsOptional ? p.DefaultValue : null);
                try
                {
                    for (int i = 0; i < count; i++)
                    {
                        args[i] = Convert(values[i], parameters[i].ParameterType);
                    }
                }
                catch (Exception)
                {
                    continue;   // another overload may take the arguments
                }
                object result;
                try
                {
                    result = method.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                    return;
                }
                if (method.ReturnType != typeof(void))
                {
                    Console.WriteLine(result);
                }
                return;
            }
            Console.WriteLine(typeName + " has no public " + methodName + " taking " + count + " argument" + (count == 1 ? "" : "s"));
        }

        static object Convert(string value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, value, true);
            }
            if (type == typeof(Type))
            {
                return AssetFiles.FindType(value, typeof(object), false) ?? throw new ArgumentException("no type " + value);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static Component FindComponent(string typeName)
        {
            foreach (GameObject root in Engine.SceneRoots)
            {
                Component found = FindComponentUnder(root.transform, typeName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static Component FindComponentUnder(Transform transform, string typeName)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                return null;
            }
            foreach (Component component in transform.gameObject.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (component == null || (behaviour != null && !behaviour.enabled))
                {
                    continue;
                }
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                {
                    if (type.Name == typeName)
                    {
                        return component;
                    }
                }
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                Component found = FindComponentUnder(transform.GetChild(i), typeName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>`key TEXT` ends the open keyboard with TEXT; `key` alone cancels it.</summary>
        static void Key(string text)
        {
            if (!TouchScreenKeyboard.Finish(text.Length == 0 ? null : text))
            {
                Console.WriteLine("no keyboard open");
            }
        }

        static void Network(string state)
        {
            if (state != "on" && state != "off")
            {
                Console.WriteLine("usage: network on|off");
                return;
            }
            Application.SetReachable(state == "on");
        }

        /// <summary>Runs frames in real time, about 30 a second, until the seconds have passed.</summary>
        static void Wait(string argument)
        {
            float seconds;
            if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                Console.WriteLine("usage: wait SECONDS");
                return;
            }
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (last < seconds)
            {
                Thread.Sleep(TimeSpan.FromSeconds(1.0 / 30));
                double now = clock.Elapsed.TotalSeconds;
                Engine.Step((float)(now - last));
                last = now;
            }
        }
    }
}
