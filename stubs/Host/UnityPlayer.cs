// Stand-in for the Unity player: what the player does around the game's code and no more. It builds the
// objects that scene 0 holds and that the code looks up (GameScene with Main, the GUI root, the main, GUI and
// mask cameras, CharacterModelsScene, the SceneAssets and sound objects), builds the additive resources level
// when the code asks for it, starts the server stand-in (stubs/GameServer) on a free loopback port unless an
// address is given, points the game's hosts at it (GAME_SERVER) and ticks frames with EngineHost. Input is
// what a player's finger or keyboard would give: taps go through Input to the game's own picking. GAME_LOG
// (the game's Log type bits) shows the game's own log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Host {
	public sealed class UnityPlayer : IDisposable {
		public const string RESOURCES_LEVEL = "MPM_Resources_960x640";
		// the layers that the GUI picking casts against (PickingContext.GUICollided)
		const int GUI_PICK_LAYERS = (1 << 11) | (1 << 18);
		// the GUI camera's culling mask when the GUI is shown (GUIManager.SetGUIVisible)
		const int GUI_CULLING_MASK = 530432;
		// the character-model light that Character3D copies onto a model's clone
		const int CHARACTER_LIGHT_MASK = 16384;

		readonly Stopwatch m_clock = Stopwatch.StartNew();
		GameServer.Server m_server;
		int m_serverPort;

		/// <summary>Frames ticked since the start.</summary>
		public int Frame { get; private set; }
		/// <summary>No frame is ticked past this count.</summary>
		public int FrameCap { get; set; } = int.MaxValue;
		/// <summary>Real frames a second at most (0: as fast as possible); each frame is EngineHost.FrameStep of game time.</summary>
		public int Fps { get; set; }
		/// <summary>The server stand-in started in-process (null when an address was given).</summary>
		public GameServer.Server Server { get { return m_server; } }
		public string ServerUrl { get; private set; }
		public bool Stopped { get { return Frame >= FrameCap || EngineHost.QuitRequested; } }

		/// <param name="serverUrl">an already running server, or null to start one in-process</param>
		/// <param name="home">GAME_HOME (PlayerPrefs, cache), or null for the engine's default</param>
		public UnityPlayer(string serverUrl, string home) {
			if (!string.IsNullOrEmpty(home)) Environment.SetEnvironmentVariable("GAME_HOME", System.IO.Path.GetFullPath(home));
			if (string.IsNullOrEmpty(serverUrl)) {
				m_server = new GameServer.Server(Console.Out);
				m_server.Start(0);
				serverUrl = m_server.BaseUrl;
			}
			ServerUrl = serverUrl.TrimEnd('/');
			m_serverPort = new Uri(ServerUrl).Port;
			Environment.SetEnvironmentVariable("GAME_SERVER", ServerUrl);
			Debug.Log("[host] server " + ServerUrl + (m_server != null ? " (in-process)" : ""));
		}

		/// <summary>Loads scene 0, as the player does at launch.</summary>
		public void Launch() {
			EngineHost.LevelLoadRequested += OnLevelLoadRequested;
			BuildScene();
		}

		// Application.LoadLevel(0) (the scene is already emptied) and the additive resources level.
		void OnLevelLoadRequested(int index, string name, bool additive) {
			if (!additive && (index == 0 || name == "")) {
				Debug.Log("[host] level 0 reloaded");
				BuildScene();
			} else if (additive && name == RESOURCES_LEVEL) {
				BuildResourcesLevel();
			} else {
				Debug.LogWarning("[host] no level " + (name ?? index.ToString()) + " in this build");
			}
		}

		// Scene 0: every object is built before Main, whose Awake looks them up.
		static void BuildScene() {
			GameObject gameScene = new GameObject("GameScene");
			gameScene.tag = "GameScene";
			GameObject gui = new GameObject("GUI");
			gui.tag = "GUI";

			// allCameras is sorted by depth and the code takes [1] as the GUI camera: main 0, GUI 1, mask 2
			Camera guiCamera = NewCamera("GuiCamera", "GuiCamera", 1f, new Vector3(0f, 0f, -1000f), 3000f);
			guiCamera.cullingMask = GUI_CULLING_MASK;
			// found by name "MaskCamera" (PickingContext, RayCastManager, InputField) and "GuiMaskCamera" (Main.UpdateScreenRatio)
			NewCamera("MaskCamera", "GuiMaskCamera", 2f, new Vector3(0f, 0f, -1000f), 3000f);

			GameObject models = new GameObject("CharacterModelsScene");
			models.tag = "CharacterModelsScene";
			GameObject light = new GameObject("CharacterLight");
			light.transform.parent = models.transform;
			light.AddComponent<Light>().cullingMask = CHARACTER_LIGHT_MASK;

			new GameObject("SceneAssets").AddComponent<SceneAssets>();
			GameObject sound = new GameObject("SoundManager");
			sound.AddComponent<AudioSource>();
			sound.AddComponent<SoundManager>();

			// the game camera: orthographic, looking down +z at the ground plane (z = 0), behind the gain pops that
			// the game puts at z = -50000 in front of the room (PopObject.RENDER_QUEUE_SCENE)
			Camera mainCamera = NewCamera("Main Camera", "MainCamera", 0f, new Vector3(0f, 0f, -60000f), 120000f);
			mainCamera.gameObject.AddComponent<CameraBehaviour>();
			mainCamera.gameObject.AddComponent<PickingContext>();
			mainCamera.gameObject.AddComponent<RayCastManager>();

			gameScene.AddComponent<JSCommunication>();
			gameScene.AddComponent<global::Main>();
			// GAME_LOG: the game's own log (Log.Print and the rest) of these Log.LOGTYPE_* bits is shown, as a
			// developer's build turns it on after Main's Awake set the defaults (warnings and errors only)
			int gameLog;
			if (int.TryParse(Environment.GetEnvironmentVariable("GAME_LOG"), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out gameLog)) {
				Log.SetLoggingLevel(Log.LOG_INFO | Log.LOG_WARN | Log.LOG_ERROR | Log.LOG_CRITICAL);
				Log.enableMessageType(gameLog);
			}
		}

		static Camera NewCamera(string name, string tag, float depth, Vector3 position, float far) {
			GameObject go = new GameObject(name);
			go.tag = tag;
			go.transform.position = position;
			Camera camera = go.AddComponent<Camera>();
			camera.orthographic = true;
			camera.depth = depth;
			camera.farClipPlane = far;
			return camera;
		}

		// The hidden resources level: a root "Resources" whose direct children are the prefabs that
		// SceneResources.Find returns; its view GAME_DATA/views/MPM_Resources_960x640.view when there is one.
		static void BuildResourcesLevel() {
			GameObject view = Resources.Load(RESOURCES_LEVEL) as GameObject;
			GameObject root = view != null ? (GameObject)Object.Instantiate(view) : new GameObject();
			root.name = "Resources";
			Debug.Log("[host] level " + RESOURCES_LEVEL + " loaded (" + root.transform.childCount + " resources)");
		}

		/// <summary>Ticks up to n frames (fewer at the frame cap); false when stopped.</summary>
		public bool Tick(int n = 1) {
			for (int i = 0; i < n; i++) {
				if (Stopped) return false;
				if (Fps > 0) {
					double due = (Frame + 1) * 1000.0 / Fps;
					double wait = due - m_clock.Elapsed.TotalMilliseconds;
					if (wait > 1.0) Thread.Sleep((int)wait);
				}
				EngineHost.Tick();
				Frame++;
			}
			return !Stopped;
		}

		/// <summary>Ticks until the condition holds (checked before each frame); false when stopped first.</summary>
		public bool RunUntil(Func<bool> condition) {
			while (!condition()) {
				if (!Tick(1)) return condition();
			}
			return true;
		}

		// ------------------------------------------------------------------------------------- input

		/// <summary>A finger (the mouse) on a screen point: it rests there a few frames (the cursor, then the ray
		/// cast from it, then the picking that reads the ray follow it a frame apart), goes down, then up.</summary>
		public void Tap(Vector2 screen) {
			EngineHost.SetMouse(screen, false);
			Tick(3);
			EngineHost.TapMouse(screen);
			Tick(2);
		}

		/// <summary>A finger drag on the screen: it rests at from, goes down and holds holdFrames frames, moves to
		/// to in ten steps of two frames, and lifts there.</summary>
		public void Drag(Vector2 from, Vector2 to, int holdFrames) {
			EngineHost.SetMouse(from, false);
			Tick(4);
			EngineHost.SetMouse(from, true);
			Tick(holdFrames);
			for (int i = 1; i <= 10; i++) {
				EngineHost.SetMouse(from + (to - from) * (i / 10f), true);
				Tick(2);
			}
			EngineHost.SetMouse(to, false);
		}

		/// <summary>Turns the mouse wheel n notches (negative: the other way), one notch a frame as Input's
		/// "Mouse ScrollWheel" gives it, a few frames apart.</summary>
		public void Wheel(int n) {
			for (int i = 0; i < Math.Abs(n); i++) {
				EngineHost.Scroll(Math.Sign(n));
				Tick(3);
			}
		}

		/// <summary>Taps a named scene object where it shows: a GUI object through the GUI camera, any
		/// other through Camera.main (at its collider's centre when it has one).</summary>
		public bool Tap(string objectName) {
			GameObject go = GameObject.Find(objectName);
			if (go == null) {
				Debug.LogWarning("[host] tap: no object " + objectName);
				return false;
			}
			Camera camera = UnderGui(go.transform) ? GuiCamera : Camera.main;
			if (camera == null) {
				Debug.LogWarning("[host] tap: no camera for " + objectName);
				return false;
			}
			Collider collider = go.GetComponentInChildren<Collider>();
			Vector3 world = collider != null ? collider.bounds.center : go.transform.position;
			Vector3 screen = camera.WorldToScreenPoint(world);
			Debug.Log("[host] tap " + objectName + " at " + (int)screen.x + "," + (int)screen.y);
			Tap(new Vector2(screen.x, screen.y));
			return true;
		}

		/// <summary>Presses a GUI button by menu (a GUIManager.GUI_ELEM_TYPE name, or an open popup's type) and
		/// buttonName, the nth shown button of that name (1-based; 0: the last), as a player does: a tap on the centre
		/// of its collider, through Input and the game's picking. Where that tap would not reach the button (no
		/// collider, off screen, another collider on top, the game's picking off, a debug window over it) the press
		/// fails, logs what the tap would hit and taps nothing.</summary>
		public bool Press(string menu, string buttonName, int n = 0) {
			List<GUIButton> shown = FindButtons(menu, buttonName);
			GUIButton button = n <= 0 ? (shown.Count > 0 ? shown[shown.Count - 1] : null) : (n <= shown.Count ? shown[n - 1] : null);
			if (button == null) {
				Debug.LogWarning("[host] press: no active button " + buttonName + (n > 0 ? " " + n : "") + " in " + menu + " (" + shown.Count + " shown)");
				return false;
			}
			Camera camera = GuiCamera;
			Collider collider = null;
			foreach (Collider c in button.GetComponentsInChildren<Collider>()) {
				if (c.transform.parent == button.transform) { collider = c; break; }
			}
			string press = "[host] press " + menu + " " + buttonName + (n > 0 ? " " + n : "");
			if (camera == null || collider == null) {
				Debug.LogWarning(press + ": failed, the button has no collider to tap");
				return false;
			}
			Vector3 screen = camera.WorldToScreenPoint(collider.bounds.center);
			string at = (int)screen.x + "," + (int)screen.y;
			if (screen.x <= 0f || screen.y <= 0f || screen.x >= Screen.width || screen.y >= Screen.height) {
				Debug.LogWarning(press + ": failed, off screen at " + at);
				return false;
			}
			RaycastHit hit;
			bool hitSomething = Physics.Raycast(camera.ScreenPointToRay(screen), out hit, 110000f, GUI_PICK_LAYERS);
			PickingContext picking = Camera.main != null ? Camera.main.GetComponent<PickingContext>() : null;
			if (!hitSomething || TappedButton(hit) != button.transform || picking == null || !picking.enabled) {
				Debug.LogWarning(press + ": failed, a tap at " + at + " hits " + (hitSomething ? Path(hit.collider.transform) : "nothing")
					+ (picking == null || !picking.enabled ? " and the game's picking is off" : ""));
				return false;
			}
			// the pointer rests there as in Tap; where the game then counts it over a debug window (the AIViewer's,
			// Main.isMouseOverGUI), its picking takes no tap
			EngineHost.SetMouse(screen, false);
			Tick(3);
			if (Main.isMouseOverGUI()) {
				Debug.LogWarning(press + ": failed, a tap at " + at + " falls on a debug window, where the game's picking takes no tap");
				return false;
			}
			Debug.Log(press + ": tap at " + at);
			EngineHost.TapMouse(screen);
			Tick(2);
			return true;
		}

		static string Path(Transform t) {
			string path = t.name;
			for (Transform p = t.parent; p != null && p.parent != null; p = p.parent) path = p.name + "/" + path;
			return path;
		}

		// The button (its object) that a tap reaches where the GUI picking hit this collider: the collider's parent,
		// or behind a scroll area, which passes a tap on to what lies under it (ScrollTouchArea.HitTestButtonRelease),
		// the parent of the collider hit from just behind it.
		static Transform TappedButton(RaycastHit hit) {
			if (hit.collider.GetComponent<ScrollTouchArea>() == null) return hit.collider.transform.parent;
			RaycastHit behind;
			Vector3 from = new Vector3(hit.point.x, hit.point.y, hit.point.z + 0.01f);
			return Physics.Raycast(from, Vector3.forward, out behind, 110000f, GUI_PICK_LAYERS) ? behind.collider.transform.parent : null;
		}

		// The shown (active) buttons of that name in the menu, in its order, or in the open popups of that type.
		static List<GUIButton> FindButtons(string menu, string buttonName) {
			List<GUIButton> shown = new List<GUIButton>();
			GUIManager.GUI_ELEM_TYPE type;
			if (Enum.TryParse(menu, true, out type) && GUIManager.Instance != null) {
				List<GUIButton> list = GUIManager.Instance.GetButton(type, buttonName);
				if (list != null) {
					foreach (GUIButton b in list) if (b != null && b.gameObject.activeInHierarchy) shown.Add(b);
				}
				if (shown.Count > 0) return shown;
			}
			foreach (Object o in Object.FindObjectsOfType(typeof(PopupBase))) {
				PopupBase popup = (PopupBase)o;
				if (popup.TypePopup != menu) continue;
				foreach (GUIButton b in popup.GetComponentsInChildren<GUIButton>()) {
					if (b.buttonName == buttonName) shown.Add(b);
				}
			}
			return shown;
		}

		static Camera GuiCamera {
			get { return GUIManager.Instance != null ? GUIManager.Instance.GUICamera : (Camera.allCameras.Length > 1 ? Camera.allCameras[1] : null); }
		}

		static bool UnderGui(Transform t) {
			for (; t != null; t = t.parent) if (t.gameObject.tag == "GUI") return true;
			return false;
		}

		public void Key(KeyCode key) {
			EngineHost.PressKey(key);
			Tick(2);
		}

		/// <summary>Clicks the nth IMGUI control drawn with this label (1-based) in the next frame's OnGUI.</summary>
		public void Gui(string label, int n = 1) {
			EngineHost.ClickGUI(label, n);
			Tick(1);
		}

		/// <summary>Types text into the last opened on-screen keyboard and confirms it, as a player would.</summary>
		public void Type(string text) {
			EngineHost.TypeKeyboard(text);
			Tick(1);
		}

		/// <summary>Adds a component by class name on a new scene object, as the editor's scene holds a debug tool.</summary>
		public bool Add(string className) {
			GameObject go = new GameObject(className);
			if (go.AddComponent(className) == null) {
				Object.Destroy(go);
				Debug.LogWarning("[host] add: no component class " + className);
				return false;
			}
			return true;
		}

		/// <summary>Stops (stop) or starts again on the same port (start) the in-process server.</summary>
		public void SetServer(bool running) {
			if (m_server == null) m_server = new GameServer.Server(Console.Out);
			if (running && !m_server.IsRunning) m_server.Start(m_serverPort);
			if (!running) m_server.Stop();
			Debug.Log("[host] server " + (running ? "started" : "stopped"));
		}

		/// <summary>Quits as the player does: OnApplicationQuit, then the server stops.</summary>
		public void Dispose() {
			EngineHost.Quit();
			PlayerPrefs.Save();
			EngineHost.LevelLoadRequested -= OnLevelLoadRequested;
			if (m_server != null) m_server.Stop();
		}
	}
}
