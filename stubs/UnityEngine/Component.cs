// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine): plain, not the real engine.
// A component made with `new` is simply detached (no gameObject); the frame loop lives in Host.
using System;
using System.Collections;

namespace UnityEngine {
	/// <summary>
	/// Components reach their GameObject through go, so a detached one gives null or an empty array
	/// from every lookup; enabled sends OnEnable or OnDisable through Host only after awake and
	/// while the object is active in the hierarchy.
	/// </summary>
	public class Component : Object {
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go != null ? go.tr : null; } }

		public T GetComponent<T>() { return go != null ? go.GetComponent<T>() : default(T); }
		public Component GetComponent(Type type) { return go != null ? go.GetComponent(type) : null; }
		public T GetComponentInChildren<T>() { return go != null ? go.GetComponentInChildren<T>() : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return go != null ? go.GetComponentsInChildren<T>(includeInactive) : new T[0];
		}
	}

	public class Behaviour : Component {
		bool m_enabled = true;

		public bool enabled {
			get { return m_enabled; }
			set {
				if (m_enabled == value) return;
				m_enabled = value;
				if (awoken && go != null && go.activeInHierarchy) Host.Message(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		// The first step runs at once; the rest each frame after Update (see Host).
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new ArgumentNullException("routine");
			return Host.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }

		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine c in Host.coroutines.ToArray())
				if (c.owner == this && c.routine == routine) c.Stop();
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) {
			m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {}
}
