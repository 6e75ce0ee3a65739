/*
 * One recorded change of one object: the slot index of the object, the kind of change and its
 * payload as written by StringUtil. Apply replays it on a transform.
 */
using System.Globalization;
using AlleTo.DataRecorder.FrontEnd;
using UnityEngine;

namespace AlleTo.DataRecorder.BackEnd
{
    public class FrameProperty
    {
        /// <summary>
        /// Members are read back from the stored integer t by a cast, so their order is the stored
        /// format: inserting or reordering members changes what recorded data means, and an integer
        /// outside the enum goes to the default branch of Apply.
        /// </summary>
        public enum PropertyType
        {
            Instantiate,
            Location,
            Position3D,
            Rotation,
            Position2D,
            FunctionCall,
            Integer,
            Float,
            Boolean,
            String,
            Vector2,
            Vector3,
            Vector3AndString
        }

        public int i;//object index
        public string p;//payload
        public int t;//property type

        public FrameProperty()
        {
        }

        /// <summary>
        /// Takes type first and object index last, unlike the field order.
        /// </summary>
        public FrameProperty(int type, string property, int objectIndex)
        {
            t = type;
            p = property;
            i = objectIndex;
        }

        /// <summary>
        /// Replays the change: Instantiate spawns the Resources prefab under or at the target and
        /// puts it in slot i; the others move the target or send the value to the named method.
        /// </summary>
        public void Apply(Transform target)
        {
            string[] parts;
            switch ((PropertyType)t)
            {
                case PropertyType.Instantiate:
                    // Splits only at the first ':', so the prefab path comes before it and the
                    // location text after it; for "Props/Ball:l,1,2,3,0,90,0" the ball is parented
                    // to the target with local position (1,2,3) and local angles (0,90,0).
                    parts = p.Split(new char[] { ':' }, 2);
                    GameObject prefab = Resources.Load<GameObject>(parts[0]);
                    if (prefab == null)
                    {
                        Debug.LogWarning("FrameProperty: no prefab at " + parts[0]);
                        return;
                    }
                    GameObject obj = UnityEngine.Object.Instantiate<GameObject>(prefab);
                    string[] location = parts[1].Split(',');
                    if (location[0] == "l")
                    {
                        // Parenting comes before the position is set so that, with the "l" flag,
                        // the numbers land in the target's local space; with "w" the object stays
                        // unparented and the numbers are world values.
                        obj.transform.SetParent(target, false);
                    }
                    // Position reads fields 1 to 3 and rotation reads fields 4 to 6, while the l/w
                    // flag is always field 0.
                    SetPosition(obj.transform, location, 0);
                    SetRotation(obj.transform, location, 3);
                    Recorder.Instance.AddObjectAtPosition(i, obj.transform, false);
                    break;
                case PropertyType.Location:
                    parts = p.Split(',');
                    SetPosition(target, parts, 0);
                    SetRotation(target, parts, 3);
                    break;
                case PropertyType.Position3D:
                    SetPosition(target, p.Split(','), 0);
                    break;
                case PropertyType.Rotation:
                    SetRotation(target, p.Split(','), 0);
                    break;
                case PropertyType.Position2D:
                    parts = p.Split(',');
                    // The 2D payload has no flag, only "x,y": it sets the world position and keeps
                    // the current z.
                    target.position = new Vector3(ParseFloat(parts[0]), ParseFloat(parts[1]), target.position.z);
                    break;
                case PropertyType.FunctionCall:
                    // The payload is only a method name; DontRequireReceiver lets the call pass
                    // silently when no component has that method.
                    target.SendMessage(p, SendMessageOptions.DontRequireReceiver);
                    break;
                default:
                    // The remaining kinds carry "Method:value"; splitting at the first ':' leaves
                    // any further ':' in the value, which Vector3AndString needs.
                    parts = p.Split(new char[] { ':' }, 2);
                    target.SendMessage(parts[0], ParseValue(parts[1]), SendMessageOptions.DontRequireReceiver);
                    break;
            }
        }

        private object ParseValue(string value)
        {
            switch ((PropertyType)t)
            {
                case PropertyType.Integer:
                    return int.Parse(value, CultureInfo.InvariantCulture);
                case PropertyType.Float:
                    return ParseFloat(value);
                case PropertyType.Boolean:
                    // Only the exact lower-case "true" written by BoolToString gives true; "True"
                    // or anything else gives false.
                    return value == "true";
                case PropertyType.Vector2:
                    string[] xy = value.Split(',');
                    return new Vector2(ParseFloat(xy[0]), ParseFloat(xy[1]));
                case PropertyType.Vector3:
                    return ParseVector3(value.Split(','), 0);
                case PropertyType.Vector3AndString:
                    string[] parts = value.Split(new char[] { ':' }, 2);
                    // For "1,2,3:hi" the receiver gets one object[] holding (1,2,3) and "hi",
                    // since SendMessage passes a single argument.
                    return new object[] { ParseVector3(parts[0].Split(','), 0), parts[1] };
                default:
                    // String and any kind not listed above pass the text through unchanged.
                    return value;
            }
        }

        /// <summary>
        /// Sets the (local, for an "l" first field) position from the three numbers after index.
        /// </summary>
        private static void SetPosition(Transform target, string[] parts, int index)
        {
            // index is the field just before the three numbers, so index 3 reads fields 4 to 6.
            Vector3 position = ParseVector3(parts, index + 1);
            if (parts[0] == "l")
            {
                target.localPosition = position;
            }
            else
            {
                target.position = position;
            }
        }

        private static void SetRotation(Transform target, string[] parts, int index)
        {
            Vector3 euler = ParseVector3(parts, index + 1);
            if (parts[0] == "l")
            {
                target.localEulerAngles = euler;
            }
            else
            {
                target.eulerAngles = euler;
            }
        }

        private static Vector3 ParseVector3(string[] parts, int index)
        {
            return new Vector3(ParseFloat(parts[index]), ParseFloat(parts[index + 1]), ParseFloat(parts[index + 2]));
        }

        private static float ParseFloat(string value)
        {
            // Invariant culture matches the "R" text of StringUtil.FloatToString, so "0.5" reads
            // the same whatever the device locale; a malformed number throws FormatException.
            return float.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
