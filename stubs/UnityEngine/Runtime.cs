// Stand-in for the Unity engine's runtime services (not rebuilt): time, keyboard input, the log on
// stdout, application paths under GAME_DATA, PlayerPrefs in a file there, screen and quality settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {

	public static class Time {
		public static float timeScale = 1f;
		public static float unscaledDeltaTime { get; private set; }
		public static float deltaTime { get { return unscaledDeltaTime * timeScale; } }
		public static float unscaledTime { get; private set; }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance() {
			// Every frame counts as exactly 1/60 s whatever the wall clock says, unlike Unity,
			// which measures the real frame time.
			unscaledDeltaTime = 1f / 60f;
			unscaledTime += unscaledDeltaTime;
			time += deltaTime;
			frameCount++;
		}
	}

	public static class Input {
		public static bool GetKey(KeyCode key) { return EngineHost.keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return EngineHost.keysUp.Contains(key); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public enum RuntimePlatform {
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXDashboardPlayer = 4,
		WindowsEditor = 7,
		LinuxPlayer = 13,
	}

	public static class Application {
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static string loadedLevelName { get; internal set; }
		/// <summary>
		/// This is always LinuxPlayer whatever the machine, while Unity reports the platform
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>The folder named by GAME_DATA (default ./GameData), created on use.</summary>
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("GAME_DATA");
				if (string.IsNullOrEmpty(path)) path = "GameData";
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>
		/// This is the same folder as persistentDataPath. In Unity, dataPath is the game's own data
		/// folder, a different place.
		/// </summary>
		public static string dataPath { get { return persistentDataPath; } }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }
	}

	public static class Screen {
		public static int width = 1920;
		public static int height = 1080;
		public static bool showCursor = true;
	}

	public static class QualitySettings {
		public static int antiAliasing;
		public static int vSyncCount;
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	/// <summary>Kept in GAME_DATA/PlayerPrefs.txt, one "key=i:1", "key=f:0.5" or "key=s:text" a line.</summary>
	public static class PlayerPrefs {
		private static Dictionary<string, string> values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath)) {
						foreach (string line in File.ReadAllLines(FilePath)) {
							int eq = line.IndexOf('=');
							if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
						}
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = "s:" + value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) {
			string v;
			return Values.TryGetValue(key, out v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
		}
		public static string GetString(string key, string defaultValue) {
			string v;
			return Values.TryGetValue(key, out v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
		}
		public static void Save() {
			if (values == null) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in values) sb.Append(pair.Key).Append('=').Append(pair.Value.Replace("\n", "\\n")).Append('\n');
			File.WriteAllText(FilePath, sb.ToString());
		}
	}

	/// <summary>There are no asset bundles here: what is not registered by the game's scene code is missing.</summary>
	public static class Resources {
		private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static void Register(string path, Object asset) { assets[path] = asset; }
		public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static T[] LoadAll<T>(string path) where T : Object {
			List<T> list = new List<T>();
			foreach (KeyValuePair<string, Object> pair in assets) {
				if ((pair.Key == path || pair.Key.StartsWith(path + "/")) && pair.Value is T t) list.Add(t);
			}
			return list.ToArray();
		}
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
		Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
		KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310,
	}
}
