// Moving around: the overview camera, first person and back, walking, and the minimap.
public class MoveTests {
	const string Mover = "dump Camera_Birdseye_mover";

	[Fact]
	public void TheOverviewMovesAndTurnsWithTheAxesAndButtonsInsideItsBoundsAndZooms() {
		string o = Host.Edit("exhibition/edit/overview", "axis Horizontal 1\nseconds 1\naxis Horizontal 0\n" + Mover + "\naxis Rotate 1\nseconds 1\naxis Rotate 0\naxis Vertical 1\nseconds 10\naxis Vertical 0\n" + Mover
			+ "\non Nav0\npress\nseconds 1\nrelease\nseconds 1\n" + Mover + "\non Button5\npress\nseconds 1\nrelease\nframes 1\n" + Mover
			+ "\non Button7\npress\nseconds 3\nrelease\nframes 1\ndump Camera_Birdseye\non Button8\npress\nseconds 5\nrelease\nframes 1\ndump Camera_Birdseye");
		string[] m = Host.Answers(o, Mover);
		// From x 0, one second of Horizontal at 1 gives x 5, so the overview pans 5 units a second
		// while height 4 and z -2 stay.
		Assert.Equal(new[] { 5f, 4, -2 }, Host.Vec(m[0], "pos"));
		// Rotate turns 30 degrees in its second; ten seconds of Vertical along heading 30 would
		// add about 25 units, 12.5 on x and 21.7 on z, so both 9s are the bound holding it.
		Assert.Equal(new[] { 9f, 4, 9 }, Host.Vec(m[1], "pos"));
		Assert.Equal(new[] { 0f, 30, 0 }, Host.Vec(m[1], "rot"));
		// Nav0 held one second moves 5 units against the turned right axis (cos 30°, -sin 30°): x
		// drops by 5·cos 30° = 4.33 to 4.67, while the +2.5 on z pushes against the bound and z
		// stays 9.
		Assert.Equal(new[] { 4.67f, 4, 9 }, Host.Vec(m[2], "pos"));
		// Button5 held one second turns the 30 degrees back to 0.
		Assert.Equal(new[] { 0f, 0, 0 }, Host.Vec(m[3], "rot"));
		string[] cam = Host.Answers(o, "dump Camera_Birdseye");
		// The zoom shows as the camera's z offset behind the mover, compared to one decimal place:
		// -9 after Button7 for three seconds, -30 after Button8 for five more.
		Assert.Equal(-9f, Host.Vec(cam[0], "pos")[2] - Host.Vec(m[3], "pos")[2], 1);
		Assert.Equal(-30f, Host.Vec(cam[1], "pos")[2] - Host.Vec(m[3], "pos")[2], 1);
	}

	[Fact]
	public void ThePovButtonBlendsIntoFirstPersonOnTheFloorAndBack() {
		// The second of Rotate sets a 30-degree heading before Pov, the dump 0.7 s after the click
		// catches the blend while it runs, and 1.6 s after the second click the overview has taken
		// over again.
		string o = Host.Edit("exhibition/edit/pov", "axis Rotate 1\nseconds 1\naxis Rotate 0\non Pov\nclick\nseconds 0.7\ndump Camera_Transition\nseconds 1\n"
			+ "get Managers CameraManager.activeCamera\ndump SimpleFPC\nget Tour0 Btn.isActive\naxis Horizontal 1\nseconds 1\naxis Horizontal 0\non Pov\nclick\nseconds 1.6\n"
			+ "get Managers CameraManager.activeCamera\n" + Mover + "\ndump Hiddentop/Top\ndump Backsides/Backside\nget Tour0 Btn.isActive");
		float[] blend = Host.Vec(Host.Answer(o, "dump Camera_Transition"), "pos");
		Assert.InRange(blend[1], 1.7f, 20);
		string[] camera = Host.Answers(o, "get Managers CameraManager.activeCamera");
		Assert.Equal(new[] { "FPC Camera", "Camera_Birdseye" }, camera);
		string fpc = Host.Answer(o, "dump SimpleFPC");
		// The walker lands at the mover's x and z, at eye height 0.9, and keeps the 30-degree
		// heading.
		Assert.Equal(new[] { 0f, 0.9f, -2 }, Host.Vec(fpc, "pos"));
		Assert.Equal(new[] { 0f, 30, 0 }, Host.Vec(fpc, "rot"));
		Assert.Equal(new[] { "True", "False" }, Host.Answers(o, "get Tour0 Btn.isActive"));
		// One second of Horizontal in first person walks 3 units along the right axis at heading
		// 30: (3·cos 30°, -3·sin 30°) = (2.6, -1.5) from (0, -2); the overview comes back above
		// that spot at its height 4.
		Assert.Equal(new[] { 2.6f, 4, -3.5f }, Host.Vec(Host.Answer(o, Mover), "pos"));
		Assert.Contains("active=False", Host.Answer(o, "dump Hiddentop/Top"));
		Assert.Contains("active=True", Host.Answer(o, "dump Backsides/Backside"));
	}

	[Fact]
	public void TheWalkerTurnsAndWalksOnTheFloorWithAxesAndButtons() {
		string o = Host.Edit("exhibition/edit/walk", "on Pov\nclick\nseconds 1.6\naxis Vertical 1\nseconds 1\naxis Vertical 0\nframes 1\ndump SimpleFPC\naxis Rotate 1\nseconds 1\naxis Rotate 0\n"
			+ "on Nav4\npress\nseconds 1\nrelease\nseconds 1\ndump SimpleFPC\non Button5\npress\nseconds 1\nrelease\nframes 1\ndump SimpleFPC\naxis Vertical 1\nseconds 4\naxis Vertical 0\nframes 1\ndump SimpleFPC");
		string[] w = Host.Answers(o, "dump SimpleFPC");
		// One second forward walks 3 units, z -2 to 1.
		Assert.Equal(new[] { 0f, 0.9f, 1 }, Host.Vec(w[0], "pos"));
		// The offset from w[0], (2.95, 0.52), is 3 units along heading 80°, the heading w[1]
		// reports.
		Assert.Equal(new[] { 2.95f, 0.9f, 1.52f }, Host.Vec(w[1], "pos"));
		Assert.Equal(new[] { 0f, 80, 0 }, Host.Vec(w[1], "rot"));
		// Button5 turns the walker back 60 degrees in its second. Four seconds forward at heading
		// 20 would add 4.10 on x and 11.28 on z; x gets nearly all of it while z stops at 9.64.
		Assert.Equal(new[] { 0f, 20, 0 }, Host.Vec(w[2], "rot"));
		// Into wall_n at z 10, then along it.
		Assert.Equal(new[] { 7.06f, 0.9f, 9.64f }, Host.Vec(w[3], "pos"));
	}

	[Fact]
	public void TheMinimapMarksThePointAndAClickMovesTheOverviewOrPlacesTheWalker() {
		string o = Host.Edit("exhibition/edit/map", "mouse 964 678\nframes 2\ndump MouseOnMap\nget MouseOnMap MeshRenderer.material.colors\nclick\nseconds 1.5\n" + Mover
			+ "\nmouse 1010 708\nframes 2\ndump MouseOnMap\nclick\nseconds 1.5\n" + Mover + "\non Pov\nclick\nseconds 1.6\nmouse 864 608\nclick\nframes 2\ndump SimpleFPC");
		string[] mark = Host.Answers(o, "dump MouseOnMap");
		// The marks give the map's scale: 964 to 864 on x is 5.5 to -5.5 and 678 to 608 on z is
		// 2.2 to -5.5, each 0.11 units a pixel, centred on pixel (914, 658).
		Assert.Equal(new[] { 5.5f, 29, 2.2f }, Host.Vec(mark[0], "pos"));
		Assert.StartsWith("[[_TintColor, RGBA(1.000, 0.000, 0.000,", Host.Answer(o, "get MouseOnMap MeshRenderer.material.colors"));
		// At that scale the second point, (1010, 708), would be x 10.56, z 5.5; the mark goes
		// inactive there and the click leaves the mover as it was.
		Assert.Contains("active=False", mark[1]);
		string[] m = Host.Answers(o, Mover);
		// A click on the mark moves the overview to the mark's x and z at its own height 4.
		Assert.Equal(new[] { 5.5f, 4, 2.2f }, Host.Vec(m[0], "pos"));
		Assert.Equal(m[0], m[1]);
		Assert.Equal(new[] { -5.5f, 0.9f, -5.5f }, Host.Vec(Host.Answer(o, "dump SimpleFPC"), "pos"));
	}
}
