// The display client: it connects to the socket relay, mirrors what the editor hangs and colours, and
// keeps its camera. The relay's port is fixed, so these tests stay in this one class.
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class DisplayTests {
	/// <summary>
	/// Status reads the display's connection text; Walls is the dump prefix to which a wall name is
	/// appended.
	/// </summary>
	const string Status = "get - SocketListener.networkStatus", Walls = "dump DallerenBase/Meshes/walls/";

	static Process Player(string options) {
		string project = Host.Project();
		Process p = Host.Start("Player", "--project \"" + project + "\" --site " + Host.Site + " " + options, project);
		// Standard error is drained in the background so a chatty player cannot block on a full
		// pipe while the test only reads standard output.
		p.StandardError.ReadToEndAsync();
		return p;
	}
	// Types the commands and returns what the player printed for them.
	static string Do(Process p, string commands) {
		// A trailing "sleep 0" marks the end of the batch: reading stops at its echo, so each call
		// collects only this batch's output.
		p.StandardInput.Write(commands + "\nsleep 0\n");
		StringBuilder b = new StringBuilder();
		// A null line means the player exited before the marker, so the output gathered so far is
		// thrown with the error.
		for (string l; (l = p.StandardOutput.ReadLine()) != "> sleep 0";) b.AppendLine(l ?? throw new Exception("player ended:\n" + b));
		return b.ToString();
	}
	// The relay, once the port is free.
	static Process Relay() {
		// Each try starts a new relay; one that prints a line is taken to be listening, and after
		// 51 tries the last one is returned whatever it printed, with 200 ms between tries.
		for (int i = 0; ; i++) {
			Process r = Host.Start("SocketRelay", "", Host.Root);
			if (r.StandardOutput.ReadLine() != null || i == 50) return r;
			Thread.Sleep(200);
		}
	}
	// Another client of the relay writes zero-terminated messages.
	static void Write(string messages) {
		using TcpClient c = new TcpClient("127.0.0.1", 2229);
		// Both messages go out in one write, so the display has to split the stream on the zero
		// bytes itself.
		c.GetStream().Write(Encoding.ASCII.GetBytes(messages));
	}
	/// <summary>
	/// Lazily matches from "pos=" up to the end of the scale group, so two dumps compare on
	/// position, rotation and scale alone.
	/// </summary>
	static string Pose(string dump) { return Regex.Match(dump, @"pos=.*?scale=\([^)]*\)").Value; }
	static string Colour(string dump) { return Regex.Match(dump, "color=.*").Value; }

	[Fact]
	public void TheDisplayRetriesUntilTheRelayIsUpHandsOnEachMessageInAnyLocaleAndReconnects() {
		// The Danish culture uses a comma as its decimal mark, so the colour checks below show
		// that messages and dumps do not depend on the locale.
		Process d = Player("--scene display --culture da-DK"), relay = null;
		try {
			// With no relay the retry count in the status goes from 0 to 1 between frame 59 and
			// frame 60.
			string o = Do(d, "frames 59\n" + Status + "\nframes 1\n" + Status);
			Assert.Equal(new[] { "Connection refused. (0)", "Connection refused. (1)" }, Host.Answers(o, Status));
			relay = Relay();
			// After the relay comes up, 59 more frames still show the old refusal and two more
			// show a live connection.
			o = Do(d, "frames 59\n" + Status + "\nframes 2\n" + Status);
			Assert.Equal(new[] { "Connection refused. (1)", "Connected to 127.0.0.1 : 2229" }, Host.Answers(o, Status));
			// Colour components are separated by "x": wall_n gets (1, 0.5, 0) and wall_s pure
			// green.
			Write("Color:wall_n:1x0.5x0\0Color:wall_s:0x1x0\0");
			o = Do(d, "sleep 300\nframes 1\n" + Walls + "wall_n\n" + Walls + "wall_s");
			Assert.Equal("color=RGBA(1.000, 0.500, 0.000, 1.000)", Colour(Host.Answer(o, Walls + "wall_n")));
			Assert.Equal("color=RGBA(0.000, 1.000, 0.000, 1.000)", Colour(Host.Answer(o, Walls + "wall_s")));

			// The relay closes and comes back: the display connects again.
			relay.Kill(); relay.WaitForExit();
			relay = Relay();
			Do(d, "frames 65");
			Write("Color:wall_s:0x0x1\0");
			o = Do(d, "sleep 300\nframes 1\n" + Walls + "wall_s");
			Assert.Equal("color=RGBA(0.000, 0.000, 1.000, 1.000)", Colour(Host.Answer(o, Walls + "wall_s")));
		} finally { d.Kill(); relay?.Kill(); relay?.WaitForExit(); }
	}

	[Fact]
	public void TheDisplayMirrorsTheArtAndWallColoursOfTheEditor() {
		DataManager.SpaceData ex = new DataManager.SpaceData {
			id = "mirror", space = "dalleren",
			colors = new[] { new DataManager.ColorData("wall_n", new Color(0.5f, 0.25f, 1, 1)) },
			art = new[] { new DataManager.ArtData { id = "art1", position = new Vector3(1, 1.5f, 9.9f), rotation = Quaternion.Euler(0, 180, 0), size = new Vector3(120, 80, 2), frame = -1 } }
		};
		Host.Save(ex);
		// The relay starts before the display, so the display can connect on its first attempt.
		Process relay = Relay(), d = Player("--scene display"), e = null;
		try {
			Do(d, "frames 2");
			// An Artwork message puts art3 under ArtRoot without any editor running; it stands for
			// art left over before the editor resets the display.
			Write("Artwork:art3:0x1x-9.9:1x1x1:0\0Color:wall_e:0x0x1\0");
			Assert.StartsWith("art3 ", Host.Answer(Do(d, "sleep 300\nframes 2\ndump ArtRoot/art3"), "dump ArtRoot/art3"));

			// Opening the exhibition resets the display, then sends its colours and art.
			e = Player("--arg exhibition/edit/mirror");
			Do(e, "frames 12\nseconds 2");
			string o = Do(d, "sleep 300\nframes 2\ndump ArtRoot/art1\ndump ArtRoot/art3\n" + Walls + "wall_n\n" + Walls + "wall_e");
			// The size of 120 x 80 becomes a scale of 1.20 x 0.80, so centimetres turn into
			// metres, and the depth scale is always 1.
			Assert.Equal("pos=(1.00, 1.50, 9.90) rot=(0.0, 180.0, 0.0) scale=(1.20, 0.80, 1.00)", Pose(Host.Answer(o, "dump ArtRoot/art1")));
			Assert.StartsWith("error", Host.Answer(o, "dump ArtRoot/art3"));
			Assert.Equal("color=RGBA(0.500, 0.250, 1.000, 1.000)", Colour(Host.Answer(o, Walls + "wall_n")));
			Assert.Equal("color=RGBA(1.000, 0.992, 0.949, 1.000)", Colour(Host.Answer(o, Walls + "wall_e")));

			// Hang art2, move it to another wall, take art1 down and colour a wall.
			string eo = Do(e, "send BrowserCom LoadAsset size=80x120&art2\nframes 5\non DropboxAsset\npress\nframes 2\non hang_e\nframes 5\nrelease\nframes 5"
				+ "\non art2\npress\nframes 2\non hang_w\nframes 5\nrelease\nframes 5\non art1\npress\nframes 2\non FIND_art_bg\nframes 5\nrelease\nframes 5"
				+ "\non ColorPicker\npress\nframes 2\non wall_e\nframes 3\nrelease\nframes 3\ndump art2\ndump wall_e\ntagged Artwork");
			Assert.Equal("art2", Host.Answer(eo, "tagged Artwork"));
			o = Do(d, "sleep 300\nframes 2\ndump ArtRoot/art2\ndump ArtRoot/art1\n" + Walls + "wall_e");
			// Moving art2 to hang_w turns it to 90 degrees, and the display must copy that exact
			// pose.
			Assert.Contains("rot=(0.0, 90.0, 0.0)", Host.Answer(eo, "dump art2"));
			Assert.Equal(Pose(Host.Answer(eo, "dump art2")), Pose(Host.Answer(o, "dump ArtRoot/art2")));
			Assert.StartsWith("error", Host.Answer(o, "dump ArtRoot/art1"));
			Assert.Equal(Colour(Host.Answer(eo, "dump wall_e")), Colour(Host.Answer(o, Walls + "wall_e")));
			// This check fails if wall_e kept the default colour restored at opening.
			Assert.DoesNotContain("1.000, 0.992", Colour(Host.Answer(o, Walls + "wall_e")));
		} finally { relay.Kill(); relay.WaitForExit(); d.Kill(); e?.Kill(); }
	}

	[Fact]
	public void TheDisplayCameraMovesTurnsHidesTheBuildingAndKeepsItAll() {
		string project = Host.Project(), cam = "dump DisplayCamera";
		// Both camera axes held for 50 frames give (5, 1.6, -3); with shift held, 50 more frames
		// of camV lift y by 5 to 6.6; right then left cancel out and a second left leaves a single
		// 90-degree turn, hence 270.
		string o = Host.Run("axis camH 1\naxis camV 1\nframes 50\n" + cam + "\naxis camH 0\nkey left shift\nframes 50\naxis camV 0"
			+ "\nkey right\nframes 1\nkeyup right\nkey left\nframes 1\nkeyup left\nkey left\nframes 1\n" + cam + "\nkey h\nframes 1\ndump DallerenBase", "--scene display", project);
		Assert.Equal(new[] { 5f, 1.6f, -3f }, Host.Vec(Host.Answers(o, cam)[0], "pos"));
		string pose = Pose(Host.Answer(o, cam));
		Assert.Equal("pos=(5.00, 6.60, -3.00) rot=(0.0, 270.0, 0.0) scale=(1.00, 1.00, 1.00)", pose);
		Assert.Contains("active=False", Host.Answer(o, "dump DallerenBase"));

		// A second run in the same project folder must restore the camera pose and the hidden
		// building kept from the first run.
		o = Host.Run("frames 1\n" + cam + "\ndump DallerenBase", "--scene display", project);
		Assert.Equal(pose, Pose(Host.Answer(o, cam)));
		Assert.Contains("active=False", Host.Answer(o, "dump DallerenBase"));
	}
}
