// Stand-in for the Unity engine's math types (vectors, quaternions, colors, Mathf, Random),
// computed for real with the engine's conventions (left-handed, degrees). Not Unity's code.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		/// <summary>
		/// Unity formats each component with a fixed number of decimals; this stub prints every
		/// digit of the float.
		/// </summary>
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public static float Angle(Vector3 from, Vector3 to)
		{
			if (from.magnitude < 1e-5f || to.magnitude < 1e-5f) return 0;
			return (float)(Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1, 1)) * 180 / Math.PI);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 d = target - current;
			float m = d.magnitude;
			return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
		}

		/// <summary>Turns current toward target by at most maxRadiansDelta; the length moves by at most maxMagnitudeDelta.</summary>
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float cm = current.magnitude, tm = target.magnitude;
			if (cm < 1e-5f || tm < 1e-5f) return MoveTowards(current, target, maxMagnitudeDelta);
			float length = cm + Mathf.Clamp(tm - cm, -maxMagnitudeDelta, maxMagnitudeDelta);
			Vector3 a = current / cm, b = target / tm;
			float angle = (float)Math.Acos(Mathf.Clamp(Dot(a, b), -1, 1));
			if (angle <= maxRadiansDelta) return b * length;
			Vector3 axis = Cross(a, b);
			if (axis.magnitude < 1e-5f)
			{
				// Opposite directions: turn about the part of "up" (else "right") square to current.
				axis = up - a * Dot(up, a);
				if (axis.magnitude < 1e-5f) axis = right - a * Dot(right, a);
			}
			return Quaternion.AngleAxis(maxRadiansDelta * 180 / (float)Math.PI, axis) * a * length;
		}

		/// <summary>
		/// This prints at full precision like Vector2 above, not in Unity's rounded form.
		/// </summary>
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double h = angle * Math.PI / 360;
			float s = (float)Math.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
		}

		/// <summary>Rotates z degrees about z, then x about x, then y about y, as the engine does.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			// A zero forward gives identity silently here; Unity also returns identity but logs
			// that the viewing vector is zero.
			if (f.magnitude == 0) return identity;
			Vector3 r = Vector3.Cross(upwards, f).normalized;
			if (r.magnitude == 0) r = Vector3.Cross(Vector3.forward, f).normalized;
			Vector3 u = Vector3.Cross(f, r);
			// Rotation matrix with columns r, u, f, turned into a quaternion.
			float trace = r.x + u.y + f.z;
			Quaternion q;
			if (trace > 0)
			{
				float s = (float)Math.Sqrt(trace + 1) * 2;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
				q = new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
				q = new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
			}
			return q;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
	}

	public static class Mathf
	{
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		/// <summary>
		/// When min is above max this always returns min, whereas Unity's Clamp returns max for any
		/// value not below min.
		/// </summary>
		public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0, 1); }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		/// <summary>
		/// The float range leaves out max here, since NextDouble stays below 1, while Unity's float
		/// Range can return max itself.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
		/// <summary>The upper bound is excluded.</summary>
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
	}
}
