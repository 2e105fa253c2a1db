// Walls: added from the button onto the floor, moved with their art, resized, locked, deleted, coloured.
public class WallTests {
	/// <summary>
	/// Pressing AddWall and dragging to screen (512, 300) over five frames drops a new wall, which
	/// lands at (0, 1.5, -3.69).
	/// </summary>
	const string Add = "on AddWall\npress\nframes 2\nmouse 512 300\nframes 5\nrelease\nframes 3\n";

	[Fact]
	public void AWallDraggedFromTheButtonIsPlacedOnTheFloorAndOneLetGoAtOnceIsRemoved() {
		// The second AddWall press is released after one frame, too soon to place anything, so
		// only one DynamicWall is tagged.
		string o = Host.Edit("exhibition/edit/addwall", Add + "dump DynamicWall(Clone)\nseconds 0.5\ndump AddWall\non AddWall\npress\nframes 1\nrelease\nframes 2\ntagged DynamicWall");
		string wall = Host.Answer(o, "dump DynamicWall(Clone)");
		Assert.Contains("layer=23 tag=DynamicWall", wall);
		Assert.Equal(new[] { 0f, 1.5f, -3.69f }, Host.Vec(wall, "pos"));
		// Half a second on, the button shows grey and enabled again.
		Assert.Contains("gcolor=RGBA(0.500, 0.500, 0.500, 1.000) enabled=True", Host.Answer(o, "dump AddWall"));
		Assert.Equal("DynamicWall(Clone)", Host.Answer(o, "tagged DynamicWall"));
	}

	[Fact]
	public void AMovedWallTakesItsArtAlong() {
		// (488, 340) is on the placed wall; hovering it draws its outline before the drag to (600,
		// 350).
		string o = Host.Edit("exhibition/edit/movewall", Add + Host.Hang("art2", "80x120", "on DynamicWall(Clone)")
			+ "get art2 Artwork.wall\nmouse 488 340\nframes 1\nlines\npress\nframes 2\nmouse 600 350\nframes 5\nrelease\nframes 2\ndump DynamicWall(Clone)\ndump art2");
		Assert.Equal("aw_front", Host.Answer(o, "get art2 Artwork.wall"));
		// Twelve lines in the highlight colour, one for each edge of a box.
		Assert.Equal(12, Host.Block(o, "lines").Count(l => l.EndsWith("RGBA(0.100, 0.300, 1.000, 1.000)")));
		float[] wall = Host.Vec(Host.Answer(o, "dump DynamicWall(Clone)"), "pos"), art = Host.Vec(Host.Answer(o, "dump art2"), "pos");
		Assert.Equal(new[] { 2.31f, 1.5f, -1.56f }, wall);
		// The art keeps the wall's x and hangs 0.15 in front of it on z, compared to two decimals.
		Assert.Equal(wall[0], art[0], 2);
		Assert.Equal(wall[2] - 0.15f, art[2], 2);
	}

	[Fact]
	public void AHandleDragResizesTheWallAlongItsAxisAndStopsAtAnotherWall() {
		// Forty-six one-frame steps from x 560 to 1010 at y 360, so the handle is followed frame
		// by frame.
		string drag = string.Concat(Enumerable.Range(0, 46).Select(i => "mouse " + (560 + 10 * i) + " 360\nframes 1\n"));
		string o = Host.Edit("exhibition/edit/resize", Add + "on ScaleHandle2\npress\nframes 2\nmouse 700 362\nframes 2\ndump ScaleHandle2\n" + drag + "release\nframes 2\ndump DynamicWall(Clone)\ndump ScaleHandle2");
		// After the first move, to 700, the handle is at x 4.64.
		Assert.Equal(new[] { 4.64f, 1.5f, -3.69f }, Host.Vec(Host.Answers(o, "dump ScaleHandle2")[0], "pos"));
		string wall = Host.Answer(o, "dump DynamicWall(Clone)");
		// Scale 11 about x 4.5 puts the wall's ends at 4.5 ± 5.5, x -1 and 10; the drag stops
		// there although the mouse goes on.
		Assert.Equal(new[] { 11f, 3, 0.2f }, Host.Vec(wall, "scale"));
		Assert.Equal(new[] { 4.5f, 1.5f, -3.69f }, Host.Vec(wall, "pos"));
	}

	[Fact]
	public void ALockedWallStaysAndADeletedOneGivesItsArtBackToTheDropBox() {
		// Locked, the wall loses its close button and does not follow the drag; unlocked again,
		// Close removes the wall, its gizmos and its art, and art2 is back in the drop box.
		string o = Host.Edit("exhibition/edit/lockwall", Add + Host.Hang("art2", "80x120", "on DynamicWall(Clone)")
			+ "on LockBtn(Clone)\nclick\ndump CloseBtn(Clone)\nmouse 488 340\npress\nframes 2\nmouse 600 350\nframes 3\nrelease\nframes 2\ndump DynamicWall(Clone)\n"
			+ "on LockBtn(Clone)\nclick\non CloseBtn(Clone)\nclick\nframes 2\ntagged DynamicWall\ntagged Gizmo\ntagged Artwork\nget DropboxAsset BrowserArt.id");
		Assert.Contains("active=False", Host.Answer(o, "dump CloseBtn(Clone)"));
		Assert.Equal(new[] { 0f, 1.5f, -3.69f }, Host.Vec(Host.Answer(o, "dump DynamicWall(Clone)"), "pos"));
		Assert.Equal("", Host.Answer(o, "tagged DynamicWall"));
		Assert.Equal("", Host.Answer(o, "tagged Gizmo"));
		Assert.Equal("", Host.Answer(o, "tagged Artwork"));
		Assert.Equal("art2", Host.Answer(o, "get DropboxAsset BrowserArt.id"));
	}

	[Fact]
	public void APaletteColourDraggedOverAWallTintsItAndStaysWhereItIsLetGoButNotOverThePalette() {
		// Screen (746, 50) holds the blue swatch and (760, 50) the yellow one. Over hang_n the
		// colour previews on wall_n, moved off the wall turns white again, and released over it
		// the blue stays.
		string o = Host.Edit("exhibition/edit/colour", "mouse 746 50\npress\nframes 2\nget ColorDrop GUITexture.color\non hang_n\nframes 2\ndump Walls/wall_n\n"
			+ "mouse 512 200\nframes 2\ndump Walls/wall_n\non hang_n\nframes 2\nrelease\nframes 2\ndump Walls/wall_n\ntagged Untagged\n"
			+ "mouse 760 50\npress\nframes 2\non hang_n\nframes 2\ndump Walls/wall_n\nmouse 760 50\nframes 2\nrelease\nframes 2\ndump Walls/wall_n");
		Assert.Equal("RGBA(0.000, 0.000, 1.000, 1.000)", Host.Answer(o, "get ColorDrop GUITexture.color"));
		string[] wall = Host.Answers(o, "dump Walls/wall_n");
		Assert.EndsWith("color=RGBA(0.000, 0.000, 1.000, 1.000)", wall[0]);
		Assert.EndsWith("color=RGBA(1.000, 1.000, 1.000, 1.000)", wall[1]);
		Assert.EndsWith("color=RGBA(0.000, 0.000, 1.000, 1.000)", wall[2]);
		Assert.EndsWith("color=RGBA(1.000, 1.000, 0.000, 1.000)", wall[3]);
		// Let go back over the palette, the yellow preview is dropped and the blue stays.
		Assert.EndsWith("color=RGBA(0.000, 0.000, 1.000, 1.000)", wall[4]);
		// ColorDrop is not among the untagged objects after the release.
		Assert.DoesNotContain("ColorDrop", Host.Answer(o, "tagged Untagged"));
	}
}
