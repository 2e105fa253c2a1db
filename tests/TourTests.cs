// The guided tour: points made in first person, their comments, travelling between them, deleting them.
public class TourTests {
	/// <summary>
	/// Fpc enters first person and waits 1.6 s for the blend; Points lists the tour's points and
	/// Map the map's particles.
	/// </summary>
	const string Fpc = "on Pov\nclick\nseconds 1.6\n", Points = "get GuidedTour GuidedTour.guidePositions", Map = "get GuidePointsOnMap ParticleEmitter.particles";
	/// <summary>
	/// NewPoint adds a point at the walker; Walk moves it 3 units forward, at heading 0 from z -2
	/// to 1.
	/// </summary>
	const string NewPoint = "on Tour2\nclick\nframes 1\n", Walk = "axis Vertical 1\nseconds 1\naxis Vertical 0\nframes 1\n";

	[Fact]
	public void ANewPointIsMadeAtTheWalkerAskedForACommentAndJoinedOnTheMap() {
		string o = Host.Edit("exhibition/edit/tour-new", Fpc + NewPoint + "dump FIND_Pause/PauseScreen\nget - Support.lockInputs\n" + Points + "\n" + Map
			+ "\nsend BrowserCom ExternalComment_add a\nframes 1\nseconds 101\n" + Walk + NewPoint + Map + "\nget GuidedTour GuidedTour.lineMesh.vertices");
		Assert.Contains("page: GUI.ShowCommentFormWithText()", o);
		Assert.Contains("active=True", Host.Answer(o, "dump FIND_Pause/PauseScreen"));
		Assert.Equal("True", Host.Answer(o, "get - Support.lockInputs"));
		// A new point takes the walker's place and heading, with audio 0 and an empty comment
		// until the page answers.
		Assert.Equal("[{position=(0.0, 0.9, -2.0), rotation=(0.0, 0.0, 0.0, 1.0), audio=0, comment=}]", Host.Answer(o, Points));
		string[] map = Host.Answers(o, Map);
		// Map points sit 5 units above their tour points, at y 5.9.
		Assert.StartsWith("[{position=(0.0, 5.9, -2.0), velocity=(0.0, 0.0, 0.0), size=0.8,", map[0]);
		Assert.Contains("}, {position=(0.0, 5.9, 1.0), velocity=(0.0, 0.0, 0.0), size=0.3,", map[1]);
		// The joining line is a quad 0.2 wide, x ±0.1, from z -2 to z 1 at the map height.
		Assert.Equal("[(-0.1, 5.9, -2.0), (0.1, 5.9, -2.0), (0.1, 5.9, 1.0), (-0.1, 5.9, 1.0)]", Host.Answer(o, "get GuidedTour GuidedTour.lineMesh.vertices"));
	}

	[Fact]
	public void TheCommentIsKeptOnThePointAndThePauseScreenClosesOrIsClosed() {
		string o = Host.Edit("exhibition/edit/tour-comment", Fpc + NewPoint + Walk + "send BrowserCom ExternalComment_add first\\nsecond\nframes 1\n" + Points
			+ "\ndump FIND_Pause/PauseScreen\nget - Support.lockInputs\n" + NewPoint + "on PauseScreen\nclick\ndump FIND_Pause/PauseScreen\nget - Support.lockInputs");
		// The comment arrives after the walk but still lands on the point it was asked for, at z
		// -2.
		Assert.Contains("[{position=(0.0, 0.9, -2.0), rotation=(0.0, 0.0, 0.0, 1.0), audio=0, comment=first\nsecond}]", o);
		Assert.All(Host.Answers(o, "dump FIND_Pause/PauseScreen"), d => Assert.Contains("active=False", d));
		Assert.All(Host.Answers(o, "get - Support.lockInputs"), d => Assert.Equal("False", d));
		// Clicking the pause screen hides the form at once.
		Assert.Contains("> click\npage: GUI.HideComment()", o);
	}

	[Fact]
	public void PrevAndNextGlideToTheNearestOrNeighbouringPointAndShowItsComment() {
		DataManager.SpaceData ex = Host.Sample("tour-travel");
		// A fourth point with a 90-degree heading is added to the sample before saving, so the
		// walk through the points can end on it.
		ex.tour = ex.tour.Append(new DataManager.TourData { position = new UnityEngine.Vector3(0, 0.9f, 0.45f), rotation = UnityEngine.Quaternion.Euler(0, 90, 0), comment = "four" }).ToArray();
		Host.Save(ex);
		string o = Host.Edit("exhibition/edit/tour-travel", Fpc + "axis Horizontal 1\nseconds 1\naxis Horizontal 0\non Tour1\nclick\nseconds 1\ndump SimpleFPC\n"
			+ "on PauseScreen\nclick\non Tour1\nclick\nseconds 0.4\ndump SimpleFPC\nseconds 1\ndump SimpleFPC\non PauseScreen\nclick\n" + Walk);
		string[] fpc = Host.Answers(o, "dump SimpleFPC");
		// Prev from (3, 0.9, -2), where the sideways walk left the walker, brings it to the point
		// at z -4.
		Assert.Equal(new[] { 0f, 0.9f, -4 }, Host.Vec(fpc[0], "pos"));
		// 0.4 s into the glide from z -4 to z 0 the walker is near halfway, -2 when rounded to
		// whole units.
		Assert.Equal(-2f, Host.Vec(fpc[1], "pos")[2], 0);
		Assert.Equal(new[] { 0f, 0.9f, 0 }, Host.Vec(fpc[2], "pos"));
		// The comment's line break reaches the page as {NL}.
		Assert.Contains("page: GUI.ShowCommentFormWithText(one{NL}two)", o);
		Assert.Contains("page: GUI.ShowCommentFormWithText(three)", o);
		// The substring ends with the last walk's release echo, and HideComment must be the output
		// just before it, so walking on hides the comment.
		Assert.EndsWith("page: GUI.HideComment()\n> axis Vertical 0", o.Substring(0, o.LastIndexOf("> axis Vertical 0") + 17));

		// Without edit the exhibition is visited: Next glides along the tour and the page only
		// shows the comments.
		o = Host.Edit("exhibition/tour-travel", "on Next\nclick\nseconds 1\non Next\nclick\nseconds 1\ndump SimpleFPC\non Next\nclick\nseconds 1\ndump SimpleFPC");
		Assert.Contains("page: GUI.ShowComment(one{NL}two)", o);
		Assert.Contains("page: GUI.ShowComment(three)", o);
		fpc = Host.Answers(o, "dump SimpleFPC");
		Assert.Equal(new[] { 0f, 0.9f, 0 }, Host.Vec(fpc[0], "pos"));
		// The third Next ends with the heading given to the appended point.
		Assert.Equal(new[] { 0f, 90, 0 }, Host.Vec(fpc[1], "rot"));
	}

	[Fact]
	public void EachLineBreakOfACommentBecomesOneGivenMarker() {
		// \r\n counts as one break, giving one marker, not two.
		Assert.Equal("a<br>b<br>c", Support.ReplaceLineBreaks("a\r\nb\nc", "<br>"));
	}

	[Fact]
	public void DeleteRemovesThePointBesideTheWalkerWithItsMapPointAndLines() {
		Host.Save(Host.Sample("tour-delete"));
		// Tour1 glides the walker to a point and the following Tour3 removes that point.
		string o = Host.Edit("exhibition/edit/tour-delete", Fpc + "on Tour3\nclick\nframes 1\n" + Points + "\non Tour1\nclick\nseconds 1\non PauseScreen\nclick\non Tour3\nclick\nframes 1\n" + Points + "\n" + Map + "\nget GuidedTour GuidedTour.lineMesh.vertices");
		Assert.Contains("comment=one\ntwo}, {position=(0.0, 0.9, 0.0)", o);
		Assert.EndsWith("[{position=(0.0, 0.9, 0.0), rotation=(0.0, 0.0, 0.0, 1.0), audio=0, comment=three}]", Host.Answer(o, Points));
		// Only the listing after the deletion is searched.
		Assert.DoesNotContain("comment=one", o.Substring(o.LastIndexOf("> " + Points)));
		// Counting position= counts the map's particles: one is left.
		Assert.Equal(1, Host.Answer(o, Map).Split("position=").Length - 1);
		// With a single point there is no joining line.
		Assert.Equal("[]", Host.Answer(o, "get GuidedTour GuidedTour.lineMesh.vertices"));
	}

	[Fact]
	public void AnExhibitionWithoutATourIsVisitedWithoutTheTourButtonsAndTitle() {
		// Nothing is saved under tour-none by this test.
		string o = Host.Edit("exhibition/tour-none", "dump GUIVisit/FIND_TourButtons\ndump GUIVisit/FIND_tll_Tour");
		Assert.Contains("active=False", Host.Answer(o, "dump GUIVisit/FIND_TourButtons"));
		Assert.Contains("active=False", Host.Answer(o, "dump GUIVisit/FIND_tll_Tour"));
	}
}
