// Hanging art: from the page into the drop box, onto the walls, moved, taken down, snapped and kept clear.
public class HangTests {
	[Fact]
	public void ArtFromThePageFillsTheDropBoxAndReleasesTheArtBefore() {
		// Loading art2 hands art1 back to the page; art3, with a zero height, is loaded last and
		// leaves the box background unchanged.
		string o = Host.Edit("exhibition/edit/drop", "send BrowserCom LoadAsset size=120x80&art1\nframes 3\nsend BrowserCom LoadAsset size=80x120&art2\nframes 3\ndump DropboxAsset\ndump FIND_art_bg\nget DropboxAsset BrowserArt.id\nsend BrowserCom LoadAsset size=120x0&art3\nframes 3\ndump FIND_art_bg");
		Assert.Contains("page: GUI.ReleaseAsset(art1)", o);
		// Art of 80 x 120 fits the box at 60 x 90, three quarters of its size.
		Assert.Equal(new[] { 11f, 9, 60, 90 }, Host.Vec(Host.Answer(o, "dump DropboxAsset"), "rect"));
		Assert.All(Host.Answers(o, "dump FIND_art_bg"), d => Assert.Equal(new[] { 6f, 2, 72, 102 }, Host.Vec(d, "rect")));
		Assert.Equal("art2", Host.Answer(o, "get DropboxAsset BrowserArt.id"));
	}

	[Fact]
	public void TheDropBoxArtIsDraggedAsAnImageAndHangsOnTheWallUnderThePointer() {
		// art2 is dragged over the map to (512, 300), then onto hang_n, and released there.
		string o = Host.Edit("exhibition/edit/hang", "send BrowserCom LoadAsset size=80x120&art2\nframes 3\non DropboxAsset\npress\nframes 2\nmouse 512 300\nframes 2\n"
			+ "dump DragArt\ndump art2\ndump art2/Spot\nget ArtOnMap ParticleEmitter.particleCount\non hang_n\nframes 3\ndump DragArt\nrelease\nframes 2\ndump art2\nget art2 Artwork.wall");
		string[] drag = Host.Answers(o, "dump DragArt");
		Assert.Contains("active=True", drag[0]);
		// Over the map the art is drawn as a floating image in front of the camera, one particle
		// marks it on the map, and its spot stays off.
		Assert.Equal(new[] { 0.5f, 0.39f, 3 }, Host.Vec(drag[0], "pos"));
		Assert.Contains("active=False", drag[1]);
		Assert.Equal(new[] { 0.8f, 1.2f, 1 }, Host.Vec(Host.Answers(o, "dump art2")[0], "scale"));
		Assert.Contains("active=False", Host.Answer(o, "dump art2/Spot"));
		Assert.Equal("1", Host.Answer(o, "get ArtOnMap ParticleEmitter.particleCount"));
		string hung = Host.Answer(o, "dump art2");
		// Released on hang_n, art2 is centred at 1.52 m high, just off the wall at z 9.93, and
		// faces back into the room.
		Assert.Equal(new[] { 0f, 1.52f, 9.93f }, Host.Vec(hung, "pos"));
		Assert.Equal(new[] { 0f, 180, 0 }, Host.Vec(hung, "rot"));
		Assert.Equal("hang_n", Host.Answer(o, "get art2 Artwork.wall"));
	}

	[Fact]
	public void HungArtIsOutlinedPickedUpMovedAndTakenDownIntoTheDropBox() {
		// Hovering draws the art's four outline edges in blue; dropping it over the strip at (512,
		// 100) takes it down into the drop box.
		string o = Host.Edit("exhibition/edit/move", Host.Hang("art2", "80x120", "on hang_n") + "on art2\nframes 1\nlines\npress\nframes 2\nmouse 450 600\nframes 3\nrelease\nframes 2\ndump art2\n"
			+ "on art2\npress\nframes 2\nmouse 512 100\nframes 3\nrelease\nframes 2\ntagged Artwork\nget DropboxAsset BrowserArt.id");
		Assert.Equal(4, Host.Block(o, "lines").Count(l => l.StartsWith("GL ") && l.EndsWith("RGBA(0.100, 0.300, 1.000, 1.000)")));
		// The precision argument compares x to one decimal place, so anything that rounds to -2.0
		// passes.
		Assert.Equal(-2f, Host.Vec(Host.Answer(o, "dump art2"), "pos")[0], 1);
		Assert.Equal("", Host.Answer(o, "tagged Artwork"));
		Assert.Equal("art2", Host.Answer(o, "get DropboxAsset BrowserArt.id"));
	}

	[Fact]
	public void GuidesSnapArtToTheHeightOfArtOnTheSameWallUntilTheyAreTurnedOff() {
		string near = "send BrowserCom LoadAsset size=120x80&art1\nframes 3\non DropboxAsset\npress\nframes 2\nmouse 560 600\nframes 3\n";
		string o = Host.Edit("exhibition/edit/guide", Host.Hang("art2", "80x120", "on hang_n") + near + "dump art1\nlines\nrelease\nframes 2\n"
			+ "on Button9\nclick\ndump Button9\non art1\npress\nframes 2\nmouse 560 600\nframes 3\ndump art1");
		string[] art = Host.Answers(o, "dump art1");
		// Dropped near art2, art1 snaps to art2's height of 1.52, and a blue guide line with both
		// ends at that height is drawn.
		Assert.Equal(1.52f, Host.Vec(art[0], "pos")[1], 2);
		Assert.Contains(Host.Block(o, "lines"), l => l.StartsWith("GL ") && l.Split("1.52").Length == 3 && l.EndsWith("RGBA(0.100, 0.300, 1.000, 1.000)"));
		Assert.Contains("texture=guides_off", Host.Answer(o, "dump Button9"));
		// With Button9 off, the same drop leaves art1 at 1.59, unsnapped.
		Assert.Equal(1.59f, Host.Vec(art[1], "pos")[1], 2);
	}

	[Fact]
	public void ArtHungOverAnotherGoesToTheNearestFreeSpotBesideItOrShowsItsImageWhenThereIsNone() {
		string o = Host.Edit("exhibition/edit/clear", Host.Hang("art2", "80x120", "on hang_n")
			+ "send BrowserCom LoadAsset size=120x80&art1\nframes 3\non DropboxAsset\npress\nframes 2\nmouse 525 600\nframes 3\nget Managers HangTool.obstacleCount\nrelease\nframes 2\ndump art1\n"
			+ "send BrowserCom LoadAsset size=1900x290&art3\nframes 3\non DropboxAsset\npress\nframes 2\nmouse 530 598\nframes 4\ndump DragArt\ndump art3");
		Assert.Equal("1", Host.Answer(o, "get Managers HangTool.obstacleCount"));
		// art2 is 0.8 m wide around x 0, so its edge is at 0.4; half of art1's 1.2 m width is 0.6,
		// so art1 is pushed to about 1.0, here 1.01, with one obstacle counted.
		Assert.Equal(new[] { 1.01f, 1.52f, 9.94f }, Host.Vec(Host.Answer(o, "dump art1"), "pos"));
		Assert.Contains("active=True", Host.Answer(o, "dump DragArt"));
		// art3 is 19 m wide with no free spot, so the drag image stays shown and the art is parked
		// far off at 100000.
		Assert.Equal(new[] { 100000f, 100000, 100000 }, Host.Vec(Host.Answer(o, "dump art3"), "pos"));
	}
}
