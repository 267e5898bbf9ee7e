// Stand-in for Unity's Bounds (UnityEngine): plain, written from the members this project uses.
namespace UnityEngine {
	public struct Bounds {
		Vector3 m_center, m_extents;

		// made by the stand-in's Renderer/Collider
		internal Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

		/// <summary>
		/// Read-only here; Unity's center and extents can also be set.
		/// </summary>
		public Vector3 center { get { return m_center; } }
		public Vector3 extents { get { return m_extents; } }
		public Vector3 min { get { return m_center + -m_extents; } }
		public Vector3 max { get { return m_center + m_extents; } }
	}
}
