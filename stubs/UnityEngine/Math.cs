/*
 * Stand-in for the engine's math types: Vector2, Vector3, Quaternion, Mathf, Color, Rect and Random,
 * with only the members the scripts call. System.Numerics does the rotation arithmetic underneath.
 */
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }
    }

    public struct Vector3
    {
        private const float RadToDeg = 57.29578f;

        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public static readonly Vector3 up = new Vector3(0, 1, 0);

        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal N.Vector3 Numerics
        {
            get { return new N.Vector3(x, y, z); }
        }

        internal static Vector3 From(N.Vector3 v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        internal static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static float SqrMagnitude(Vector3 v)
        {
            return Dot(v, v);
        }

        public static float Magnitude(Vector3 v)
        {
            return MathF.Sqrt(Dot(v, v));
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return Magnitude(a - b);
        }

        /// <summary>
        /// A near-zero vector gives zero, as in the engine.
        /// </summary>
        public static Vector3 Normalize(Vector3 v)
        {
            float magnitude = Magnitude(v);
            return magnitude > 1e-5f ? v * (1 / magnitude) : zero;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        /// <summary>
        /// Degrees between the two vectors; 0 where either is zero.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float lengths = MathF.Sqrt(SqrMagnitude(from) * SqrMagnitude(to));
            return lengths < 1e-15f ? 0 : MathF.Acos(Math.Clamp(Dot(from, to) / lengths, -1f, 1f)) * RadToDeg;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        /// <summary>
        /// Turns current toward target by at most maxRadiansDelta and changes its length toward the
        /// target's by at most maxMagnitudeDelta.
        /// </summary>
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float from = Magnitude(current);
            float length = from + Math.Clamp(Magnitude(target) - from, -maxMagnitudeDelta, maxMagnitudeDelta);
            Vector3 direction = Normalize(current);
            if (Angle(current, target) / RadToDeg <= maxRadiansDelta)
            {
                return Normalize(target) * length;
            }
            Vector3 axis = Cross(direction, target);
            if (SqrMagnitude(axis) < 1e-12f)
            {
                // Opposite directions: any perpendicular axis turns one toward the other.
                axis = Cross(direction, MathF.Abs(direction.x) < 0.9f ? new Vector3(1, 0, 0) : up);
            }
            return Quaternion.AngleAxis(maxRadiansDelta * RadToDeg, axis) * direction * length;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion
    {
        private const float DegToRad = 0.01745329f;

        public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);

        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        private N.Quaternion Numerics
        {
            get { return new N.Quaternion(x, y, z, w); }
        }

        private static Quaternion From(N.Quaternion q)
        {
            return new Quaternion(q.X, q.Y, q.Z, q.W);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            return From(N.Quaternion.CreateFromAxisAngle(Vector3.Normalize(axis).Numerics, angle * DegToRad));
        }

        /// <summary>
        /// Turns about z, then x, then y, as the engine does.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return From(N.Quaternion.CreateFromYawPitchRoll(y * DegToRad, x * DegToRad, z * DegToRad));
        }

        /// <summary>
        /// Turns +z along forward and +y toward upwards; identity for a zero forward.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 z = Vector3.Normalize(forward);
            if (Vector3.SqrMagnitude(z) == 0)
            {
                return identity;
            }
            Vector3 x = Vector3.Normalize(Vector3.Cross(upwards, z));
            if (Vector3.SqrMagnitude(x) == 0)
            {
                // Upwards along forward: any side will do.
                x = Vector3.Normalize(Vector3.Cross(MathF.Abs(z.x) < 0.9f ? new Vector3(1, 0, 0) : Vector3.up, z));
            }
            Vector3 y = Vector3.Cross(z, x);
            return From(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(
                x.x, x.y, x.z, 0, y.x, y.y, y.z, 0, z.x, z.y, z.z, 0, 0, 0, 0, 1)));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return From(N.Quaternion.Lerp(a.Numerics, b.Numerics, Math.Clamp(t, 0f, 1f)));
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            return From(N.Quaternion.Inverse(q.Numerics));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return From(a.Numerics * b.Numerics);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            return Vector3.From(N.Vector3.Transform(v.Numerics, q.Numerics));
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return MathF.Abs(f);
        }

        public static float Sin(float f)
        {
            return MathF.Sin(f);
        }

        public static float Cos(float f)
        {
            return MathF.Cos(f);
        }

        public static float Min(float a, float b)
        {
            return MathF.Min(a, b);
        }

        public static float Max(float a, float b)
        {
            return MathF.Max(a, b);
        }
    }

    public struct Color
    {
        public static readonly Color gray = new Color(0.5f, 0.5f, 0.5f);
        public static readonly Color blue = new Color(0, 0, 1);

        /// <summary>
        /// Only r, g and b are kept, so unlike Unity's Color, this one has no alpha component.
        /// </summary>
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();

        /// <summary>
        /// Setting it starts the sequence anew from that seed.
        /// </summary>
        public static int seed
        {
            // Only a setter exists here, unlike Unity's Random.seed, which can also be read.
            set { s_random = new System.Random(value); }
        }

        /// <summary>
        /// The upper bound is exclusive.
        /// </summary>
        public static int Range(int min, int max)
        {
            return s_random.Next(min, max);
        }

        /// <summary>
        /// NextDouble never returns 1, so this value lies in [0, 1), while Unity's Random.value can
        /// return 1.
        /// </summary>
        public static float value
        {
            get { return (float)s_random.NextDouble(); }
        }

        /// <summary>
        /// A uniformly distributed direction: a uniform height on the axis and a uniform angle round it.
        /// </summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                float height = value * 2 - 1;
                float around = value * 2 * MathF.PI;
                float radius = MathF.Sqrt(1 - height * height);
                return new Vector3(radius * MathF.Cos(around), radius * MathF.Sin(around), height);
            }
        }
    }
}
