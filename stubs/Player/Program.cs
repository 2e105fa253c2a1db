// Stand-in for the Unity web player and the page around it: builds a scene in code, steps frames at a
// fixed rate, answers the page calls the scripts make, and takes typed commands, one a line, for what a
// user does with mouse, keys and page. The end of input quits.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

static class Player {
	const float Step = 0.02f;
	static string arg = "";
	static readonly System.Collections.Generic.Queue<string> pageAnswers = new System.Collections.Generic.Queue<string>();

	static int Main(string[] args) {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string site = "http://127.0.0.1:5000", scene = "editor", project = Directory.GetCurrentDirectory();
		bool desktop = false, windows = false;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			string v = args[i + 1];
			switch (args[i]) {
				case "--arg": arg = v; break;
				case "--site": site = v.TrimEnd('/'); break;
				case "--platform": desktop = v == "editor" || v == "windows"; windows = v == "windows"; break;
				case "--screen": Screen.width = int.Parse(v.Split('x')[0]); Screen.height = int.Parse(v.Split('x')[1]); break;
				case "--scene": scene = v; break;
				case "--project": project = Path.GetFullPath(v); break;
				case "--culture": CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo(v); break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		// The page's folder holds the player, its bundles (Resources/*.unity3d) and settings.txt.
		Directory.SetCurrentDirectory(project);
		Application.runningOn = windows ? RuntimePlatform.WindowsEditor : desktop ? RuntimePlatform.OSXEditor : RuntimePlatform.OSXWebPlayer;
		Application.data = desktop ? Path.Combine(project, "Assets") : site;
		Application.url = desktop ? "" : site + "/";
		Application.page = Page;
		UnityEngine.Resources.folder = Path.Combine(project, "Assets", "Resources");
		PlayerPrefs.file = Path.Combine(project, "PlayerPrefs.txt");
		Engine.beforeFrame = () => {
			while (pageAnswers.Count > 0) Send("BrowserCom", "ExternalArg_show", pageAnswers.Dequeue());
		};

		Engine.loading = true;
		if (scene == "display") Scenes.Display();
		else if (scene == "tools") Scenes.Tools();
		else Scenes.Editor();
		Engine.EndLoading();

		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			try { Command(line); } catch (Exception e) { Console.WriteLine("error: " + e.Message); }
		}
		Engine.Quit();
		return 0;
	}

	// The page: it answers GUI.GetArg on the next frame and prints every other call.
	static void Page(string function, object[] args) {
		if (function == "GUI.GetArg") pageAnswers.Enqueue(arg);
		else Console.WriteLine("page: " + function + "(" + string.Join(", ", args) + ")");
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(Step); }

	static void Command(string line) {
		string[] w = line.Split(new[] { ' ' }, 4);
		string rest = line.Substring(w[0].Length).Trim();
		switch (w[0]) {
			case "mouse": Input.mouse = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0); break;
			case "on": Input.mouse = ScreenPoint(Find(rest)); Console.WriteLine("mouse " + Input.mouse.ToString("F0")); break;
			case "press": Input.Press(true); break;
			case "release": Input.Press(false); break;
			case "click": Input.Press(true); Frames(1); Input.Press(false); Frames(1); break;
			case "key": Input.Key(rest, true); break;
			case "keyup": Input.Key(rest, false); break;
			case "axis": Input.axes[w[1]] = float.Parse(w[2]); break;
			case "frames": Frames(int.Parse(w[1])); break;
			case "seconds": Frames((int)Math.Round(float.Parse(w[1]) / Step)); break;
			case "sleep": Thread.Sleep(int.Parse(w[1])); break;
			case "send": Send(w[1], w[2], w.Length > 3 ? w[3].Replace("\\n", "\n") : null); break;
			case "log": Console.WriteLine(BrowserCom.devOut == null ? "" : BrowserCom.devOut.text.TrimEnd('\n')); break;
			case "dump": Console.WriteLine(Dump(Find(rest))); break;
			case "get": Console.WriteLine(Format(Get(w[1], w[2]))); break;
			case "tagged": Console.WriteLine(string.Join(" ", GameObject.FindGameObjectsWithTag(rest).Select(g => g.name))); break;
			case "lines":
				foreach (Line l in GL.lines) Console.WriteLine("GL " + l);
				foreach (Line l in UnityEngine.Debug.lines) Console.WriteLine("Debug " + l);
				Console.WriteLine(GL.meshes.Count + " meshes");
				break;
			case "gui": foreach (string s in UnityEngine.GUILayout.items) Console.WriteLine(s); break;
			default: Console.WriteLine("unknown command " + w[0]); break;
		}
	}

	// The page's SendMessage: a text argument is turned into the number, flag or "x,y,z" vector the method takes.
	static void Send(string target, string method, string text) {
		GameObject g = GameObject.Find(target);
		if (g == null) { Console.WriteLine("no object " + target); return; }
		object value = text;
		foreach (Component c in g.GetComponents(typeof(MonoBehaviour))) {
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// The page's SendMessage in the Unity web player passes only a string or a number, or
			// no value, so turning the text into a flag, another convertible type or an "x,y,z"
			// Vector3 goes beyond what that page can send.
			if (m != null && m.GetParameters().Length == 1 && text != null && m.GetParameters()[0].ParameterType != typeof(string))
				value = m.GetParameters()[0].ParameterType != typeof(Vector3) ? Convert.ChangeType(text, m.GetParameters()[0].ParameterType)
					: new Vector3(float.Parse(text.Split(',')[0]), float.Parse(text.Split(',')[1]), float.Parse(text.Split(',')[2]));
		}
		if (text == null) g.SendMessage(method);
		else g.SendMessage(method, value);
	}

	// An object by name or by path "a/b/c" from an object named a, roots first, active or not.
	static GameObject Find(string path) {
		string[] p = path.Split('/');
		foreach (GameObject g in Engine.Live().Where(x => x.name == p[0]).OrderBy(x => x.transform.parent != null)) {
			Transform t = g.transform;
			for (int i = 1; i < p.Length && t != null; i++) t = t.Find(p[i]);
			if (t != null) return t.gameObject;
		}
		throw new Exception("no object " + path);
	}

	// A GUI texture's centre, else where the frontmost enabled camera sees the object.
	static Vector3 ScreenPoint(GameObject g) {
		if (g.guiTexture != null) {
			Rect r = g.guiTexture.GetScreenRect();
			return new Vector3((int)(r.x + r.width / 2), (int)(r.y + r.height / 2), 0);
		}
		Camera c = Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(x => x.enabled).OrderBy(x => x.depth).Last();
		Vector3 p = c.WorldToScreenPoint(g.transform.position);
		return new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), 0);
	}

	static string Dump(GameObject g) {
		Transform t = g.transform;
		string s = g.name + " active=" + g.active + " layer=" + g.layer + " tag=" + g.tag + " pos=" + t.position.ToString("F2")
			+ " rot=" + t.eulerAngles.ToString("F1") + " scale=" + t.localScale.ToString("F2");
		if (g.renderer != null) s += " color=" + g.renderer.material.color;
		if (g.guiTexture != null) s += " rect=" + g.guiTexture.GetScreenRect() + " texture=" + (g.guiTexture.texture == null ? "none" : g.guiTexture.texture.name) + " gcolor=" + g.guiTexture.color + " enabled=" + g.guiTexture.enabled;
		if (g.guiText != null) s += " text=\"" + g.guiText.text.Replace("\n", "\\n") + "\" enabled=" + g.guiText.enabled;
		return s;
	}

	// "<object> <Component>.<member>[.<member>...]": a field or property, private ones too; "-" for a static.
	static object Get(string target, string path) {
		string[] p = path.Split('.');
		object o;
		if (target == "-") o = null;
		else {
			o = Find(target).GetComponents(typeof(Component)).FirstOrDefault(c => c.GetType().Name == p[0]);
			if (o == null) throw new Exception("no component " + p[0]);
		}
		Type type = o == null ? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(x => x.Name == p[0]) : o.GetType();
		for (int i = 1; i < p.Length; i++) {
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			FieldInfo f = type.GetField(p[i], all);
			PropertyInfo pr = f == null ? type.GetProperty(p[i], all) : null;
			if (f == null && pr == null) throw new Exception("no member " + p[i]);
			o = f != null ? f.GetValue(o) : pr.GetValue(o);
			if (o == null) return null;
			type = o.GetType();
		}
		return o;
	}

	static string Format(object o) {
		if (o == null) return "null";
		if (o is Object) return ((Object)o) ? ((Object)o).name : "null";
		if (o is string || o.GetType().IsPrimitive || o.GetType().IsEnum) return o.ToString();
		if (o is IEnumerable) return "[" + string.Join(", ", ((IEnumerable)o).Cast<object>().Select(Format)) + "]";
		MethodInfo ts = o.GetType().GetMethod("ToString", Type.EmptyTypes);
		if (ts.DeclaringType != typeof(ValueType) && ts.DeclaringType != typeof(object)) return o.ToString();
		return "{" + string.Join(", ", o.GetType().GetFields().Select(f => f.Name + "=" + Format(f.GetValue(o)))) + "}";
	}
}
