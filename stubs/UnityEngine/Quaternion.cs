// Stand-in for Unity's Quaternion (UnityEngine): plain, written from the members this project uses.
using System;

namespace UnityEngine {
	// Unity conventions: left-handed, Y up; angles in degrees; q1 * q2 applies q2 first.
	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		/// <summary>
		/// Unity's constructor is public, but this one is internal, so code outside this assembly
		/// builds quaternions only through identity, AngleAxis, Euler, LookRotation, Slerp or the
		/// product.
		/// </summary>
		internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			double len = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
			if (len < 1e-6) return identity;
			double h = angle * Math.PI / 360.0, s = Math.Sin(h) / len;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(h));
		}

		// rotates z degrees around Z, then x around X, then y around Y
		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, new Vector3(0f, 1f, 0f)) * AngleAxis(x, new Vector3(1f, 0f, 0f)) * AngleAxis(z, new Vector3(0f, 0f, 1f));
		}
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		// degrees, each 0..360
		public Vector3 eulerAngles {
			get {
				double[,] m = Matrix(this);
				double sx = -m[1, 2];
				sx = sx > 1.0 ? 1.0 : (sx < -1.0 ? -1.0 : sx);
				double ex = Math.Asin(sx), ey, ez;
				if (Math.Abs(sx) < 0.9999995) {
					ey = Math.Atan2(m[0, 2], m[2, 2]);
					ez = Math.Atan2(m[1, 0], m[1, 1]);
				} else {	// gimbal lock: put it all in y
					ey = Math.Atan2(-m[2, 0], m[0, 0]);
					ez = 0.0;
				}
				return new Vector3(Deg360(ex), Deg360(ey), Deg360(ez));
			}
		}

		static float Deg360(double rad) {
			double d = rad * 180.0 / Math.PI;
			d %= 360.0;
			if (d < 0.0) d += 360.0;
			float f = (float)d;
			return f >= 360f ? 0f : f;
		}

		// rotation whose Z axis points along forward, Y axis towards world up
		public static Quaternion LookRotation(Vector3 forward) {
			Vector3 f = forward.Normalized;
			// A zero forward vector gives identity silently. Unity also returns identity in this
			// case, but it logs that the viewing vector is zero.
			if (f.Length < 0.5f) return identity;
			Vector3 r = Vector3.Cross(new Vector3(0f, 1f, 0f), f);
			if (r.Length < 1e-5f) return FromTo(new Vector3(0f, 0f, 1f), f);	// looking straight up/down
			r = r.Normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		// t clamped to 0..1, shortest path
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			t = t < 0f ? 0f : (t > 1f ? 1f : t);
			double d = (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w;
			double bx = b.x, by = b.y, bz = b.z, bw = b.w;
			if (d < 0.0) { d = -d; bx = -bx; by = -by; bz = -bz; bw = -bw; }
			double ka, kb;
			if (d > 0.9995) { ka = 1.0 - t; kb = t; }
			else {
				double th = Math.Acos(d), s = Math.Sin(th);
				ka = Math.Sin((1.0 - t) * th) / s; kb = Math.Sin(t * th) / s;
			}
			double qx = ka * a.x + kb * bx, qy = ka * a.y + kb * by, qz = ka * a.z + kb * bz, qw = ka * a.w + kb * bw;
			double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
			if (n < 1e-12) return identity;
			return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
		}

		// angle in degrees between two rotations
		public static float Angle(Quaternion a, Quaternion b) {
			double d = Math.Abs((double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w);
			if (d > 1.0) d = 1.0;
			if (d > 1.0 - 1e-6) return 0f;
			return (float)(Math.Acos(d) * 2.0 * 180.0 / Math.PI);
		}

		// ---- for the stand-in's own use (Transform, Matrix4x4) ----

		internal static Vector3 Rotate(Quaternion q, Vector3 v) {
			double[,] m = Matrix(q);
			return new Vector3(
				(float)(m[0, 0] * v.x + m[0, 1] * v.y + m[0, 2] * v.z),
				(float)(m[1, 0] * v.x + m[1, 1] * v.y + m[1, 2] * v.z),
				(float)(m[2, 0] * v.x + m[2, 1] * v.y + m[2, 2] * v.z));
		}

		internal static Quaternion Inverse(Quaternion q) {
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n < 1e-12f) return identity;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		// 3x3 rotation matrix [row, col] of the (normalised) quaternion
		internal static double[,] Matrix(Quaternion q) {
			double x = q.x, y = q.y, z = q.z, w = q.w;
			double n = x * x + y * y + z * z + w * w;
			double s = n > 1e-12 ? 2.0 / n : 0.0;
			return new double[,] {
				{ 1 - s * (y * y + z * z), s * (x * y - z * w), s * (x * z + y * w) },
				{ s * (x * y + z * w), 1 - s * (x * x + z * z), s * (y * z - x * w) },
				{ s * (x * z - y * w), s * (y * z + x * w), 1 - s * (x * x + y * y) } };
		}

		// rotation taking unit vector a onto unit vector b
		static Quaternion FromTo(Vector3 a, Vector3 b) {
			Vector3 ax = Vector3.Cross(a, b);
			float d = Vector3.Dot(a, b);
			if (ax.Length < 1e-6f) {
				if (d > 0f) return identity;
				ax = Vector3.Cross(a, new Vector3(1f, 0f, 0f));
				if (ax.Length < 1e-6f) ax = Vector3.Cross(a, new Vector3(0f, 1f, 0f));
				return AngleAxis(180f, ax);
			}
			return AngleAxis((float)(Math.Atan2(ax.Length, d) * 180.0 / Math.PI), ax);
		}

		// quaternion of the orthonormal basis with columns r (X), u (Y), f (Z)
		static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f) {
			double m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			double tr = m00 + m11 + m22, qx, qy, qz, qw;
			if (tr > 0.0) {
				double s = Math.Sqrt(tr + 1.0) * 2.0;
				qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
			} else if (m00 > m11 && m00 > m22) {
				double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				qw = (m21 - m12) / s; qx = 0.25 * s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
			} else if (m11 > m22) {
				double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = 0.25 * s; qz = (m12 + m21) / s;
			} else {
				double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
				qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = 0.25 * s;
			}
			double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
			return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
		}
	}
}
