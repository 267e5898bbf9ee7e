// Stand-in for Unity's Matrix4x4 (UnityEngine): plain, written from the members this project uses.
using System;

namespace UnityEngine {
	// this[row, column]; vectors are columns (M * v), so TRS = T * R * S.
	public struct Matrix4x4 {
		/// <summary>
		/// Unity declares these sixteen fields public; here they are internal, so code outside this
		/// assembly can reach the entries only through the indexer.
		/// </summary>
		internal float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

		public static Matrix4x4 identity {
			get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; }
		}

		public float this[int row, int column] {
			get {
				if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException("Invalid matrix index!");
				switch (row + column * 4) {
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
				}
				throw new IndexOutOfRangeException("Invalid matrix index!");
			}
			set {
				if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException("Invalid matrix index!");
				switch (row + column * 4) {
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
				}
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
			return m;
		}

		// rotates and scales a direction; translation ignored
		public Vector3 MultiplyVector(Vector3 v) {
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		// this = translate(pos) * rotate(q) * scale(s)
		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) {
			double[,] r = Quaternion.Matrix(q);
			m00 = (float)(r[0, 0] * s.x); m01 = (float)(r[0, 1] * s.y); m02 = (float)(r[0, 2] * s.z); m03 = pos.x;
			m10 = (float)(r[1, 0] * s.x); m11 = (float)(r[1, 1] * s.y); m12 = (float)(r[1, 2] * s.z); m13 = pos.y;
			m20 = (float)(r[2, 0] * s.x); m21 = (float)(r[2, 1] * s.y); m22 = (float)(r[2, 2] * s.z); m23 = pos.z;
			m30 = 0f; m31 = 0f; m32 = 0f; m33 = 1f;
		}
	}
}
