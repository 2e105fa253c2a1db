// The tools of the tools scene (Scenes.Tools), each on its object: one Player run per job.
public class ToolsTests {
	/// <summary>
	/// Every test here runs the tools scene; a null project is passed on to Host.Run as it is.
	/// </summary>
	static string Tools(string commands, string options = "", string project = null) {
		return Host.Run(commands, "--scene tools " + options, project);
	}

	[Fact]
	public void DevFpsShowsTheFrameRateAfterHalfASecondAndTurnsOffWithoutAGuiText() {
		// Frames step at 0.02 s here, so the text is still empty after 24 frames and reads 50.00
		// once the 25th frame makes half a second.
		string o = Tools("frames 24\ndump FPS\nframes 1\ndump FPS\nget NoText DEV_FPS.enabled");
		string[] fps = Host.Answers(o, "dump FPS");
		Assert.Contains("text=\"\"", fps[0]);
		Assert.Contains("text=\"50.00\"", fps[1]);
		Assert.Equal("False", Host.Answer(o, "get NoText DEV_FPS.enabled"));
		Assert.Contains("FramesPerSecond needs a GUIText component!", o);
	}

	[Fact]
	public void LargeScreenshotWrites64TilesWithTimeStoppedAndPutsTheProjectionBack() {
		// The shots folder is made beforehand, inside the project the editor run writes to.
		string p = Host.Project(), shots = Path.Combine(p, "shots");
		Directory.CreateDirectory(shots);
		// Return starts the capture; Swinger is dumped 10 frames apart during it and proj[1] read
		// then, and after 60 more frames the capture is over.
		string o = Tools("frames 2\nget MainCamera Camera.projectionMatrix\nkey return\nframes 10\ndump Swinger\nframes 10\ndump Swinger\n"
			+ "get MainCamera Camera.projectionMatrix\nframes 60\nget MainCamera Camera.projectionMatrix\nframes 2\ndump Swinger",
			"--platform editor --screen 64x48", p);
		// 8 by 8 tiles named part<x>_<y>.png, and nothing else in the folder.
		Assert.Equal(64, Directory.GetFiles(shots).Length);
		for (int x = 0; x < 8; x++)
			for (int y = 0; y < 8; y++) Assert.True(File.Exists(Path.Combine(shots, "part" + x + "_" + y + ".png")));
		string[] swing = Host.Answers(o, "dump Swinger"), proj = Host.Answers(o, "get MainCamera Camera.projectionMatrix");
		// An unchanged Swinger over ten frames shows time stopped while tiles are written;
		// afterwards it moves again.
		Assert.Equal(swing[0], swing[1]);
		Assert.NotEqual(swing[1], swing[2]);
		// The projection differs during the capture and equals the first reading after it.
		Assert.NotEqual(proj[0], proj[1]);
		Assert.Equal(proj[0], proj[2]);
		Assert.Contains("DONE.", o);
	}

	[Fact]
	public void CameraTransitionBlendsFromCamera0ToCamera1InASecondThenHandsOver() {
		// Transition starts at Cam0's pose and, at 0.02 s a frame, is halfway after 26 frames: x
		// halfway between -5 and 5 is 0, y halfway between 1 and 2 is 1.5.
		string o = Tools("frames 1\ndump Transition\nframes 25\ndump Transition\nframes 30\ndump Transition\n"
			+ "get Transition Camera.enabled\nget Cam0 Camera.enabled\nget Cam1 Camera.enabled");
		string[] t = Host.Answers(o, "dump Transition");
		Assert.Equal(new float[] { -5, 1, 0 }, Host.Vec(t[0], "pos"));
		Assert.Equal(new float[] { 0, 1.5f, 0 }, Host.Vec(t[1], "pos"));
		Assert.Equal(new float[] { 5, 2, 0 }, Host.Vec(t[2], "pos"));
		Assert.Equal(new float[] { 0, 90, 0 }, Host.Vec(t[2], "rot"));
		// After the second only Cam1 renders.
		Assert.Equal("False", Host.Answer(o, "get Transition Camera.enabled"));
		Assert.Equal("False", Host.Answer(o, "get Cam0 Camera.enabled"));
		Assert.Equal("True", Host.Answer(o, "get Cam1 Camera.enabled"));
	}

	[Fact]
	public void MoveItSwaysThreeUnitsAlongX() {
		// Dumps after 78 and 235 frames fall at 1.56 s and 4.70 s, close to π/2 and 3π/2; 4 and -2
		// are then the two extremes of a sway of 3 about x 1.
		string o = Tools("frames 78\ndump Swinger\nframes 157\ndump Swinger");
		string[] s = Host.Answers(o, "dump Swinger");
		Assert.Equal(new float[] { 4, 0, 0 }, Host.Vec(s[0], "pos"));
		Assert.Equal(new float[] { -2, 0, 0 }, Host.Vec(s[1], "pos"));
	}

	[Fact]
	public void LookAtSingleAxisTurnsAboutZTowardsTheMainCamera() {
		// From (3, 0, 0) the camera at (0, 1, -10) lies at atan(3) = 71.6 degrees left of up.
		Assert.Equal(new float[] { 0, 0, 71.6f }, Host.Vec(Host.Answer(Tools("frames 1\ndump Looker"), "dump Looker"), "rot"));
	}

	[Fact]
	public void SwapAllMaterialsGivesEveryRendererBelowItTheMaterial() {
		string o = Tools("frames 1\nget Swap MeshRenderer.sharedMaterial\nget SwapChild MeshRenderer.sharedMaterial");
		// The child's renderer gets the material too.
		Assert.Equal("Swapped", Host.Answer(o, "get Swap MeshRenderer.sharedMaterial"));
		Assert.Equal("Swapped", Host.Answer(o, "get SwapChild MeshRenderer.sharedMaterial"));
	}

	[Fact]
	public void DevLerpToTargetMovesItsGuiTextureToTheTargetAfterASecond() {
		// 0.9 s after SetTarget the texture has not moved; by 1.1 s it stands at the target.
		string o = Tools("frames 1\nsend Lerper SetTarget 0.5,0.25,3\nseconds 0.9\ndump Lerper\nseconds 0.2\ndump Lerper");
		string[] l = Host.Answers(o, "dump Lerper");
		Assert.Equal(new float[] { 0, 0, 1 }, Host.Vec(l[0], "pos"));
		Assert.Equal(new float[] { 0.5f, 0.25f, 0 }, Host.Vec(l[1], "pos"));
		// The pixel rect is the position times the screen: 0.5·1024 = 512 and 0.25·768 = 192.
		Assert.Contains("rect=(x:512.00, y:192.00,", l[1]);
	}

	[Fact]
	public void DevLineSizeDrawsAQuadAndMakesANewLineOnAClick() {
		string o = Tools("frames 2\nlines\nget Liner DEVLineSize.p0\nclick\nget Liner DEVLineSize.p0");
		// One quad mesh is drawn, and the click gives p0 a new value.
		Assert.Contains("\n1 meshes\n", o);
		string[] p0 = Host.Answers(o, "get Liner DEVLineSize.p0");
		Assert.NotEqual(p0[0], p0[1]);
	}

	[Fact]
	public void CloseCheckMarksTheNearestVertexAndItsEdgeProjections() {
		string o = Tools("frames 2\nlines");
		string yellow = "RGBA(1.000, 0.922, 0.016, 1.000)", blue = "RGBA(0.000, 0.000, 1.000, 1.000)";
		// The quad at z 5 is nearest (0.4, 0.3) at its corner (0.5, 0.5); the corner's edges go to the three others.
		Assert.Contains("Debug (0.50, 10.50, 5.00) -> (0.50, -9.50, 5.00) " + yellow, o);
		// Each mark is a vertical debug line through its point, 20 long for the corner and 10 for
		// each foot. Feet of (0.4, 0.3): on the edge y = 0.5 at (0.4, 0.5), on x = 0.5 at (0.5,
		// 0.3), on the diagonal y = x at (0.35, 0.35), the mean of 0.4 and 0.3.
		Assert.Contains("Debug (0.35, 5.35, 5.00) -> (0.35, -4.65, 5.00) " + blue, o);
		Assert.Contains("Debug (0.40, 5.50, 5.00) -> (0.40, -4.50, 5.00) " + blue, o);
		Assert.Contains("Debug (0.50, 5.30, 5.00) -> (0.50, -4.70, 5.00) " + blue, o);
	}

	// Both set the same globals each frame; the projector, later in the scene, has the last word.
	const string Globals = "get - Shader.globals";
	[Fact]
	public void ClipObjectSetsTheClipTextureAndMatrixFromItsScale() {
		// Sending OnRenderObject after the frame makes the clip object the latest writer, so its
		// values are the ones read.
		string o = Tools("frames 1\nsend Clip OnRenderObject\n" + Globals);
		// The diagonal starts with 1/16 and 1/4.
		Assert.Contains("[[_ClipTexture, clip (Texture2D)], [_ClipTextureMatrix, 0.06250\t0.00000\t0.00000\t0.00000\n0.00000\t0.25000\t", o);
	}

	[Fact]
	public void ClipObjectProjectorSetsTheClipTextureAndMatrixFromItsCameraEachFrame() {
		// No message is sent, so the frame's last writer, the projector, is read; its matrix is
		// the standard orthographic one: 1/2.5 = 0.4, -2/(1000 - 0.3) ≈ -0.002 and -(1000 +
		// 0.3)/(1000 - 0.3) ≈ -1.0006.
		string o = Tools("frames 1\n" + Globals);
		// Size 5, planes 0.3 and 1000: an orthographic box 2.5 wide each way.
		Assert.Contains("[[_ClipTexture, projected (Texture2D)], [_ClipTextureMatrix, 0.40000\t0.00000\t0.00000\t0.00000\n0.00000\t0.40000\t0.00000\t0.00000\n0.00000\t0.00000\t-0.00200\t-1.00060\n", o);
	}

	// The GUI's buttons: "Download <url>" at y 20 (InstantiateResource), at y 60 (StreamAdditiveScene); mouse y counts up.
	[Fact]
	public void InstantiateResourceDownloadsInstantiatesAndUnloadsOrShowsTheErrorOnEachPlatform() {
		// With 768 rows and y counting up, mouse y 738 is GUI y 30, inside the button at 20; the
		// 698 of the next test is 70, inside the one at 60. The second click unloads.
		string o = Tools("frames 1\ngui\nmouse 100 738\nclick\ngui\ndump SampleBase(Clone)\nclick\ngui\ndump SampleBase(Clone)");
		string[] gui = Host.Answers(o, "gui");
		Assert.StartsWith("Button \"Download SampleBase.unity3d\" (x:0.00, y:20.00,", gui[0]);
		Assert.StartsWith("Label \"100%\"", gui[1]);
		Assert.Contains("Button \"Unload Resource\" (x:40.00, y:20.00,", o);
		string[] dumps = Host.Answers(o, "dump SampleBase(Clone)");
		Assert.StartsWith("SampleBase(Clone) active=True", dumps[0]);
		Assert.Equal("error: no object SampleBase(Clone)", dumps[1]);
		// After unloading, the GUI is back to its first state.
		Assert.Equal(gui[0], gui[2]);

		string p = Host.Project();
		File.Delete(Path.Combine(p, "SampleBase.unity3d"));
		// On windows, with the bundle deleted from the project, the label names the path it tried.
		o = Tools("frames 1\nmouse 100 738\nclick\ngui", "--platform windows", p);
		Assert.Contains("Couldnt load resource", o);
		Assert.StartsWith("Label \"Couldn't open file " + Path.Combine(p, "SampleBase.unity3d") + "\"", Host.Answer(o, "gui"));
	}

	[Fact]
	public void StreamAdditiveSceneLoadsTheSceneFromDiskAndUnloadsOrShowsTheErrorOnEachPlatform() {
		// On editor the scene comes from the project's disk; the second click unloads it and
		// clears assetBundle.
		string o = Tools("frames 1\nmouse 100 698\nclick\ngui\ndump AdditiveScene\nclick\ngui\nget Streamer StreamAdditiveScene.assetBundle", "--platform editor");
		Assert.Contains("Label \"100%\" (x:0.00, y:60.00,", o);
		Assert.Contains("Button \"Unload Resource\" (x:40.00, y:60.00,", o);
		Assert.StartsWith("AdditiveScene active=True", Host.Answer(o, "dump AdditiveScene"));
		// Only the last gui answer is searched, so the Download button must be back after
		// unloading.
		Assert.Contains("Button \"Download packed_resource.unity3d\" (x:0.00, y:60.00,", o.Substring(o.LastIndexOf("> gui")));
		Assert.Equal("null", Host.Answer(o, "get Streamer StreamAdditiveScene.assetBundle"));

		string p = Host.Project();
		File.Delete(Path.Combine(p, "packed_resource.unity3d"));
		o = Tools("frames 1\nmouse 100 698\nclick\ngui\ndump AdditiveScene", "--platform windows", p);
		Assert.StartsWith("Label \"Couldn't open file ", Host.Block(o, "gui")[1]);
		// Without the bundle the scene load fails and no AdditiveScene object exists.
		Assert.Contains("Level 'AdditiveScene' couldn't be loaded", o);
		Assert.Equal("error: no object AdditiveScene", Host.Answer(o, "dump AdditiveScene"));
	}
}
