// Stand-in for the Unity engine's object model: Object, GameObject, Component, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if (!ReferenceEquals(obj, null)) Engine.ScheduleDestroy(obj, Time.time + t); }
		public static void DontDestroyOnLoad(Object obj) { GameObject go = obj as GameObject ?? ((Component)obj).gameObject; go.transform.root.gameObject.keep = true; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, position, rotation, true); }

		static Object Instantiate(Object original, Vector3 position, Quaternion rotation, bool place)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = src.CloneTree(null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is Component && !(pair.Value is Transform)) Engine.Remap(pair.Value, map);
			if (place) { copy.transform.position = position; copy.transform.rotation = rotation; }
			copy.name = src.name + "(Clone)";
			copy.Wake();
			return original is GameObject ? copy : map[original];
		}

		internal object Copy() { return MemberwiseClone(); }
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal bool self = true;
		internal bool keep;
		internal bool prefab;
		internal List<Component> components = new List<Component>();

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool isPrefab)
		{
			this.name = name;
			prefab = isPrefab;
			AddComponent(typeof(Transform));
			if (!prefab) Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && !destroyed && !prefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public int layer;
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SetActive(bool value)
		{
			if (self == value) return;
			List<GameObject> before = Tree().Where(g => g.activeInHierarchy).ToList();
			self = value;
			if (value) Wake();
			else foreach (GameObject g in before) if (!g.activeInHierarchy) g.Sleep();
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform c in transform.children.ToList())
				foreach (GameObject g in c.gameObject.Tree()) yield return g;
		}

		internal void Wake()
		{
			foreach (GameObject g in Tree().ToList())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToList()) if (c is MonoBehaviour) ((MonoBehaviour)c).Activate();
		}

		void Sleep()
		{
			Engine.StopCoroutines(this);
			foreach (Component c in components.ToList()) if (c is MonoBehaviour) ((MonoBehaviour)c).Deactivate();
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			c.name = name;
			components.Add(c);
			if (type == typeof(TextMesh) && !GetComponent<Renderer>()) AddComponent(typeof(Renderer));
			if (c is MonoBehaviour && activeInHierarchy) ((MonoBehaviour)c).Activate();
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }

		void SendMessage(string methodName, object value, SendMessageOptions options, bool hasValue)
		{
			bool received = false;
			foreach (Component c in components.ToList())
			{
				if (c.destroyed) continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { hasValue ? value : null };
				object result = m.Invoke(c, args);
				if (result is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject g in Engine.objects.ToList())
			{
				if (g.destroyed || !g.activeInHierarchy || g.name != parts[0] || g.transform.parent != null) continue;
				Transform t = g.transform;
				for (int i = 1; i < parts.Length && t; i++) t = t.Find(parts[i]);
				if (t && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			if (parts.Length == 1)
				return Engine.objects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == path);
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(name, false);
			map[this] = copy;
			copy.tag = tag;
			copy.self = self;
			copy.layer = layer;
			copy.components.Clear();
			foreach (Component c in components)
			{
				Component k = (Component)c.Copy();
				k.go = copy;
				if (k is Transform) ((Transform)k).children = new List<Transform>();
				if (k is MonoBehaviour) ((MonoBehaviour)k).ResetState();
				map[c] = k;
				copy.components.Add(k);
			}
			copy.transform.parentT = parent;
			if (parent) parent.children.Add(copy.transform);
			foreach (Transform child in transform.children) child.gameObject.CloneTree(copy.transform, map);
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour && go.activeInHierarchy)
				{
					if (value) ((MonoBehaviour)this).Activate(); else Engine.Call(this, "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;

		internal void ResetState() { awoken = false; started = false; onEnabled = false; }

		internal void Activate()
		{
			if (destroyed) return;
			if (!awoken) { awoken = true; Engine.Call(this, "Awake"); }
			if (enabled && !onEnabled && go.activeInHierarchy) { onEnabled = true; Engine.Call(this, "OnEnable"); }
		}

		internal void Deactivate()
		{
			if (!onEnabled) return;
			onEnabled = false;
			Engine.Call(this, "OnDisable");
		}

		internal bool Live { get { return !destroyed && enabled && go != null && go.activeInHierarchy; } }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		Vector3 local;
		Vector3 euler;
		public Vector3 localScale = Vector3.one;

		public Vector3 localPosition { get { return local; } set { local = value; } }
		/// <summary>
		/// World position is the parent's world position plus the local offset. Parent rotation and
		/// scale are ignored, unlike Unity, where both apply.
		/// </summary>
		public Vector3 position
		{
			get { return parentT ? parentT.position + local : local; }
			set { local = parentT ? value - parentT.position : value; }
		}
		/// <summary>
		/// Local and world Euler angles are one stored value, and rotation is not combined with the
		/// parents' rotations. In Unity, world angles include every parent's rotation.
		/// </summary>
		public Vector3 eulerAngles { get { return euler; } set { euler = new Vector3(Mathf.Repeat(value.x, 360), Mathf.Repeat(value.y, 360), Mathf.Repeat(value.z, 360)); } }
		public Vector3 localEulerAngles { get { return eulerAngles; } set { eulerAngles = value; } }
		public Quaternion rotation { get { return Quaternion.Euler(euler); } set { euler = value.eulerAngles; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public int childCount { get { return children.Count; } }
		public Transform root { get { return parentT ? parentT.root : this; } }

		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 world = position;
				if (parentT) parentT.children.Remove(this);
				parentT = value;
				if (value) value.children.Add(this);
				position = world;
			}
		}

		public Transform GetChild(int i) { return children[i]; }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => !c.destroyed && !c.go.destroyed && c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void Rotate(float x, float y, float z) { rotation = rotation * Quaternion.Euler(x, y, z); }
		public void Rotate(Vector3 axis, float angle) { rotation = rotation * Quaternion.AngleAxis(angle, axis); }
		public void LookAt(Vector3 point) { if (point != position) rotation = Quaternion.LookRotation(point - position); }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal bool done;
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenu : Attribute { public ContextMenu(string name) { } }
}
