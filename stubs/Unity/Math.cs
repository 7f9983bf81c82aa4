// Stand-in of the Unity engine (UnityEngine math types): only the members the game's scripts and the example host call.
using System;
using System.Globalization;
using System.Linq;
namespace UnityEngine
{
	using V = Vector3;
	using Q = Quaternion;
	public struct Vector2(float x, float y)
	{
		public float x = x, y = y;
		public float magnitude => MathF.Sqrt(x*x + y*y);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x+b.x, a.y+b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x-b.x, a.y-b.y);
		public static Vector2 operator *(Vector2 a, float d) => new(a.x*d, a.y*d);
		public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
		public static implicit operator Vector2(V v) => new(v.x, v.y);
		public override string ToString() => Mathf.F("({0:F2}, {1:F2})", x, y);
	}
	public struct Vector3(float x, float y, float z)
	{
		public float x = x, y = y, z = z;
		public static V zero => default;
		public static V one => new(1, 1, 1);
		public static V up => new(0, 1, 0);
		public static V forward => new(0, 0, 1);
		public static V right => new(1, 0, 0);
		public float sqrMagnitude => x*x + y*y + z*z;
		public float magnitude => MathF.Sqrt(sqrMagnitude);
		public V normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static V operator +(V a, V b) => new(a.x+b.x, a.y+b.y, a.z+b.z);
		public static V operator -(V a, V b) => new(a.x-b.x, a.y-b.y, a.z-b.z);
		public static V operator -(V a) => new(-a.x, -a.y, -a.z);
		public static V operator *(V a, float d) => new(a.x*d, a.y*d, a.z*d);
		public static V operator *(float d, V a) => a * d;
		public static V operator /(V a, float d) => new(a.x/d, a.y/d, a.z/d);
		public static bool operator ==(V a, V b) => (a - b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(V a, V b) => !(a == b);
		public override bool Equals(object o) => o is V v && (x, y, z).Equals((v.x, v.y, v.z));
		public override int GetHashCode() => (x, y, z).GetHashCode();
		public static V Lerp(V a, V b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static float Dot(V a, V b) => a.x*b.x + a.y*b.y + a.z*b.z;
		public static V Cross(V a, V b) => new(a.y*b.z - a.z*b.y, a.z*b.x - a.x*b.z, a.x*b.y - a.y*b.x);
		public static V Scale(V a, V b) => new(a.x*b.x, a.y*b.y, a.z*b.z);
		public override string ToString() => Mathf.F("({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}
	public struct Quaternion(float x, float y, float z, float w)
	{
		public float x = x, y = y, z = z, w = w;
		public static Q identity => new(0, 0, 0, 1);
		const float D = MathF.PI / 180;
		public static Q AngleAxis(float angle, V axis)
		{
			V v = axis.normalized * MathF.Sin(angle*D/2);
			return new(v.x, v.y, v.z, MathF.Cos(angle*D/2));
		}
		public static Q Euler(float x, float y, float z) => AngleAxis(y, V.up) * AngleAxis(x, V.right) * AngleAxis(z, V.forward);
		public static Q Euler(V e) => Euler(e.x, e.y, e.z);
		public V eulerAngles
		{
			get
			{
				float s = 2*(w*x - y*z), p = 2*(x*y + w*z), q = 1 - 2*(x*x + z*z), k = MathF.Sqrt(p*p + q*q);
				bool g = k < 5e-4f;
				return new(W(s, k), g ? W(2*(w*y - x*z), 1 - 2*(y*y + z*z)) : W(2*(x*z + w*y), 1 - 2*(x*x + y*y)), g ? 0 : W(p, q));
			}
		}
		static float W(float y, float x) => (MathF.Atan2(y, x)/D % 360 + 360) % 360;
		public static Q LookRotation(V forward) => LookRotation(forward, V.up);
		public static Q LookRotation(V forward, V up)
		{
			V f = forward.normalized, r = V.Cross(up, f);
			// A zero forward gives identity here without a word; Unity also returns identity but
			// logs that the viewing vector is zero.
			if (f == V.zero) return identity;
			Q q = Euler(MathF.Atan2(-f.y, MathF.Sqrt(f.x*f.x + f.z*f.z))/D, MathF.Atan2(f.x, f.z + 0)/D, 0);
			return r.sqrMagnitude < 1e-10f ? q : q * AngleAxis(MathF.Atan2(V.Dot(r, q*V.up), V.Dot(r, q*V.right))/D, V.forward);
		}
		public static Q Inverse(Q q) => new(-q.x, -q.y, -q.z, q.w);
		public static float Dot(Q a, Q b) => a.x*b.x + a.y*b.y + a.z*b.z + a.w*b.w;
		static Q Mix(Q a, Q b, float p, float q) => new(a.x*p + b.x*q, a.y*p + b.y*q, a.z*p + b.z*q, a.w*p + b.w*q);
		public static Q Lerp(Q a, Q b, float t)
		{
			t = Mathf.Clamp01(t);
			Q q = Mix(a, b, 1-t, Dot(a, b) < 0 ? -t : t);
			return Mix(q, q, 1/MathF.Sqrt(Dot(q, q)), 0);
		}
		public static Q Slerp(Q a, Q b, float t)
		{
			float d = Dot(a, b), g = d < 0 ? -1 : 1;
			d *= g;
			if (d > 0.9995f) return Lerp(a, b, t);
			t = Mathf.Clamp01(t);
			float h = MathF.Acos(d), s = MathF.Sin(h);
			return Mix(a, b, MathF.Sin((1-t)*h)/s, g*MathF.Sin(t*h)/s);
		}
		public static Q operator *(Q a, Q b) => new(
			a.w*b.x + a.x*b.w + a.y*b.z - a.z*b.y,
			a.w*b.y - a.x*b.z + a.y*b.w + a.z*b.x,
			a.w*b.z + a.x*b.y - a.y*b.x + a.z*b.w,
			a.w*b.w - a.x*b.x - a.y*b.y - a.z*b.z);
		public static V operator *(Q q, V v)
		{
			V u = new(q.x, q.y, q.z), t = 2 * V.Cross(u, v);
			return v + q.w*t + V.Cross(u, t);
		}
		public static bool operator ==(Q a, Q b) => Dot(a, b) > 0.999999f;
		public static bool operator !=(Q a, Q b) => !(a == b);
		public override bool Equals(object o) => o is Q q && (x, y, z, w).Equals((q.x, q.y, q.z, q.w));
		public override int GetHashCode() => (x, y, z, w).GetHashCode();
	}
	public struct Color(float r, float g, float b, float a = 1)
	{
		public float r = r, g = g, b = b, a = a;
		public static Color black => new(0, 0, 0);
		public static Color white => new(1, 1, 1);
		public static Color red => new(1, 0, 0);
		/// <summary>
		/// Compares all four channels exactly; Unity's Color == lets a tiny difference through, as
		/// its Vector4 == does.
		/// </summary>
		public static bool operator ==(Color p, Color q) => p.Equals(q);
		public static bool operator !=(Color p, Color q) => !p.Equals(q);
		public override bool Equals(object o) => o is Color c && (r, g, b, a) == (c.r, c.g, c.b, c.a);
		public override int GetHashCode() => (r, g, b, a).GetHashCode();
		public override string ToString() => Mathf.F("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}
	public struct Rect(float x, float y, float width, float height)
	{
		public float x { get; set; } = x;
		public float y { get; set; } = y;
		public float width { get; set; } = width;
		public float height { get; set; } = height;
		public Vector2 size => new(width, height);
	}
	public static class Mathf
	{
		internal static string F(string f, params object[] a) => string.Format(CultureInfo.InvariantCulture, f, a);
		public static float Lerp(float a, float b, float t) => a + (b-a)*Clamp01(t);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0, 1);
		public static float MoveTowards(float c, float t, float d) => Abs(t-c) <= d ? t : c + Sign(t-c)*d;
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Abs(float f) => MathF.Abs(f);
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static int RoundToInt(float f) => (int)Math.Round(f);
		static readonly System.Random R = new(0);
		static readonly int[] P = Enumerable.Range(0, 256).OrderBy(_ => R.Next()).ToArray();
		static int H(int i) => P[i & 255];
		static float S(float t) => t*t*t*(t*(t*6 - 15) + 10);
		static float G(int h, float x, float y) => ((h & 1) == 0 ? x : -x) + ((h & 2) == 0 ? y : -y);
		static float L(float a, float b, float t) => a + (b-a)*t;
		/// <summary>
		/// Gradient noise over a 256-entry table shuffled by a Random seeded with 0, clamped to
		/// 0..1; for the same input it gives other values than Unity's PerlinNoise.
		/// </summary>
		public static float PerlinNoise(float x, float y)
		{
			int i = (int)MathF.Floor(x), j = (int)MathF.Floor(y), a = H(i), b = H(i+1);
			x -= i; y -= j;
			float u = S(x);
			return Clamp01((L(L(G(H(a+j), x, y), G(H(b+j), x-1, y), u), L(G(H(a+j+1), x, y-1), G(H(b+j+1), x-1, y-1), u), S(y)) + 1) / 2);
		}
	}
	public static class Random
	{
		static readonly System.Random R = new();
		public static int Range(int min, int max) => min < max ? R.Next(min, max) : min;
	}
}
