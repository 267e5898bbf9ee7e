// Stand-in for Unity's Transform (UnityEngine): plain, not the real engine. Local position/rotation/scale with
// world values composed through the parents (a child's point: parent.TransformPoint(localPosition)).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		Transform m_parent;
		Vector3 m_pos;
		Quaternion m_rot = Quaternion.identity;
		Vector3 m_scale = V(1f, 1f, 1f);

		internal Transform() {}

		public Vector3 localPosition { get { return m_pos; } set { m_pos = value; } }
		public Quaternion localRotation { get { return m_rot; } set { m_rot = value; } }
		public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }

		public Vector3 position {
			get { return m_parent == null ? m_pos : m_parent.TransformPoint(m_pos); }
			set { m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_parent == null ? m_rot : m_parent.rotation * m_rot; }
			set { m_rot = m_parent == null ? value : Inverse(m_parent.rotation) * value; }
		}

		// Reparenting keeps the world position, rotation and (approximately) scale, as Unity's parent setter does.
		public Transform parent {
			get { return m_parent; }
			set {
				if (value == m_parent) return;
				for (Transform t = value; t != null; t = t.m_parent) if (t == this) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (m_parent != null) m_parent.children.Remove(this);
				m_parent = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? V(1f, 1f, 1f) : value.lossyScale;
				m_scale = V(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				if (value != null && go != null && go.activeInHierarchy) Host.AwakeTree(go);
			}
		}

		// Parenting that keeps the local values (prefab building, Instantiate).
		internal void SetParentLocal(Transform p) {
			if (m_parent != null) m_parent.children.Remove(this);
			m_parent = p;
			if (p != null) p.children.Add(this);
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		internal Vector3 lossyScale {
			get {
				Vector3 p = m_parent == null ? V(1f, 1f, 1f) : m_parent.lossyScale;
				return V(p.x * m_scale.x, p.y * m_scale.y, p.z * m_scale.z);
			}
		}

		internal Vector3 TransformPoint(Vector3 p) {
			Vector3 q = Rotate(m_rot, V(p.x * m_scale.x, p.y * m_scale.y, p.z * m_scale.z));
			q = V(q.x + m_pos.x, q.y + m_pos.y, q.z + m_pos.z);
			return m_parent == null ? q : m_parent.TransformPoint(q);
		}

		internal Vector3 InverseTransformPoint(Vector3 p) {
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			Vector3 q = Rotate(Inverse(m_rot), V(p.x - m_pos.x, p.y - m_pos.y, p.z - m_pos.z));
			return V(Div(q.x, m_scale.x), Div(q.y, m_scale.y), Div(q.z, m_scale.z));
		}

		internal static Vector3 V(float x, float y, float z) { Vector3 v = new Vector3(); v.x = x; v.y = y; v.z = z; return v; }
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		internal static Quaternion Inverse(Quaternion q) {
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n == 0f) return Quaternion.identity;
			Quaternion r = new Quaternion();
			r.x = -q.x / n; r.y = -q.y / n; r.z = -q.z / n; r.w = q.w / n;
			return r;
		}

		// q * v through the rotation matrix of the unit quaternion.
		internal static Vector3 Rotate(Quaternion q, Vector3 v) {
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
			float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
			float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
			return V((1f - 2f * (yy + zz)) * v.x + 2f * (xy - wz) * v.y + 2f * (xz + wy) * v.z,
				2f * (xy + wz) * v.x + (1f - 2f * (xx + zz)) * v.y + 2f * (yz - wx) * v.z,
				2f * (xz - wy) * v.x + 2f * (yz + wx) * v.y + (1f - 2f * (xx + yy)) * v.z);
		}
	}
}
