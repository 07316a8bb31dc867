// Stand-in for Unity's math types (UnityEngine): only what the game's scripts call.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float sqrMagnitude { get { return x*x + y*y; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this*(1f/m) : zero; } }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t){ t = Mathf.Clamp01(t); return new Vector2(a.x+(b.x-a.x)*t, a.y+(b.y-a.y)*t); }
		public static Vector2 operator +(Vector2 a, Vector2 b){ return new Vector2(a.x+b.x, a.y+b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b){ return new Vector2(a.x-b.x, a.y-b.y); }
		public static Vector2 operator *(Vector2 a, float d){ return new Vector2(a.x*d, a.y*d); }
		public static bool operator ==(Vector2 a, Vector2 b){ return (a-b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b){ return !(a == b); }
		public override bool Equals(object o){ return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode(){ return x.GetHashCode() ^ y.GetHashCode(); }
		public override string ToString(){ return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public float sqrMagnitude { get { return x*x + y*y + z*z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this*(1f/m) : zero; } }
		public static float Dot(Vector3 a, Vector3 b){ return a.x*b.x + a.y*b.y + a.z*b.z; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t){ t = Mathf.Clamp01(t); return a + (b-a)*t; }
		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x+b.x, a.y+b.y, a.z+b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x-b.x, a.y-b.y, a.z-b.z); }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x*d, a.y*d, a.z*d); }
		public static Vector3 operator *(float d, Vector3 a){ return a*d; }
		public static bool operator ==(Vector3 a, Vector3 b){ return (a-b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b){ return !(a == b); }
		public static implicit operator Vector3(Vector2 v){ return new Vector3(v.x, v.y, 0); }
		public override bool Equals(object o){ return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode(){ return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		public override string ToString(){ return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w){ this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f){ this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
		public static Color grey { get { return gray; } }
		public static Color Lerp(Color x, Color y, float t){
			t = Mathf.Clamp01(t);
			return new Color(x.r+(y.r-x.r)*t, x.g+(y.g-x.g)*t, x.b+(y.b-x.b)*t, x.a+(y.a-x.a)*t);
		}
		public static bool operator ==(Color x, Color y){
			return Math.Abs(x.r-y.r) < 1e-5f && Math.Abs(x.g-y.g) < 1e-5f && Math.Abs(x.b-y.b) < 1e-5f && Math.Abs(x.a-y.a) < 1e-5f;
		}
		public static bool operator !=(Color x, Color y){ return !(x == y); }
		public override bool Equals(object o){ return o is Color && this == (Color)o; }
		public override int GetHashCode(){ return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
		public override string ToString(){ return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Bounds {
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size){ this.center = center; this.size = size; }
		public Vector3 min { get { return center - size*0.5f; } }
		public Vector3 max { get { return center + size*0.5f; } }
		public bool Contains(Vector3 p){
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}
		public bool Intersects(Bounds o){
			return min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
		}
		public Vector3 ClosestPoint(Vector3 p){
			Vector3 lo = min, hi = max;
			return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
		}
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction){ this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
	}

	public static class Mathf {
		public static float Clamp01(float v){ return v < 0 ? 0 : v > 1 ? 1 : v; }
		public static float Clamp(float v, float min, float max){ return v < min ? min : v > max ? max : v; }
		public static float Lerp(float a, float b, float t){ return a + (b-a)*Clamp01(t); }
		public static int CeilToInt(float f){ return (int)Math.Ceiling(f); }
		public static int Min(int a, int b){ return a < b ? a : b; }
	}

	public static class Random {
		static System.Random rnd = new System.Random();
		public static int seed { set { rnd = new System.Random(value); } }
		public static int Range(int min, int max){ return max <= min ? min : rnd.Next(min, max); }
		/// <summary>
		/// The result is min plus a fraction below one of the span, so max itself is never
		/// returned, while Unity's float Range can return max.
		/// </summary>
		public static float Range(float min, float max){ return min + (float)rnd.NextDouble()*(max-min); }
		/// <summary>
		/// NextDouble is below one, so this never returns 1, while Unity's Random.value can return
		/// both 0 and 1.
		/// </summary>
		public static float value { get { return (float)rnd.NextDouble(); } }
		public static Vector2 insideUnitCircle {
			get {
				double a = rnd.NextDouble()*Math.PI*2, r = Math.Sqrt(rnd.NextDouble());
				return new Vector2((float)(Math.Cos(a)*r), (float)(Math.Sin(a)*r));
			}
		}
	}

	public struct Keyframe {
		public float time, value;
		public Keyframe(float time, float value){ this.time = time; this.value = value; }
	}

	// Evaluates linearly between its keys.
	public class AnimationCurve {
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys){ this.keys = keys; }
		public float Evaluate(float t){
			if(keys.Length == 0) return 0;
			if(t <= keys[0].time) return keys[0].value;
			for(int i = 1; i < keys.Length; i++)
				if(t <= keys[i].time)
					return Mathf.Lerp(keys[i-1].value, keys[i].value, (t-keys[i-1].time)/(keys[i].time-keys[i-1].time));
			return keys[keys.Length-1].value;
		}
	}

	public struct GradientColorKey {
		public Color color;
		public float time;
		public GradientColorKey(Color color, float time){ this.color = color; this.time = time; }
	}

	public class Gradient {
		public GradientColorKey[] colorKeys = new GradientColorKey[0];
		/// <summary>
		/// Alpha is blended from each color key's own alpha; Unity's Gradient ignores the color
		/// keys' alpha and takes it from separate alpha keys, which this stub lacks.
		/// </summary>
		public Color Evaluate(float t){
			if(colorKeys.Length == 0) return Color.white;
			if(t <= colorKeys[0].time) return colorKeys[0].color;
			for(int i = 1; i < colorKeys.Length; i++)
				if(t <= colorKeys[i].time)
					return Color.Lerp(colorKeys[i-1].color, colorKeys[i].color, (t-colorKeys[i-1].time)/(colorKeys[i].time-colorKeys[i-1].time));
			return colorKeys[colorKeys.Length-1].color;
		}
	}
}
