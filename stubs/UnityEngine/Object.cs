// Stand-in for Unity's Object and HideFlags (UnityEngine): plain, not the real engine. A destroyed Object
// compares equal to null; Instantiate copies GameObject hierarchies (prefab templates included).
using System;

namespace UnityEngine {
	[Flags]
	public enum HideFlags {
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object {
		string m_name = "";
		internal bool destroyed;

		public string name {
			get { Component c = this as Component; return c != null && c.go != null ? c.go.name : m_name; }
			set { Component c = this as Component; if (c != null && c.go != null) c.go.name = value; else m_name = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object o) {
			if (o == null) return destroyed;
			return ReferenceEquals(this, o);
		}
		/// <summary>
		/// This hashes by object reference, where Unity returns the instance ID. Either way the
		/// hash agrees with Equals.
		/// </summary>
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroyed at the end of the frame, as in Unity.
		public static void Destroy(Object obj) {
			if (!IsNull(obj)) Host.DestroyLater(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (!IsNull(obj)) Host.DestroyNow(obj);
		}

		public static T Instantiate<T>(T original) where T : Object {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go != null) return (T)(Object)Prefab.Clone(go);
			if (comp != null) {
				GameObject copy = Prefab.Clone(comp.go);
				int i = comp.go.components.IndexOf(comp);
				return (T)(Object)(i >= 0 && i < copy.components.Count ? copy.components[i] : copy.GetComponent(comp.GetType()));
			}
			Object o = (Object)original.MemberwiseClone();
			o.m_name = original.m_name + "(Clone)";
			return (T)o;
		}
	}
}
