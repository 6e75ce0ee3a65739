/*
 * Reads vectors out of a Matrix4x4's columns: column 3 (m03, m13, m23) is the translation, column
 * 0 the X axis.
 */
using UnityEngine;

namespace jalrivex
{
    public static class Matrix4x4Extension
    {
        public static Vector3 TranslationPart(this Matrix4x4 m)
        {
            return new Vector3(m.m03, m.m13, m.m23);
        }

        public static Vector3 X_Part(this Matrix4x4 m)
        {
            return new Vector3(m.m00, m.m10, m.m20);
        }
    }
}
