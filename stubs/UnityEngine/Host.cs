// The host API of the engine stand-in (see README.md). It is the stand-in's own, not the engine's:
// what a program (example/) or a test uses to lay out a scene, feed input and run frames, and to
// read back what the game drew, played, opened or logged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		public const float FixedStep = 0.02f;
		static float fixedTime;
		static readonly List<float> recentFrames = new List<float>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

		/// <summary>Every line logged (Debug.Log, errors, addresses opened, the quit request).</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>Called with each logged line as it happens (the example prints them).</summary>
		public static Action<string> Output;

		/// <summary>Empties the scene and every record, and seeds Random again, so runs repeat.</summary>
		public static void Clear()
		{
			Scene.Clear();
			Physics.Clear();
			prefabs.Clear();
			layers.Clear();
			Log.Clear();
			recentFrames.Clear();
			fixedTime = 0;
			Time.deltaTime = Time.smoothDeltaTime = FixedStep;
			Input.Clear();
			GUI.Clear();
			Application.Clear();
			RenderSettings.fog = false;
			RenderSettings.fogDensity = 0.01f;
			Screen.lockCursor = false;
			Random.rng = new System.Random(1);
		}

		/// <summary>Clears the scene, then lays out a new one: while build runs no behaviour gets
		/// OnEnable; afterwards every enabled behaviour on an active object gets it, in creation order,
		/// as when the engine loads a scene.</summary>
		public static void Load(Action build)
		{
			Clear();
			Scene.loading = true;
			try {
				build();
			} finally {
				Scene.EndLoading();
			}
		}

		/// <summary>Keeps an object and its children out of the scene, for Resources.Load(name) and
		/// Instantiate.</summary>
		public static GameObject RegisterPrefab(string name, GameObject prefab)
		{
			Scene.TakeOut(prefab);
			prefabs[name] = prefab;
			return prefab;
		}
		internal static GameObject Prefab(string name)
		{
			GameObject go;
			return prefabs.TryGetValue(name, out go) ? go : null;
		}

		public static void DefineLayer(string name, int number) { layers[name] = number; }
		internal static int Layer(string name)
		{
			int n;
			if (name == "Default")
				return 0;
			return layers.TryGetValue(name, out n) ? n : -1;
		}

		// Input
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void Hold(string button) { Input.held.Add(button); }
		public static void Release(string button) { Input.held.Remove(button); }
		/// <summary>Holds the button for the next frame only.</summary>
		public static void Press(string button) { Input.held.Add(button); Input.pressedOnce.Add(button); }

		// GUI
		/// <summary>The next OnGUI pass answers the first Button or SelectionGrid cell with this text.</summary>
		public static void Click(string text) { GUI.pendingClick = text; }
		/// <summary>What the GUI drew in the last frame.</summary>
		public static IList<GUI.Record> Drawn { get { return GUI.lastFrame; } }
		public static List<string> OpenedUrls { get { return Application.opened; } }
		public static bool QuitAsked { get { return Application.quitAsked; } }

		internal static void Write(string line)
		{
			Log.Add(line);
			if (Output != null)
				Output(line);
		}

		/// <summary>Runs one frame: input, Start, the fixed steps (FixedUpdate then physics) that the
		/// frame's time holds, Update, LateUpdate, sound and animation, one OnGUI pass, the destroys.</summary>
		public static void Frame(float seconds = FixedStep)
		{
			recentFrames.Add(seconds);
			if (recentFrames.Count > 5)
				recentFrames.RemoveAt(0);
			float sum = 0;
			foreach (float f in recentFrames)
				sum += f;
			Time.smoothDeltaTime = sum / recentFrames.Count;
			Input.BeginFrame();

			foreach (MonoBehaviour b in Snapshot(false))
				if (b.live && !b.started) {
					b.started = true;
					Messages.Call(b, "Start");
				}

			fixedTime += seconds;
			while (fixedTime >= FixedStep - 1e-5f) {
				fixedTime -= FixedStep;
				Time.deltaTime = FixedStep;
				Pass("FixedUpdate");
				Physics.Step(FixedStep);
			}
			Time.deltaTime = seconds;

			Pass("Update");
			Pass("LateUpdate");
			foreach (GameObject go in Scene.Objects().ToArray())
				if (go.active)
					foreach (Component c in go.components.ToArray()) {
						if (c is AudioSource) ((AudioSource)c).Advance(seconds);
						if (c is Animation) ((Animation)c).Advance(seconds);
					}
			GUI.BeginPass();
			Pass("OnGUI");
			GUI.EndPass();
			Scene.ApplyDestroys();
			Input.EndFrame();
		}

		/// <summary>Runs frames of FixedStep for that many seconds.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FixedStep);
			for (int i = 0; i < frames; i++)
				Frame();
		}

		/// <summary>The live behaviours at the start of a pass, started ones only unless asked.</summary>
		static List<MonoBehaviour> Snapshot(bool startedOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in Scene.Objects())
				foreach (Component c in go.components) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.live && (b.started || !startedOnly))
						list.Add(b);
				}
			return list;
		}

		static void Pass(string message)
		{
			foreach (MonoBehaviour b in Snapshot(true))
				if (b.live)
					Messages.Call(b, message);
		}
	}
}
