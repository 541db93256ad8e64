// Stand-in for the Unity engine: vectors, quaternions, colours, rects, bounds, Mathf and Random with Unity's math.
using System;

namespace UnityEngine;

[Serializable]
public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero => new Vector2(0f, 0f);
    public static Vector2 one => new Vector2(1f, 1f);

    public float magnitude => (float)Math.Sqrt(x * x + y * y);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
}

[Serializable]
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

    public Vector3(float x, float y)
    {
        this.x = x;
        this.y = y;
        z = 0f;
    }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    public static Vector3 up => new Vector3(0f, 1f, 0f);
    public static Vector3 down => new Vector3(0f, -1f, 0f);

    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public float sqrMagnitude => x * x + y * y + z * z;

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    internal Vector3 Normalized()
    {
        float m = magnitude;
        return m > 1e-5f ? this / m : zero;
    }

    internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    // Divides component by component; a zero divisor gives zero (a collapsed axis).
    internal static Vector3 Divide(Vector3 a, Vector3 b) =>
        new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

    internal static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
    internal static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));

    internal float this[int i] => i == 0 ? x : i == 1 ? y : z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
}

[Serializable]
public struct Quaternion
{
    internal float x;
    internal float y;
    internal float z;
    internal float w;

    internal Quaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        Vector3 n = axis.Normalized();
        double half = angle * Mathf.Deg2Rad * 0.5;
        float s = (float)Math.Sin(half);
        return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
    }

    // Unity applies Z, then X, then Y: q = yaw(Y) * pitch(X) * roll(Z).
    public static Quaternion Euler(float x, float y, float z) =>
        AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1f, 0f, 0f)) * AngleAxis(z, new Vector3(0f, 0f, 1f));

    internal static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

    // Angles in 0..360, read back from the rotation matrix of Ry * Rx * Rz.
    public Vector3 eulerAngles
    {
        get
        {
            double xx = x * x, yy = y * y, zz = z * z;
            double m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (xx + yy);
            double m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (xx + zz);
            double m12 = 2 * (y * z - w * x);
            double m00 = 1 - 2 * (yy + zz), m20 = 2 * (x * z - w * y);
            double cx = Math.Sqrt(m10 * m10 + m11 * m11); // |cos(pitch)|
            double ex = Math.Atan2(-m12, cx), ey, ez;
            if (cx > 1e-5)
            {
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            else
            {
                // Gimbal lock: roll folded into yaw.
                ey = Math.Atan2(-m20, m00);
                ez = 0;
            }
            return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
        }
    }

    static float Wrap(double radians)
    {
        double d = radians * Mathf.Rad2Deg % 360.0;
        if (d < 0)
        {
            d += 360.0;
        }
        float f = (float)d;
        return f >= 360f ? 0f : f;
    }

    static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

    internal Quaternion Normalized()
    {
        float m = (float)Math.Sqrt(Dot(this, this));
        return m < 1e-6f ? identity : new Quaternion(x / m, y / m, z / m, w / m);
    }

    public static Quaternion Inverse(Quaternion q)
    {
        float n = Dot(q, q);
        return n < 1e-12f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static float Angle(Quaternion a, Quaternion b)
    {
        float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
        return dot > 1f - 1e-6f ? 0f : (float)(Math.Acos(dot) * 2.0 * Mathf.Rad2Deg);
    }

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        float sign = Dot(a, b) < 0f ? -1f : 1f;
        return new Quaternion(
            a.x + (sign * b.x - a.x) * t,
            a.y + (sign * b.y - a.y) * t,
            a.z + (sign * b.z - a.z) * t,
            a.w + (sign * b.w - a.w) * t).Normalized();
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        double dot = Dot(a, b);
        if (dot < 0)
        {
            b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            dot = -dot;
        }
        if (dot > 0.9995)
        {
            return Lerp(a, b, t);
        }
        double theta = Math.Acos(dot);
        double sin = Math.Sin(theta);
        float wa = (float)(Math.Sin((1 - t) * theta) / sin);
        float wb = (float)(Math.Sin(t * theta) / sin);
        return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb).Normalized();
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        // v + 2w(u x v) + 2u x (u x v), with u the vector part.
        float tx = 2f * (q.y * v.z - q.z * v.y);
        float ty = 2f * (q.z * v.x - q.x * v.z);
        float tz = 2f * (q.x * v.y - q.y * v.x);
        return new Vector3(
            v.x + q.w * tx + (q.y * tz - q.z * ty),
            v.y + q.w * ty + (q.z * tx - q.x * tz),
            v.z + q.w * tz + (q.x * ty - q.y * tx));
    }
}

[Serializable]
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

    public static Color clear => new Color(0f, 0f, 0f, 0f);
    public static Color black => new Color(0f, 0f, 0f, 1f);
    public static Color white => new Color(1f, 1f, 1f, 1f);
    public static Color red => new Color(1f, 0f, 0f, 1f);
    public static Color green => new Color(0f, 1f, 0f, 1f);

    public static Color Lerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    // As Unity: equal when the four channels are within a tiny distance.
    public static bool operator ==(Color l, Color r)
    {
        float dr = l.r - r.r, dg = l.g - r.g, db = l.b - r.b, da = l.a - r.a;
        return dr * dr + dg * dg + db * db + da * da < 1e-10f;
    }

    public static bool operator !=(Color l, Color r) => !(l == r);

    public override bool Equals(object other) => other is Color c && r == c.r && g == c.g && b == c.b && a == c.a;

    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
}

public struct Rect
{
    readonly float w;
    readonly float h;

    /// <summary>
    /// x and y are dropped, so a rect keeps only its width and height. Unity's Rect also stores its
    /// position.
    /// </summary>
    internal Rect(float x, float y, float width, float height)
    {
        w = width;
        h = height;
    }

    public float width => w;
    public float height => h;
}

public struct Bounds
{
    internal readonly Vector3 min;

    internal Bounds(Vector3 min, Vector3 max)
    {
        this.min = min;
        this.max = max;
    }

    public Vector3 max { get; }

    internal bool Intersects(Bounds o) =>
        min.x <= o.max.x && max.x >= o.min.x &&
        min.y <= o.max.y && max.y >= o.min.y &&
        min.z <= o.max.z && max.z >= o.min.z;
}

public static class Mathf
{
    public const float PI = (float)Math.PI;
    internal const float Deg2Rad = PI / 180f;
    internal const float Rad2Deg = 180f / PI;

    public static float Abs(float f) => Math.Abs(f);

    public static bool Approximately(float a, float b) =>
        Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);

    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

    internal static float Clamp01(float value) => Clamp(value, 0f, 1f);

    public static float Floor(float f) => (float)Math.Floor(f);

    public static int FloorToInt(float f) => (int)Math.Floor(f);

    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

    public static float Max(float a, float b) => a > b ? a : b;

    // Math.Round rounds half to even, as Unity's RoundToInt does.
    public static int RoundToInt(float f) => (int)Math.Round(f);

    public static float Sin(float f) => (float)Math.Sin(f);
}

public static class Random
{
    internal const int Seed = 12345;
    /// <summary>
    /// The fixed seed, restored on every Engine.Reset, makes each run give the same sequence, and
    /// the numbers come from System.Random. Unity seeds its own generator differently on each run.
    /// </summary>
    internal static System.Random rng = new System.Random(Seed);

    // The upper bound is excluded.
    public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;

    /// <summary>
    /// NextDouble stays below 1, so max can come back only through float rounding. Unity's float
    /// Range includes max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}
