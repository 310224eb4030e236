// Stand-in for the Unity engine's player loop, with the small host API the example and the tests drive it by.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		internal static string levelToLoad;

		public static GameObject Prefab(string name) { GameObject go = new GameObject(name, true); prefabs[name] = go; return go; }
		public static void RegisterLevel(string name, Action builder) { levels[name] = builder; }
		internal static Object LoadPrefab(string name) { Object o; return prefabs.TryGetValue(name, out o) ? o : null; }

		public static void Reset()
		{
			foreach (GameObject g in objects.ToList()) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); doomed.Clear(); prefabs.Clear(); levels.Clear();
			levelToLoad = null;
			Time.Reset(); Input.Reset(); GUI.drawn.Clear(); Screen.Reset(); Application.Reset(); PlayerPrefs.Reset();
			Random.InitState(1);
		}

		public static void Step() { Step(1 / 30f); }

		/// <summary>
		/// Coroutines waiting on null or on seconds resume after LateUpdate here; Unity resumes
		/// them after Update and before LateUpdate.
		/// </summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			foreach (MonoBehaviour b in Behaviours()) if (b.Live && !b.started) { b.started = true; Run(b, "Start"); }
			foreach (MonoBehaviour b in Behaviours()) if (b.Live && b.started) Call(b, "Update");
			foreach (MonoBehaviour b in Behaviours()) if (b.Live && b.started) Call(b, "LateUpdate");
			Resume(false);
			// OnGUI runs once per step here; Unity calls it once for each GUI event, often several
			// times a frame.
			foreach (MonoBehaviour b in Behaviours()) if (b.Live && b.started) Call(b, "OnGUI");
			Resume(true);
			foreach (KeyValuePair<Object, float> d in doomed.ToList())
				if (d.Value <= Time.time) { doomed.Remove(d); DestroyNow(d.Key); }
			if (levelToLoad != null) LoadLevelNow();
			Input.EndFrame();
		}

		public static void Run(float seconds) { Run(seconds, 1 / 30f); }
		public static void Run(float seconds, float dt) { for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt); }

		static List<MonoBehaviour> Behaviours()
		{
			return objects.ToList().SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>().ToList();
		}

		internal static IEnumerable<Component> AllComponents() { return objects.ToList().SelectMany(g => g.components).Where(c => !c.destroyed); }

		internal static MethodInfo FindMethod(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				if (m != null) return m;
			}
			return null;
		}

		internal static object Call(Object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null || m.GetParameters().Length != 0) return null;
			// An exception from the called method is logged and then rethrown, ending the whole
			// step; Unity logs it and goes on with the other scripts.
			try { return m.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogError(name + ": " + e.InnerException); throw e.InnerException; }
		}

		static void Run(MonoBehaviour b, string name)
		{
			IEnumerator routine = Call(b, name) as IEnumerator;
			if (routine != null) StartCoroutine(b, routine);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(object owner)
		{
			foreach (Coroutine c in coroutines.ToList())
				if ((object)c.owner == owner || (object)c.owner.go == owner) { c.done = true; coroutines.Remove(c); }
		}

		static void Advance(Coroutine c)
		{
			while (true)
			{
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { Finish(c); return; }
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError("Coroutine: " + e); Finish(c); throw; }
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object w = top.Current;
				if (w is IEnumerator) { c.stack.Push((IEnumerator)w); continue; }
				if (w is WaitForSeconds) w = Time.time + ((WaitForSeconds)w).seconds;
				c.wait = w;
				c.frame = Time.frameCount;
				return;
			}
		}

		static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done) continue;
				object w = c.wait;
				if (endOfFrame != (w is WaitForEndOfFrame)) continue;
				if (!endOfFrame && c.frame >= Time.frameCount) continue;
				if (w is float && (float)w > Time.time + 1e-5f) continue;
				if (w is Coroutine && !((Coroutine)w).done) continue;
				if (w is WWW && !((WWW)w).Wait()) continue;
				Advance(c);
			}
		}

		internal static void ScheduleDestroy(Object obj, float time) { doomed.Add(new KeyValuePair<Object, float>(obj, time)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				if (c is MonoBehaviour) { StopCoroutines(c); ((MonoBehaviour)c).Deactivate(); Call(c, "OnDestroy"); }
				c.destroyed = true;
				c.go.components.Remove(c);
				return;
			}
			foreach (GameObject g in go.Tree().ToList())
			{
				StopCoroutines(g);
				foreach (Component c in g.components.ToList())
					if (c is MonoBehaviour) ((MonoBehaviour)c).Deactivate();
				foreach (Component c in g.components.ToList())
					if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Call(c, "OnDestroy");
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
				objects.Remove(g);
			}
			if (go.transform.parentT) go.transform.parentT.children.Remove(go.transform);
		}

		static void LoadLevelNow()
		{
			string name = levelToLoad;
			levelToLoad = null;
			foreach (GameObject g in objects.ToList())
				if (!g.destroyed && g.transform.parent == null && !g.keep) DestroyNow(g);
			Application.loadedLevelName = name;
			Action builder;
			if (levels.TryGetValue(name, out builder)) builder();
		}

		public static void Quit()
		{
			foreach (MonoBehaviour b in Behaviours()) Call(b, "OnApplicationQuit");
		}

		internal static void Remap(Object target, Dictionary<Object, Object> map)
		{
			for (Type t = target.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsValueType && !f.IsInitOnly) f.SetValue(target, RemapValue(f.GetValue(target), map));
		}

		static object RemapValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Array a = v as Array;
			if (a != null)
			{
				Array copy = (Array)a.Clone();
				if (a.Rank == 1) for (int i = 0; i < a.Length; i++) copy.SetValue(RemapValue(a.GetValue(i), map), i);
				return copy;
			}
			IList l = v as IList;
			if (l != null && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) copy.Add(RemapValue(e, map));
				return copy;
			}
			return v;
		}
	}

	public static class Time
	{
		public static float time, deltaTime, unscaledDeltaTime, realtimeSinceStartup;
		public static float timeScale = 1;
		public static int frameCount;
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0; timeScale = 1; frameCount = 0; }
		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			// This clock only grows by each step's dt, so it follows simulated time, unlike
			// Unity's, which measures real elapsed time.
			realtimeSinceStartup += dt;
			frameCount++;
		}
	}

	public enum SleepTimeout { NeverSleep = -1, SystemSetting = -2 }

	public static class Screen
	{
		public static int width, height;
		public static float dpi;
		public static SleepTimeout sleepTimeout;
		internal static void Reset() { width = 1280; height = 720; dpi = 96; sleepTimeout = SleepTimeout.SystemSetting; }
		/// <summary>
		/// The size changes at once here and fullscreen is ignored; Unity applies a resolution
		/// change when the current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
		static Screen() { Reset(); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
		public int fingerId;
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		public static Vector3 mousePosition;
		public static float scrollWheel;
		public static Touch[] touches = new Touch[0];

		internal static void Reset() { held.Clear(); down.Clear(); mouseHeld = new bool[3]; mouseDown = new bool[3]; mouseUp = new bool[3]; mousePosition = Vector3.zero; scrollWheel = 0; touches = new Touch[0]; }
		internal static void EndFrame() { down.Clear(); mouseDown = new bool[3]; mouseUp = new bool[3]; scrollWheel = 0; }

		public static void PressKey(KeyCode k) { down.Add(k); held.Add(k); }
		public static void ReleaseKey(KeyCode k) { held.Remove(k); }
		public static void PressMouse(int button, Vector3 position) { mousePosition = position; mouseDown[button] = true; mouseHeld[button] = true; }
		public static void ReleaseMouse(int button) { mouseHeld[button] = false; mouseUp[button] = true; }

		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetMouseButtonDown(int b) { return mouseDown[b]; }
		public static bool GetMouseButton(int b) { return mouseHeld[b]; }
		/// <summary>
		/// Every axis name except the scroll wheel reads 0 here; Unity reads axes from its input
		/// settings and throws for a name not set up there.
		/// </summary>
		public static float GetAxis(string name) { return name == "Mouse ScrollWheel" ? scrollWheel : 0; }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int i) { return touches[i]; }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WP8Player, MetroPlayerX86, MetroPlayerX64, MetroPlayerARM, WebGLPlayer }

	public static class Application
	{
		public static RuntimePlatform platform;
		public static int targetFrameRate;
		public static string loadedLevelName;
		public static bool isQuitting;
		public static List<string> openedURLs = new List<string>();

		internal static void Reset() { platform = RuntimePlatform.LinuxPlayer; targetFrameRate = -1; loadedLevelName = ""; isQuitting = false; openedURLs.Clear(); }
		static Application() { Reset(); }

		public static void LoadLevel(string name) { Engine.levelToLoad = name; }
		/// <summary>
		/// OnApplicationQuit runs at once and prefs are saved, yet stepping can go on; Unity closes
		/// the player instead.
		/// </summary>
		public static void Quit() { isQuitting = true; Engine.Quit(); PlayerPrefs.Save(); }
		public static void OpenURL(string url) { openedURLs.Add(url); }

		public static void CaptureScreenshot(string file)
		{
			Texture2D t = new Texture2D(Screen.width, Screen.height);
			System.IO.File.WriteAllBytes(file, t.EncodeToPNG());
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		public static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; } }

		internal static void Reset() { values = null; }

		/// <summary>
		/// Prefs live as tab-separated lines in a text file read on first access, not in Unity's
		/// platform storage.
		/// </summary>
		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (System.IO.File.Exists(FilePath))
					foreach (string line in System.IO.File.ReadAllLines(FilePath))
					{
						string[] p = line.Split(new[] { '\t' }, 3);
						if (p.Length < 3) continue;
						string text = p[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
						values[p[1]] = p[0] == "i" ? (object)int.Parse(text) : p[0] == "f" ? (object)float.Parse(text, System.Globalization.CultureInfo.InvariantCulture) : text;
					}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void SetInt(string key, int v) { Values[key] = v; }
		public static void SetFloat(string key, float v) { Values[key] = v; }
		public static void SetString(string key, string v) { Values[key] = v; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int d) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : d; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float d) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : d; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string d) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : d; }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> p in Values)
			{
				string kind = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string text = Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t");
				lines.Add(kind + "\t" + p.Key + "\t" + text);
			}
			System.IO.File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Resources
	{
		public static Object Load(string name)
		{
			Object prefab = Engine.LoadPrefab(name);
			if (prefab) return prefab;
			// Only registered prefabs and text files in a Resources folder beside the program load
			// here, as TextAsset; Unity loads any asset from its built resources.
			string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt");
			return System.IO.File.Exists(file) ? new TextAsset(System.IO.File.ReadAllText(file)) : null;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			// Only live components of objects the engine lists are found; Unity's also returns
			// loaded assets and prefabs.
			Component[] found = Engine.AllComponents().Where(c => type.IsInstanceOfType(c)).ToArray();
			Array result = Array.CreateInstance(type, found.Length);
			Array.Copy(found, result, found.Length);
			return (Object[])result;
		}
	}

	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}
}
