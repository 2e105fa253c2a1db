// The GUI's parts: the art strip, buttons, the log, loading marks and layouts, frames and spots.
public class GuiTests {
	[Fact]
	public void TheArtStripShowsTheImagesScrollsWhenTheyOverflowAndGivesOneToHang() {
		// The scroll handle is dragged to x 600, then the first image is pressed at (100, 60) and
		// released over hang_n.
		string o = Host.Edit("exhibition/edit/strip", "dump ArtAsset(Clone)\ndump bg\non ScollHandle\npress\nframes 1\nmouse 600 8\nframes 2\nrelease\nframes 1\ndump ArtAsset(Clone)\ndump ScollHandle\n"
			+ "mouse 100 60\npress\nframes 2\ntagged Artwork\nget AssetBrowser AssetBrowser.ArtList\ndump ArtAsset(Clone)\ndump ScollHandle\non hang_n\nframes 3\nrelease\nframes 2\ndump 1");
		string[] first = Host.Answers(o, "dump ArtAsset(Clone)"), handle = Host.Answers(o, "dump ScollHandle");
		Assert.Equal(new[] { 8f, 24, 168, 84 }, Host.Vec(first[0], "rect"));
		Assert.Equal(new[] { 0f, 16, 1024, 100 }, Host.Vec(Host.Answer(o, "dump bg"), "rect"));
		// Dragging the handle scrolls the strip left by 90 pixels, from x 8 to -82.
		Assert.Equal(new[] { -82f, 24, 168, 84 }, Host.Vec(first[1], "rect"));
		// The handle now ends at the bar's right edge: 82.73 + 941.27 = 1024, the width of the
		// background.
		Assert.Equal(new[] { 82.73f, 0, 941.27f, 16 }, Host.Vec(handle[0], "rect"));
		Assert.Equal("1", Host.Answer(o, "tagged Artwork"));
		Assert.Equal(6, Host.Answer(o, "get AssetBrowser AssetBrowser.ArtList").Split(",").Length);
		// Pressing an image lifts it 16 pixels, from y 24 to y 8, and disables the scroll handle
		// while it is held.
		Assert.Equal(new[] { 8f, 8, 168, 84 }, Host.Vec(first[2], "rect"));
		Assert.Contains("enabled=False", handle[1]);
		Assert.Contains("scale=(1.00, 1.00, 1.00)", Host.Answer(o, "dump 1"));
	}

	[Fact]
	public void ButtonsShowHoverPressAndToggleImagesAndAnInactiveOneKeepsItsLook() {
		// The first Support.pressed comes while Nav0 is held and the last two come before and
		// after the Panel release.
		string o = Host.Edit("exhibition/edit/buttons", "on Nav0\nframes 1\ndump Nav0\npress\nframes 1\ndump Nav0\nget - Support.pressed\non Nav1\nframes 1\ndump Nav1\nrelease\nframes 1\ndump Nav0\n"
			+ "on Tour0\nframes 1\npress\nframes 1\ndump Tour0\nrelease\nmouse 500 500\nframes 1\ndump Tour0\nget Tour0 Btn.dwn\n"
			+ "on Grid\nclick\ndump Grid\nmouse 500 500\nframes 1\ndump Grid\non Panel\npress\nframes 1\nget - Support.pressed\nrelease\nframes 1\nget - Support.pressed");
		string[] nav0 = Host.Answers(o, "dump Nav0"), tour = Host.Answers(o, "dump Tour0"), grid = Host.Answers(o, "dump Grid");
		Assert.Contains("texture=Nav0_over", nav0[0]);
		Assert.Contains("texture=Nav0_down", nav0[1]);
		// Sliding onto Nav1 with the button held shows Nav1's plain image, not its hover image,
		// and releasing there returns Nav0 to its plain look.
		Assert.Contains("texture=Nav1 ", Host.Answer(o, "dump Nav1"));
		Assert.Contains("texture=Nav0 ", nav0[2]);
		// Tour0 is inactive, so pressing and releasing it never change its image and never set
		// Btn.dwn.
		Assert.All(tour, t => Assert.Contains("texture=Tour0_inactive", t));
		Assert.Equal("False", Host.Answer(o, "get Tour0 Btn.dwn"));
		// One click toggles Grid on: it shows the hovered toggled image while the pointer is on it
		// and the plain toggled one after the pointer leaves.
		Assert.Contains("texture=grid_over_toggled", grid[0]);
		Assert.Contains("texture=grid_toggle", grid[1]);
		Assert.Equal(new[] { "True", "True", "False" }, Host.Answers(o, "get - Support.pressed"));
	}

	[Fact]
	public void CtrlShiftZeroShowsAndHidesTheLogAndThePagesItemsAreLogged() {
		// Ctrl+Shift+0 switches the log on; only 0 is released, so pressing 0 again with the
		// modifiers still held switches it off.
		string o = Host.Edit("exhibition/edit/log", "key left ctrl\nkey left shift\nkey 0\nframes 1\nget BrowserCom GUIText.enabled\nkeyup 0\nframes 1\nkey 0\nframes 1\nget BrowserCom GUIText.enabled\n"
			+ "send BrowserCom ExternalAssetBrowser_itemAdded pic7\nlog");
		Assert.Equal(new[] { "True", "False" }, Host.Answers(o, "get BrowserCom GUIText.enabled"));
		Assert.StartsWith("12: BrowserCom.ExternalAssetBrowser_itemAdded(): pic7", Host.Answer(o, "log"));
	}

	[Fact]
	public void LoadingMarksPulseCentredOnTheirRectAndTheLayoutsPlaceTheirTextures() {
		// The site is a port where nothing listens, so loading never finishes and the loading
		// marks stay on screen to be dumped.
		string o = Host.Edit("exhibition/edit/load", "dump Mark0\ndump Mark1\ndump LoadingTitle", "--site http://127.0.0.1:" + Host.FreePort());
		// The 8 x 8 mark is centred on (512, 366).
		Assert.Equal(new[] { 508f, 362, 8, 8 }, Host.Vec(Host.Answer(o, "dump Mark0"), "rect"));
		Assert.Equal(new[] { 456f, 341, 120, 16 }, Host.Vec(Host.Answer(o, "dump LoadingTitle"), "rect"));
		// The two marks' colours differ in the same frame, so they pulse out of step.
		Assert.NotEqual(Host.Answer(o, "dump Mark0").Split("gcolor")[1], Host.Answer(o, "dump Mark1").Split("gcolor")[1]);

		o = Host.Edit("exhibition/edit/layout", "send BrowserCom LoadAsset size=120x80&art1\nframes 3\ndump FIND_art_invalid\ndump Nav0\ndump Nav2\ndump PauseText");
		Assert.Equal(new[] { 63.5f, 37, 32, 32 }, Host.Vec(Host.Answer(o, "dump FIND_art_invalid"), "rect"));
		// Nav2 sits 72 pixels right of Nav0, a step of 36 pixels per button.
		Assert.Equal(new[] { 10f, 726, 32, 32 }, Host.Vec(Host.Answer(o, "dump Nav0"), "rect"));
		Assert.Equal(new[] { 82f, 726, 32, 32 }, Host.Vec(Host.Answer(o, "dump Nav2"), "rect"));
		Assert.Contains("text=\"Du kan nu vælge at skrive en kommentar til\\ndette punkt", Host.Answer(o, "dump PauseText"));
	}

	[Fact]
	public void AFrameLetGoOverHungArtFramesItsCorners() {
		// The frame is grabbed at (300, 300), carried onto the hung art2 and let go there.
		string o = Host.Edit("exhibition/edit/frame", Host.Hang("art2", "80x120", "on hang_n") + "mouse 300 300\npress\nframes 1\nsend Managers GrabFrame 1\non art2\nframes 2\nrelease\nframes 2\n"
			+ "get art2/Frame Frame.root\ndump art2/Frame/Corner0\ndump art2/Frame/Corner2");
		Assert.Equal("Frame", Host.Answer(o, "get art2/Frame Frame.root"));
		// art2 is 0.8 m wide and 1.2 m tall around y 1.52, so its corners sit at x plus or minus
		// 0.4 and y 1.52 plus or minus 0.6, giving 2.12 and 0.92.
		Assert.Equal(new[] { -0.4f, 2.12f, 9.93f }, Host.Vec(Host.Answer(o, "dump art2/Frame/Corner0"), "pos"));
		Assert.Equal(new[] { 0.4f, 0.92f, 9.93f }, Host.Vec(Host.Answer(o, "dump art2/Frame/Corner2"), "pos"));
	}

	[Fact]
	public void TheSpotShowsIsSavedAndToggledWhenOpenedAgain() {
		// ExternalSave writes the exhibition to the server, where the spot flag shows up in
		// spot.xml.
		string o = Host.Edit("exhibition/edit/spot", Host.Hang("art2", "80x120", "on hang_n") + "send art2 ToggleSpotlight true\ndump art2/Spot\nsend BrowserCom ExternalSave\nframes 8");
		Assert.Contains("active=True", Host.Answer(o, "dump art2/Spot"));
		Assert.Contains("<spot>true</spot>", File.ReadAllText(Path.Combine(Host.ServerData, "spot.xml")));
		// The second run opens the saved file: the spot comes back on and can still be switched
		// off.
		o = Host.Edit("exhibition/edit/spot", "frames 5\ndump art2/Spot\nsend art2 ToggleSpotlight false\ndump art2/Spot");
		Assert.Equal(new[] { "True", "False" }, Host.Answers(o, "dump art2/Spot").Select(d => d.Split("active=")[1].Split(' ')[0]));
	}
}
