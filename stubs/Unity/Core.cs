// Stand-in of the Unity engine (objects, scripts, transforms, the frame, time, prefs, scenes): only the members
// the game's scripts and the example host call. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		string _name;
		public virtual string name { get => _name; set => _name = value; }
		public static bool operator ==(Object a, Object b) { bool na = !a, nb = !b; return na || nb ? na == nb : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public override bool Equals(object o) => o is Object b ? this == b : o is null && !this;
		public override int GetHashCode() => base.GetHashCode();
		public static void Destroy(Object o) { if (o) Engine.pending.Add(o); }
		public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, position, rotation);
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().SelectMany(g => g.components).OfType<T>().ToArray();
		internal Object Copy() => (Object)MemberwiseClone();
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool asset;
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }
		public GameObject gameObject => this;
		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.objects.Add(this);
			foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}
		internal void Attach(Component c) { c.gameObject = this; components.Add(c); }
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only flips the flag; no OnEnable or OnDisable is sent, unlike Unity.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		/// <summary>
		/// Awake does not run here but at the next Engine.Frame, unlike Unity, which runs Awake
		/// inside AddComponent on an active object.
		/// </summary>
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.FillEmpty(c);
			return c;
		}
		/// <summary>
		/// Matches the name only; a name with '/' is not read as a hierarchy path, as it is in
		/// Unity.
		/// </summary>
		public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name);
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag that was never defined gives an empty array, or null from the single-object
		/// finders, in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		[NonSerialized] internal bool awoken, started;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.Later { b = this, m = methodName, due = Time.time + time, rate = repeatRate });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.b, this));
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.b, this) && i.m == methodName);
		public void StartCoroutine(IEnumerator routine) => Engine.Step(new Engine.Later { b = this, e = routine });
		public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));
		public void StopAllCoroutines() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.b, this) && i.e != null);
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component
	{
		public Vector3 localPosition, localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Transform parent { get => _parent; set => SetParent(value); }
		public void SetParent(Transform p)
		{
			Vector3 pos = position, s = lossyScale;
			Quaternion r = rotation;
			Raw(p);
			position = pos;
			rotation = r;
			localScale = p ? Vector3.Scale(s, Inv(p.lossyScale)) : s;
		}
		internal void Raw(Transform p) { _parent?.children.Remove(this); _parent = p; p?.children.Add(this); }
		static Vector3 Inv(Vector3 v) => new Vector3(1 / v.x, 1 / v.y, 1 / v.z);
		public Vector3 position { get => _parent ? _parent.TransformPoint(localPosition) : localPosition; set => localPosition = _parent ? _parent.InverseTransformPoint(value) : value; }
		public Quaternion rotation { get => _parent ? _parent.rotation * localRotation : localRotation; set => localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value; }
		public Vector3 lossyScale => _parent ? Vector3.Scale(_parent.lossyScale, localScale) : localScale;
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 forward => rotation * Vector3.forward;
		public Transform root => _parent ? _parent.root : this;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
		public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent ? _parent.TransformPoint(p) : p;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent) p = _parent.InverseTransformPoint(p);
			return Vector3.Scale(Inv(localScale), Quaternion.Inverse(localRotation) * (p - localPosition));
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		/// <summary>
		/// Always placed at 0,0 with the size of sizeDelta, unlike Unity, whose rect depends on
		/// anchors and starts at minus pivot times size, e.g. -50,-50 for a centered 100x100.
		/// </summary>
		public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
	}

	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class SerializeField : Attribute { }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

	/// <summary>
	/// Each frame lasts exactly 0.02 s, and timeScale changes neither deltaTime nor the clock,
	/// unlike Unity, where deltaTime is measured and scaled.
	/// </summary>
	public static class Time { public static float time, deltaTime = 0.02f, fixedDeltaTime = 0.02f, timeScale = 1; }
	/// <summary>
	/// A fixed 1280x720, unlike Unity, which reports the real window.
	/// </summary>
	public static class Screen { public static int width => 1280; public static int height => 720; }
	public static class QualitySettings { public static float shadowDistance; }
	public static class Debug { public static void Log(object message) => Console.WriteLine(message); }
	public enum RuntimePlatform { LinuxPlayer = 13, WebGLPlayer = 17 }

	public static class Application
	{
		public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DrawingGame")).FullName;
		public static bool isMobilePlatform => false;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string file;
		static Dictionary<string, string> Prefs
		{
			get
			{
				var f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (f != file)
				{
					file = f;
					prefs = File.Exists(f) ? File.ReadAllLines(f).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}
		static void Save() => File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static string GetString(string key) => Prefs.TryGetValue(key, out var v) ? v : "";
		/// <summary>
		/// Parses the stored string, so a value saved with SetString reads back as a number; Unity
		/// keeps the types apart and gives 0 instead.
		/// </summary>
		public static int GetInt(string key) => int.TryParse(GetString(key), out var i) ? i : 0;
		/// <summary>
		/// Writes the whole file on each change, where Unity writes on PlayerPrefs.Save or on quit.
		/// </summary>
		public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
		public static void SetInt(string key, int value) => SetString(key, value.ToString());
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
	}

	// The host's side: scenes, prefabs, layers and the frame.
	public static class Engine
	{
		internal class Later { public MonoBehaviour b; public string m; public float due, rate; public IEnumerator e; }
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> pending = new List<Object>();
		internal static List<Later> invokes = new List<Later>();
		internal static string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static List<(string name, Action build)> scenes = new List<(string, Action)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static object next;
		public static SceneManagement.Scene scene;
		public static int exceptions;

		public static void AddScene(string name, Action build) => scenes.Add((name, build));
		public static void DefineLayer(string name, int index) { Array.Resize(ref layers, 32); layers[index] = name; }
		public static void MakePrefab(GameObject prefab) { foreach (var g in prefab.Tree()) g.asset = true; }
		internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.asset && g.activeInHierarchy);

		public static void Load(object nameOrIndex)
		{
			int i = nameOrIndex is int n ? n : scenes.FindIndex(s => s.name == (string)nameOrIndex);
			foreach (var g in objects) if (!g.asset) Kill(g);
			objects.Clear(); invokes.Clear(); pending.Clear(); next = null;
			Input.Reset();
			scene = new SceneManagement.Scene { name = scenes[i].name, buildIndex = i };
			scenes[i].build();
		}

		static void Kill(GameObject g)
		{
			g.destroyed = true;
			foreach (var c in g.components) c.destroyed = true;
		}

		/// <summary>
		/// Unlike Unity, Awake runs at the start of the next frame for objects made or instantiated
		/// since, not at creation, and OnAnimatorIK comes after OnGUI rather than before
		/// LateUpdate.
		/// </summary>
		public static void Frame()
		{
			var all = Live().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
			foreach (var b in all.Where(b => !b.awoken)) { b.awoken = true; Call(b, "Awake"); }
			foreach (var b in all.Where(b => b && b.enabled && !b.started)) { b.started = true; Call(b, "Start"); }
			Send(all, "FixedUpdate");
			Send(all, "Update");
			foreach (var i in invokes.ToList())
				if (invokes.Contains(i) && Time.time >= i.due - 1e-4f && i.b)
				{
					if (i.e != null) { Step(i); continue; }
					if (i.rate < 0) invokes.Remove(i); else i.due += i.rate;
					Call(i.b, i.m);
				}
			Send(all, "LateUpdate");
			Send(all, "OnGUI");
			Send(all.Where(b => b.GetComponent<Animator>() is Animator a && a.enabled), "OnAnimatorIK");
			foreach (var o in pending.ToList())
			{
				if (o is GameObject g) { foreach (var x in g.Tree().ToList()) { Kill(x); objects.Remove(x); } g.transform.Raw(null); }
				else if (o is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
				else o.destroyed = true;
			}
			pending.Clear();
			if (next != null) Load(next);
			Input.EndFrame();
			Time.time += Time.deltaTime;
		}

		static void Send(IEnumerable<MonoBehaviour> all, string message)
		{
			foreach (var b in all.ToList()) if (b && b.enabled && b.started && b.gameObject.activeInHierarchy) Call(b, message);
		}

		public static void Send(GameObject g, string message, params object[] args)
		{
			foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Call(b, message, args);
		}

		internal static MethodInfo Method(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out var m)) return m;
			for (var s = t; m == null && s != null; s = s.BaseType)
				m = s.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			return methods[(t, name)] = m;
		}

		public static void Call(Object b, string name, params object[] args)
		{
			var m = Method(b.GetType(), name);
			if (m == null) return;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException x) { Report(x.InnerException); }
		}

		static void Report(Exception x)
		{
			exceptions++;
			Console.WriteLine(x.GetType().Name + ": " + x.Message + "\n" + x.StackTrace);
		}

		internal static void Step(Later c)
		{
			invokes.Remove(c);
			try { if (!c.e.MoveNext()) return; }
			catch (Exception x) { Report(x); return; }
			// A yielded null or any yield instruction other than WaitForSeconds resumes after 0.01
			// s, the next frame at the fixed 0.02 s step; Unity instead waits for nested
			// coroutines, web requests and frame-end instructions to finish.
			c.due = Time.time + (c.e.Current is WaitForSeconds w ? w.seconds : 0.01f);
			invokes.Add(c);
		}

		internal static T Clone<T>(T o, Vector3? position, Quaternion? rotation) where T : Object
		{
			if (o is Component c) return (T)(object)Clone(c.gameObject, position, rotation).components[c.gameObject.components.IndexOf(c)];
			if (!(o is GameObject src)) { var a = o.Copy(); a.name = o.name + "(Clone)"; return (T)a; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var g = Make(src, map);
			foreach (var p in map) if (p.Key is Component s) CopyFields(s, (Component)p.Value, map);
			g.transform.Raw(null);
			g.transform.position = position ?? src.transform.position;
			g.transform.rotation = rotation ?? src.transform.rotation;
			g.name = src.name + "(Clone)";
			return (T)(object)g;
		}

		static GameObject Make(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = src.tag, layer = src.layer };
			g.SetActive(src.activeSelf);
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (var c in src.components.Skip(1))
			{
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(d);
				map[c] = d;
			}
			foreach (var t in src.transform.children) Make(t.gameObject, map).transform.Raw(g.transform);
			return g;
		}

		// As Unity's serializer: scripts keep their public and [SerializeField] fields, engine parts their state;
		// references into the copied hierarchy point at the copies.
		static void CopyFields(Component s, Component d, Dictionary<object, object> map)
		{
			for (var t = s.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && (t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField))))
						f.SetValue(d, Map(f.GetValue(s), map));
			FillEmpty(d);
		}

		static object Map(object v, Dictionary<object, object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
			if (v is IList l && (v is Array || v.GetType().IsGenericType))
			{
				var r = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType());
				for (int i = 0; i < l.Count; i++) if (v is Array) r[i] = Map(l[i], map); else r.Add(Map(l[i], map));
				return r;
			}
			return v;
		}

		// A script's public or [SerializeField] string, List or array left null is empty, as Unity leaves it.
		internal static void FillEmpty(Component c)
		{
			for (var t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null)
					{
						var ft = f.FieldType;
						if (ft == typeof(string)) f.SetValue(c, "");
						else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public string name; public int buildIndex; }

	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) => Engine.next = sceneBuildIndex;
		public static void LoadScene(string sceneName) => Engine.next = sceneName;
		public static Scene GetActiveScene() => Engine.scene;
	}
}
