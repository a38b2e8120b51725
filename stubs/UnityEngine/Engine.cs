// Stand-in for the Unity engine's player loop and the host's side of it: levels, frames, the life
// cycle of behaviours, messages, coroutines, prefabs and their cloning, time, input and the
// application. Engine is the host's own API; the rest mirrors the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly object NoValue = new object();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static bool buildingPrefab;
		static int loading;
		static readonly List<string> levels = new List<string>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static string pendingLevel;
		static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static float fixedTime;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Set by Application.Quit: the host's run ends.</summary>
		public static bool QuitRequested { get; internal set; }
		/// <summary>Every error logged, Unity's "no receiver" errors and the scripts' exceptions among them.</summary>
		public static List<string> Errors { get; } = new List<string>();
		public static int FrameCount { get; private set; }

		/// <summary>Forgets every object, level, routine and input, for a new run or test.</summary>
		public static void Reset()
		{
			foreach (var g in objects) Mark(g);
			objects = new List<GameObject>();
			levels.Clear(); builders.Clear(); doomed.Clear(); routines.Clear(); Errors.Clear();
			pendingLevel = null; QuitRequested = false; FrameCount = 0; fixedTime = 0;
			Time.Reset(); Input.Reset(); Physics.Reset();
			AudioListener.volume = 1; Cursor.visible = true; RenderTexture.active = null;
			Application.loadedLevelNameField = ""; Application.loadedLevelIndex = -1;
		}

		public static void SetFolders(string persistentDataPath, string dataPath) { Application.persistentDataPathField = persistentDataPath; Application.dataPathField = dataPath; }

		/// <summary>Registers a level in build order; the builder makes its objects.</summary>
		public static void AddLevel(string name, Action build) { levels.Add(name); builders[name] = build; }

		/// <summary>Loads a level at once, as the player does with the first scene.</summary>
		public static void LoadLevel(string name) => Load(name);

		/// <summary>Builds a hierarchy outside the level: no life cycle, not found, kept across loads.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			buildingPrefab = true;
			try { return build(); } finally { buildingPrefab = false; }
		}

		public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }

		/// <summary>One frame of 0.02 s: Start, fixed steps, Update, coroutines, LateUpdate, destroys, a level load.</summary>
		public static void Frame()
		{
			// The host's commands between frames belong to the last frame, so a load they ask for comes first.
			LoadPending();
			FrameCount++;
			Time.Advance();
			foreach (var mb in Running()) if (!mb.started && Runs(mb)) { mb.started = true; Call(mb, "Start"); }
			fixedTime += Time.deltaTime;
			while (fixedTime >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedTime -= Time.fixedDeltaTime;
				float frameDelta = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (var mb in Running()) if (mb.started && Runs(mb)) Call(mb, "FixedUpdate");
				Physics.Step();
				Time.deltaTime = frameDelta;
			}
			foreach (var mb in Running()) if (mb.started && Runs(mb)) Call(mb, "Update");
			foreach (var routine in routines.ToList()) if (routines.Contains(routine)) routine.Resume();
			foreach (var mb in Running()) if (mb.started && Runs(mb)) Call(mb, "LateUpdate");
			Input.EndFrame();
			foreach (var d in doomed.ToList()) if (d.time <= Time.time + 1e-5f) { doomed.Remove(d); DestroyNow(d.obj); }
			LoadPending();
		}

		static void LoadPending()
		{
			if (pendingLevel != null) { var level = pendingLevel; pendingLevel = null; Load(level); }
		}

		internal static void RequestLoad(string name)
		{
			if (builders.ContainsKey(name)) pendingLevel = name;
			else Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
		}
		internal static void RequestLoad(int index)
		{
			if (index >= 0 && index < levels.Count) pendingLevel = levels[index];
			else Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
		}

		static void Load(string name)
		{
			foreach (var g in LiveObjects().Where(g => g.transform.parent is null && !g.kept).ToList()) DestroyNow(g);
			objects.RemoveAll(g => g.destroyed);
			Application.loadedLevelNameField = name;
			Application.loadedLevelIndex = levels.IndexOf(name);
			int before = objects.Count;
			loading++;
			try { builders[name](); } finally { loading--; }
			foreach (var g in objects.Skip(before).Where(g => g.transform.parent is null).ToList()) if (g.activeInHierarchy) Activate(g);
		}

		/// <summary>The level's object of that name, active or not.</summary>
		public static GameObject FindAny(string name) => LiveObjects().FirstOrDefault(g => g.name == name);

		internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.prefab);

		/// <summary>The behaviours of active objects that are enabled, in a snapshot.</summary>
		static List<MonoBehaviour> Running() => LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(Runs).ToList();
		static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy;

		/// <summary>Awake (once) and OnEnable for every behaviour now active below g, children first.</summary>
		internal static void Activate(GameObject g)
		{
			if (loading > 0 || g.prefab || !g.activeInHierarchy) return;
			foreach (Transform child in g.transform) Activate(child.gameObject);
			foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.destroyed || !g.activeInHierarchy) continue;
				if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
				if (mb.enabled && !mb.live && g.activeInHierarchy) SetLive(mb, true);
			}
		}

		internal static void Deactivate(GameObject g)
		{
			if (g.prefab) return;
			routines.RemoveAll(r => r.owner.gameObject == g);
			foreach (var mb in g.components.OfType<MonoBehaviour>().ToList()) if (mb.live) SetLive(mb, false);
			foreach (Transform child in g.transform) Deactivate(child.gameObject);
		}

		internal static void SetLive(MonoBehaviour mb, bool live)
		{
			if (!mb.awoken) return;
			mb.live = live;
			Call(mb, live ? "OnEnable" : "OnDisable");
		}

		// ---- messages ----

		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[(type, name)] = found;
		}

		/// <summary>Calls the method if the behaviour has it; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object value = null)
		{
			var method = Find(mb.GetType(), name);
			if (method == null) return false;
			var parameters = method.GetParameters();
			object[] args = System.Array.Empty<object>();
			if (parameters.Length == 1)
			{
				var type = parameters[0].ParameterType;
				if (value == NoValue || value == null) value = type.IsValueType ? Activator.CreateInstance(type) : null;
				else if (!type.IsInstanceOfType(value))
				{
					try { value = Convert.ChangeType(value, type); }
					catch (Exception) { Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": wrong argument"); return true; }
				}
				args = new[] { value };
			}
			try
			{
				if (method.Invoke(mb, args) is IEnumerator routine) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace); }
			return true;
		}

		internal static void Send(GameObject g, string name, object value, SendMessageOptions options, bool broadcast)
		{
			bool taken = false;
			foreach (var target in broadcast ? Subtree(g) : new[] { g })
				if (target.activeInHierarchy && !target.prefab)
					foreach (var mb in target.components.OfType<MonoBehaviour>().ToList())
						if (!mb.destroyed && Call(mb, name, value)) taken = true;
			if (!taken && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static IEnumerable<GameObject> Subtree(GameObject g) => new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Subtree(c.gameObject)));

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			routines.Add(c);
			c.Step();
			return c;
		}
		internal static void Finish(Coroutine c) => routines.Remove(c);

		// ---- destroying ----

		internal static void Destroy(Object obj, float t)
		{
			if (obj is null) return;
			doomed.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject g)
			{
				if (g.activeInHierarchy) Deactivate(g);
				g.transform.parent?.children.Remove(g.transform);
				Mark(g);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb) { routines.RemoveAll(r => r.owner == mb); if (mb.live) SetLive(mb, false); }
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		static void Mark(GameObject g)
		{
			g.destroyed = true;
			foreach (var c in g.components) c.destroyed = true;
			foreach (var child in g.transform.children) Mark(child.gameObject);
		}

		// ---- the serializer ----

		static bool Serializable(Type t) =>
			t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || PlainSerializable(t)
			|| (t.IsValueType && t.Namespace == "UnityEngine")
			|| (t.IsArray && Serializable(t.GetElementType()));
		static bool PlainSerializable(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace == null;

		static IEnumerable<FieldInfo> SerializedFields(Type t) =>
			t.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType));

		/// <summary>What Unity's serializer gives: empty arrays, empty strings, new plain objects.</summary>
		internal static void FillDefaults(object target, int depth)
		{
			if (depth > 7) return;
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) { if (PlainSerializable(f.FieldType)) FillDefaults(f.GetValue(target), depth + 1); continue; }
				if (f.FieldType.IsArray) f.SetValue(target, System.Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType == typeof(string)) f.SetValue(target, "");
				else if (PlainSerializable(f.FieldType) && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
				{
					var value = Activator.CreateInstance(f.FieldType);
					FillDefaults(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		/// <summary>Instantiate: each component is made anew and gets a copy of what Unity serializes.</summary>
		internal static Object Clone(Object original)
		{
			var source = original is Component oc ? oc.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy;
			loading++;
			try
			{
				copy = CloneTree(source, null, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			}
			finally { loading--; }
			if (copy.activeInHierarchy) Activate(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(source.name) { layer = source.layer, selfActive = source.selfActive };
			if (parent != null) g.transform.parent = parent;
			g.transform.localPosition = source.transform.localPosition;
			g.transform.localRotation = source.transform.localRotation;
			g.transform.localScale = source.transform.localScale;
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (var c in source.components.Where(c => !(c is Transform)))
			{
				var made = (Component)Activator.CreateInstance(c.GetType());
				made.Attach(g);
				g.components.Add(made);
				map[c] = made;
			}
			foreach (var child in source.transform.children) CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
			if (from is MonoBehaviour)
			{
				foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
				FillDefaults(to, 0);
				return;
			}
			// The engine's own components keep all their state.
			for (var t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var inside) ? inside : o;
				case System.Array a:
					var array = System.Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
					return array;
			}
			if (!PlainSerializable(value.GetType())) return value;
			var copy = Activator.CreateInstance(value.GetType());
			foreach (var f in SerializedFields(value.GetType())) f.SetValue(copy, CopyValue(f.GetValue(value), map));
			return copy;
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		int waitFrame;
		float waitTime = float.MinValue;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		internal void Resume()
		{
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) { Engine.Finish(this); return; }
			if (Engine.FrameCount >= waitFrame && Time.time >= waitTime - 1e-5f) Step();
		}

		internal void Step()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); more = false; }
			if (!more) { Engine.Finish(this); return; }
			waitFrame = Engine.FrameCount + 1;
			waitTime = routine.Current is WaitForSeconds w ? Time.time + w.seconds : float.MinValue;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		static double clock;
		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// This is fixed at 0.02 and cannot be set, unlike Unity, where scripts may change
		/// Time.fixedDeltaTime.
		/// </summary>
		public static float fixedDeltaTime { get; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		/// <summary>
		/// Every frame lasts exactly 0.02 s times timeScale, unlike Unity, whose deltaTime is the
		/// real time between frames.
		/// </summary>
		internal static void Advance() { deltaTime = 0.02f * timeScale; clock += deltaTime; time = (float)clock; }
		internal static void Reset() { clock = 0; time = 0; deltaTime = 0; timeScale = 1; }
	}

	/// <summary>The host presses keys (KeyCode names) and buttons by name, sets axes and the mouse.</summary>
	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>
		/// The host can set the mouse position, unlike Unity, where Input.mousePosition is
		/// read-only.
		/// </summary>
		public static Vector3 mousePosition { get; set; }

		static string Key(string name) => Enum.TryParse(name, true, out KeyCode k) ? k.ToString() : name;
		public static void Press(string name) { if (held.Add(Key(name))) down.Add(Key(name)); }
		public static void Release(string name) { if (held.Remove(Key(name))) up.Add(Key(name)); }
		public static void SetAxis(string name, float value) => axes[name] = value;
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mousePosition = Vector3.zero; }

		public static bool anyKey => held.Count > 0;
		public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
		public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
		public static bool GetKeyDown(string name) => down.Contains(Key(name));
		public static bool GetKeyUp(KeyCode key) => up.Contains(key.ToString());
		/// <summary>
		/// The button name is matched directly against held names, unlike Unity, which maps virtual
		/// buttons through the Input Manager settings.
		/// </summary>
		public static bool GetButton(string name) => held.Contains(name);
		public static bool GetButtonUp(string name) => up.Contains(name);
		/// <summary>
		/// This returns the last value the host set, with no smoothing and no reset between frames,
		/// unlike Unity, where keyboard axes are smoothed and mouse axes give per-frame movement.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
	}

	public static class Application
	{
		internal static string loadedLevelNameField = "", persistentDataPathField = ".", dataPathField = "./Data";
		internal static int loadedLevelIndex = -1;
		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name) => Engine.RequestLoad(name);
		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(int index) => Engine.RequestLoad(index);
		[Obsolete("Use SceneManager to determine what scenes have been loaded")]
		public static string loadedLevelName => loadedLevelNameField;
		[Obsolete("Use SceneManager to determine what scenes have been loaded")]
		public static int loadedLevel => loadedLevelIndex;
		/// <summary>
		/// Quitting only sets the flag that ends the host's loop, unlike Unity, where the player
		/// application closes.
		/// </summary>
		public static void Quit() => Engine.QuitRequested = true;
		public static string persistentDataPath => persistentDataPathField;
		public static string dataPath => dataPathField;
		/// <summary>
		/// The platform is always LinuxPlayer, whatever machine runs it.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1280 × 720, unlike Unity, which reports the real window
		/// size.
		/// </summary>
		public static int width { get; } = 1280;
		public static int height { get; } = 720;
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		/// <summary>
		/// Every error is also kept in Engine.Errors in addition to being printed, which Unity's
		/// Debug.LogError does not do.
		/// </summary>
		public static void LogError(object message) { Engine.Errors.Add(message?.ToString()); Console.WriteLine(message); }
		/// <summary>Draws nothing: there is no renderer.</summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	/// <summary>Draws nothing: there is no renderer.</summary>
	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public sealed class HideInInspector : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	/// <summary>
	/// Only VelocityChange exists, unlike Unity's ForceMode, which also has Force, Acceleration and
	/// Impulse.
	/// </summary>
	public enum ForceMode { VelocityChange }
	public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer }
	/// <summary>
	/// Only these eleven keys exist, unlike Unity's full KeyCode, so any other key name fails to
	/// parse.
	/// </summary>
	public enum KeyCode { Space, Return, Escape, Alpha1, Alpha2, Alpha3, Alpha4, O, P, F1, F4 }
}
