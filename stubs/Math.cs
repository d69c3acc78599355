// Stand-in for the game engine's math types (see README). System.Numerics does the arithmetic.
using System;
using System.Globalization;
using Num = System.Numerics;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }

        public static float Ceil(float f) { return (float)Math.Ceiling(f); }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        /// <summary>Lerp in degrees along the shorter way round.</summary>
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = ((b - a) % 360f + 360f) % 360f;
            if (delta > 180f) delta -= 360f;
            return a + delta * Clamp01(t);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        public static Vector2 operator *(Vector2 v, float d) { return new Vector2(v.x * d, v.y * d); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        /// <summary>Equal when closer than the engine's tolerance.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
        public override int GetHashCode() { return ToNum().GetHashCode(); }

        public static float Magnitude(Vector3 v) { return v.ToNum().Length(); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 gap = target - current;
            float distance = Magnitude(gap);
            if (distance <= maxDistanceDelta || distance == 0f) return target;
            return current + gap / distance * maxDistanceDelta;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }

        internal Num.Vector3 ToNum() { return new Num.Vector3(x, y, z); }

        internal static Vector3 From(Num.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    }

    public struct Quaternion
    {
        internal Num.Quaternion m_q;

        internal Quaternion(Num.Quaternion q) { m_q = q; }

        public static Quaternion identity { get { return new Quaternion(Num.Quaternion.Identity); } }

        /// <summary>Rotates z degrees around z, then x around x, then y around y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            const float rad = (float)(Math.PI / 180.0);
            return new Quaternion(Num.Quaternion.CreateFromYawPitchRoll(y * rad, x * rad, z * rad));
        }

        /// <summary>Turns +z to forward with +y kept up; a zero vector gives identity.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            // A zero vector gives identity silently in this stub, unlike Unity, which also logs
            // that the viewing vector is zero.
            if (Vector3.Magnitude(forward) < 1e-6f) return identity;
            Num.Vector3 z = Num.Vector3.Normalize(forward.ToNum());
            Num.Vector3 x = Num.Vector3.Cross(Num.Vector3.UnitY, z);
            x = x.LengthSquared() < 1e-12f ? Num.Vector3.UnitX : Num.Vector3.Normalize(x);
            Num.Vector3 y = Num.Vector3.Cross(z, x);
            Num.Matrix4x4 basis = new Num.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1);
            return new Quaternion(Num.Quaternion.CreateFromRotationMatrix(basis));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(Num.Quaternion.Normalize(Num.Quaternion.Slerp(a.m_q, b.m_q, Mathf.Clamp01(t))));
        }

        /// <summary>Degrees in 0..360, undone in the order Euler applies them.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                Num.Quaternion q = m_q;
                double sx = 2.0 * (q.W * q.X - q.Y * q.Z);
                double x = Math.Asin(Math.Max(-1.0, Math.Min(1.0, sx)));
                double y = Math.Atan2(2.0 * (q.X * q.Z + q.W * q.Y), 1.0 - 2.0 * (q.X * q.X + q.Y * q.Y));
                double z = Math.Atan2(2.0 * (q.X * q.Y + q.W * q.Z), 1.0 - 2.0 * (q.X * q.X + q.Z * q.Z));
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
        }

        static float Degrees(double radians)
        {
            float degrees = (float)(radians * 180.0 / Math.PI);
            return degrees < 0f ? degrees + 360f : degrees;
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            return Vector3.From(Num.Vector3.Transform(point.ToNum(), rotation.m_q));
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92f, 0.016f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Bounds
    {
        internal Bounds(Vector3 min, Vector3 max) { this.min = min; this.max = max; }

        public Vector3 min { get; }
        public Vector3 max { get; }
    }

    public struct Matrix4x4
    {
        internal Num.Matrix4x4 m_m;

        /// <summary>Scales, then rotates, then moves.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            return new Matrix4x4 { m_m = Num.Matrix4x4.CreateScale(s.ToNum()) * Num.Matrix4x4.CreateFromQuaternion(q.m_q) * Num.Matrix4x4.CreateTranslation(pos.ToNum()) };
        }

        internal Vector3 MultiplyPoint(Vector3 point) { return Vector3.From(Num.Vector3.Transform(point.ToNum(), m_m)); }
    }
}
