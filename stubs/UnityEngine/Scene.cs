// Stand-in for the game engine's scene bookkeeping (see README.md): which objects are in the scene,
// when a behaviour gets OnEnable and OnDisable, deferred Destroy and Instantiate's copy. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		internal static bool loading;

		internal static List<GameObject> Objects() { return objects; }

		internal static void Add(GameObject go)
		{
			go.inScene = true;
			objects.Add(go);
		}

		/// <summary>Takes an object and its children out of the scene (a prefab kept aside).</summary>
		internal static void TakeOut(GameObject go)
		{
			foreach (GameObject o in Hierarchy(go)) {
				o.inScene = false;
				objects.Remove(o);
				foreach (Component c in o.components.ToArray())
					Refresh(c);
			}
		}

		internal static void Clear()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components)
					if (c is MonoBehaviour)
						((MonoBehaviour)c).live = false;
			objects.Clear();
			pendingDestroys.Clear();
		}

		static List<GameObject> Hierarchy(GameObject root)
		{
			List<GameObject> all = new List<GameObject> { root };
			for (int i = 0; i < all.Count; i++)
				foreach (Transform child in all[i].transform.children)
					all.Add(child.gameObject);
			return all;
		}

		/// <summary>Awakens a behaviour the first time it is enabled on an active object in the scene;
		/// sends OnEnable or OnDisable when a script starts or stops being live: enabled, on an active
		/// object in the scene, and not destroyed.</summary>
		internal static void Refresh(Component c)
		{
			Behaviour behaviour = c as Behaviour;
			if (behaviour == null)
				return;
			bool shouldLive = !loading && !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.active && behaviour.gameObject.inScene;
			if (shouldLive && !behaviour.awoken) {
				behaviour.awoken = true;
				behaviour.Awaken();
			}
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || shouldLive == b.live)
				return;
			b.live = shouldLive;
			Messages.Call(b, shouldLive ? "OnEnable" : "OnDisable");
		}

		internal static void EndLoading()
		{
			loading = false;
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					Refresh(c);
		}

		internal static void Destroy(Object obj)
		{
			if ((object)obj != null && !obj.destroyed && !pendingDestroys.Contains(obj))
				pendingDestroys.Add(obj);
		}

		/// <summary>The destroys of the frame. References to destroyed objects held in the behaviours'
		/// List fields become null, as the engine's destroyed objects read as null.</summary>
		internal static void ApplyDestroys()
		{
			if (pendingDestroys.Count == 0)
				return;
			Object[] batch = pendingDestroys.ToArray();
			pendingDestroys.Clear();
			foreach (Object obj in batch) {
				if (obj.destroyed)
					continue;
				GameObject go = obj as GameObject;
				if (go != null) {
					if (go.transform.parent != null)
						go.transform.parent.children.Remove(go.transform);
					foreach (GameObject o in Hierarchy(go)) {
						foreach (Component c in o.components.ToArray())
							Kill(c);
						o.destroyed = true;
						o.inScene = false;
						objects.Remove(o);
					}
				} else if (!(obj is Transform)) {
					Component c = (Component)obj;
					Kill(c);
					c.gameObject.components.Remove(c);
				}
			}
			foreach (GameObject go in objects)
				foreach (Component c in go.components)
					if (c is MonoBehaviour)
						ForgetDestroyed(c);
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			Refresh(c);
		}

		static void ForgetDestroyed(Component c)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
				if (typeof(IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsArray) {
					IList list = f.GetValue(c) as IList;
					if (list == null)
						continue;
					for (int i = 0; i < list.Count; i++) {
						Object o = list[i] as Object;
						if ((object)o != null && o.destroyed)
							list[i] = null;
					}
				}
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		/// <summary>The instance fields of a component, below the engine's base classes.</summary>
		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> fields;
			if (fieldCache.TryGetValue(type, out fields))
				return fields;
			fields = new List<FieldInfo>();
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			fieldCache[type] = fields;
			return fields;
		}

		/// <summary>Serialized fields: an engine component's own fields, and a script's public ones, not
		/// marked NonSerialized.</summary>
		static bool Serialized(FieldInfo f)
		{
			if ((f.Attributes & FieldAttributes.NotSerialized) != 0)
				return false;
			// Unity also serializes a script's private fields marked SerializeField, but this
			// check ignores that attribute, so a clone leaves such fields at their initial values.
			// Unity skips public fields of types it cannot serialize, such as Dictionary, so the
			// clone keeps its own initial value. Here such a field passes the check, and Remap
			// hands the clone the original's reference.
			return f.IsPublic || f.DeclaringType.Assembly == typeof(Scene).Assembly;
		}

		/// <summary>The engine gives a component's public List and array fields an empty value.</summary>
		internal static void GiveEmptyLists(Component c)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
				if (f.IsPublic && f.GetValue(c) == null) {
					if (f.FieldType.IsArray)
						f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
		}

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyObjects(original, null, map);
			root.transform.localPosition = original.transform.position;
			root.transform.localRotation = original.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map) {
				Component from = pair.Key as Component;
				if (from == null || from is Transform)
					continue;
				foreach (FieldInfo f in Fields(from.GetType()))
					if (Serialized(f))
						f.SetValue(pair.Value, Remap(f.GetValue(from), map));
				GiveEmptyLists((Component)pair.Value);
			}
			List<GameObject> all = Hierarchy(root);
			foreach (GameObject go in all)
				Add(go);
			foreach (GameObject go in all)
				foreach (Component c in go.components.ToArray())
					Refresh(c);
			return root;
		}

		static GameObject CopyObjects(GameObject from, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(from.name, false);
			go.tag = from.tag;
			go.layer = from.layer;
			go.active = from.active;
			map[from] = go;
			map[from.transform] = go.transform;
			if (parent != null) {
				go.transform.parent = parent;
			}
			go.transform.localPosition = from.transform.localPosition;
			go.transform.localRotation = from.transform.localRotation;
			go.transform.localScale = from.transform.localScale;
			foreach (Component c in from.components) {
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour)
					((Behaviour)copy).enabledUnnotified = ((Behaviour)c).enabled;
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in from.transform.children)
				CopyObjects(child.gameObject, go.transform, map);
			return go;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if ((object)o != null) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}
