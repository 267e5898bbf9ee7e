/*
 * Drives the tvmlplayer, autonews and interative scenes the way a user would. Each test builds or
 * plays a scene, sends presses through TestScene.Press or Host.Input, and advances frames with
 * TestScene.Run or RunUntil. It then reads back private fields by reflection, component state, the
 * screen report and the log file. Load chains the tvmlplayer steps: it writes a script and a
 * picture side by side, builds the player through Player, sets the fields a file dialog would set,
 * and presses Play. The autonews test serves its feed and images from a local TCP proxy thread,
 * which is stopped in a finally block along with restoring http_proxy.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

// The three front ends (tvmlplayer, autonews, interative), camera auto-switching and developper:runmethod.
public class FrontEndTests
{
	/// <summary>
	/// The model line that each casting in these scripts refers to, so it must come before any
	/// casting of A or B.
	/// </summary>
	const string Bob = "character: openmodel(model=bob, filename=Characters/Bob/Bob)\n";

	/// <summary>
	/// Deleted at the start of the remembered-folder test, so nothing left from an earlier run is
	/// on disk before that test's writesetting call.
	/// </summary>
	static string Settings { get { return Path.GetTempPath() + "\\tvmlplayerSettings.log"; } }

	// The tvmlplayer scene started (Start done).
	static tvmlplayer Player()
	{
		// Resetting before each build lets one test call Player twice and get a second instance
		// that goes through Start again. The remembered-folder test relies on this to read its
		// written path back.
		Host.Reset();
		Scenes.Build("tvmlplayer", null);
		Host.Frame(TestScene.Dt);
		return GameObject.Find("tvml").GetComponent<tvmlplayer>();
	}

	static object Field(object o, string name, object value = null)
	{
		// With NonPublic and Instance, GetField finds only fields declared on the object's own
		// type, not private fields of a base class. An unknown name gives a null FieldInfo, and
		// the next line then throws.
		FieldInfo f = o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
		// A null value means read only, so this helper can never write null into a field. The
		// value is always read back after any write.
		if (value != null) f.SetValue(o, value);
		return f.GetValue(o);
	}

	// What the file dialog leaves behind when a file is chosen (the dialog itself needs a person).
	static tvmlplayer Load(string script)
	{
		string dir = Path.Combine(Path.GetTempPath(), "frontend-scripts");
		Directory.CreateDirectory(dir);
		// Overwriting is allowed so that a pic.png left by an earlier test does not make the copy
		// throw. The picture sits beside the script because the script names it only as pic.png.
		File.Copy(Application.dataPath + "/Resources/Draw/clear.png", Path.Combine(dir, "pic.png"), true);
		string file = Path.Combine(dir, "play.tvml");
		// Each newline becomes CRLF, so "a\nb\n" is written as "a\r\nb\r\n".
		File.WriteAllText(file, script.Replace("\n", "\r\n"));
		tvmlplayer p = Player();
		// These two fields are what a confirmed file choice leaves set, so Play takes this file
		// without opening the dialog.
		Field(p, "fntvml", file);
		Field(p, "flagfileload", true);
		TestScene.Press("Play");
		return p;
	}

	[Fact]
	public void TvmlplayerReadsTheRememberedFolderAtTheNextStart()
	{
		File.Delete(Settings);
		tvmlplayer p = Player();
		((tvmlplayer.Settings)Field(p, "appSettings")).Text = "/tmp/remembered";
		typeof(tvmlplayer).GetMethod("writesetting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p, null);
		// Player() here builds a fresh instance, so the asserted path can only come from what the
		// first instance wrote.
		Assert.Equal("/tmp/remembered", Field(Player(), "path"));
	}

	[Fact]
	public void TvmlplayerPlaysTheChosenFileWithFilesBesideItAndLogsItsErrors()
	{
		// The log is seeded with a line first, so the empty log asserted after Player() shows that
		// starting the player clears the file.
		File.WriteAllText(TestScene.LogFile, "old run\r\n");
		Player();
		Assert.Equal("", TestScene.Log);
		Assert.Equal(883, Screen.width);
		Assert.Equal(534, Screen.height);
		// The plate names pic.png without a folder, and bogus is not a character command. The
		// script is meant to load the picture from beside itself and log only the second line.
		Load("prop: openimageplate(name=pic, filename=pic.png)\ncharacter: bogus(name=A)\n");
		TestScene.Run(0.5f);
		Assert.NotNull(GameObject.Find("tvml").GetComponent<TPropDB>().getPropByname("pic"));
		string log = TestScene.Log;
		Assert.Contains("bogus", log);
		Assert.DoesNotContain("pic", log);
	}

	[Fact]
	public void TvmlplayerStepsOneLinePerRightArrowOrFFWhilePlaying()
	{
		// Each 100-second wait keeps the line number still long enough for each step to be read
		// before time moves it on.
		string w = "wait(time=100)\n";
		tvmlengine e = Load(w + w + w + w).GetComponent<tvmlengine>();
		TestScene.Run(0.1f);
		Assert.Equal(1, e.getLineNumber());
		TestScene.Press("RightArrow");
		TestScene.Run(0.1f);
		Assert.Equal(2, e.getLineNumber());
		TestScene.Press("FF");
		TestScene.Run(0.1f);
		Assert.Equal(3, e.getLineNumber());
		// While paused, the arrow press is expected not to advance the line, so the number stays
		// at 3 after Play resumes.
		TestScene.Press("Pause");
		TestScene.Press("RightArrow");
		TestScene.Press("Play");
		TestScene.Run(0.1f);
		Assert.Equal(3, e.getLineNumber());
		TestScene.Press("Stop");
		Assert.False(e.getStatusPlay());
	}

	[Fact]
	public void TvmlplayerStopHaltsAWalkingCharacter()
	{
		Load(Bob + "character: casting(name=A, model=bob)\ncharacter: walk(name=A, x=0, z=3, wait=yes)\n");
		// One second into the three-metre walk, Stop is pressed. The later pair of readings one
		// second apart must match, and the position must lie partway along the walk.
		TestScene.Run(1f);
		TestScene.Press("Stop");
		TestScene.Run(1f);
		float z = TestScene.Find("A").position.z;
		TestScene.Run(1f);
		Assert.Equal(z, TestScene.Find("A").position.z, 3);
		Assert.InRange(z, 0.5f, 2.5f);
	}

	[Fact]
	public void TvmlplayerSliderSetsTheVolumeAndTheLabelShowsTheTooltip()
	{
		Player();
		// The press string carries the slider value; the listener volume must equal it exactly.
		TestScene.Press("slider 0.25");
		Assert.Equal(0.25f, AudioListener.volume);
		TestScene.Press("Stop");
		// After pressing Stop, the label is expected to show that button's tooltip text.
		Assert.Contains("label \"Stop\"", Host.ScreenReport());
	}

	// A proxy on 127.0.0.1 standing in for the internet: the feed at any .xml URL, an image at any other.
	// (Mono's HttpListener answers 400 to an absolute URI whose host is not its prefix's, unless it listens on
	// every address, so this is a plain TCP one.)
	static TcpListener Proxy(string feed)
	{
		// Port 0 lets the system choose a free port, which is read back from LocalEndpoint when
		// http_proxy is set.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		byte[] png = File.ReadAllBytes(Application.dataPath + "/Resources/Draw/clear.png");
		new Thread(() => {
			// Once the listener is stopped, AcceptTcpClient throws; the empty catch ends the loop
			// and the background thread with it.
			try {
				while (true)
					using (TcpClient c = l.AcceptTcpClient()) {
						StreamReader r = new StreamReader(c.GetStream());
						// A proxied request line carries the absolute URL as its second
						// space-separated token. The loop after it drains header lines up to the
						// blank one.
						string url = r.ReadLine().Split(' ')[1];
						while (r.ReadLine().Length > 0) {
						}
						bool xml = url.EndsWith(".xml");
						byte[] b = xml ? Encoding.UTF8.GetBytes(feed) : png;
						// HTTP/1.0 with Content-Length and Connection: close lets the client read
						// exactly the body, and the connection closes when the using block ends.
						byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: " + (xml ? "text/xml; charset=utf-8" : "image/png")
							+ "\r\nContent-Length: " + b.Length + "\r\nConnection: close\r\n\r\n");
						c.GetStream().Write(head, 0, head.Length);
						c.GetStream().Write(b, 0, b.Length);
					}
			} catch (Exception) {
			}
		}) { IsBackground = true }.Start();
		return l;
	}

	[Theory]
	[InlineData(3)]
	[InlineData(0)]
	public void AutonewsPlaysTheNewsOfTheFeed(int items)
	{
		// Each item gives a title and a picture URL. With items = 0, the channel has a title and
		// no news.
		StringBuilder feed = new StringBuilder("<rss xmlns:media=\"http://search.yahoo.com/mrss/\"><channel><title>Local</title>");
		for (int i = 0; i < items; i++)
			feed.Append("<item><title>News number " + i + "</title><media:content url=\"http://img.example/n" + i + ".png\"/></item>");
		TcpListener l = Proxy(feed.Append("</channel></rss>").ToString());
		string old = Environment.GetEnvironmentVariable("http_proxy");
		// The old value is restored in the finally block, even when an assertion fails.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port);
		try {
			Host.Reset();
			File.WriteAllText(TestScene.LogFile, "");
			tvmlengine e = Scenes.Build("autonews", null).GetComponent<tvmlengine>();
			Host.Frame(TestScene.Dt);
			TestScene.Press("PLAY");
			Assert.True(TestScene.RunUntil(() => e.getStatusPlay(), 5) >= 0);	// the feed is read without stopping the frames
			TCharacterDB cdb = GameObject.Find("tvml").GetComponent<TCharacterDB>();
			TPropDB pdb = GameObject.Find("tvml").GetComponent<TPropDB>();
			for (int i = 0; i < items; i++) {
				// For each item in order, the subtitle must show its title while A talks, and
				// plate Imgplt<i> must exist.
				Assert.True(TestScene.RunUntil(() => Host.ScreenReport().Contains("guitext SubtitleText text=\"News number " + i + "\""), 20) >= 0);
				Assert.True(cdb.getCharacterByname("A").getStatusTalk());
				Assert.NotNull(pdb.getPropByname("Imgplt" + i));
			}
			Assert.True(TestScene.RunUntil(() => !e.getStatusPlay(), 20) >= 0);
			Assert.NotNull(cdb.getCharacterByname("A"));
			// No plate past the last item may exist; with no items, that means Imgplt0 is absent.
			Assert.Null(pdb.getPropByname("Imgplt" + items));
			Assert.Equal("", TestScene.Log);
		} finally {
			Environment.SetEnvironmentVariable("http_proxy", old);
			l.Stop();
		}
	}

	[Fact]
	public void InterativeEnergyInterruptsTheMainScriptWhichResumes()
	{
		tvmlengine e = TestScene.Play(Bob + "character: casting(name=A, model=bob)\ncharacter: position(name=A, z=3, posture=standing)\n"
			+ "wait(time=2)\ncamera: position(name=resumed, z=10)\n");
		TestScene.Run(0.5f);
		interative it = GameObject.Find("interative").GetComponent<interative>();
		TCharacter a = GameObject.Find("tvml").GetComponent<TCharacterDB>().getCharacterByname("A");
		// Eleven presses are expected to push energy above 10. The screen box shows the value with
		// one decimal, so 10.46 would read "ENERGY = 10.5".
		for (int i = 0; i < 11; i++)
			TestScene.Press("Space");
		Assert.True(it.energy > 10f);
		Assert.Contains("box \"ENERGY = " + it.energy.ToString("f1") + "\"", Host.ScreenReport());
		Assert.True(TestScene.RunUntil(() => a.manmove.walk.z == 7f, 2) >= 0);
		// kept between 1 and 10 by a press now and then, until the walk-and-talk lines are done
		int n = 0;
		// The counter presses Space on every 25th poll.
		Assert.True(TestScene.RunUntil(() => { if (++n % 25 == 0) Host.Input("Space"); return TestScene.Find("resumed") != null; }, 20) >= 0);
		Assert.InRange(a.mandata.node[0].mz, 6.5f, 7.5f);
		// Presses stop here, so energy falls below 1, and A is expected to walk back to z = 0
		// before play ends.
		Assert.True(TestScene.RunUntil(() => it.energy < 1f, 10) >= 0);
		Assert.True(TestScene.RunUntil(() => a.manmove.walk.z == 0f, 2) >= 0);
		Assert.True(TestScene.RunUntil(() => !e.getStatusPlay(), 20) >= 0);
		Assert.InRange(a.mandata.node[0].mz, -0.5f, 0.5f);
	}

	[Fact]
	public void AutoswitchingSwitchesCamerasAndListenersLookAtTheSpeaker()
	{
		// A stands at x = -0.6 and B at 0.6. Each is given a voice and autogesture, and every
		// camera sits at the same place, so only the switching tells them apart.
		string s = Bob;
		foreach (string c in new[] { "A", "B" })
			s += "character: casting(name=" + c + ", model=bob)\ncharacter: setvoice(name=" + c + ", voicetype=\"VoiceSommelier:Voice10\")\n"
				+ "character: position(name=" + c + ", x=" + (c == "A" ? "-0.6" : "0.6") + ", posture=standing)\ncharacter: autogesture(name=" + c + ", switch=on)\n";
		foreach (string c in new[] { "CamA", "CamB", "CamAB", "CamOTHER" })
			s += "camera: position(name=" + c + ", y=1.5, z=3, ry=180)\n";
		s += "camera: switch(name=CamAB)\ncamera: autoswitching(switch=on)\n";
		for (int i = 0; i < 6; i++)
			s += "character: talk(name=" + (i % 2 == 0 ? "A" : "B") + ", text=\"This is what I say in turn number " + i + ".\")\n";
		tvmlengine e = TestScene.Play(s);
		Assert.True(TestScene.RunUntil(() => GameObject.Find("tvml").GetComponent<TAutomation>() != null, 5) >= 0);
		// The seed is fixed only after the automation component exists, so the random draws from
		// then on start from the same state in each run.
		UnityEngine.Random.seed = 3;
		TCharacterDB cdb = GameObject.Find("tvml").GetComponent<TCharacterDB>();
		TestScene.RunUntil(() => cdb.getCharacterByname("B").getStatusTalk(), 10);
		TestScene.Run(0.1f);
		// While B talks, A's look target must be B itself.
		Assert.Same(cdb.getCharacterByname("B"), cdb.getCharacterByname("A").manmove.look.target);
		string seen = "";
		TestScene.RunUntil(() => {
			string cam = tvmlengine.cameradb.getActiveCamera().transform.parent.name;
			// Only a change of active camera is recorded: CamAB, CamAB, CamB gives " CamAB CamB".
			// The pattern then asks for at least two entries, meaning at least one switch.
			if (!seen.EndsWith(" " + cam)) seen += " " + cam;
			return !e.getStatusPlay();
		}, 40);
		Assert.Matches("^ Cam(A|B|AB|OTHER)( Cam(A|B|AB|OTHER))+$", seen);
	}

	class Receiver : MonoBehaviour
	{
		public int calls;
		/// <summary>
		/// Ping is private; runmethod is still expected to reach it by name and call it exactly
		/// once.
		/// </summary>
		void Ping() { calls++; }
	}

	[Fact]
	public void RunmethodCallsTheMethodOfTheNamedObject()
	{
		tvmlengine e = TestScene.Play("developper: runmethod(name=receiver, method=Ping)\ndevelopper: runmethod(name=nobody, method=Ping)\n");
		// The receiver is made after Play has started but before any frame runs, so it exists when
		// the runmethod line is reached.
		Receiver r = new GameObject("receiver").AddComponent<Receiver>();
		Assert.True(TestScene.RunUntil(() => !e.getStatusPlay(), 2) >= 0);
		Assert.Equal(1, r.calls);
		Assert.Contains("\"nobody\" is not found", TestScene.Log);
	}
}
