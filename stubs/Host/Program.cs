// Stand-in for the Unity player: the program's start (see UnityPlayer.cs). Everything the game logs goes to
// standard output. Usage:
//   Host [--server http://127.0.0.1:P] [--home DIR] [--frames N] [--fps N] [--script FILE] [command ...]
// Without commands it runs --frames frames (default 600) and exits. Commands, one a line in FILE or one an
// argument ('#' starts a comment):
//   wait N                  tick N frames
//   press <menu> <button> [N]  a GUI button by menu (GUIManager.GUI_ELEM_TYPE name or popup type) and buttonName:
//                           the Nth shown button of that name (1-based; without N the last)
//   tap X Y | tap <object>  a tap on a screen point (pixels, origin bottom-left) or on a named scene object
//   drag X1 Y1 X2 Y2        a finger down at the first point, moved, lifted at the second
//   wheel N                 the mouse wheel turned N notches (negative: the other way)
//   key <KeyCode>           a key pressed and released
//   gui <label> [N]         the Nth IMGUI button (toggle, toolbar entry) drawn with this label clicked (default
//                           1); the label is taken as written after "gui ", leading spaces included
//   field <label>|<text>    text typed into the IMGUI text field drawn after that label
//   type <text>             text typed into the open on-screen keyboard, then confirmed (done)
//   add <ComponentClass>    a component added to the scene (a debug tool)
//   until <text>            tick until a logged line holds text (fails at the frame cap)
//   frames N                no frame past N in all
//   server stop|start       the in-process server stopped / started again on its port
// The exit code is 1 when a command fails (an object or button not found, an 'until' not met).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Host {
	public static class Program {
		const int DEFAULT_FRAMES = 600;
		const int DEFAULT_SCRIPT_FRAMES = 18000;
		const int DEFAULT_FPS = 120;
		// frames a dragging finger rests down before it moves (past the picking's delay for a camera drag)
		const int DRAG_HOLD_FRAMES = 10;

		public static int Main(string[] args) {
			string server = null, home = null, scriptFile = null;
			int frames = -1, fps = DEFAULT_FPS;
			List<string> commands = new List<string>();
			for (int i = 0; i < args.Length; i++) {
				string a = args[i];
				bool hasValue = i + 1 < args.Length;
				if (a == "--server" && hasValue) server = args[++i];
				else if (a == "--home" && hasValue) home = args[++i];
				else if (a == "--frames" && hasValue) frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
				else if (a == "--fps" && hasValue) fps = int.Parse(args[++i], CultureInfo.InvariantCulture);
				else if (a == "--script" && hasValue) scriptFile = args[++i];
				else if (a.StartsWith("--")) { Console.Error.WriteLine("unknown option " + a + " (see the top of stubs/Host/Program.cs)"); return 2; }
				else commands.Add(a);
			}
			if (scriptFile != null) commands.InsertRange(0, File.ReadAllLines(scriptFile));

			LogWatcher log = new LogWatcher(Console.Out);
			Console.SetOut(log);
			using (UnityPlayer player = new UnityPlayer(server, home)) {
				player.Fps = fps;
				player.FrameCap = frames >= 0 ? frames : (commands.Count > 0 ? DEFAULT_SCRIPT_FRAMES : DEFAULT_FRAMES);
				player.Launch();
				if (commands.Count == 0) {
					player.Tick(player.FrameCap);
				} else {
					foreach (string line in commands) {
						if (player.Stopped) break;
						if (!Run(player, log, line.Trim())) {
							Debug.Log("[host] failed: " + line.Trim() + " (frame " + player.Frame + ")");
							return Exit(player, 1);
						}
					}
				}
				return Exit(player, 0);
			}
		}

		static int Exit(UnityPlayer player, int code) {
			Debug.Log("[host] stop at frame " + player.Frame + (EngineHost.QuitRequested ? " (Application.Quit)" : ""));
			return code;
		}

		// One script command; false when it fails.
		static bool Run(UnityPlayer player, LogWatcher log, string line) {
			if (line.Length == 0 || line.StartsWith("#")) return true;
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Debug.Log("[host] > " + line);
			switch (verb) {
				case "wait":
					player.Tick(int.Parse(rest, CultureInfo.InvariantCulture));
					return true;
				case "frames":
					player.FrameCap = int.Parse(rest, CultureInfo.InvariantCulture);
					return true;
				case "press":
					int n;
					if (words.Length == 3 && int.TryParse(words[2], NumberStyles.None, CultureInfo.InvariantCulture, out n) && n > 0) return player.Press(words[0], words[1], n);
					return words.Length == 2 && player.Press(words[0], words[1]);
				case "tap":
					float x, y;
					if (words.Length == 2 && float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
						player.Tap(new Vector2(x, y));
						return true;
					}
					return player.Tap(rest);
				case "drag": {
					float[] p = new float[4];
					if (words.Length != 4) return false;
					for (int i = 0; i < 4; i++) {
						if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out p[i])) return false;
					}
					player.Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]), DRAG_HOLD_FRAMES);
					return true;
				}
				case "wheel":
					int notches;
					if (!int.TryParse(rest, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out notches)) return false;
					player.Wheel(notches);
					return true;
				case "key":
					KeyCode key;
					if (!Enum.TryParse(rest, true, out key)) return false;
					player.Key(key);
					return true;
				case "gui": {
					// the label as written (leading spaces kept), then an optional N
					string label = space < 0 ? "" : line.Substring(space + 1);
					int last = label.LastIndexOf(' '), nth;
					if (last > 0 && int.TryParse(label.Substring(last + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth) && nth > 0) {
						player.Gui(label.Substring(0, last), nth);
					} else {
						player.Gui(label);
					}
					return true;
				}
				case "type":
					player.Type(rest);
					return true;
				case "field": {
					int bar = rest.IndexOf('|');
					if (bar < 0) return false;
					EngineHost.TypeGUI(rest.Substring(0, bar), rest.Substring(bar + 1));
					return true;
				}
				case "add":
					return player.Add(rest);
				case "until":
					log.Seen = false;
					log.Needle = rest;
					bool seen = player.RunUntil(() => log.Seen);
					log.Needle = null;
					return seen;
				case "server":
					if (rest != "stop" && rest != "start") return false;
					player.SetServer(rest == "start");
					return true;
				default:
					Debug.LogWarning("[host] unknown command " + verb);
					return false;
			}
		}
	}

	/// <summary>Standard output, watched line by line for the text an 'until' waits for (and kept in Lines when
	/// that is set).</summary>
	public sealed class LogWatcher : TextWriter {
		readonly TextWriter m_out;
		readonly StringBuilder m_line = new StringBuilder();
		readonly object m_lock = new object();
		volatile string m_needle;
		volatile bool m_seen;

		public LogWatcher(TextWriter output) { m_out = output; }

		public override Encoding Encoding { get { return m_out.Encoding; } }
		public string Needle { get { return m_needle; } set { m_needle = value; } }
		public bool Seen { get { return m_seen; } set { m_seen = value; } }
		/// <summary>Every complete line written from now on (null: none kept); locked while a line is added.</summary>
		public List<string> Lines { get; set; }

		public override void Write(char value) {
			lock (m_lock) {
				m_out.Write(value);
				Watch(value);
			}
		}

		public override void Write(string value) {
			if (value == null) return;
			lock (m_lock) {
				m_out.Write(value);
				foreach (char c in value) Watch(c);
			}
		}

		void Watch(char c) {
			if (m_needle == null && Lines == null) return;
			if (c == '\n') {
				string line = m_line.ToString().TrimEnd('\r');
				if (m_needle != null && line.Contains(m_needle)) m_seen = true;
				List<string> lines = Lines;
				if (lines != null) lock (lines) lines.Add(line);
				m_line.Clear();
			} else {
				m_line.Append(c);
			}
		}

		public override void Flush() { m_out.Flush(); }
	}
}
