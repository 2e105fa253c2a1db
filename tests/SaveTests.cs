// Saving an exhibition to the server (or the desktop's disk) and opening it again.
using System.Diagnostics;

/// <summary>
/// Saved files are read back from Host.ServerData, named after the last part of the exhibition
/// path.
/// </summary>
public class SaveTests {
	// An added wall coloured blue from the palette, art2 hung on wall_n and a commented tour point.
	static readonly string Make = "on AddWall\npress\nframes 2\nmouse 512 300\nframes 5\nrelease\nframes 3\nmouse 746 50\npress\nframes 2\nmouse 488 340\nframes 2\nrelease\nframes 2\n"
		+ Host.Hang("art2", "80x120", "on hang_n") + "on Pov\nclick\nseconds 1.6\non Tour2\nclick\nframes 1\nsend BrowserCom ExternalComment_add hello\\nworld\nframes 1\n";
	const string Saved = "SavedToServer_Callback() : Data Saved";

	[Fact]
	public void TheSaveButtonAndThePagePostTheExhibitionAndItsSnapshot() {
		string o = Host.Edit("exhibition/edit/save-both", Make + "on Save\nclick\nframes 8\nsend BrowserCom ExternalSave\nframes 8\nlog");
		// Split gives one more piece than there are matches, so this counts exactly two callbacks,
		// one for each way of saving.
		Assert.Equal(2, o.Split(Saved).Length - 1);
		string xml = File.ReadAllText(Path.Combine(Host.ServerData, "save-both.xml"));
		Assert.Contains("<walls><WallData><position><x>0</x><y>1.5</y>", xml);
		Assert.Contains("<color><r>0</r><g>0</g><b>1</b><a>1</a></color></WallData>", xml);
		Assert.Contains("<art><ArtData><id>art2</id>", xml);
		// The command sends hello, a backslash, n and world; the saved comment holds a real line
		// break.
		Assert.Contains("<comment>hello\nworld</comment>", xml);
		Assert.Contains("<ColorData><name>wall_n</name>", xml);
		byte[] png = File.ReadAllBytes(Path.Combine(Host.ServerData, "save-both.png"));
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
		// After the 8-byte signature and the IHDR chunk's length and type, bytes 16 to 23 are the
		// width and height as big-endian 32-bit numbers: 0x400 by 0x300, a 1024×768 snapshot.
		Assert.Equal(new byte[] { 0, 0, 4, 0, 0, 0, 3, 0 }, png.Skip(16).Take(8));
	}

	[Fact]
	public void ASaveTheServerFailsIsLogged() {
		string site = Host.StartServer(Host.Temp(), out Process server), project = Host.Project();
		Process p = Host.Start("Player", "--project \"" + project + "\" --site " + site + " --arg exhibition/edit/save-fail", project);
		// The sleep leaves a gap after the exhibition has loaded, in which the server is stopped
		// before the save is sent.
		p.StandardInput.Write("frames 12\nsleep 1000\nsend BrowserCom ExternalSave\nframes 8\nlog\n");
		p.StandardInput.Close();
		// Reading up to the sleep's echo makes the kill land inside that gap, and WaitForExit
		// makes sure the connection is refused by the time the save goes out.
		while (p.StandardOutput.ReadLine() != "> sleep 1000") { }
		server.Kill();
		server.WaitForExit();
		string o = p.StandardOutput.ReadToEnd();
		Assert.Contains("Falied. /exhibition/save/save-fail, _www.error= Connection refused", o);
		Assert.DoesNotContain(Saved, o);
		Assert.DoesNotContain("Exception", o);
	}

	[Fact]
	public void ASavedExhibitionOpensAgainAsItWasAndSavesAgainWithItsWalls() {
		Host.Edit("exhibition/edit/save-again", Make + "on Save\nclick\nframes 8");
		// The second run only loads and saves again, so the wall in its XML can only come from the
		// loaded exhibition.
		string o = Host.Edit("exhibition/edit/save-again", "frames 5\nsend BrowserCom ExternalSave\nframes 8\nlog");
		Assert.Contains(Saved, o);
		Assert.Contains("<walls><WallData><position><x>0</x><y>1.5</y>", File.ReadAllText(Path.Combine(Host.ServerData, "save-again.xml")));
	}

	[Fact]
	public void OnTheDesktopSavingWritesTheSnapshotAndOpeningReadsTheDataFolder() {
		string p = Host.Project();
		Directory.CreateDirectory(Path.Combine(p, "Data"));
		// On the desktop the exhibition is read from the project's Data folder, from a file named
		// after the last part of the path, with no extension.
		File.WriteAllText(Path.Combine(p, "Data", "desk"), DataManager.SerializeToXmlString(Host.Sample("desk")));
		string o = Host.Run("frames 12\nsend BrowserCom ExternalArg_show exhibition/edit/desk\nframes 5\ndump Walls/wall_n\ndump DynamicWall(Clone)\non Save\nclick\nframes 5", "--platform editor", p);
		Assert.EndsWith("color=RGBA(0.000, 0.000, 1.000, 1.000)", Host.Answer(o, "dump Walls/wall_n"));
		Assert.Contains("pos=(3.00, 1.50, 2.00)", Host.Answer(o, "dump DynamicWall(Clone)"));
		Assert.True(File.Exists(Path.Combine(p, "SavedScreen.png")));
		// With no file for none, the exhibition opens with no added walls and wall_n white.
		o = Host.Run("frames 12\nsend BrowserCom ExternalArg_show exhibition/edit/none\nframes 5\ntagged DynamicWall\ndump Walls/wall_n", "--platform editor", p);
		Assert.Equal("", Host.Answer(o, "tagged DynamicWall"));
		Assert.EndsWith("color=RGBA(1.000, 1.000, 1.000, 1.000)", Host.Answer(o, "dump Walls/wall_n"));
	}
}
