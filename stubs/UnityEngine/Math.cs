// Stand-in for the Unity engine's math types (Vector2, Vector3, Quaternion, Mathf, Color, Rect),
// in the engine's conventions: y up, left-handed, Euler angles applied z, then x, then y.
using System;
using Num = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 up => new Vector2(0, 1);
		public float magnitude => MathF.Sqrt(x * x + y * y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static float Angle(Vector2 a, Vector2 b)
		{
			float m = a.magnitude * b.magnitude;
			return m < 1e-15f ? 0 : MathF.Acos(Math.Clamp((a.x * b.x + a.y * b.y) / m, -1, 1)) * Mathf.Rad2Deg;
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		internal Num.Vector3 N => new Num.Vector3(x, y, z);
		internal static Vector3 From(Num.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).N.LengthSquared() < 1e-10f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && this == v;
		public override int GetHashCode() => N.GetHashCode();
		public static float Dot(Vector3 a, Vector3 b) => Num.Vector3.Dot(a.N, b.N);
		public static Vector3 Cross(Vector3 a, Vector3 b) => From(Num.Vector3.Cross(a.N, b.N));
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Angle(Vector3 a, Vector3 b)
		{
			float m = a.magnitude * b.magnitude;
			return m < 1e-15f ? 0 : MathF.Acos(Math.Clamp(Dot(a, b) / m, -1, 1)) * Mathf.Rad2Deg;
		}
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
		{
			Vector3 d = target - current;
			float m = d.magnitude;
			return m <= maxDelta || m == 0 ? target : current + d / m * maxDelta;
		}
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		internal Num.Quaternion N => new Num.Quaternion(x, y, z, w);
		/// <summary>
		/// This normalizes every product and inverse, where Unity's quaternion multiply returns the
		/// raw product.
		/// </summary>
		internal static Quaternion From(Num.Quaternion q) { q = System.Numerics.Quaternion.Normalize(q); return new Quaternion(q.X, q.Y, q.Z, q.W); }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.N * b.N);
		public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(Num.Vector3.Transform(v.N, q.N));
		public static bool operator ==(Quaternion a, Quaternion b) => MathF.Abs(Num.Quaternion.Dot(a.N, b.N)) > 1 - 1e-6f;
		public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
		public override bool Equals(object o) => o is Quaternion q && this == q;
		public override int GetHashCode() => N.GetHashCode();
		public static Quaternion Inverse(Quaternion q) => From(Num.Quaternion.Inverse(q.N));
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double h = angle * Math.PI / 360;
			Vector3 a = axis.normalized * (float)Math.Sin(h);
			return new Quaternion(a.x, a.y, a.z, (float)Math.Cos(h));
		}
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		public Vector3 eulerAngles
		{
			get
			{
				double X = x, Y = y, Z = z, W = w;
				double r12 = 2 * (Y * Z - W * X), r02 = 2 * (X * Z + W * Y), r22 = 1 - 2 * (X * X + Y * Y);
				double r10 = 2 * (X * Y + W * Z), r11 = 1 - 2 * (X * X + Z * Z), r00 = 1 - 2 * (Y * Y + Z * Z), r20 = 2 * (X * Z - W * Y);
				double ex = Math.Asin(Math.Clamp(-r12, -1, 1)), ey, ez;
				if (Math.Abs(r12) < 0.999999) { ey = Math.Atan2(r02, r22); ez = Math.Atan2(r10, r11); }
				else { ey = Math.Atan2(-r20, r00); ez = 0; }
				return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
			}
		}
		static float Wrap(double rad)
		{
			// Angles are rounded to four decimals here; Unity's eulerAngles does no such rounding.
			double d = Math.Round(rad * 180 / Math.PI, 4) % 360;
			return (float)(d < 0 ? d + 360 : d + 0);
		}
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized, r = Vector3.Cross(up, f).normalized;
			// A zero forward gives identity; Unity gives identity too but also logs a message.
			if (f == Vector3.zero) return identity;
			if (r == Vector3.zero) return FromToRotation(Vector3.forward, f);
			Vector3 u = Vector3.Cross(f, r);
			var m = new Num.Matrix4x4(r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1);
			return From(Num.Quaternion.CreateFromRotationMatrix(m));
		}
		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			Vector3 a = from.normalized, b = to.normalized, axis = Vector3.Cross(a, b);
			float angle = Vector3.Angle(a, b);
			if (axis.magnitude < 1e-6f)
			{
				if (angle < 90) return identity;
				axis = Vector3.Cross(a, Mathf.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up);
			}
			return AngleAxis(angle, axis);
		}
		public static float Angle(Quaternion a, Quaternion b) => (float)(Math.Acos(Math.Min(Math.Abs(Num.Quaternion.Dot(a.N, b.N)), 1)) * 360 / Math.PI);
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => From(Num.Quaternion.Slerp(a.N, b.N, Mathf.Clamp(t, 0, 1)));
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => From(Num.Quaternion.Lerp(a.N, b.N, Mathf.Clamp(t, 0, 1)));
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float angle = Angle(from, to);
			return angle == 0 ? to : Slerp(from, to, Mathf.Min(1, maxDegreesDelta / angle));
		}
	}

	public static class Mathf
	{
		public const float Rad2Deg = 57.29578f;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Min(float a, float b) => a < b ? a : b;
		public static float Abs(float v) => Math.Abs(v);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
		public static float LerpAngle(float a, float b, float t)
		{
			float d = ((b - a) % 360 + 540) % 360 - 180;
			return a + d * Clamp(t, 0, 1);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color green => new Color(0, 1, 0);
		public static Color red => new Color(1, 0, 0);
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
	}

	public enum Space { World, Self }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
