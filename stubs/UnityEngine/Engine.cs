// Stand-in for the Unity engine: the frame loop, time, input and scene loading. The host (Play)
// builds each scene in code and drives the frames.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<Component> s_components = new List<Component>();
		internal static List<Object> s_doomed = new List<Object>();
		static int s_nextLevel = -1;
		static Action<int> s_buildScene;
		static Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();

		/// <summary>True once a script has called Application.Quit.</summary>
		public static bool quitCalled { get; internal set; }

		/// <summary>Drops whatever runs, resets the clock and input, and builds the first scene.</summary>
		public static void Boot(Action<int> buildScene, int level)
		{
			s_buildScene = buildScene;
			Time.time = 0f;
			Input.Reset();
			quitCalled = false;
			Load(level);
		}

		/// <summary>One frame: FixedUpdate, then Update, then the deferred destroys, then a pending
		/// LoadLevel.</summary>
		public static void Frame()
		{
			Time.time += Time.deltaTime;
			Send("FixedUpdate");
			Send("Update");
			Input.EndFrame();
			while (s_doomed.Count > 0)
			{
				Object[] doomed = s_doomed.ToArray();
				s_doomed.Clear();
				foreach (Object o in doomed) Kill(o);
			}
			if (s_nextLevel >= 0)
			{
				foreach (Component c in s_components.ToArray())
				{
					if (Runs(c)) Kill(c.gameObject);
				}
				Load(s_nextLevel);
			}
		}

		internal static void LoadLevel(int level) { s_nextLevel = level; }

		static void Load(int level)
		{
			s_components.Clear();
			s_doomed.Clear();
			s_nextLevel = -1;
			Application.loadedLevel = level;
			s_buildScene(level);
			Awake(s_components.ToArray());
		}

		/// <summary>Awake runs as objects come into the scene: a loaded scene's before any Start, a
		/// clone's within Instantiate.</summary>
		internal static void Awake(IEnumerable<object> parts)
		{
			foreach (object part in parts)
			{
				MonoBehaviour b = part as MonoBehaviour;
				if (b != null && Runs(b)) Invoke(b, "Awake");
			}
		}

		internal static bool Runs(Component c)
		{
			if (c.m_destroyed || c.m_dying) return false;
			Transform t = c.transform;
			while (t.m_parent != null) t = t.m_parent;
			return !t.gameObject.prefab;
		}

		static void Send(string message)
		{
			// Start runs once, in creation order, before a component's first FixedUpdate or Update.
			for (int i = 0; i < s_components.Count; i++)
			{
				MonoBehaviour b = s_components[i] as MonoBehaviour;
				if (b != null && !b.m_started && Runs(b))
				{
					b.m_started = true;
					Invoke(b, "Start");
				}
			}
			foreach (Component c in s_components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.m_started && Runs(b)) Invoke(b, message);
			}
		}

		static void Kill(Object o)
		{
			if (o.m_destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_children.ToArray()) Kill(child.gameObject);
				foreach (Component c in go.m_components.ToArray()) Kill(c);
				go.m_destroyed = true;
				Transform parent = go.transform.m_parent;
				if (parent != null) parent.m_children.Remove(go.transform);
				return;
			}
			Component component = (Component)o;
			bool inScene = component.m_dying || Runs(component);
			component.m_destroyed = true;
			component.m_gameObject.m_components.Remove(component);
			s_components.Remove(component);
			if (inScene && component is MonoBehaviour) Invoke((MonoBehaviour)component, "OnDestroy");
		}

		// Found by name on the most derived class, private ones too.
		static void Invoke(MonoBehaviour b, string message)
		{
			string key = b.GetType().FullName + "." + message;
			MethodInfo m;
			if (!s_messages.TryGetValue(key, out m))
			{
				for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				s_messages[key] = m;
			}
			if (m != null) m.Invoke(b, null);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get { return 0.02f; } }
	}

	public enum KeyCode
	{
		Escape = 27,
	}

	public static class Input
	{
		static Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static HashSet<string> s_buttons = new HashSet<string>();
		static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

		public static float GetAxis(string axisName)
		{
			float v;
			return s_axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		/// <summary>True only in the frame of the press.</summary>
		public static bool GetButtonDown(string buttonName) { return s_buttons.Contains(buttonName); }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }

		/// <summary>The host holds an axis until it sets it again.</summary>
		public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

		/// <summary>The host presses a button or key for the coming frame.</summary>
		public static void Press(string buttonName) { s_buttons.Add(buttonName); }
		public static void Press(KeyCode key) { s_keys.Add(key); }

		internal static void EndFrame()
		{
			s_buttons.Clear();
			s_keys.Clear();
		}

		internal static void Reset()
		{
			s_axes.Clear();
			EndFrame();
		}
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }

		/// <summary>Loads at the end of the frame.</summary>
		public static void LoadLevel(int index) { Engine.LoadLevel(index); }
		public static void Quit() { Engine.quitCalled = true; }
	}
}
