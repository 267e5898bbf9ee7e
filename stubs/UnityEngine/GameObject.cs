// Stand-in for Unity's GameObject and PrimitiveType (UnityEngine): plain, not the real engine. Scene objects are
// registered for Find and the frame loop; prefab templates (asset) are not.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool asset;			// prefab template: not in the scene, gets no Awake/Update
		internal List<KeyValuePair<string, float>> clips;	// prefab clip=name:seconds tokens

		public GameObject() : this("New Game Object") {}

		public GameObject(string name) {
			this.name = name;
			asset = Prefab.building;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			if (!asset) Host.Register(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }

		// Nothing here deactivates an object: a scene object is active until it is destroyed.
		internal bool activeInHierarchy { get { return !asset && !destroyed; } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			Component c = Attach(type);
			if (c != null && activeInHierarchy) Host.Awake(c);
			return c;
		}

		// Adds the component (and what it requires, first) without waking it.
		internal Component Attach(Type type) {
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			if (type == typeof(Transform)) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) {
						Component r = Attach(req);
						if (r != null && activeInHierarchy && !Prefab.cloning) Host.Awake(r);
					}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() {
			foreach (Component c in Collect(typeof(T))) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		/// <summary>
		/// includeInactive is ignored in this stub, whereas Unity leaves out components on inactive
		/// children when it is false; here objects become inactive only by being destroyed.
		/// </summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<Component> l = Collect(typeof(T));
			T[] a = new T[l.Count];
			for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i];
			return a;
		}

		internal List<Component> Collect(Type type) {
			List<Component> l = new List<Component>();
			Walk(this, type, l);
			return l;
		}

		static void Walk(GameObject g, Type type, List<Component> l) {
			if (g.destroyed) return;
			foreach (Component c in g.components)
				if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
			foreach (Transform ch in g.tr.children.ToArray()) Walk(ch.go, type, l);
		}

		// Calls the named method on every component that has it (one optional argument).
		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		public void SendMessage(string methodName, object value) {
			bool any = false;
			foreach (Component c in components.ToArray()) {
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = Host.FindMethod(c.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				Host.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// Only an exact name match among scene objects counts here, whereas Unity's
		/// GameObject.Find also treats a name containing '/' as a path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject g in Host.objects)
				if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		/// <summary>
		/// Unity gives a primitive a MeshFilter, a MeshRenderer and a collider matched to its shape
		/// (sphere, capsule, box or mesh), while this stub adds only a plain Renderer and Collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) {
			GameObject g = new GameObject(type.ToString());
			g.AddComponent<Renderer>();
			if (type == PrimitiveType.Quad || type == PrimitiveType.Plane) g.AddComponent<MeshCollider>();
			else g.AddComponent<Collider>();
			return g;
		}
	}
}
