// Stand-in for the game engine's object model (see README.md), with the old 3.x semantics the game's
// scripts were written for: per-object `active`, shortcuts such as `rigidbody`, SendMessage. Written
// from the scripts' calls; not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		static int lastId;
		internal readonly int id = ++lastId;
		private string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == (o as Object) && (o == null || o is Object); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Gives the bare name, where Unity's ToString also adds the type in parentheses after it.
		/// </summary>
		public override string ToString() { return name; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) { Scene.Destroy(obj); }

		/// <summary>A copy of a GameObject and its children, placed in the scene.</summary>
		public static Object Instantiate(Object original)
		{
			if ((object)original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			// Only a GameObject or a Component can be copied here, because any other Object fails
			// this cast, while Unity's Instantiate copies any Object, a Material for one.
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = Scene.Clone(go);
			return original is Component ? copy.GetComponent(original.GetType()) : copy;
		}

		/// <summary>Components of that type on active GameObjects, enabled or not.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in Scene.Objects())
				if (go.active)
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c) && !c.destroyed)
							found.Add(c);
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				array.SetValue(found[i], i);
			return (Object[])array;
		}
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		private bool isActive = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool placeInScene)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			if (placeInScene)
				Scene.Add(this);
		}

		public GameObject gameObject { get { return this; } }

		/// <summary>Per object, as in 3.x: a parent's flag leaves its children's own alone.</summary>
		public bool active
		{
			get { return isActive; }
			set {
				if (isActive == value)
					return;
				isActive = value;
				foreach (Component c in components.ToArray())
					Scene.Refresh(c);
			}
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			Scene.GiveEmptyLists(c);
			Scene.Refresh(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					found.Add((T)c);
			return found.ToArray();
		}

		/// <summary>This object, then its children depth-first; inactive objects are skipped.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			if (active) {
				T own = GetComponent<T>();
				if (own != null)
					return own;
			}
			foreach (Transform child in transform.children) {
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}
		void CollectInChildren<T>(List<T> found) where T : Component
		{
			if (active)
				foreach (Component c in components)
					if (c is T && !c.destroyed)
						found.Add((T)c);
			foreach (Transform child in transform.children)
				child.gameObject.CollectInChildren(found);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public void SendMessage(string methodName) { Messages.Send(this, methodName, false, null); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, true, value); }

		/// <summary>
		/// Matches the whole name only, whereas Unity's Find reads a name that holds a slash as a
		/// path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Scene.Objects())
				if (go.active && go.name == name)
					return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from
		/// FindGameObjectWithTag, unlike Unity, which throws in both cases.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Scene.Objects())
				if (go.active && go.tag == tag)
					found.Add(go);
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public AudioSource audio { get { return owner.audio; } }
		public ParticleEmitter particleEmitter { get { return owner.particleEmitter; } }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set {
				if (isEnabled == value)
					return;
				isEnabled = value;
				Scene.Refresh(this);
			}
		}
		internal bool enabledUnnotified { set { isEnabled = value; } }
		/// <summary>Set when it is first enabled on an active object in the scene, the moment Awaken
		/// runs (an AudioSource's play on awake, an Animation's default clip).</summary>
		internal bool awoken;
		internal virtual void Awaken() { }
	}

	/// <summary>Its messages (Start, Update, OnGUI, OnTriggerEnter...) are found by name at any access
	/// level and called by the frame loop (see Host).</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool live;     // OnEnable was called and OnDisable not since
		internal bool started;
	}

	/// <summary>Finds a message by name, public or not, on the class or its bases, and calls it.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo found;
			if (cache.TryGetValue((type, name), out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1) {
						found = m;
						break;
					}
			cache[(type, name)] = found;
			return found;
		}

		/// <summary>Calls the message if the behaviour has it; returns whether it had it. An exception
		/// inside is logged and the frame goes on.</summary>
		internal static bool Call(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = Find(b.GetType(), name);
			if (m == null)
				return false;
			Invoke(b, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
			return true;
		}

		static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try {
				m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				Exception inner = e.InnerException ?? e;
				Debug.LogError(inner.GetType().Name + " in " + b.GetType().Name + "." + m.Name + ": " + inner.Message);
			}
		}

		internal static void Send(GameObject go, string name, bool hasValue, object value)
		{
			if (!go.active || !go.inScene)
				return;
			bool received = false;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed)
					continue;
				MethodInfo m = Find(b.GetType(), name);
				if (m == null)
					continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) {
					Invoke(b, m, null);
				} else if (!hasValue || (value == null ? ps[0].ParameterType.IsValueType : !ps[0].ParameterType.IsInstanceOfType(value))) {
					Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name + ": the value "
						+ (hasValue && value != null ? "of type " + value.GetType().Name : "missing") + " does not fit " + ps[0].ParameterType.Name);
				} else {
					Invoke(b, m, new object[] { value });
				}
			}
			if (!received)
				Debug.LogError("SendMessage " + name + " has no receiver on " + go.name + "!");
		}
	}
}
