// Stand-in for the game engine's input, screen, GUI, sound, animation, effects and resources (see
// README.md). No pixels and no sound: what is drawn or played is recorded for the host (Host) to read.
// Written from the game's calls; not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<string> held = new HashSet<string>();
		internal static readonly HashSet<string> pressedOnce = new HashSet<string>();
		static readonly HashSet<string> heldBefore = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>();

		internal static void Clear() { axes.Clear(); held.Clear(); pressedOnce.Clear(); heldBefore.Clear(); down.Clear(); }
		internal static void BeginFrame()
		{
			down.Clear();
			foreach (string b in held)
				if (!heldBefore.Contains(b))
					down.Add(b);
		}
		internal static void EndFrame()
		{
			heldBefore.Clear();
			heldBefore.UnionWith(held);
			held.ExceptWith(pressedOnce);
			pressedOnce.Clear();
		}

		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
		public static bool GetButton(string name) { return held.Contains(name); }
		/// <summary>True only in the first frame the button is held.</summary>
		public static bool GetButtonDown(string name) { return down.Contains(name); }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static bool lockCursor;
	}

	public static class Application
	{
		internal static readonly List<string> opened = new List<string>();
		internal static bool quitAsked;
		internal static void Clear() { opened.Clear(); quitAsked = false; }

		/// <summary>Records and logs the address; no browser, no network.</summary>
		public static void OpenURL(string url) { opened.Add(url); Host.Write("open " + url); }
		public static void Quit() { quitAsked = true; Host.Write("quit asked"); }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Write(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Host.Write("error: " + message); }
	}

	public static class Resources
	{
		/// <summary>The prefab the host registered under that name, else null.</summary>
		public static Object Load(string path) { return Host.Prefab(path); }
	}

	public static class LayerMask
	{
		/// <summary>0 for "Default", the number of a layer the host defined, else -1.</summary>
		public static int NameToLayer(string layerName) { return Host.Layer(layerName); }
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static float fogDensity = 0.01f;
	}

	public class Texture : Object
	{
		public int width = 64;
		public int height = 16;
	}
	/// <summary>A blank placeholder.</summary>
	public class Texture2D : Texture { }

	public class GUIStyle
	{
		public int fontSize;
	}
	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		/// <summary>One GUI call of a frame: its kind (Label, Button, SelectionGrid, TextField,
		/// DrawTexture), place, text, and the colour in force.</summary>
		public class Record
		{
			public string kind;
			public Rect rect;
			public string text;
			public Color color;
			public override string ToString() { return kind + " " + rect + " \"" + text + "\""; }
		}

		internal static List<Record> current = new List<Record>();
		internal static List<Record> lastFrame = new List<Record>();
		internal static string pendingClick;
		static string clickThisPass;
		static readonly GUISkin defaultSkin = new GUISkin();

		public static GUISkin skin = defaultSkin;
		public static Color color = Color.white;

		internal static void Clear() { current.Clear(); lastFrame.Clear(); pendingClick = null; clickThisPass = null; skin = defaultSkin; color = Color.white; }
		internal static void BeginPass()
		{
			current = new List<Record>();
			clickThisPass = pendingClick;
			pendingClick = null;
		}
		internal static void EndPass() { lastFrame = current; }

		static void Add(string kind, Rect rect, string text)
		{
			current.Add(new Record { kind = kind, rect = rect, text = text, color = color });
		}
		static bool Take(string text)
		{
			if (clickThisPass == null || clickThisPass != text)
				return false;
			clickThisPass = null;
			return true;
		}

		public static void Label(Rect position, string text) { Add("Label", position, text); }
		public static void Label(Rect position, Texture image) { Add("Label", position, "[texture]"); }
		public static void DrawTexture(Rect position, Texture image) { Add("DrawTexture", position, "[texture]"); }
		public static string TextField(Rect position, string text) { Add("TextField", position, text); return text; }
		public static bool Button(Rect position, string text)
		{
			Add("Button", position, text);
			return Take(text);
		}
		/// <summary>The clicked cell's index, else the selected one.</summary>
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			Add("SelectionGrid", position, string.Join(" | ", texts) + " [" + texts[selected] + "]");
			for (int i = 0; i < texts.Length; i++)
				if (Take(texts[i]))
					return i;
			return selected;
		}
	}

	/// <summary>A silent clip: isPlaying lasts for its length (1 s unless the host sets
	/// clipLength) unless it loops.</summary>
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public float pitch = 1;
		public bool mute;
		public bool loop;
		/// <summary>Plays when first enabled on an active object in the scene.</summary>
		public bool playOnAwake = true;
		/// <summary>The stand-in's own: the length of the silent clip, in seconds.</summary>
		public float clipLength = 1;
		/// <summary>The stand-in's own: how many times Play was called.</summary>
		public int playCount;
		[NonSerialized] float playedTime;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; playedTime = 0; playCount++; }
		internal override void Awaken()
		{
			if (playOnAwake)
				Play();
		}
		public void Stop() { isPlaying = false; }
		internal void Advance(float dt)
		{
			if (!isPlaying || !enabled)
				return;
			playedTime += dt;
			if (playedTime >= clipLength) {
				if (loop)
					playedTime -= clipLength;
				else
					isPlaying = false;
			}
		}
	}

	public enum QueueMode { CompleteOthers, PlayNow }
	public enum WrapMode { Default, Loop }

	public class AnimationState
	{
		public float speed = 1;
		public float time;
		/// <summary>Loop plays the clip round until another is played; else it ends at its end.</summary>
		public WrapMode wrapMode;
		/// <summary>Settable here: the stand-in's clips are blank, 1 s unless the host says.</summary>
		public float length = 1;
	}

	/// <summary>Records the clip playing and the queue, and moves through the queue as clips end.</summary>
	public class Animation : Behaviour
	{
		[NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		/// <summary>The stand-in's own records: the clip playing (null when none), the clips queued after
		/// it, and the clip blended in beside it, played on when it ends.</summary>
		[NonSerialized] public string playing;
		[NonSerialized] public List<string> queued = new List<string>();
		[NonSerialized] public string blended;
		/// <summary>The default clip, by name (the stand-in's clips are names), played automatically
		/// when the animation is first enabled on an active object in the scene.</summary>
		public string clip;

		public AnimationState this[string name]
		{
			get {
				AnimationState state;
				if (!states.TryGetValue(name, out state))
					states[name] = state = new AnimationState();
				return state;
			}
		}

		public bool Play(string name)
		{
			queued.Clear();
			blended = null;
			Start(name);
			return true;
		}
		public void Blend(string name) { blended = name; }
		public void Stop() { playing = blended = null; queued.Clear(); }
		public void PlayQueued(string name, QueueMode mode)
		{
			if (mode == QueueMode.PlayNow) {
				Play(name);
			} else if (playing == null) {
				Start(name);
			} else {
				queued.Add(name);
			}
		}

		internal override void Awaken()
		{
			if (clip != null)
				Play(clip);
		}

		void Start(string name)
		{
			AnimationState state = this[name];
			if (state.speed >= 0)
				state.time = 0;
			playing = name;
		}

		internal void Advance(float dt)
		{
			if (!enabled || playing == null)
				return;
			AnimationState state = this[playing];
			state.time += dt * state.speed;
			if (state.time > state.length || state.time < 0) {
				if (state.wrapMode == WrapMode.Loop) {
					state.time -= (float)Math.Floor(state.time / state.length) * state.length;
				} else if (queued.Count > 0) {
					string next = queued[0];
					queued.RemoveAt(0);
					Start(next);
				} else if (blended != null) {
					Start(blended);
					blended = null;
				} else {
					playing = null;
				}
			}
		}
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public bool emit = true;
		public Vector3 localVelocity;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fov = 60;
		/// <summary>The enabled camera tagged "MainCamera" on an active object.</summary>
		public static Camera mainCamera
		{
			get {
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).enabled && ((Camera)o).tag == "MainCamera")
						return (Camera)o;
				return null;
			}
		}
	}

	/// <summary>Flat, at its own object's height.</summary>
	public class Terrain : Component
	{
		public static Terrain activeTerrain { get { return (Terrain)Object.FindObjectOfType(typeof(Terrain)); } }
		public float SampleHeight(Vector3 worldPosition) { return transform.position.y; }
	}
}
