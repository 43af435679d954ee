// Stand-in for Unity: the value types that the game's scripts use.
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;
		public static readonly Vector2 zero = new Vector2(0, 0);

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public void Scale (Vector2 scale) {
			x *= scale.x;
			y *= scale.y;
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3(0, 0, 0);

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
	}

	// keeps the Euler angles it was made from: the scenes here only turn shapes about their own axes
	public struct Quaternion {
		public float x, y, z, w;
		private Vector3 euler;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
			euler = Vector3.zero;
		}

		public Vector3 eulerAngles { get { return euler; } }

		public static Quaternion Euler (Vector3 angles) {
			Quaternion q = new Quaternion(0, 0, 0, 1);
			// The % keeps the sign, so -90 stays -90, whereas Unity's eulerAngles gives 270. In
			// this stub x, y, z and w stay 0, 0, 0, 1; Unity computes them from the angles.
			q.euler = new Vector3(angles.x % 360, angles.y % 360, angles.z % 360);
			return q;
		}
	}

	public struct Color {
		public float r, g, b, a;
		public static readonly Color white = new Color(1, 1, 1, 1);
		public static readonly Color clear = new Color(0, 0, 0, 0);

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static bool operator == (Color x, Color y) {
			return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		}

		public static bool operator != (Color x, Color y) {
			return !(x == y);
		}

		public override bool Equals (object o) {
			return o is Color && this == (Color)o;
		}

		public override int GetHashCode () {
			return HashCode.Combine(r, g, b, a);
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}
}
