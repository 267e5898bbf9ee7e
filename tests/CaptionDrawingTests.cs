/*
 * Each test builds a script from command lines, starts it with TestScene.Play or PlayToEnd, moves
 * scene time on with Run or RunUntil, then looks up the resulting objects by name and checks the
 * GUIText and GUITexture placement in pixels. The expected numbers assume a 1280 by 720 screen,
 * where 0% puts a drawing at the centre, 640,360. A RunUntil or PlayToEnd result counts as success
 * when it is not negative, and the elapsed times it returns are checked against a command's speed,
 * wait or displaytime. The helpers and the assertions all read the same scene, the engine's
 * drawing database and TestScene.Log.
 */
using System;
using UnityEngine;
using Xunit;

// Captions, supers, titles, 2D drawings and the background colour, played through the interative scene.
public class CaptionDrawingTests
{
	/// <summary>
	/// Loads the placeholder model, casts it as A and gives A a voice, so the caption tests can
	/// make A talk.
	/// </summary>
	const string Bob = "character: openmodel(model=bob, filename=Characters/Bob/Bob)\ncharacter: casting(name=A, model=bob)\ncharacter: setvoice(name=A)\n";
	/// <summary>
	/// Base B is centred on the screen, 40% of 1280 wide (512) and 30% of 720 high (216).
	/// </summary>
	const string Base = "drawing: openbase(name=B, x=0%, y=0%, height=30%, width=40%, color=#0000ff)\n";
	/// <summary>
	/// Text and Under are children of B, placed 20% of B's height above and below its centre.
	/// </summary>
	const string Text = "drawing: settext(name=T, parent=B, text=\"Hello\", y=20%, height=50%, width=90%)\n";
	const string Under = "drawing: settext(name=U, parent=B, text=\"Under\", y=-20%, height=50%, width=90%)\n";

	/// <summary>
	/// These lookups give null when no object has the name yet, so a RunUntil can poll them before
	/// the object is made.
	/// </summary>
	static GUIText Gt(string name) { GameObject o = GameObject.Find(name); return o == null ? null : o.GetComponent<GUIText>(); }
	static GUITexture Gx(string name) { GameObject o = GameObject.Find(name); return o == null ? null : o.GetComponent<GUITexture>(); }
	/// <summary>
	/// Searches the drawing records held by the engine's TDrawingDB; the delete tests expect null
	/// here once a drawing is gone.
	/// </summary>
	static TDrawing Dr(string name) { return TestScene.Engine.GetComponent<TDrawingDB>().Search(name); }
	static bool Shown(string name) { GUIText t = Gt(name); return t != null && t.enabled; }

	static void AssertRect(float x, float y, float w, float h, Rect r)
	{
		// The int argument is a precision, so both values are rounded to one decimal place before
		// they are compared.
		Assert.Equal(x, r.x, 1); Assert.Equal(y, r.y, 1); Assert.Equal(w, r.width, 1); Assert.Equal(h, r.height, 1);
	}

	static void AssertColor(float r, float g, float b, float a, Color c)
	{
		Assert.Equal(r, c.r, 2); Assert.Equal(g, c.g, 2); Assert.Equal(b, c.b, 2); Assert.Equal(a, c.a, 2);
	}

	// ---- captions

	[Theory]
	[InlineData("direct: captionout()")]
	[InlineData("direct: setcaption(switch=off)")]
	public void CaptionOfATalkShowsWhereSetcaptionPutsItAndIsCleared(string clear)
	{
		// setcaption comes before the talk, so the caption takes its place, size and colour; the
		// clear line runs only after the half-second wait.
		TestScene.Play(Bob + "direct: setcaption(color=#ffff00, fontsize=10%, x=0%, y=-40%, height=50%, width=95%)\n"
			+ "character: talk(name=A, text=\"Hi.\", caption=\"Hello there.\")\ndirect: wait(time=0.5)\n" + clear + "\n");
		Assert.True(TestScene.RunUntil(() => Shown("SubtitleText"), 15) >= 0);
		GUIText t = Gt("SubtitleText");
		Assert.Equal("Hello there.", t.text);
		Assert.Equal(new Vector2(640, 72), t.pixelOffset);	// y=-40%: 720/2 - 720*0.4
		Assert.Equal(35, t.fontSize);						// 10% of (height 50% of 720 - 10)
		AssertColor(1, 1, 0, 1, t.color);
		// The script has ended, so the clear line has run, and the same GUIText must now be
		// disabled.
		Assert.True(TestScene.RunUntil(() => !TestScene.Engine.getStatusPlay(), 5) >= 0);
		Assert.False(t.enabled);
	}

	[Fact]
	public void CaptionDisplaytimeHidesItAndItsBorderAfterTheTalk()
	{
		TestScene.Play(Bob + "direct: setcaption(displaytime=1, border=on, borderwidth=1, bordercolor=#00ff00)\n"
			+ "character: talk(name=A, text=\"Hi.\", caption=\"Hello there.\")\ndirect: wait(time=4)\n");
		Assert.True(TestScene.RunUntil(() => Shown("SubtitleText"), 15) >= 0);
		AssertColor(0, 1, 0, 1, Gt("Subtitle:outline").color);
		// displaytime=1 should hide the caption about a second after it shows, while the 4-second
		// wait keeps the script playing.
		float t = TestScene.RunUntil(() => !Shown("SubtitleText"), 3);
		Assert.InRange(t, 0.5f, 1.5f);
		// The script is still running here, so the hiding came from displaytime and not from the
		// end of the script.
		Assert.True(TestScene.Engine.getStatusPlay());
		Assert.Null(GameObject.Find("Subtitle:outline"));
	}

	[Fact]
	public void CaptionBorderIsMadeAgainNotAddedWhenTheViewportChanges()
	{
		tvmlengine e = TestScene.Play(Bob + "direct: setcaption(border=on, borderwidth=1)\n"
			+ "character: talk(name=A, text=\"Hi.\", caption=\"Hello there.\")\ndirect: wait(time=4)\n");
		Assert.True(TestScene.RunUntil(() => Shown("SubtitleText"), 15) >= 0);
		// Halving the viewport rebuilds the caption's layout while the border is still shown.
		e.setPlayerViewPortRect(0, 0, 0.5f, 0.5f);
		TestScene.Run(0.1f);
		// Split gives one more piece than there are matches, so 5 pieces means the outline was
		// made again with its 4 objects, not added to the old 4 for 8.
		Assert.Equal(5, Host.ScreenReport().Split(new[] { "guitext Subtitle:outline" }, StringSplitOptions.None).Length);	// 4 for width 1
	}

	// ---- super, title

	[Fact]
	public void SuperOnShowsTheTextAndOffClearsIt()
	{
		TestScene.Play("super: on(text=\"Breaking news\", x=0, y=30)\ndirect: wait(time=0.5)\nsuper: off()\n");
		TestScene.Run(0.1f);
		GUIText s = Gt("SuperObj");
		Assert.True(s.enabled);
		Assert.Equal("Breaking news", s.text);
		// x=0 and y=30 put the super at the centre in x and 30% of 720 (216) above the centre: 360
		// + 216 = 576.
		Assert.Equal(new Vector2(640, 576), s.pixelOffset);
		Assert.True(TestScene.RunUntil(() => !TestScene.Engine.getStatusPlay(), 2) >= 0);
		// super off keeps SuperObj and only empties its text.
		Assert.Equal("", s.text);
	}

	[Fact]
	public void TitleOnCoversTheScreenAndOffRemovesIt()
	{
		TestScene.Play("title: on(text=\"The Title\")\ndirect: wait(time=0.5)\ntitle: off()\n");
		TestScene.Run(0.1f);
		GUITexture b = Gx("tvml:title");
		Assert.True(b.enabled);
		// The title's backing covers the whole 1280 by 720 screen in white, with the text in
		// black.
		AssertRect(0, 0, 1280, 720, b.pixelInset);
		AssertColor(1, 1, 1, 1, b.color);
		GUIText t = Gt("tvml:title:text:Text");
		Assert.True(t.enabled);
		Assert.Equal("The Title", t.text);
		AssertColor(0, 0, 0, 1, t.color);
		Assert.True(TestScene.RunUntil(() => !TestScene.Engine.getStatusPlay(), 2) >= 0);
		Assert.Null(GameObject.Find("tvml:title"));
		Assert.Null(GameObject.Find("tvml:title:text:Text"));
	}

	// ---- drawing

	[Fact]
	public void DrawingOpenbasePlacesAHiddenBase()
	{
		TestScene.PlayToEnd(Base, 2);
		GUITexture b = Gx("B");
		// Traced from Base: the width is 512 and the height 216, centred on 640,360, so x = 640 -
		// 256 = 384 and y = 360 - 108 = 252. openbase alone leaves the base disabled until a
		// display command.
		AssertRect(384, 252, 512, 216, b.pixelInset);
		AssertColor(0, 0, 1, 1, b.color);
		Assert.False(b.enabled);
	}

	[Fact]
	public void DrawingSettextPutsTheTextOnItsParent()
	{
		TestScene.PlayToEnd(Base + Text, 2);
		GUIText t = Gt("T:Text");
		Assert.Equal("Hello", t.text);
		Assert.Equal(640, t.pixelOffset.x, 1);
		// 360 + 0.2 * 216 = 403.2.
		Assert.Equal(403.2f, t.pixelOffset.y, 1);	// 20% of the base's height above its centre
		Assert.Same(Dr("B"), Dr("T").Parent);
	}

	[Fact]
	public void DrawingSetimageLoadsTheImageOnItsParent()
	{
		Assert.True(TestScene.PlayToEnd(Base + "drawing: setimage(name=I, parent=B, filename=Draw/clear, y=-30%, height=20%, width=20%)\n", 2) >= 0);
		TestScene.Run(0.1f);
		GUITexture i = Gx("I");
		Assert.Equal("clear", i.texture.name);
		// Both sides are 43.2, which is 20% of the base's height 216. The centre is 360 - 0.3 *
		// 216 = 295.2, so y = 295.2 - 21.6 = 273.6 and x = 640 - 21.6 = 618.4.
		AssertRect(618.4f, 273.6f, 43.2f, 43.2f, i.pixelInset);
	}

	[Theory]
	[InlineData("on", true)]
	[InlineData("off", false)]
	public void DrawingDisplaySwitchesTheBaseAndItsChildren(string sw, bool shown)
	{
		// display runs twice and the second switch wins; the child text must follow the base's
		// state.
		TestScene.PlayToEnd(Base + Text + "drawing: display(name=B, switch=on)\ndrawing: display(name=B, switch=" + sw + ")\n", 2);
		Assert.Equal(shown, Gx("B").enabled);
		Assert.Equal(shown, Gt("T:Text").enabled);
	}

	[Fact]
	public void DrawingPositionMovesAtOnce()
	{
		TestScene.PlayToEnd(Base + Text + "drawing: position(name=B, x=20%, y=20%)\n", 2);
		TestScene.Run(0.1f);
		// x=20% and y=20% move the centre by 1280 * 0.2 = 256 and 720 * 0.2 = 144, to 896,504, so
		// the rect starts at 640,396; the child text's x follows to 896.
		AssertRect(640, 396, 512, 216, Gx("B").pixelInset);
		Assert.Equal(896, Gt("T:Text").pixelOffset.x, 1);
	}

	[Fact]
	public void DrawingMoveWithWaitTakesItsSpeedAndCarriesTheChildren()
	{
		// PlayToEnd returns the scene time the script took; with wait=yes the move holds the
		// script until it ends.
		float t = TestScene.PlayToEnd(Base + Text + "drawing: move(name=B, x=-40%, y=30%, speed=1, wait=yes)\n", 5);
		Assert.InRange(t, 1f, 1.6f);	// 60 steps of a frame
		Rect r = Gx("B").pixelInset;
		Assert.Equal(128f, r.x + r.width / 2, 1);	// centre at 640 - 512
		Assert.Equal(576f, r.y + r.height / 2, 1);
		// The child text's x must match the base's centre after the move.
		Assert.Equal(r.x + r.width / 2, Gt("T:Text").pixelOffset.x, 1);
	}

	[Fact]
	public void DrawingMoveByLessThanHalfAPixelEndsOnItsTarget()
	{
		Assert.True(TestScene.PlayToEnd(Base + "drawing: move(name=B, x=0.03%, speed=1, wait=yes)\n", 3) >= 0);
		Rect r = Gx("B").pixelInset;
		Assert.Equal(640.384f, r.x + r.width / 2, 2);	// 640 + 640 * 0.03 / 50
	}

	[Fact]
	public void DrawingWaitMoveWaitsForTheMove()
	{
		// A move without wait followed by wait_move should hold the script for about as long as
		// move with wait=yes does.
		Assert.InRange(TestScene.PlayToEnd(Base + "drawing: move(name=B, x=40%, speed=1)\ndrawing: wait_move(name=B)\n", 5), 1f, 1.6f);
	}

	[Fact]
	public void DrawingStopEndsTheMoveWhereItIs()
	{
		Assert.True(TestScene.PlayToEnd(Base + "drawing: move(name=B, x=40%, speed=2, wait=no)\ndirect: wait(time=0.5)\ndrawing: stop(name=B)\n" +
			"drawing: wait_move(name=B)\n", 3) >= 0);
		// The base is sampled after the stop, then again after half a second, to show it no longer
		// moves.
		float x = Gx("B").pixelInset.x;
		TestScene.Run(0.5f);
		Assert.Equal(x, Gx("B").pixelInset.x);
		Assert.InRange(x, 400f, 800f);	// between 384 and the target 896
	}

	[Fact]
	public void DrawingFadeWithWaitEndsTransparentWithItsChildren()
	{
		// transparent=20% is expected to end with an alpha of 0.2 on both the base and its child
		// text.
		float t = TestScene.PlayToEnd(Base + Text + "drawing: display(name=B)\ndrawing: fade(name=B, transparent=20%, speed=1)\n", 5);
		Assert.InRange(t, 0.7f, 1.5f);
		Assert.Equal(0.2f, Gx("B").color.a, 3);
		Assert.Equal(0.2f, Gt("T:Text").color.a, 3);
	}

	[Fact]
	public void DrawingDeleteRemovesTheBaseAndItsChildren()
	{
		TestScene.PlayToEnd(Base + Text + "drawing: delete(name=B)\n", 2);
		Assert.Null(GameObject.Find("B"));
		Assert.Null(GameObject.Find("T:Text"));
		// Deleting the base removes the child's drawing record as well as its object.
		Assert.Null(Dr("T"));
	}

	[Fact]
	public void DrawingBaseMadeAgainTakesItsChildrenAway()
	{
		TestScene.PlayToEnd(Base + Text + Base, 2);
		// The viewport change runs after B was opened a second time; the old child T must still
		// have neither a record nor an object.
		TestScene.Engine.setPlayerViewPortRect(0, 0, 1, 1);
		Assert.Null(Dr("T"));
		Assert.Null(GameObject.Find("T:Text"));
	}

	// a child deleted or made again leaves its base's children right: the base shows the others and moves them once
	[Theory]
	[InlineData("drawing: delete(name=T)\n")]
	[InlineData(Under)]
	public void DrawingChildDeletedOrMadeAgainLeavesTheOthersWithItsBase(string line)
	{
		// If U were still listed twice under B, the move would be applied twice and U would end at
		// 896 instead of 768.
		Assert.True(TestScene.PlayToEnd(Base + Text + Under + line + "drawing: display(name=B)\ndrawing: move(name=B, x=10%, speed=0.5, wait=yes)\n", 3) >= 0);
		Assert.True(Gt("U:Text").enabled);
		Assert.Equal(768, Gt("U:Text").pixelOffset.x, 1);	// 640 + 1280 * 10%
	}

	// a text with <br> and no </br>, or a size in pixels, still makes its drawing
	[Theory]
	[InlineData("drawing: settext(name=T, text=\"Hello<br>World\", height=20%, width=50%)", "T")]
	[InlineData("drawing: openbase(name=B, height=20%, width=50px)", "B")]
	public void DrawingWithALoneBrOrASizeInPixelsIsMade(string line, string name)
	{
		TestScene.PlayToEnd(line + "\n", 2);
		Assert.NotNull(Dr(name));
		// An empty log means the engine reported no error while making the drawing.
		Assert.Equal("", TestScene.Log);
	}

	// ---- cgenv

	[Fact]
	public void BgcolorSetsCamerasMadeBeforeAndAfter()
	{
		// c1 is made before bgcolor and c2 after it, so both the existing cameras and the later
		// ones must take the colour.
		TestScene.PlayToEnd("camera: position(name=c1)\ncgenv: bgcolor(r=0.2, g=0.4, b=0.6)\ncamera: position(name=c2)\n", 2);
		AssertColor(0.2f, 0.4f, 0.6f, 1, TestScene.Find("c1").GetComponentInChildren<Camera>().backgroundColor);
		AssertColor(0.2f, 0.4f, 0.6f, 1, TestScene.Find("c2").GetComponentInChildren<Camera>().backgroundColor);
	}

	// ---- error paths: logged, and the script goes on

	[Theory]
	[InlineData("drawing: move(name=ZZ, x=10%)", "drawing \"ZZ\" is not found")]
	[InlineData("drawing: setimage(name=I, filename=Images/missing.png)", "Couldn't open file")]
	[InlineData("cgenv: loadscene(name=Other)", "cgenv:loadscene is not supported")]
	public void ErrorIsLoggedAndTheScriptGoesOn(string line, string message)
	{
		// The super after the failing line shows that the script went on past the error.
		Assert.True(TestScene.PlayToEnd(line + "\nsuper: on(text=after)\n", 3) >= 0);
		Assert.Contains(message, TestScene.Log);
		Assert.Equal("after", Gt("SuperObj").text);
	}

	[Fact]
	public void SettextWithAnUnknownParentStandsOnItsOwn()
	{
		// parent=NOPE names no drawing, so T is placed on the screen: x=-25% gives 640 - 320 =
		// 320.
		TestScene.PlayToEnd("drawing: settext(name=T, parent=NOPE, text=\"Hi\", x=-25%, height=20%, width=20%)\ndrawing: display(name=T)\n", 2);
		Assert.Null(Dr("T").Parent);
		GUIText t = Gt("T:Text");
		Assert.True(t.enabled);
		Assert.Equal(new Vector2(320, 360), t.pixelOffset);	// placed on the screen
	}
}
