// Stand-in for the Unity engine: objects, game objects and components, with the clone,
// destroy and find rules of the engine. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objectName; }
		internal virtual void SetName(string value) { objectName = value; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Only a GameObject can be cloned, and any other Object, a component included, fails the
		/// cast; Unity clones a component's whole object and returns the copy's component.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)(Object)StandIn.Clone((GameObject)(Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject copy = StandIn.Clone((GameObject)(Object)original, go =>
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
			});
			return (T)(Object)copy;
		}

		public static void Destroy(Object o)
		{
			// A component passed in destroys its whole game object here; Unity removes only that
			// component.
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go && !StandIn.pendingDestroy.Contains(go)) StandIn.pendingDestroy.Add(go);
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			// The root is kept even when a child is passed; Unity keeps only root objects and
			// warns for others.
			StandIn.kept.Add(go.transform.root.gameObject);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, asset;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = components != null && components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			StandIn.all.Add(this);
			if (components != null)
				foreach (Type t in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
					AddComponent(t);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour m) StandIn.behaviours.Add(m);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!this || !active) return false;
				Transform p = transform.parent;
				return p == null ? !asset : p.gameObject.activeInHierarchy;
			}
		}

		/// <summary>
		/// Unity sends OnEnable and OnDisable on these changes; here activation only triggers any
		/// pending Awake.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
			if (value) StandIn.AwakeAll(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour m) StandIn.AwakeAll(this);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		/// <summary>Finds an active object by name; "a/b" looks for b among the children of a.</summary>
		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject go in StandIn.all.ToList())
			{
				if (go.name != parts[0] || !go.activeInHierarchy) continue;
				Transform t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		internal override string GetName() { return gameObject.name; }
		internal override void SetName(string value) { gameObject.name = value; }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(System.Collections.IEnumerator routine) { StandIn.StartRoutine(this, routine); }

		public void StopCoroutine(System.Collections.IEnumerator routine) { StandIn.routines.RemoveAll(r => r.body == routine); }
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
