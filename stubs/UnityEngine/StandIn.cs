// Stand-in for the Unity engine's player loop: Awake/Start/Update, coroutines, destroys, scene
// loads and the messages a host delivers. Its calls that Unity has no name for are for the host
// (the example) only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class StandIn
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float until;
			public int frame;
		}

		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
		internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static readonly List<Action> nextFrame = new List<Action>();
		internal static Action poll;
		static bool building;
		static int frameCount, pendingScene = -1;
		static (string name, Action build)[] scenes = new (string, Action)[0];

		/// <summary>Registers the scene builders (index 0, 1, ...) and loads scene 0.</summary>
		public static void Start(params (string name, Action build)[] sceneBuilders)
		{
			scenes = sceneBuilders;
			LoadNow(0);
		}

		internal static int SceneIndex(string name) { return Array.FindIndex(scenes, s => s.name == name); }
		internal static string SceneName(int index) { return index >= 0 && index < scenes.Length ? scenes[index].name : ""; }
		internal static void RequestScene(int index) { pendingScene = index; }

		/// <summary>Makes an object built by a scene builder a prefab: out of the scene, only cloned.</summary>
		public static GameObject Prefab(GameObject go)
		{
			go.asset = true;
			return go;
		}

		/// <summary>The scene's top objects, with those kept between scenes.</summary>
		public static List<GameObject> Roots() { return all.Where(g => g.transform.parent == null).ToList(); }

		/// <summary>Runs one frame of the given length.</summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			frameCount++;
			List<Action> due = nextFrame.ToList();
			nextFrame.Clear();
			foreach (Action a in due) Guard(a);
			poll?.Invoke();
			foreach (MonoBehaviour m in behaviours.ToList())
				if (m && m.awoken && !m.started && m.gameObject.activeInHierarchy)
				{
					m.started = true;
					Call(m, "Start");
				}
			// Only Start and Update run each frame; Unity also calls FixedUpdate and LateUpdate,
			// which no script receives here.
			foreach (MonoBehaviour m in behaviours.ToList())
				if (m && m.started && m.gameObject.activeInHierarchy)
					Call(m, "Update");
			foreach (Routine r in routines.ToList())
			{
				if (!routines.Contains(r) || r.frame == frameCount || Time.time < r.until) continue;
				if (!r.owner || !r.owner.gameObject.activeInHierarchy || !Step(r)) routines.Remove(r);
			}
			foreach (GameObject go in pendingDestroy.ToList()) DestroyNow(go);
			pendingDestroy.Clear();
			if (pendingScene >= 0) LoadNow(pendingScene);
		}

		/// <summary>Delivers a message (OnMouseDown, OnApplicationPause, ...) to one object's scripts.</summary>
		public static void Send(GameObject go, string message, params object[] args)
		{
			foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
				if (m.gameObject.activeInHierarchy) Call(m, message, args);
		}

		/// <summary>Delivers a message to every active script.</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour m in behaviours.ToList())
				if (m && m.awoken && m.gameObject.activeInHierarchy) Call(m, message, args);
		}

		/// <summary>Ends everything: the next Start begins a new run.</summary>
		public static void Reset()
		{
			foreach (GameObject go in all.ToList()) DestroyNow(go);
			kept.Clear();
			routines.Clear();
			nextFrame.Clear();
			pendingDestroy.Clear();
			pendingScene = -1;
			errors.Clear();
			Time.time = 0;
		}

		public static readonly List<Exception> errors = new List<Exception>();

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				errors.Add(e);
				Console.Error.WriteLine(e);
			}
		}

		internal static MethodInfo Method(Type type, string name, int args)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
				if (m != null) return m;
			}
			return null;
		}

		static void Call(MonoBehaviour m, string name, params object[] args)
		{
			MethodInfo method = Method(m.GetType(), name, args.Length);
			if (method == null) return;
			Guard(() =>
			{
				object r = method.Invoke(m, args);
				if (r is IEnumerator e) StartRoutine(m, e);
			});
		}

		internal static void AwakeAll(GameObject go)
		{
			if (building || !go.activeInHierarchy) return;
			foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList())
				if (!m.awoken)
				{
					m.awoken = true;
					Call(m, "Awake");
				}
			foreach (Transform child in go.transform.children.ToList()) AwakeAll(child.gameObject);
		}

		internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body };
			if (Step(r)) routines.Add(r);
		}

		static bool Step(Routine r)
		{
			bool more = false;
			Guard(() => more = r.body.MoveNext());
			if (!more) return false;
			r.frame = frameCount;
			// Every yielded value except WaitForSeconds, null included, resumes the next frame;
			// Unity's other yield instructions, such as WaitForEndOfFrame, get no special wait
			// here.
			r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
			return true;
		}

		static void DestroyNow(GameObject go)
		{
			if (!go) return;
			foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
			// Only OnDestroy is sent; Unity sends OnDisable first to active behaviours.
			foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>())
				if (m.awoken) Call(m, "OnDestroy");
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				if (c is MonoBehaviour m) behaviours.Remove(m);
			}
			go.destroyed = true;
			go.transform.parent?.children.Remove(go.transform);
			all.Remove(go);
			kept.Remove(go);
			routines.RemoveAll(r => ReferenceEquals(r.owner.gameObject, go));
		}

		static void LoadNow(int index)
		{
			pendingScene = -1;
			foreach (GameObject go in all.Where(g => g.transform.parent == null && !kept.Contains(g)).ToList())
				DestroyNow(go);
			SceneManager.active = index;
			building = true;
			try { scenes[index].build(); }
			finally { building = false; }
			foreach (GameObject go in all.Where(g => g.transform.parent == null).ToList()) AwakeAll(go);
			Guard(SceneManager.RaiseLoaded);
		}

		internal static GameObject Clone(GameObject original, Action<GameObject> place = null)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				// Every instance field, private and unserialized ones too, is copied and remapped
				// into the copy; Unity's Instantiate copies only serialized fields and leaves the
				// rest as the new component's constructor set them.
				for (Type t = pair.Key.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			}
			place?.Invoke(copy);
			AwakeAll(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
			copy.active = original.active;
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			if (original.transform is RectTransform rt)
			{
				((RectTransform)copy.transform).sizeDelta = rt.sizeDelta;
				((RectTransform)copy.transform).anchoredPosition = rt.anchoredPosition;
			}
			foreach (Component c in original.components.Where(c => !(c is Transform)))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in original.transform.children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
			if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
			{
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			return value;
		}
	}
}
