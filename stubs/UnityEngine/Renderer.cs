// Stand-in for Unity's Renderer, SkinnedMeshRenderer, Collider and MeshCollider (UnityEngine): plain, not the
// real engine. Nothing is drawn; bounds are a box of the object's world scale around its world position.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		Material m_mat;
		bool m_instanced;

		public bool enabled { get; set; } = true;

		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material {
			get {
				if (!m_instanced) {
					m_mat = m_mat == null ? new Material() : Instantiate(m_mat);
					m_mat.name = m_mat.name.Replace("(Clone)", " (Instance)");
					m_instanced = true;
				}
				return m_mat;
			}
			set { m_mat = value; m_instanced = false; }
		}

		internal Material sharedMaterialOrNull { get { return m_mat; } }

		public Bounds bounds { get { return Box(this); } }

		internal static Bounds Box(Component c) {
			Transform t = c.transform;
			if (t == null) return new Bounds(Vector3.zero, Vector3.zero);
			Vector3 s = t.lossyScale;
			return new Bounds(t.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
		}
	}

	public class SkinnedMeshRenderer : Renderer {
		internal readonly Dictionary<int, float> blendShapes = new Dictionary<int, float>();

		public void SetBlendShapeWeight(int index, float value) { blendShapes[index] = value; }
	}

	public class Collider : Component {
		public Bounds bounds { get { return Renderer.Box(this); } }
	}

	public class MeshCollider : Collider {}
}
