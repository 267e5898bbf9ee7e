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
		Vector3 m_scale = new Vector3(1f, 1f, 1f);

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
			set { m_rot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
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
				Vector3 ps = value == null ? new Vector3(1f, 1f, 1f) : value.lossyScale;
				m_scale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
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

		/// <summary>
		/// Internal here; Unity's lossyScale is public and read-only.
		/// </summary>
		internal Vector3 lossyScale {
			get {
				Vector3 p = m_parent == null ? new Vector3(1f, 1f, 1f) : m_parent.lossyScale;
				return new Vector3(p.x * m_scale.x, p.y * m_scale.y, p.z * m_scale.z);
			}
		}

		/// <summary>
		/// TransformPoint and InverseTransformPoint are internal here; Unity's are public.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p) {
			Vector3 q = Quaternion.Rotate(m_rot, new Vector3(p.x * m_scale.x, p.y * m_scale.y, p.z * m_scale.z));
			q = new Vector3(q.x + m_pos.x, q.y + m_pos.y, q.z + m_pos.z);
			return m_parent == null ? q : m_parent.TransformPoint(q);
		}

		internal Vector3 InverseTransformPoint(Vector3 p) {
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			Vector3 q = Quaternion.Rotate(Quaternion.Inverse(m_rot), new Vector3(p.x - m_pos.x, p.y - m_pos.y, p.z - m_pos.z));
			return new Vector3(Div(q.x, m_scale.x), Div(q.y, m_scale.y), Div(q.z, m_scale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}
}
