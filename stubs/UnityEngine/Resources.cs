// Stand-in for Unity's Resources (UnityEngine): plain, not the real engine. Loads files under
// Application.dataPath + "/Resources" by trying the extensions of the asked type; the same asset is returned
// for the same path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	/// <summary>
	/// Loads assets straight from files under dataPath/Resources, trying each extension the asked
	/// type allows and caching by file path. A .mat file gives a new default Material and a font
	/// file a new Font whatever the file holds, unlike Unity, which loads the saved asset.
	/// </summary>
	public static class Resources {
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static readonly string[] textExt = { ".txt", ".xml", ".bvh", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
		static readonly string[] movieExt = { ".ogv", ".mp4", ".mov", ".avi", ".webm", ".mpg" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance) {
			return LoadFrom(Application.dataPath + "/Resources", path, systemTypeInstance);
		}

		internal static Object LoadFrom(string root, string path, Type type) {
			if (string.IsNullOrEmpty(path)) return null;
			if (type == null) type = typeof(Object);
			string basePath = Path.Combine(root, path.Replace('\\', '/'));
			List<string> files = new List<string> { basePath };	// a name that carries its extension (bundles)
			foreach (string ext in Extensions(type)) files.Add(basePath + ext);
			foreach (string f in files) {
				if (!File.Exists(f)) continue;
				Object o;
				if (!cache.TryGetValue(f, out o) || o == null) {
					o = LoadFile(f);
					if (o != null) cache[f] = o;
				}
				if (o != null && type.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		static IEnumerable<string> Extensions(Type type) {
			List<string> l = new List<string>();
			if (type.IsAssignableFrom(typeof(GameObject))) l.Add(".prefab");
			if (type.IsAssignableFrom(typeof(TextAsset))) l.AddRange(textExt);
			if (type.IsAssignableFrom(typeof(AudioClip))) l.Add(".wav");
			if (type.IsAssignableFrom(typeof(Texture2D))) l.AddRange(imageExt);
			if (type.IsAssignableFrom(typeof(MovieTexture))) l.AddRange(movieExt);
			if (type.IsAssignableFrom(typeof(Material))) l.Add(".mat");
			if (type.IsAssignableFrom(typeof(Font))) { l.Add(".ttf"); l.Add(".otf"); l.Add(".font"); }
			return l;
		}

		// One file as the asset its extension says.
		internal static Object LoadFile(string file) {
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			Object o = null;
			try {
				if (ext == ".prefab") o = Prefab.Parse(File.ReadAllText(file), name);
				else if (Array.IndexOf(textExt, ext) >= 0) o = new TextAsset(ReadText(File.ReadAllBytes(file)));
				else if (ext == ".wav") o = AudioClip.FromWav(File.ReadAllBytes(file), name);
				else if (Array.IndexOf(imageExt, ext) >= 0) o = Texture2D.FromImage(File.ReadAllBytes(file), name);
				else if (Array.IndexOf(movieExt, ext) >= 0) o = MovieTexture.FromFile(file);
				else if (ext == ".mat") o = new Material();
				else if (ext == ".ttf" || ext == ".otf" || ext == ".font") o = new Font();
			} catch (IOException e) {
				Debug.LogError("Resources: " + file + ": " + e.Message);
			}
			if (o != null) o.name = name;
			return o;
		}

		// UTF-8 (a BOM is dropped) or UTF-16 with a BOM, as Unity reads text assets.
		internal static string ReadText(byte[] b) {
			if (b.Length >= 2 && b[0] == 0xFF && b[1] == 0xFE) return Encoding.Unicode.GetString(b, 2, b.Length - 2);
			if (b.Length >= 2 && b[0] == 0xFE && b[1] == 0xFF) return Encoding.BigEndianUnicode.GetString(b, 2, b.Length - 2);
			if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
			return Encoding.UTF8.GetString(b);
		}
	}
}
