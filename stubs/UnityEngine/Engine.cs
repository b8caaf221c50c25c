// Stand-in for Unity's engine: the frame loop, messages, levels, copies, destroys, coroutines, Application and Time
// (not the real engine). Engine is the stand-in's own door for the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public class GuiControl {
			public string kind;
			public string text;
			public bool on;
		}

		public static bool quit;
		public static float time;
		public static List<GuiControl> gui = new List<GuiControl>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static string loadedLevel, pendingLevel;
		internal static int frame;
		static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static List<Component> pending = new List<Component>();
		static List<Coroutine> routines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		// live: messages run at once (in a frame or a load); building: a level builder runs, Awake waits.
		static bool live, building;

		public static void RegisterLevel(string name, Action build) { levels[name] = build; }

		public static GameObject NewPrefab(string name) {
			GameObject g = new GameObject(name);
			g.prefab = true;
			return g;
		}

		// Destroys what is not kept, builds the level, then wakes its objects.
		public static void LoadLevelNow(string name) {
			pendingLevel = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.prefab && !g.keep) DestroyNow(g);
			loadedLevel = name;
			building = true;
			try { levels[name](); } finally { building = false; }
			bool was = live;
			live = true;
			WakePending();
			live = was;
		}

		public static void Frame() {
			if (quit) return;
			live = true;
			Input.BeginFrame();
			WakePending();
			foreach (MonoBehaviour b in Scripts()) Begin(b);
			// FixedUpdate and one physics step run exactly once per frame here, where Unity runs
			// them zero or more times to keep pace with real time.
			Pass("FixedUpdate");
			Physics.Simulate(Time.fixedDeltaTime);
			Pass("Update");
			RunCoroutines();
			Pass("LateUpdate");
			// As in Unity, OnGUI runs at least twice a frame: a layout pass, which takes the input (a click, text, a
			// slider), then a repaint pass, the one recorded.
			for (int pass = 0; pass < 2; pass++) {
				gui = new List<GuiControl>();
				GUI.BeginPass();
				Pass("OnGUI");
				GUI.EndPass();
			}
			foreach (KeyValuePair<Object, float> d in doomed.ToArray())
				if (d.Value <= time + 0.0001f) { doomed.Remove(d); DestroyNow(d.Key); }
			if (pendingLevel != null) LoadLevelNow(pendingLevel);
			Input.EndFrame();
			frame++;
			time = frame * Time.deltaTime;
			live = false;
		}

		// Drops every object (scene, kept and prefab) and all that waits; keeps the levels and PlayerPrefs.
		public static void Reset() {
			foreach (GameObject g in objects) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			pending.Clear();
			routines.Clear();
			doomed.Clear();
			loadedLevel = pendingLevel = null;
			quit = live = building = false;
			time = 0;
			frame = 0;
			gui = new List<GuiControl>();
			GUI.Reset();
			Input.Reset();
		}

		// ---- objects

		internal static IEnumerable<GameObject> Tree(GameObject g) {
			yield return g;
			foreach (Transform t in g.transform.children.ToArray())
				foreach (GameObject x in Tree(t.go)) yield return x;
		}

		// The behaviours of active objects, in the order the objects were made.
		static List<MonoBehaviour> Scripts() {
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components) if (c is MonoBehaviour) l.Add((MonoBehaviour)c);
			return l;
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.awoken && b.on && b.go.activeInHierarchy; }

		static void Begin(MonoBehaviour b) {
			if (b.started || !Runs(b)) return;
			b.started = true;
			Call(b, "Start", new object[0]);
		}

		static void Pass(string message) {
			foreach (MonoBehaviour b in Scripts()) {
				if (!Runs(b)) continue;
				Begin(b);
				if (Runs(b)) Call(b, message, new object[0]);
			}
		}

		internal static void Added(Component c) {
			if (live && !building) Wake(c);
			else pending.Add(c);
		}

		static void WakePending() {
			List<Component> l = pending;
			pending = new List<Component>();
			foreach (Component c in l) Wake(c);
		}

		// Awake (and OnEnable) once the component's object is active; an inactive one waits for SetActive.
		static void Wake(Component c) {
			if (c.awoken || c.destroyed || !c.go.activeInHierarchy) return;
			c.awoken = true;
			if (!(c is MonoBehaviour)) { c.Awoken(); return; }
			Call(c, "Awake", new object[0]);
			if (((MonoBehaviour)c).on && !c.destroyed && c.go.activeInHierarchy) Call(c, "OnEnable", new object[0]);
		}

		// SetActive changed whether the object (and its active children) are active in the scene.
		internal static void Activated(GameObject g, bool on) {
			foreach (Component c in g.components.ToArray()) {
				if (!c.awoken) { if (on) Added(c); }
				else if (c is MonoBehaviour && ((MonoBehaviour)c).on) Call(c, on ? "OnEnable" : "OnDisable", new object[0]);
			}
			foreach (Transform t in g.transform.children.ToArray()) if (t.go.active) Activated(t.go, on);
		}

		internal static void Toggled(Behaviour b) {
			if (b is MonoBehaviour && b.awoken && !b.destroyed && b.go.activeInHierarchy) Call(b, b.on ? "OnEnable" : "OnDisable", new object[0]);
		}

		internal static void DestroyLater(Object o, float delay) { doomed.Add(new KeyValuePair<Object, float>(o, time + delay)); }

		internal static void DestroyNow(Object o) {
			if (!o) return;
			if (o is GameObject) {
				GameObject g = (GameObject)o;
				List<GameObject> tree = new List<GameObject>(Tree(g));
				foreach (GameObject x in tree) foreach (Component c in x.components.ToArray()) Gone(c);
				foreach (GameObject x in tree) {
					x.destroyed = true;
					foreach (Component c in x.components) c.destroyed = true;
					objects.Remove(x);
				}
				if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
			} else if (o is Component) {
				Component c = (Component)o;
				Gone(c);
				c.destroyed = true;
				c.go.components.Remove(c);
			} else o.destroyed = true;
		}

		static void Gone(Component c) {
			if (!(c is MonoBehaviour) || !c.awoken) return;
			if (((MonoBehaviour)c).on && c.go.activeInHierarchy) Call(c, "OnDisable", new object[0]);
			Call(c, "OnDestroy", new object[0]);
		}

		// ---- messages

		// The named method of the script (private and inherited too) taking that many arguments.
		static MethodInfo Method(Type type, string name, int args) {
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
			methods[key] = found;
			return found;
		}

		// Calls the method if the script has it; an exception is logged and the caller goes on.
		internal static bool Call(Component c, string name, object[] args) {
			MethodInfo m = Method(c.GetType(), name, args.Length);
			if (m == null) return false;
			try { m.Invoke(c, args); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); }
			return true;
		}

		internal static void SendMessage(GameObject g, string name, object value, SendMessageOptions options) {
			bool found = false;
			if (g.activeInHierarchy)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed)
						found |= Call(c, name, new object[] { value }) || Call(c, name, new object[0]);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Quit() {
			foreach (MonoBehaviour b in Scripts()) if (b.awoken && !b.destroyed) Call(b, "OnApplicationQuit", new object[0]);
			PlayerPrefs.Save();
			quit = true;
		}

		// ---- copies

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation) {
			GameObject src = original is GameObject ? (GameObject)original : ((Component)original).go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(src, null, map);
			copy.name = src.name + "(Clone)";
			copy.transform.position = position ?? src.transform.position;
			copy.transform.rotation = position.HasValue ? rotation : src.transform.rotation;
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component && !(p.Key is Transform)) CopyFields((Component)p.Key, (Component)p.Value, map);
			// Outside a frame, or while a level builder runs, Added only queues the copy's
			// components, so Awake waits for the next Frame or load; Unity's Instantiate runs
			// Awake on an active copy before it returns.
			foreach (GameObject g in Tree(copy)) foreach (Component c in g.components.ToArray()) Added(c);
			return map[original];
		}

		// The hierarchy with fresh components (constructors and field initializers run).
		static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.name);
			g.tag = src.tag;
			g.layer = src.layer;
			g.active = src.active;
			map[src] = g;
			map[src.transform] = g.transform;
			Transform t = g.transform;
			t.parentT = parent;
			if (parent != null) parent.children.Add(t);
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform c in src.transform.children) Copy(c.go, t, map);
			return g;
		}

		// The fields Unity keeps: public or [SerializeField], not [NonSerialized], static or readonly, of a kept type;
		// engine components also keep their public properties.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			bool script = src is MonoBehaviour;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(all))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Kept(f.FieldType))
						f.SetValue(dst, Remap(f.GetValue(src), map));
				if (!script)
					foreach (PropertyInfo p in t.GetProperties(all))
						if (p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetGetMethod() != null && p.GetIndexParameters().Length == 0 && Kept(p.PropertyType))
							p.SetValue(dst, Remap(p.GetValue(src), map));
			}
			if (src is Behaviour) ((Behaviour)dst).on = ((Behaviour)src).on;
		}

		/// <summary>
		/// A field whose type is a [Serializable] class or struct of the game's own fails this test
		/// and keeps the copy's initializer value, where Unity's Instantiate copies it.
		/// </summary>
		static bool Kept(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 && Kept(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Kept(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Assembly == typeof(Object).Assembly);
		}

		// References into the copied hierarchy point into the copy; arrays and lists are new.
		static object Remap(object v, Dictionary<Object, Object> map) {
			Object o = v as Object;
			Object n;
			if ((object)o != null) return map.TryGetValue(o, out n) ? n : o;
			Array a = v as Array;
			if (a != null) {
				Array b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
				return b;
			}
			IList l = v as IList;
			if (l != null) {
				IList m = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) m.Add(Remap(x, map));
				return m;
			}
			return v;
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			// An owner on an inactive object still runs to its first yield here and is dropped at
			// the next RunCoroutines, where Unity logs an error and runs none of it.
			Coroutine r = new Coroutine();
			r.owner = owner;
			r.stack.Push(routine);
			routines.Add(r);
			Step(r);
			return r;
		}

		// Runs the routine to its next yield; a yielded IEnumerator runs nested at once.
		static void Step(Coroutine r) {
			r.frame = frame;
			while (true) {
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); r.done = true; return; }
				if (!more) {
					r.stack.Pop();
					if (r.stack.Count == 0) { r.done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
				r.wait = y;
				if (y is WaitForSeconds) r.until = time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		static void RunCoroutines() {
			foreach (Coroutine r in routines.ToArray()) {
				if (!r.done && (!r.owner || !r.owner.go.activeInHierarchy)) r.done = true;
				if (!r.done && r.frame != frame) {
					bool waiting = r.wait is WaitForSeconds ? time + 0.0001f < r.until : r.wait is Coroutine && !((Coroutine)r.wait).done;
					if (!waiting) Step(r);
				}
				if (r.done) routines.Remove(r);
			}
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	public static class Application {
		public static string loadedLevelName { get { return Engine.loadedLevel; } }
		public static bool isLoadingLevel { get { return Engine.pendingLevel != null; } }
		// The level loads at the end of the frame.
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		public static void Quit() { Engine.Quit(); }
	}

	public static class Time {
		/// <summary>
		/// Always 0.02 here, so Frame advances Engine.time by exactly 0.02 each frame; Unity's
		/// deltaTime is the measured length of the last frame.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float smoothDeltaTime { get { return 0.02f; } }
	}
}
