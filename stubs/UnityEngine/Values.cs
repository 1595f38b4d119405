/*
 * Stand-in for Unity's value types and maths helpers: vectors, rotation, colour, rectangles and
 * random numbers, with the members that the game calls.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);

        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>Rotation by z, then x, then y degrees, as the engine composes them.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
        }

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360;
            float s = (float)Math.Sin(half);
            return new Quaternion { x = ax * s, y = ay * s, z = az * s, w = (float)Math.Cos(half) };
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion
        {
            x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
        };
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class ColorUtility
    {
        /// <summary>Reads "#RRGGBB" or "#RRGGBBAA"; anything else gives false and a clear colour.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            // Only '#' followed by six or eight hex digits passes in this stub. Unity also reads
            // #RGB and #RGBA and colour names such as red, so those strings give false here but
            // true there.
            if (htmlString == null || !Regex.IsMatch(htmlString, "^#([0-9a-fA-F]{6}|[0-9a-fA-F]{8})$")) return false;
            float Part(int i) => int.Parse(htmlString.Substring(1 + 2 * i, 2), NumberStyles.HexNumber) / 255f;
            color = new Color(Part(0), Part(1), Part(2), htmlString.Length == 9 ? Part(3) : 1f);
            return true;
        }
    }

    public static class Mathf
    {
        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        /// <summary>A whole number from min up to but not including max; min when max is not above it.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : source.Next(min, max);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
