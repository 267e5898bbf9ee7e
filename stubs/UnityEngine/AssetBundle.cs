// Stand-in for Unity's AssetBundle, AssetBundleRequest and Caching (UnityEngine): plain, not the real engine.
// A bundle is a folder of asset files (read like Resources) or one text prefab file (its model).
using System;
using System.IO;
using System.Text;

namespace UnityEngine {
	public sealed class AssetBundle : Object {
		readonly string m_folder;		// folder bundle
		readonly string m_prefab;		// single-prefab bundle text

		internal AssetBundle(string folder, string prefabText) { m_folder = folder; m_prefab = prefabText; }

		// A bundle from what WWW fetched: a local folder, or the bytes of a text prefab.
		internal static AssetBundle From(string localPath, byte[] bytes) {
			if (localPath != null && Directory.Exists(localPath)) return new AssetBundle(localPath, null);
			if (bytes == null || bytes.Length == 0) return null;
			string text = Resources.ReadText(bytes);
			if (text.IndexOf('\0') >= 0) return null;
			return new AssetBundle(null, text);
		}

		public Object LoadAsset(string name, Type type) {
			if (m_folder != null) return Resources.LoadFrom(m_folder, name, type);
			if (type == null || type.IsAssignableFrom(typeof(GameObject))) {
				GameObject g = Prefab.Parse(m_prefab, name);
				g.name = name;
				return g;
			}
			return null;
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type) {
			return new AssetBundleRequest(LoadAsset(name, type));
		}

		public void Unload(bool unloadAllLoadedObjects) {}
	}

	public sealed class AssetBundleRequest : YieldInstruction {
		readonly Object m_asset;
		internal AssetBundleRequest(Object asset) { m_asset = asset; }

		public Object asset { get { return m_asset; } }
		internal bool isDone { get { return true; } }
	}

	public static class Caching {
		public static bool ready { get { return true; } }
	}
}
