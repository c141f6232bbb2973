// Stand-in for the Unity engine, not Unity itself: the math types that src/ calls, computed for
// real (vectors, rotations about an axis, 4x4 matrices, frustum planes and bounds).
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }

        public void Normalize()
        {
            float m = magnitude;
            this = m > 1e-5f ? this / m : zero;
        }

        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        // Degrees between the two directions.
        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = from.magnitude * to.magnitude;
            return d < 1e-15f ? 0f : (float)(Math.Acos(Math.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        // Equal when closer than 1e-5, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis.Normalize();
            double h = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(h);
            return new Quaternion { x = axis.x * s, y = axis.y * s, z = axis.z * s, w = (float)Math.Cos(h) };
        }

        // Rotates the point: v + 2w(q x v) + 2q x (q x v).
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }
    }

    public struct Matrix4x4
    {
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        float[] ToArray() { return new[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 }; }

        static Matrix4x4 FromArray(float[] a)
        {
            return new Matrix4x4
            {
                m00 = a[0], m01 = a[1], m02 = a[2], m03 = a[3], m10 = a[4], m11 = a[5], m12 = a[6], m13 = a[7],
                m20 = a[8], m21 = a[9], m22 = a[10], m23 = a[11], m30 = a[12], m31 = a[13], m32 = a[14], m33 = a[15]
            };
        }

        // Row r of the result is row r of lhs times rhs (mRC: row R, column C).
        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            float[] a = lhs.ToArray(), b = rhs.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
            return FromArray(r);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), 1.1E-44f * 8); }
    }

    public static class Random
    {
        static readonly System.Random ms_kRand = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so max itself never comes back here, while Unity's float Range
        /// counts max as a possible result.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)ms_kRand.NextDouble() * (max - min); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, float d)
        {
            // The distance is divided by the normal's length too, so the plane stays where the
            // unscaled equation put it; Unity's Plane(inNormal, d) normalizes only the normal and
            // keeps d as given, and a zero normal gives NaN here where Unity gives a zero normal.
            float m = inNormal.magnitude;
            normal = inNormal / m;
            distance = d / m;
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far, pointing inwards (from projection * worldToCamera).
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
            Vector3 w = new Vector3(m.m30, m.m31, m.m32), x = new Vector3(m.m00, m.m01, m.m02);
            Vector3 y = new Vector3(m.m10, m.m11, m.m12), z = new Vector3(m.m20, m.m21, m.m22);
            return new[]
            {
                new Plane(w + x, m.m33 + m.m03), new Plane(w - x, m.m33 - m.m03),
                new Plane(w + y, m.m33 + m.m13), new Plane(w - y, m.m33 - m.m13),
                new Plane(w + z, m.m33 + m.m23), new Plane(w - z, m.m33 - m.m23)
            };
        }

        // True unless the box lies wholly behind one of the planes; touching counts as inside.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                float r = Math.Abs(p.normal.x) * bounds.extents.x + Math.Abs(p.normal.y) * bounds.extents.y + Math.Abs(p.normal.z) * bounds.extents.z;
                if (Vector3.Dot(p.normal, bounds.center) + p.distance + r < 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
