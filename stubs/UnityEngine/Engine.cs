// Stand-in for the Unity engine: the frame loop, script messages, coroutines and scene loading.
// The player (stubs/UnityPlayer) and the tests drive it with Engine.Frame(); scenes are built by Engine.SceneLoader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static bool loading;
		static string pendingScene;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Builds the objects of a scene by name (the scene list stands in for the scene files).</summary>
		public static Action<string> SceneLoader;
		/// <summary>Whether a scene of that name is in the build (Unity logs an error and stays where it is when not).</summary>
		public static Func<string, bool> HasScene = name => true;
		/// <summary>Exceptions thrown by scripts; Unity logs them and goes on, and so does this loop.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static Action<string> Log = s => Console.Error.WriteLine(s);
		public static bool QuitRequested;
		/// <summary>Names the loaded scene has no object for, and that Find must not make (the scene list says which).</summary>
		public static readonly HashSet<string> Absent = new HashSet<string>();

		internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

		/// <summary>Anything still to come without input: requests, waits, invokes, a scene load.</summary>
		public static bool Busy
		{
			get
			{
				return WWW.inFlight > 0 || WWW.madeThisFrame || pendingScene != null || destroyQueue.Count > 0 || invokes.Count > 0
					|| coroutines.Any(c => c.waitFor is WaitForSeconds || c.waitFor is WWW || c.waitFor is Coroutine);
			}
		}

		public static void Reset()
		{
			foreach (GameObject g in roots.ToList()) DestroyNow(g);
			roots.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear();
			pendingScene = null; QuitRequested = false; Errors.Clear();
			Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); TouchScreenKeyboard.Reset();
			Application.loadedLevelName = "";
		}

		public static void LoadScene(string name) { pendingScene = name; }

		public static IEnumerable<GameObject> AllObjects() { return roots.ToList().SelectMany(Tree); }
		public static IEnumerable<GameObject> Tree(GameObject g)
		{
			yield return g;
			foreach (Transform c in g.transform.children.ToList()) foreach (GameObject d in Tree(c.gameObject)) yield return d;
		}
		static IEnumerable<MonoBehaviour> Scripts()
		{
			return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
				.Where(m => m.enabled && !m.destroyed).ToList();
		}
		/// <summary>Unity updates only the scripts whose Start has run.</summary>
		static IEnumerable<MonoBehaviour> Started() { return Scripts().Where(m => m.started); }

		public static void Frame()
		{
			WWW.madeThisFrame = false;
			foreach (MonoBehaviour m in Scripts()) if (m.awoken && !m.started) { m.started = true; Call(m, "Start"); }
			foreach (MonoBehaviour m in Started()) Call(m, "FixedUpdate");
			foreach (MonoBehaviour m in Started()) Call(m, "Update");
			foreach (Invocation i in invokes.Where(i => i.at <= Time.time).ToList())
			{
				if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
				if (i.owner != null) Call(i.owner, i.method);
			}
			foreach (Coroutine c in coroutines.ToList()) if (Ready(c)) Step(c);
			foreach (MonoBehaviour m in Started()) Call(m, "LateUpdate");
			foreach (MonoBehaviour m in Scripts()) Call(m, "OnGUI");
			foreach (Object o in destroyQueue.ToList()) { destroyQueue.Remove(o); DestroyNow(o); }
			if (pendingScene != null) LoadPending();
			WWW.WaitFrame();
			Time.Advance();
			Input.EndFrame();
		}

		static void LoadPending()
		{
			string name = pendingScene;
			pendingScene = null;
			if (!HasScene(name)) { Log("Scene '" + name + "' couldn't be loaded: it is not in the build"); return; }
			foreach (GameObject g in roots.ToList()) if (!g.keepOnLoad) DestroyNow(g);
			Application.loadedLevelName = name;
			Absent.Clear();
			loading = true;
			List<GameObject> before = roots.ToList();
			try { SceneLoader?.Invoke(name); }
			finally { loading = false; }
			foreach (GameObject g in roots.Except(before).ToList()) Activate(g);
		}

		// --- lifecycle ---
		internal static void Activate(GameObject root)
		{
			foreach (GameObject g in Tree(root).ToList())
				if (g.activeInHierarchy) foreach (Component c in g.components.ToList()) Awake(c);
		}
		internal static void Awake(Component c)
		{
			if (!(c is MonoBehaviour m) || m.destroyed) return;
			if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
			if (m.enabled) Call(m, "OnEnable");
		}
		internal static void Deactivate(GameObject root)
		{
			foreach (GameObject g in Tree(root).ToList())
				foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (m.awoken && m.enabled) Call(m, "OnDisable");
					StopCoroutines(m, c => true);
				}
		}
		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToList()) DestroyNow(c);
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform); else roots.Remove(g);
				g.destroyed = true;
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour m)
				{
					if (m.awoken && m.enabled && c.gameObject.activeInHierarchy) Call(m, "OnDisable");
					if (m.awoken) Call(m, "OnDestroy");
					StopCoroutines(m, x => true);
					invokes.RemoveAll(i => i.owner == m);
				}
				c.destroyed = true;
				if (!(c is Transform)) c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		// --- finding ---
		internal static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			IEnumerable<GameObject> all = AllObjects().ToList();
			GameObject found = all.FirstOrDefault(g => g.activeInHierarchy && g.name == path[path.Length - 1] && PathMatches(g, path));
			if (found != null || Absent.Contains(name) || all.Any(g => g.name == path[path.Length - 1] && PathMatches(g, path))) return found;
			// The scene file would have held it: make it on first use (under the path's first object, if there is one).
			GameObject made = all.FirstOrDefault(g => g.name == path[0] && (path.Length > 1 || g.transform.parent == null)) ?? new GameObject(path[0]);
			foreach (string part in path.Skip(1)) made = made.transform.Find(part).gameObject;
			return made;
		}
		static bool PathMatches(GameObject g, string[] path)
		{
			Transform t = g.transform;
			for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != path[i]) return false;
			return true;
		}

		/// <summary>The scene list gives all the children an object (a prefab) has: they are made, and Transform.Find
		/// gives null for any other, in the object's copies too.</summary>
		public static void HoldsOnly(GameObject g, IEnumerable<string> children)
		{
			foreach (string c in children) g.transform.Find(c);
			g.complete = true;
		}

		public static bool IsEngineType(Type t) { return t.Assembly == typeof(Engine).Assembly && !t.IsAbstract && typeof(Component).IsAssignableFrom(t); }

		// --- messages ---
		internal static MethodInfo FindMethod(Type type, string name)
		{
			lock (methods)
			{
				if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				return methods[(type, name)] = m;
			}
		}
		internal static void Call(MonoBehaviour target, string name) { Invoke(target, FindMethod(target.GetType(), name), null); }
		static void Invoke(MonoBehaviour target, MethodInfo m, object value)
		{
			if (m == null) return;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { Convert(value, ps[0].ParameterType) };
				object r = m.Invoke(target, args);
				if (r is IEnumerator e) StartCoroutine(target, e, m.Name);
			}
			catch (TargetInvocationException ex) { Fail(ex.InnerException); }
		}
		internal static void Send(GameObject g, string name, object value, bool require)
		{
			foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
				Invoke(m, FindMethod(m.GetType(), name), value);
		}
		static object Convert(object value, Type t)
		{
			if (value == null || t.IsInstanceOfType(value)) return value ?? (t.IsValueType ? Activator.CreateInstance(t) : null);
			if (t.IsEnum) return Enum.Parse(t, value.ToString());
			return System.Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
		}
		internal static void Fail(Exception ex)
		{
			Errors.Add(ex);
			Log(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
		}

		// --- coroutines ---
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
		}
		static bool Ready(Coroutine c)
		{
			switch (c.waitFor)
			{
				case WaitForSeconds w: return Time.time >= c.resumeAt;
				case WWW w: return w.isDone;
				case Coroutine d: return d.done;
				default: return true;
			}
		}
		static void Step(Coroutine c)
		{
			c.waitFor = null;
			while (c.stack.Count > 0 && !c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Fail(ex); more = false; c.stack.Clear(); }
				if (!more) { if (c.stack.Count > 0) c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitFor = y;
				if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				return;
			}
			c.done = true;
			coroutines.Remove(c);
		}

		// --- inspector fields ---
		/// <summary>Inspector fields that no scene filled: blank placeholders, as Unity would deserialize them (arrays sized <paramref name="arraySize"/>).</summary>
		public static void Fill(Component c, int arraySize = 16)
		{
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				if (f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray && typeof(Object).IsAssignableFrom(t.GetElementType()))
				{
					Array a = Array.CreateInstance(t.GetElementType(), arraySize);
					for (int i = 0; i < arraySize; i++) a.SetValue(Placeholder(t.GetElementType(), f.Name + i, c), i);
					f.SetValue(c, a);
				}
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (typeof(Object).IsAssignableFrom(t)) f.SetValue(c, Placeholder(t, f.Name, c));
				else if (!t.IsAbstract && (t.Namespace ?? "").StartsWith("UnityEngine") && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(t));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
			}
		}
		static Object Placeholder(Type t, string name, Component owner)
		{
			if (t == typeof(GameObject)) return new GameObject(name, owner.transform);
			if (typeof(Transform).IsAssignableFrom(t)) return new GameObject(name, owner.transform).transform;
			if (typeof(Component).IsAssignableFrom(t)) return IsEngineType(t) ? new GameObject(name, owner.transform).AddComponent(t) : null;
			if (t.IsAbstract || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			Object o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			return o;
		}
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
		}
		/// <summary>Copies a component's fields to its clone, pointing references inside the cloned tree at their copies.</summary>
		internal static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(from);
					if (v is Object o && map.TryGetValue(o, out object mapped)) v = mapped;
					else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
					{
						Array b = (Array)a.Clone();
						for (int i = 0; i < b.Length; i++) if (b.GetValue(i) != null && map.TryGetValue(b.GetValue(i), out object m)) b.SetValue(m, i);
						v = b;
					}
					f.SetValue(to, v);
				}
			if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
		}
	}
}
