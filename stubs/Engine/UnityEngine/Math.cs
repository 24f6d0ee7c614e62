// Stand-in for Unity's math and value types: vectors, Quaternion (kept as Euler angles), Color, Rect, Bounds, Mathf, Random.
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
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		// Unity compares vectors approximately.
		public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return HashCode.Combine(x, y, z); }
	}

	// Holds the Euler angles directly: only identity and eulerAngles are needed.
	public struct Quaternion
	{
		Vector3 m_euler;
		public static Quaternion identity { get { return new Quaternion(); } }
		public Vector3 eulerAngles
		{
			get { return new Vector3(Wrap(m_euler.x), Wrap(m_euler.y), Wrap(m_euler.z)); }
			set { m_euler = value; }
		}
		static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
		/// <summary>
		/// Channels are compared exactly here, while Unity's Color equality is approximate, as it
		/// is for vectors.
		/// </summary>
		public static bool operator ==(Color p, Color q) { return p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a; }
		public static bool operator !=(Color p, Color q) { return !(p == q); }
		public override bool Equals(object o) { return o is Color && this == (Color)o; }
		public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
	}

	// Only the size is read.
	public struct Rect
	{
		public float width, height;
		public Rect(float x, float y, float width, float height) { this.width = width; this.height = height; }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}

	public static class Mathf
	{
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
	}

	public static class Random
	{
		static readonly System.Random s_random = new System.Random();
		// max excluded
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
	}
}
