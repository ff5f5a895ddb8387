// Stand-in for the Unity engine: objects, components, the scene hierarchy and Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public class Object
	{
		internal bool m_destroyed;

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

		// Fake null: once destroyed, an object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			Component c = obj as Component;
			if (c != null) c.m_dying = true;
			else foreach (Component each in ((GameObject)obj).transform.AllComponents()) each.m_dying = true;
			Engine.s_doomed.Add(obj);
		}

		public static void DestroyObject(Object obj) { Destroy(obj); }

		/// <summary>The live components of type T in the scene, prefabs left out.</summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in Engine.s_components)
			{
				if (c is T && Engine.Runs(c)) found.Add((T)c);
			}
			return found.ToArray();
		}

		/// <summary>Clones a GameObject with its children and components, then copies their public
		/// and [SerializeField] fields.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = Clone((GameObject)original, null, map);
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			Engine.Awake(map.Values);
			return clone;
		}

		static GameObject Clone(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject();
			go.active = source.active;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.m_parent = parent;
			if (parent != null) parent.m_children.Add(go.transform);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.m_localRotation = source.transform.m_localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_components.ToArray())
			{
				if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
			}
			foreach (Transform child in source.transform.m_children.ToArray())
			{
				Clone(child.gameObject, go.transform, map);
			}
			return go;
		}

		static void CopyFields(Component source, Component target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = !f.IsDefined(typeof(NonSerializedAttribute), false) && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false));
					if (serialized) f.SetValue(target, Map(f.GetValue(source), map));
				}
			}
		}

		// A list or array becomes a new copy; a reference into the cloned hierarchy becomes the
		// clone's own part; anything else stays the same object.
		static object Map(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Map(item, map));
				return copy;
			}
			return value;
		}
	}

	public sealed class GameObject : Object
	{
		/// <summary>Set by the host on a prefab's root: the frame loop never runs a prefab.</summary>
		public bool prefab;
		public bool active = true;
		internal List<Component> m_components = new List<Component>();
		Transform m_transform;

		public GameObject()
		{
			m_transform = AddComponent<Transform>();
		}

		public Transform transform { get { return m_transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in m_components)
			{
				if (c is T) return (T)c;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type)
		{
			// A new instance, so its field initialisers run.
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Engine.s_components.Add(c);
			return c;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_dying;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
	}

	public class MonoBehaviour : Component
	{
		internal bool m_started;
	}

	public class Transform : Component
	{
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		/// <summary>Setting it keeps the world position and rotation.</summary>
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (m_parent != null) m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null) value.m_children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set
			{
				if (m_parent == null)
				{
					m_localPosition = value;
					return;
				}
				Vector3 s = m_parent.m_localScale;
				Vector3 l = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
				m_localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }

		/// <summary>Turns the object so that its up points along the value.</summary>
		public Vector3 up { set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(m_localScale, p);
		}

		public Transform GetChild(int index) { return m_children[index]; }

		internal IEnumerable<Component> AllComponents()
		{
			foreach (Component c in gameObject.m_components) yield return c;
			foreach (Transform child in m_children)
			{
				foreach (Component c in child.AllComponents()) yield return c;
			}
		}
	}
}
