/*
 * Tests sound playback, levels, fades, seeking, pausing and deleting, along with movie and webcam
 * plates. Each test writes a short script, plays it with TestScene.Play or PlayToEnd, and checks
 * the elapsed seconds returned by PlayToEnd or RunUntil, or the AudioSource, texture and renderer
 * state afterwards. The test data is a silent WAV written byte by byte and a small ogv made once
 * by an external ffmpeg process. Sound, Source and Mov look objects up by name in the database
 * components on the tvml object, so they work only after a script has been played.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

// sound:, movie:, webcam: and the movie and webcam plates, through the interative scene.
public class SoundMovieTests
{
	static readonly string Dir = Path.Combine(Path.GetTempPath(), "soundmoviedata");

	// A silent mono 16-bit WAV of the given length.
	static string Wav(string name, float seconds)
	{
		Directory.CreateDirectory(Dir);
		string f = Path.Combine(Dir, name + ".wav");
		// The data size is sample count times two bytes; one second gives 8000 samples and 16000
		// bytes.
		int n = (int)(8000 * seconds) * 2;
		using (BinaryWriter w = new BinaryWriter(File.Create(f))) {
			// The RIFF size is 36 header bytes after it plus the data, for example 16036 for one
			// second. The char arrays are written one byte per ASCII letter.
			w.Write("RIFF".ToCharArray()); w.Write(36 + n); w.Write("WAVEfmt ".ToCharArray());
			// The format chunk is 16 bytes long: PCM, one channel, 8000 Hz, 16000 bytes per
			// second, 2-byte blocks and 16 bits per sample.
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
			// All-zero samples make the clip silent.
			w.Write("data".ToCharArray()); w.Write(n); w.Write(new byte[n]);
		}
		return f;
	}

	// A 1.5 s movie made by ffmpeg (build.sh installs it).
	static string Movie()
	{
		Directory.CreateDirectory(Dir);
		string f = Path.Combine(Dir, "m.ogv");
		// The file is made only when absent, so every movie test after the first reuses it.
		if (!File.Exists(f)) {
			// A blue 64x48 picture with a silent audio track, so the movie has sound for the
			// repeat test to check.
			Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i color=c=blue:s=64x48:d=1.5 -f lavfi -i anullsrc -t 1.5 \"" + f + "\"") { UseShellExecute = false });
			p.WaitForExit();
		}
		return f;
	}

	static TSound Sound(string name) { return GameObject.Find("tvml").GetComponent<TSoundDB>().Search(name); }

	/// <summary>
	/// This throws when no sound of that name exists, unlike Sound, which the delete test expects
	/// to return null.
	/// </summary>
	static AudioSource Source(string name) { return Sound(name).AudioObject.GetComponent<AudioSource>(); }

	static TMovie Mov(string name) { return GameObject.Find("tvml").GetComponent<TMovieDB>().getMovieByname(name); }


	// A play after a from/to play plays the whole clip, and one after a looping play plays once.
	[Theory]
	[InlineData("", "", 1.0f)]
	[InlineData("", ", from=0.25, to=0.75", 0.5f)]
	[InlineData("", ", repeat=3", 3.0f)]
	[InlineData("", ", from=0.25, to=0.75, repeat=2", 1.0f)]
	[InlineData("sound: play(name=A, repeat=0, wait=no)\nsound: stop(name=A)\n", "", 1.0f)]
	[InlineData("sound: play(name=A, from=0.25, to=0.75, wait=yes)\n", "", 1.5f)]
	public void SoundPlayWaitsForItsLength(string before, string args, float seconds)
	{
		// With a 1-second clip, from/to plays 0.5 s and repeat multiplies that. A looping play
		// that was stopped, followed by a plain play, takes 1.0 s. A 0.5-second from/to play
		// followed by a plain one totals 1.5 s.
		float t = TestScene.PlayToEnd("sound: open(name=A, filename=\"" + Wav("a1", 1f) + "\")\n" + before + "sound: play(name=A" + args + ", wait=yes)\n", 10);
		Assert.InRange(t, seconds - 0.1f, seconds + 0.15f);
		Assert.False(Source("A").isPlaying);
	}

	[Fact]
	public void SoundFadeReachesItsLevel()
	{
		// -20 dB is a volume of 10^(-20/20) = 0.1, reached over the fade's two seconds.
		float t = TestScene.PlayToEnd("sound: open(name=B, filename=\"" + Wav("b3", 3f) + "\")\nsound: play(name=B)\n"
			+ "sound: fade(name=B, level=-20dB, speed=2, wait=yes)\n", 10);
		Assert.InRange(t, 1.9f, 2.2f);
		Assert.InRange(Source("B").volume, 0.09f, 0.12f);
		Assert.True(Source("B").isPlaying);
		TestScene.PlayToEnd("sound: open(name=B, filename=\"" + Wav("b3", 3f) + "\")\nsound: level(name=B, level=off)\nsound: play(name=B)\n"
			+ "sound: fade(name=B, level=on, speed=2, wait=yes)\n", 10);
		Assert.InRange(Source("B").volume, 0.9f, 1f);	// from silence
		t = TestScene.PlayToEnd("sound: open(name=B, filename=\"" + Wav("b3", 3f) + "\")\nsound: play(name=B)\n"
			+ "sound: fade(name=B, level=off, speed=0.5, wait=yes)\n", 10);
		Assert.InRange(t, 0.45f, 0.6f);	// under a second
	}

	[Theory]
	[InlineData("-6dB", 0.501f)]
	[InlineData("off", 0f)]
	[InlineData("0.3", 0.3f)]
	public void SoundLevel(string level, float volume)
	{
		// -6 dB gives 10^(-6/20), about 0.501. A plain number is taken as the volume itself.
		TestScene.PlayToEnd("sound: open(name=B, filename=\"" + Wav("b3", 3f) + "\")\nsound: level(name=B, level=" + level + ")\n", 5);
		Assert.Equal(volume, Source("B").volume, 3);
	}

	[Fact]
	public void SoundGotoSkipsAhead()
	{
		// After 0.5 s the play jumps to 2.5 in a 3-second clip, leaving 0.5 s, so the total is
		// about 1 s.
		float t = TestScene.PlayToEnd("sound: open(name=B, filename=\"" + Wav("b3", 3f) + "\")\nsound: play(name=B)\nwait(time=0.5)\n"
			+ "sound: goto(name=B, time=2.5)\nsound: wait_play(name=B)\n", 10);
		Assert.InRange(t, 0.9f, 1.2f);
	}

	[Fact]
	public void SoundPauseAndResume()
	{
		tvmlengine e = TestScene.Play("sound: open(name=A, filename=\"" + Wav("a1", 1f) + "\")\nsound: play(name=A)\nwait(time=0.5)\n"
			+ "sound: pause(name=A)\nwait(time=1)\nsound: resume(name=A)\nsound: wait_play(name=A)\n");
		TestScene.Run(1f);
		Assert.False(Source("A").isPlaying);
		// At t = 1 the sound is paused. The wait ends at 1.5, and the 0.5 s still unplayed ends
		// near 2.0, about 1 s after this measurement starts.
		Assert.InRange(TestScene.RunUntil(() => !e.getStatusPlay(), 5), 0.9f, 1.15f);
	}

	[Theory]
	[InlineData("sound: delete(name=A)")]
	[InlineData("reset()")]
	public void SoundDeleteDestroysIt(string line)
	{
		tvmlengine e = TestScene.Play("sound: open(name=A, filename=\"" + Wav("a1", 1f) + "\")\nsound: play(name=A)\nwait(time=0.3)\n" + line + "\n");
		TestScene.Run(0.1f);
		TSound s = Sound("A");
		// References are taken before deleting, so the object itself can be checked once the
		// script is done.
		GameObject o = s.AudioObject;
		Assert.True(TestScene.RunUntil(() => !e.getStatusPlay(), 2) >= 0);
		Assert.Null(Sound("A"));
		// Unity's == on a destroyed object is true while the reference is not null, which
		// Assert.Null would miss.
		Assert.True(o == null);
		Assert.True(s == null);
	}

	// A sound that fails to load (a file, or a resource that loads at once) is logged and does not hold its wait; the script goes on.
	[Theory]
	[InlineData("\"/nonexistent/x.wav\"")]
	[InlineData("nosuchsound")]
	public void MissingSoundFileIsLogged(string filename)
	{
		// The open of Z after the failing play shows that the script went past its wait.
		float t = TestScene.PlayToEnd("sound: open(name=X, filename=" + filename + ")\nsound: play(name=X, wait=yes)\n"
			+ "sound: open(name=Z, filename=z.wav)\n", 5);
		Assert.True(t >= 0);
		Assert.Contains("\"X\"", TestScene.Log);
		Assert.NotNull(Sound("Z"));
	}

	[Theory]
	[InlineData("sound: play(name=Q)", "sound \"Q\" is not found")]
	[InlineData("movie: play(name=Q)", "movie \"Q\" is not found")]
	[InlineData("prop: openmovieplate(name=P, moviename=Q, hsize=1, vsize=1)", "movie \"Q\" is not found")]
	public void UnknownNameIsLogged(string line, string message)
	{
		Assert.True(TestScene.PlayToEnd(line + "\nsound: open(name=Z, filename=z.wav)\n", 5) >= 0);
		Assert.Contains(message, TestScene.Log);
		Assert.NotNull(Sound("Z"));
	}

	// Played once after a loop, the movie plays once again.
	[Theory]
	[InlineData("", 1.5f)]
	[InlineData("movie: play(name=M, repeat=0)\nwait(time=0.5)\n", 2f)]
	public void MoviePlaysOnItsPlateAndWaits(string before, float seconds)
	{
		// In the second case, a looping play runs 0.5 s before the plain play that waits, so 0.5 +
		// 1.5 = 2 s.
		float t = TestScene.PlayToEnd("movie: open(name=M, filename=\"" + Movie() + "\")\nprop: openmovieplate(name=P, moviename=M, hsize=1.6, vsize=1.2)\n"
			+ before + "movie: play(name=M, wait=yes)\n", 10);
		Assert.InRange(t, seconds - 0.1f, seconds + 0.2f);
		// The plate must show the movie's own texture object, not a copy.
		Assert.Same(Mov("M").GetMovieTexture(), TestScene.Find("P").GetComponentInChildren<Renderer>().material.mainTexture);
		Assert.False(Mov("M").GetMovieTexture().isPlaying);
	}

	// Each repeat, and a loop, plays the movie's sound again with its picture.
	[Theory]
	[InlineData("repeat=2, wait=yes", 2f)]
	[InlineData("repeat=0", 3.5f)]
	public void MovieRepeatPlaysItsSound(string args, float seconds)
	{
		TestScene.Play("movie: open(name=M, filename=\"" + Movie() + "\")\nmovie: play(name=M, " + args + ")\n");
		// Two seconds falls inside the second pass of a 1.5-second movie, and 3.5 falls inside the
		// third pass of the loop.
		TestScene.Run(seconds);
		Assert.True(Mov("M").GetMovieTexture().isPlaying);
		Assert.True(Mov("M").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void MovieWaitPlayUntilTime()
	{
		// wait_play with a time lets the script go on at 0.5 s while the movie is still playing.
		float t = TestScene.PlayToEnd("movie: open(name=M, filename=\"" + Movie() + "\")\nmovie: play(name=M)\nmovie: wait_play(name=M, time=0.5)\n", 10);
		Assert.InRange(t, 0.45f, 0.65f);
		Assert.True(Mov("M").getStatusMovie());
	}

	[Fact]
	public void MoviePauseAndResume()
	{
		tvmlengine e = TestScene.Play("movie: open(name=M, filename=\"" + Movie() + "\")\nmovie: play(name=M)\nwait(time=0.5)\nmovie: pause(name=M)\n"
			+ "wait(time=1)\nmovie: resume(name=M)\nmovie: wait_play(name=M)\n");
		TestScene.Run(1f);
		Assert.False(Mov("M").GetMovieTexture().isPlaying);
		Assert.False(Mov("M").getStatusMovie());
		// Paused at 0.5 until 1.5, the remaining 1 s of the movie ends near 2.5, which is 1.5 s
		// after the measurement starts at t = 1.
		Assert.InRange(TestScene.RunUntil(() => !e.getStatusPlay(), 3), 1.45f, 1.8f);
	}

	[Fact]
	public void MovieStop()
	{
		TestScene.PlayToEnd("movie: open(name=M, filename=\"" + Movie() + "\")\nmovie: play(name=M)\nwait(time=0.5)\nmovie: stop(name=M)\n", 5);
		TestScene.Run(0.1f);
		Assert.False(Mov("M").GetMovieTexture().isPlaying);
		Assert.False(Mov("M").getStatusMovie());
		// Stopping resets the played time to zero as well as ending playback.
		Assert.Equal(0f, Mov("M").getPlayedTime());
	}

	[Theory]
	[InlineData("play", true)]
	[InlineData("play, pause", false)]
	[InlineData("play, pause, resume", true)]
	[InlineData("play, stop", false)]
	public void WebcamPlate(string commands, bool playing)
	{
		string s = "prop: openwebcamplate(name=W, hsize=1.6, vsize=1.2)\n";
		foreach (string c in commands.Split(','))
			s += "webcam: " + c.Trim() + "(name=W)\nwait(time=0.1)\n";
		Assert.True(TestScene.PlayToEnd(s, 5) >= 0);
		Renderer r = TestScene.Find("W").GetComponentInChildren<Renderer>();
		// A webcam texture counts only if the plate's renderer carries TWebCamera and its main
		// texture is a WebCamTexture. After a pause it is expected to stay on the plate without
		// playing, and after a stop to be gone.
		WebCamTexture w = r.GetComponent<TWebCamera>() != null ? r.material.mainTexture as WebCamTexture : null;
		Assert.Equal(playing || commands.EndsWith("pause"), w != null);
		Assert.Equal(playing, w != null && w.isPlaying);
	}
}
