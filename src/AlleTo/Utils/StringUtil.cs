/*
 * Writes the recorder's values as short culture-invariant text without ':' (the recorder's field
 * separator): numbers joined by ',', and for transforms an "l" (local) or "w" (world) first field.
 */
using System.Globalization;
using UnityEngine;

namespace AlleTo.Utils
{
    public static class StringUtil
    {
        public static string LocationToString(bool isLocal, Vector3 position, Vector3 eulerAngles)
        {
            return Position3DToString(isLocal, position) + "," + Vector3ToString(eulerAngles);
        }

        public static string Position3DToString(bool isLocal, Vector3 v)
        {
            return (isLocal ? "l," : "w,") + Vector3ToString(v);
        }

        public static string Vector2ToString(Vector2 v)
        {
            return FloatToString(v.x) + "," + FloatToString(v.y);
        }

        public static string Vector3ToString(Vector3 v)
        {
            return FloatToString(v.x) + "," + FloatToString(v.y) + "," + FloatToString(v.z);
        }

        public static string FloatToString(float f)
        {
            return f.ToString("R", CultureInfo.InvariantCulture);
        }

        public static string BoolToString(bool b)
        {
            return b ? "true" : "false";
        }
    }
}
