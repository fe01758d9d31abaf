// Stand-in for the Unity engine: its vector, rotation and colour types, with the math handed on
// to System.Numerics.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(System.Numerics.Vector3 v) : this(v.X, v.Y, v.Z)
        {
        }

        internal System.Numerics.Vector3 N => new System.Numerics.Vector3(x, y, z);
        public static Vector3 zero => new Vector3();
        public float magnitude => N.Length();
        // As in the engine, a vector too short to normalize gives zero.
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float distance = toTarget.magnitude;
            return distance <= maxDistanceDelta ? target : current + toTarget * (maxDistanceDelta / distance);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.N - b.N);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.N);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.N * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        internal const float Deg = 180f / MathF.PI;
        internal System.Numerics.Quaternion q;

        private Quaternion(System.Numerics.Quaternion q)
        {
            this.q = q;
        }

        public static Quaternion identity => new Quaternion(System.Numerics.Quaternion.Identity);

        // Applied Z, then X, then Y, as the engine does; CreateFromYawPitchRoll keeps that order.
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(y / Deg, x / Deg, z / Deg));

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = 2f * MathF.Acos(MathF.Min(MathF.Abs(System.Numerics.Quaternion.Dot(from.q, to.q)), 1f)) * Deg;
            return angle == 0f ? to : new Quaternion(System.Numerics.Quaternion.Slerp(from.q, to.q, MathF.Min(1f, maxDegreesDelta / angle)));
        }

        internal Quaternion Inverse() => new Quaternion(System.Numerics.Quaternion.Inverse(q));

        // Read back as 0 to 360 degrees, from where the rotation takes the forward, right and up axes.
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * new Vector3(0, 0, 1), r = this * new Vector3(1, 0, 0), u = this * new Vector3(0, 1, 0);
                return new Vector3(Wrap(MathF.Asin(Math.Clamp(-f.y, -1f, 1f))), Wrap(MathF.Atan2(f.x, f.z)), Wrap(MathF.Atan2(r.y, u.y)));
            }
        }

        private static float Wrap(float radians) => (radians * Deg + 360f) % 360f;

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => new Vector3(System.Numerics.Vector3.Transform(point.N, rotation.q));
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0, 0, 0, 1);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        /// <summary>
        /// Math.Clamp throws when min exceeds max, where Unity's Mathf.Clamp returns a value
        /// without throwing.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// The max is never returned here, as NextDouble stays below 1; Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}
