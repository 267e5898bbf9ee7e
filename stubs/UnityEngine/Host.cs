// Stand-in for the Unity player loop (UnityEngine): plain, not the real engine. Host runs frames (Awake on add,
// Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, destruction), reads user
// actions from standard input, and prints what the screen would show.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine {
	public static class Host {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pending = new List<Object>();
		static readonly ConcurrentQueue<string> queue = new ConcurrentQueue<string>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static readonly HashSet<string> reported = new HashSet<string>();
		static readonly Thread mainThread = Thread.CurrentThread;
		static int frame;
		static bool inEndPass;
		static volatile bool quit, eof;

		// The user action of this frame (null if none); GUI and Input consume it.
		internal static string CurrentAction;

		static Host() {
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}

		internal static void Register(GameObject g) { objects.Add(g); }

		internal static IEnumerable<T> All<T>() where T : Component {
			List<T> l = new List<T>();
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed)
					foreach (Component c in g.components)
						if (!c.destroyed && c is T) l.Add((T)c);
			return l;
		}

		// ---- frames ----

		public static void Frame(float deltaTime) {
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Time.deltaTime = deltaTime > 0f ? deltaTime : 1e-4f;
			frame++;
			Time.frameCount = frame;
			TakeAction();
			List<Behaviour> live = Live();
			for (int round = 0; round < 10; round++) {	// Start (components added by a Start get theirs too)
				bool any = false;
				foreach (Behaviour b in live)
					if (b.awoken && !b.started && Runs(b)) { b.started = true; any = true; Message(b, "Start"); }
				if (!any) break;
				live = Live();
			}
			Time.fixedTime = Time.time;
			// In this stub FixedUpdate runs exactly once per frame, unlike Unity, which runs it
			// zero or more times per frame on its own fixed timestep.
			Phase(live, "FixedUpdate");
			Phase(live, "Update");
			StepCoroutines(false);
			Phase(live, "LateUpdate");
			// In this stub OnGUI runs once per frame, unlike Unity, which calls it once for each
			// GUI event, so at least a layout pass and a repaint pass.
			Phase(Live(), "OnGUI");
			inEndPass = true;
			StepCoroutines(true);
			inEndPass = false;
			FlushDestroyed();
			Time.time += Time.deltaTime;
		}

		static List<Behaviour> Live() {
			List<Behaviour> l = new List<Behaviour>();
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is Behaviour) l.Add((Behaviour)c);
			return l;
		}

		static bool Runs(Behaviour b) { return !b.destroyed && b.enabled && b.go != null && b.go.activeInHierarchy; }

		static void Phase(List<Behaviour> live, string name) {
			foreach (Behaviour b in live)
				if (b.started && Runs(b)) {
					MethodInfo m = FindMethod(b.GetType(), name, null);
					if (m != null) Call(b, m, null);
				}
		}

		// ---- messages ----

		// A method by name anywhere in the class hierarchy, public or not, taking no argument or one that fits.
		internal static MethodInfo FindMethod(Type type, string name, object arg) {
			var key = (type, name, arg == null ? null : arg.GetType());
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 0 && none == null) none = m;
					else if (p.Length == 1 && one == null && (arg == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(arg))) one = m;
				}
			found = arg != null ? (one ?? none) : (none ?? one);
			methods[key] = found;
			return found;
		}

		internal static object Call(Component target, MethodInfo m, object[] args) {
			if (m.GetParameters().Length == 1 && args == null) args = new object[] { null };
			try {
				object r = m.Invoke(target, args);
				if (r is IEnumerator && target is MonoBehaviour) return ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
				return r;
			} catch (TargetInvocationException e) {
				Report(e.InnerException ?? e, target.GetType().Name + "." + m.Name);
			}
			return null;
		}

		// Calls a parameterless message (Awake, Start, OnEnable...) if the component has it.
		internal static void Message(Component c, string name) {
			MethodInfo m = FindMethod(c.GetType(), name, null);
			if (m != null && m.GetParameters().Length == 0) Call(c, m, null);
		}

		// An exception is reported once per place and message (Unity logs it and goes on).
		static void Report(Exception e, string where) {
			string top = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0];
			// Unity logs every occurrence of an exception, but this stub drops a repeat with the
			// same place, exception type, message and top stack line.
			if (!reported.Add(where + "|" + e.GetType().Name + "|" + e.Message + "|" + top)) return;
			StringBuilder sb = new StringBuilder("Exception in " + where + ": " + e.GetType().FullName + ": " + e.Message);
			foreach (string l in (e.StackTrace ?? "").Split('\n'))
				if (l.Trim().Length > 0 && l.IndexOf("System.Reflection", StringComparison.Ordinal) < 0 && l.IndexOf("(wrapper", StringComparison.Ordinal) < 0)
					sb.Append('\n').Append(l.TrimEnd());
			Console.Error.WriteLine(sb.ToString());
		}

		internal static void Awake(Component c) {
			if (c.awoken) return;
			c.awoken = true;
			Message(c, "Awake");
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !c.destroyed) Message(c, "OnEnable");
		}

		internal static void AwakeTree(GameObject g) {
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray()) if (!c.destroyed) Awake(c);
			foreach (Transform t in g.tr.children.ToArray()) AwakeTree(t.go);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine(owner, routine);
			if (owner.go == null || !owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co) {
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				Report(e, co.owner.GetType().Name + " coroutine");
				more = false;
			}
			if (!more || co.done) {
				co.Stop();
				// as in Unity, a coroutine that waits on this one goes on in the same frame
				if (!more) foreach (Coroutine waiter in coroutines.ToArray()) if (waiter.wait == co && !waiter.done) Step(waiter);
				return;
			}
			object w = co.routine.Current;
			if (w is IEnumerator) w = StartCoroutine(co.owner, (IEnumerator)w);
			co.wait = w;
			co.frame = frame;
			co.time = Time.time;
			co.atEnd = inEndPass;
		}

		static void StepCoroutines(bool endPass) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				MonoBehaviour o = co.owner;
				if (o.destroyed || o.go == null || !o.go.activeInHierarchy) { co.Stop(); continue; }
				if (Ready(co, endPass)) Step(co);
			}
		}

		static bool Ready(Coroutine co, bool endPass) {
			object w = co.wait;
			if (w is WaitForEndOfFrame) return endPass && !(co.atEnd && co.frame == frame);
			if (endPass || co.frame >= frame) return false;
			if (w is WaitForSeconds) return Time.time >= co.time + ((WaitForSeconds)w).seconds;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AssetBundleRequest) return ((AssetBundleRequest)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		// ---- destruction ----

		internal static void DestroyLater(Object o) { if (!pending.Contains(o)) pending.Add(o); }

		static void FlushDestroyed() {
			while (pending.Count > 0) {
				Object o = pending[0];
				pending.RemoveAt(0);
				if (!o.destroyed) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o) {
			GameObject g = o as GameObject;
			Component c = o as Component;
			if (g != null) {
				foreach (Transform t in g.tr.children.ToArray()) DestroyNow(t.go);
				for (int i = g.components.Count - 1; i >= 0; i--) {
					Component k = g.components[i];
					if (k.awoken && !k.destroyed) Message(k, "OnDestroy");
					k.destroyed = true;
				}
				if (g.tr.parent != null) g.tr.parent.children.Remove(g.tr);
				objects.Remove(g);
				g.destroyed = true;
			} else if (c != null) {
				// Unity refuses to destroy a Transform component and logs an error, whereas this
				// stub destroys the Transform's whole GameObject instead.
				if (c is Transform) { if (c.go != null) DestroyNow(c.go); return; }
				if (c.awoken) Message(c, "OnDestroy");
				c.destroyed = true;
				if (c.go != null) c.go.components.Remove(c);
			} else {
				o.destroyed = true;
			}
		}

		// ---- input and the real-time loop ----

		// Queues one user action; `screen` prints the screen report, `quit` ends Run.
		public static void Input(string line) {
			if (line == null) return;
			line = line.Trim();
			if (line.Length == 0) return;
			if (line == "screen" && Thread.CurrentThread == mainThread) { Console.Out.Write(ScreenReport()); Console.Out.Flush(); return; }
			queue.Enqueue(line);
		}

		// At most one action per frame; `screen` lines are printed on the way.
		static void TakeAction() {
			CurrentAction = null;
			string line;
			while (!quit && queue.TryDequeue(out line)) {
				if (line == "screen") { Console.Out.Write(ScreenReport()); Console.Out.Flush(); continue; }
				if (line == "quit") { quit = true; break; }
				CurrentAction = line;
				break;
			}
		}

		public static void Run() {
			quit = false;
			eof = false;
			Thread reader = new Thread(() => {
				try {
					string l;
					while ((l = Console.In.ReadLine()) != null) Input(l);
				} catch (Exception) {}
				eof = true;
			});
			reader.IsBackground = true;
			reader.Start();
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			double last = 0;
			const double step = 1.0 / 60.0;
			while (!quit) {
				if (eof && queue.IsEmpty) break;
				double now = sw.Elapsed.TotalSeconds;
				Frame((float)Math.Min(Math.Max(now - last, 1e-4), 0.25));
				last = now;
				double wait = step - (sw.Elapsed.TotalSeconds - now);
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
			Console.Out.Flush();
		}

		// Destroys everything at once and sets time back to 0 (between tests).
		public static void Reset() {
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.tr.parent == null) DestroyNow(g);
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed) DestroyNow(g);
			objects.Clear();
			coroutines.Clear();
			pending.Clear();
			string s;
			while (queue.TryDequeue(out s)) {}
			CurrentAction = null;
			quit = false;
			frame = 0;
			Time.Reset();
			Screen.SetResolution(1280, 720, false);
			Resources.cache.Clear();
			GuiReport.Clear();
		}

		// ---- what the screen would show ----

		public static string ScreenReport() {
			StringBuilder sb = new StringBuilder();
			foreach (Camera c in All<Camera>()) {
				if (!c.enabled || !c.go.activeInHierarchy) continue;
				Transform p = c.transform.parent;
				sb.Append("camera ").Append(c.name).Append(" parent=").Append(p != null ? p.name : "-")
					.Append(" pos=").Append(F(c.transform.position)).Append(" rot=").Append(F(c.transform.rotation.eulerAngles))
					.Append(" fov=").Append(F(c.fieldOfView)).Append(" rect=").Append(F(c.rect))
					.Append(" background=").Append(F(c.backgroundColor)).Append(" orthographic=").Append(c.orthographic ? "yes" : "no")
					.Append('\n');
			}
			foreach (Light l in All<Light>())
				if (l.enabled && l.go.activeInHierarchy)
					sb.Append("light ").Append(l.name).Append(" type=").Append(l.type).Append(" pos=").Append(F(l.transform.position))
						.Append(" rot=").Append(F(l.transform.rotation.eulerAngles)).Append(" color=").Append(F(l.color))
						.Append(" intensity=").Append(F(l.intensity)).Append('\n');
			foreach (GameObject g in objects.ToArray()) {
				if (!g.activeInHierarchy || g.hideFlags != HideFlags.None || g.GetComponent(typeof(Camera)) != null) continue;
				Renderer r = (Renderer)g.GetComponent(typeof(Renderer));
				bool model = g.tr.parent == null && g.tr.children.Count > 0 && g.Collect(typeof(Camera)).Count == 0;
				if (!(r != null && r.enabled) && !model) continue;
				sb.Append("object ").Append(PathOf(g.tr)).Append(" pos=").Append(F(g.tr.position));
				if (r != null) {
					sb.Append(" scale=").Append(F(g.tr.lossyScale)).Append(r.enabled ? "" : " hidden");
					Material m = r.sharedMaterialOrNull;
					if (m != null && m.mainTexture != null)
						sb.Append(" texture=").Append(m.mainTexture.name).Append('(').Append(m.mainTexture.width).Append('x').Append(m.mainTexture.height).Append(')');
				}
				sb.Append('\n');
			}
			GuiReport.Append(sb);
			return sb.ToString();
		}

		static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		internal static string F(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
		static string F(Vector3 v) { return "(" + F(v.x) + "," + F(v.y) + "," + F(v.z) + ")"; }
		internal static string F(Rect r) { return "(" + F(r.x) + "," + F(r.y) + "," + F(r.width) + "," + F(r.height) + ")"; }
		internal static string F(Color c) { return "(" + F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a) + ")"; }
	}
}
