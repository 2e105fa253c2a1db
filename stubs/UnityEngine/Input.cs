// Stand-in for the Unity engine's input, screen, time, application, player prefs, debug output and
// immediate-mode GUI layout, written from what the project's scripts call. The host sets what the user does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Input {
		internal static Vector3 mouse;
		internal static bool held, down, up;
		internal static readonly HashSet<string> keys = new HashSet<string>(), keysDown = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Only button 0 is ever reported, so any other button reads as up; Unity also reports
		/// buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		/// <summary>
		/// A key name that is not known gives false here, where Unity throws an ArgumentException.
		/// </summary>
		public static bool GetKey(string name) { return keys.Contains(name); }
		public static bool GetKeyDown(string name) { return keysDown.Contains(name); }
		/// <summary>
		/// An axis that was never set gives 0 here, where Unity throws for an axis not set up in
		/// its input manager.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }
		internal static void Press(bool press) { if (press) { held = down = true; } else { held = false; up = true; } }
		internal static void Key(string name, bool press) {
			if (!press) keys.Remove(name);
			else if (keys.Add(name)) keysDown.Add(name);
		}
		internal static void EndFrame() { down = up = false; keysDown.Clear(); }
	}

	public static class Screen {
		public static int width = 1024, height = 768;
	}

	public static class Time {
		/// <summary>
		/// These are plain fields that nothing in this stub advances; in Unity deltaTime and time
		/// are read-only and updated each frame.
		/// </summary>
		public static float deltaTime, time, timeScale = 1, fixedDeltaTime = 0.02f;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7 }

	public static class Application {
		internal static RuntimePlatform runningOn = RuntimePlatform.OSXWebPlayer;
		internal static string data = "", url = "";
		internal static Action<string, object[]> page;
		public static RuntimePlatform platform { get { return runningOn; } }
		public static bool isEditor { get { return runningOn == RuntimePlatform.OSXEditor || runningOn == RuntimePlatform.WindowsEditor; } }
		public static string dataPath { get { return data; } }
		public static string absoluteURL { get { return url; } }
		public static void ExternalCall(string functionName, params object[] args) { if (page != null) page(functionName, args); }
		// Loads the scene object the host registered under that name, or under "<bundle file>/<name>" once
		// that bundle is loaded.
		public static void LoadLevelAdditive(string name) {
			Object scene = null;
			if (Engine.assets.TryGetValue(name, out scene) || AssetBundle.loaded.Any(b => Engine.assets.TryGetValue(b + "/" + name, out scene))) Object.Instantiate(scene).name = name;
			else Debug.Log("Level '" + name + "' couldn't be loaded");
		}
	}

	// Kept in a file, one "key=value" a line.
	public static class PlayerPrefs {
		internal static string file;
		static Dictionary<string, string> values;
		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					if (file != null && File.Exists(file))
						foreach (string l in File.ReadAllLines(file)) {
							int i = l.IndexOf('=');
							if (i > 0) values[l.Substring(0, i)] = l.Substring(i + 1);
						}
				}
				return values;
			}
		}
		static void Set(string key, string value) {
			Values[key] = value;
			if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static float GetFloat(string key) { return HasKey(key) ? float.Parse(Values[key], System.Globalization.CultureInfo.InvariantCulture) : 0; }
		public static int GetInt(string key) { return HasKey(key) ? int.Parse(Values[key]) : 0; }
	}

	public static class Debug {
		internal static readonly List<Line> lines = new List<Line>();
		public static void Log(object message) { Engine.output(message == null ? "Null" : message.ToString()); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { lines.Add(new Line { from = start, to = end, color = color }); }
	}

	// Immediate-mode layout from the top left: rows go down, a horizontal group goes right. A button is
	// true in the frame a click lands in it.
	public static class GUILayout {
		internal static readonly List<string> items = new List<string>();
		static float x, y, rowHeight;
		static bool horizontal;
		internal static void Reset() { x = y = rowHeight = 0; horizontal = false; }
		static Rect Place(float w, float h) {
			Rect r = new Rect(x, y, w, h);
			if (horizontal) { x += w; rowHeight = Math.Max(rowHeight, h); } else y += h;
			return r;
		}
		public static void Space(float pixels) { if (horizontal) x += pixels; else y += pixels; }
		public static void BeginHorizontal() { horizontal = true; rowHeight = 0; }
		public static void EndHorizontal() { horizontal = false; x = 0; y += rowHeight; }
		public static void Label(string text) { items.Add("Label \"" + text + "\" " + Place(8 * text.Length + 8, 20)); }
		public static bool Button(string text) {
			// This button is true in the frame the mouse is pressed inside it, while Unity's
			// button is true when the mouse is released inside it.
			Rect r = Place(8 * text.Length + 16, 20);
			items.Add("Button \"" + text + "\" " + r);
			Vector3 m = Input.mousePosition;
			return Input.GetMouseButtonDown(0) && r.Contains(new Vector2(m.x, Screen.height - m.y));
		}
	}
}
