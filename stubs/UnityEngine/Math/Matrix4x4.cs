// Stand-in for UnityEngine.Matrix4x4: a 4x4 float matrix (column vectors) for transform hierarchies.
using System;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = 1f;
                m.m11 = 1f;
                m.m22 = 1f;
                m.m33 = 1f;
                return m;
            }
        }

        public float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return m00;
                    case 1: return m01;
                    case 2: return m02;
                    case 3: return m03;
                    case 4: return m10;
                    case 5: return m11;
                    case 6: return m12;
                    case 7: return m13;
                    case 8: return m20;
                    case 9: return m21;
                    case 10: return m22;
                    case 11: return m23;
                    case 12: return m30;
                    case 13: return m31;
                    case 14: return m32;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index.");
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: m00 = value; break;
                    case 1: m01 = value; break;
                    case 2: m02 = value; break;
                    case 3: m03 = value; break;
                    case 4: m10 = value; break;
                    case 5: m11 = value; break;
                    case 6: m12 = value; break;
                    case 7: m13 = value; break;
                    case 8: m20 = value; break;
                    case 9: m21 = value; break;
                    case 10: m22 = value; break;
                    case 11: m23 = value; break;
                    case 12: m30 = value; break;
                    case 13: m31 = value; break;
                    case 14: m32 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index.");
                }
            }
        }

        // Scales, then rotates, then translates.
        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 r = rotation * new Vector3(scale.x, 0f, 0f);
            Vector3 u = rotation * new Vector3(0f, scale.y, 0f);
            Vector3 f = rotation * new Vector3(0f, 0f, scale.z);
            Matrix4x4 m = identity;
            m.m00 = r.x; m.m01 = u.x; m.m02 = f.x; m.m03 = position.x;
            m.m10 = r.y; m.m11 = u.y; m.m12 = f.y; m.m13 = position.y;
            m.m20 = r.z; m.m21 = u.z; m.m22 = f.z; m.m23 = position.z;
            return m;
        }

        // Inverse by Gauss-Jordan elimination with partial pivoting; all zeros when singular.
        public Matrix4x4 inverse
        {
            get
            {
                Matrix4x4 a = this;
                Matrix4x4 result = identity;
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int row = col + 1; row < 4; row++)
                    {
                        if (MathF.Abs(a[row, col]) > MathF.Abs(a[pivot, col]))
                        {
                            pivot = row;
                        }
                    }
                    if (a[pivot, col] == 0f)
                    {
                        return new Matrix4x4();
                    }
                    for (int k = 0; k < 4; k++)
                    {
                        float t = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = t;
                        t = result[col, k]; result[col, k] = result[pivot, k]; result[pivot, k] = t;
                    }
                    float scale = 1f / a[col, col];
                    for (int k = 0; k < 4; k++)
                    {
                        a[col, k] *= scale;
                        result[col, k] *= scale;
                    }
                    for (int row = 0; row < 4; row++)
                    {
                        float factor = a[row, col];
                        if (row == col || factor == 0f)
                        {
                            continue;
                        }
                        for (int k = 0; k < 4; k++)
                        {
                            a[row, k] -= factor * a[col, k];
                            result[row, k] -= factor * result[col, k];
                        }
                    }
                }
                return result;
            }
        }

        // Transforms a point with the full matrix, dividing by w.
        public Vector3 MultiplyPoint(Vector3 p)
        {
            Vector3 v = MultiplyPoint3x4(p);
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            // When w is 0, this stub returns the point undivided, while Unity always multiplies by
            // 1/w and so gives infinite or NaN coordinates.
            return w == 1f || w == 0f ? v : v / w;
        }

        // Transforms a direction: no translation.
        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
        }

        // Transforms a point, ignoring the projective bottom row.
        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        // Applies b first, then a.
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 m = new Matrix4x4();
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    m[row, col] = a[row, 0] * b[0, col] + a[row, 1] * b[1, col] + a[row, 2] * b[2, col] + a[row, 3] * b[3, col];
                }
            }
            return m;
        }
    }
}
