// Test helper: each job runs in a Player process of its own (the scripts keep static state for a
// whole run), against one site's server shared by all tests.
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

static class Host {
	public static readonly string Root = FindRoot();
	static readonly string Config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
	static readonly Lazy<string> site = new Lazy<string>(StartServer);
	public static string Site => site.Value;
	public static string ServerData;

	static string FindRoot() {
		DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(d.FullName, "stubs"))) d = d.Parent;
		return d.FullName;
	}
	public static int FreePort() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}
	public static string Temp() {
		string d = Path.Combine(Path.GetTempPath(), "exhibition-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(d);
		return d;
	}
	public static Process Start(string program, string args, string dir) {
		string dll = Path.Combine(Root, "stubs", program, "bin", Config, "net10.0", program + ".dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dir
		};
		Process p = Process.Start(info);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { p.Kill(); } catch (Exception) { } };
		return p;
	}
	static string StartServer() {
		ServerData = Temp();
		return StartServer(ServerData, out _);
	}
	// A site's server of its own on a free port, serving the player's page folder.
	public static string StartServer(string data, out Process server) {
		string url = "http://127.0.0.1:" + FreePort();
		server = Start("ExhibitionServer", "--urls " + url + " --data \"" + data + "\" --web \"" + Path.Combine(Root, "stubs", "Player", "web") + "\"", Root);
		using HttpClient http = new HttpClient();
		for (int i = 0; i < 200; i++) {
			try { http.GetStringAsync(url + "/exhibition/load/none").Wait(); return url; } catch (Exception) { Thread.Sleep(100); }
		}
		throw new Exception("the server did not start");
	}
	// A project folder of the run's own: the player's web folder, copied.
	public static string Project() {
		string web = Path.Combine(Root, "stubs", "Player", "web"), d = Temp();
		foreach (string f in Directory.GetFiles(web, "*", SearchOption.AllDirectories)) {
			string to = Path.Combine(d, Path.GetRelativePath(web, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		return d;
	}

	// An exhibition saved on the server as the editor would save it.
	public static void Save(DataManager.SpaceData exhibition) {
		using HttpClient http = new HttpClient();
		MultipartFormDataContent form = new MultipartFormDataContent { { new StringContent(DataManager.SerializeToXmlString(exhibition)), "data" } };
		http.PostAsync(Site + "/exhibition/save/" + exhibition.id, form).Result.EnsureSuccessStatusCode();
	}
	// A saved exhibition: a blue wall_n, a red added wall, art1 on wall_n and a tour of two commented points.
	public static DataManager.SpaceData Sample(string id) {
		return new DataManager.SpaceData {
			id = id, space = "dalleren",
			colors = new[] { new DataManager.ColorData("wall_n", new UnityEngine.Color(0, 0, 1, 1)) },
			walls = new[] { new DataManager.WallData { position = new UnityEngine.Vector3(3, 1.5f, 2), scale = new UnityEngine.Vector3(2, 3, 0.2f), rotation = UnityEngine.Quaternion.identity, color = new UnityEngine.Color(1, 0, 0, 1) } },
			art = new[] { new DataManager.ArtData { id = "art1", position = new UnityEngine.Vector3(1, 1.5f, 9.93f), rotation = UnityEngine.Quaternion.Euler(0, 180, 0), size = new UnityEngine.Vector3(120, 80, 2), frame = -1 } },
			tour = new[] {
				new DataManager.TourData { position = new UnityEngine.Vector3(0, 0.9f, -4), rotation = UnityEngine.Quaternion.identity, comment = "one\ntwo" },
				new DataManager.TourData { position = new UnityEngine.Vector3(0, 0.9f, 0), rotation = UnityEngine.Quaternion.identity, comment = "three" } }
		};
	}

	// One Player run: the commands as typed, then the end of input; returns what it printed.
	public static string Run(string commands, string options = "", string project = null) {
		project ??= Project();
		Process p = Start("Player", "--project \"" + project + "\" --site " + Site + " " + options, project);
		Task<string> err = p.StandardError.ReadToEndAsync();
		p.StandardInput.Write(commands.Replace("\r", "") + "\n");
		p.StandardInput.Close();
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return output + err.Result;
	}
	// The editor opened on a page argument, then the commands.
	public static string Edit(string arg, string commands, string options = "", string project = null) {
		return Run("frames 12\n" + commands, "--arg " + arg + " " + options, project);
	}

	// The lines printed right after each time the command was typed.
	public static string[] Answers(string output, string command) {
		string[] lines = output.Split('\n');
		List<string> r = new List<string>();
		for (int i = 0; i + 1 < lines.Length; i++)
			if (lines[i] == "> " + command) r.Add(lines[i + 1]);
		return r.ToArray();
	}
	// All the lines printed after the last time the command was typed, up to the next command.
	public static string[] Block(string output, string command) {
		string[] lines = output.Split('\n');
		int i = Array.LastIndexOf(lines, "> " + command);
		Assert.True(i >= 0, "no " + command + " in:\n" + output);
		return lines.Skip(i + 1).TakeWhile(l => !l.StartsWith("> ")).ToArray();
	}
	public static string Answer(string output, string command) {
		string[] a = Answers(output, command);
		Assert.True(a.Length > 0, "no answer to " + command + " in:\n" + output);
		return a[a.Length - 1];
	}
	// Loads the server's image into the drop box, then drags it from there to the pointer's new place.
	public static string Hang(string art, string size, string to) {
		return "send BrowserCom LoadAsset size=" + size + "&" + art + "\nframes 3\non DropboxAsset\npress\nframes 2\n" + to + "\nframes 3\nrelease\nframes 2\n";
	}
	// The numbers of "key=(x, y, z)" in a dump line.
	public static float[] Vec(string line, string key) {
		Match m = Regex.Match(line, Regex.Escape(key) + @"=\(([^)]*)\)");
		Assert.True(m.Success, key + " not in " + line);
		return m.Groups[1].Value.Split(',').Select(s => float.Parse(s.Trim().Split(':').Last(), CultureInfo.InvariantCulture)).ToArray();
	}
}
