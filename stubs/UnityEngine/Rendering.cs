// Stand-in for the Unity engine: renderers, materials, lights, the camera, the webcam and
// animations. Nothing is drawn: colours, textures and clips are stored values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture
	{
	}

	/// <summary>No device is opened.</summary>
	public class WebCamTexture : Texture
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Material
	{
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

		public Material()
		{
			color = Color.white;
		}

		public Material(Material source)
		{
			m_colors = new Dictionary<string, Color>(source.m_colors);
			mainTexture = source.mainTexture;
		}

		public Texture mainTexture { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}
	}

	public class Renderer : Component
	{
		Material m_material = new Material();
		[NonSerialized] bool m_own;

		/// <summary>The material in use, which clones share.</summary>
		public Material sharedMaterial { get { return m_material; } set { m_material = value; } }

		/// <summary>Copies the material in use on first use and keeps that copy.</summary>
		public Material material
		{
			get
			{
				if (!m_own)
				{
					m_material = new Material(m_material);
					m_own = true;
				}
				return m_material;
			}
		}
	}

	public class Light : Component
	{
		public Color color = Color.white;
		public float range = 10f;
	}

	public class Camera : Component
	{
		/// <summary>The first camera in the scene.</summary>
		public static Camera main
		{
			get
			{
				Camera[] cameras = FindObjectsOfType<Camera>();
				return cameras.Length > 0 ? cameras[0] : null;
			}
		}
	}

	public class AnimationState
	{
		public float speed = 1f;
	}

	/// <summary>Every clip lasts 1 s at speed 1; the clips named in onceClips play once, the others
	/// loop.</summary>
	public class Animation : Component
	{
		public string[] onceClips = new string[0];
		[NonSerialized] Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		[NonSerialized] string m_playing;
		[NonSerialized] float m_startTime;

		public bool Play(string animation)
		{
			m_playing = animation;
			m_startTime = Time.time;
			return true;
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!m_states.TryGetValue(name, out s)) m_states[name] = s = new AnimationState();
				return s;
			}
		}

		public bool IsPlaying(string name)
		{
			if (name != m_playing) return false;
			return Array.IndexOf(onceClips, name) < 0 || (Time.time - m_startTime) * this[name].speed < 1f;
		}
	}
}
