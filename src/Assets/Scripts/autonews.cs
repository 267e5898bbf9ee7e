/*
 * Fetches a news RSS feed when the PLAY button is clicked, pulls each item's title and image URL
 * out with regular expressions, and turns them into a TVML script that the tvmlengine component on
 * the same GameObject plays. Start must run first, since it allocates the title and image arrays
 * and initializes the engine. playnews drives the sequence: download, readHtml fills title, image
 * and numitem, then makeTvml reads them back to build a setup block followed by one image-and-talk
 * segment per item.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class autonews : MonoBehaviour {

	/// <summary>
	/// Parallel arrays: index i holds the escaped title and image URL of the i-th feed item; only
	/// the first 100 items are kept.
	/// </summary>
	string[] title;
	string[] image;
	/// <summary>
	/// Count of filled slots in title and image, set by readHtml and read by makeTvml.
	/// </summary>
	int numitem;

	tvmlengine teg;
	
	// Use this for initialization
	void Start () {
		title = new string[100];
		image = new string[100];

		teg = GetComponent<tvmlengine>(); 

		teg.initialize();

		teg.setPlayerViewPortRect(0f ,0f ,1.0f ,1.0f );
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	void OnGUI()
	{
		if( GUI.Button( new Rect( 10, 10, 50, 20 ), "PLAY" ) ) 
		{	
			StartCoroutine( playnews() );
		}
	}

	// フィードの読み込みは画面を止めずに待つ
	IEnumerator playnews()
	{
		WWW www = new WWW( "http://rss.rssad.jp/rss/zakzak/flash-n.xml");
		yield return www;
		
		string s = www.text;
		
		readHtml(s);

		string tvml = makeTvml();

		teg.playScript( tvml );

	}

	void readHtml(string intext)
	{
		//	<item>  *** </item>　の中にある情報だけを取り出して  
		//  <title> *** </title> を取り出して、title[]に格納
		//  <media:content url="***"> を取り出して、image[]に格納

		int i = 0;
		foreach (Match m in Regex.Matches(intext, "<item>(.*?)</item>", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
			if (i >= title.Length) break;

			string item = m.Groups[1].Value; //<item></item>のそれぞれの中に収められている<item>～</item>を抜き出す

			Match t = Regex.Match(item, "<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase); //<title>*</title>を取り出す

			// Group 2 is the url attribute value; when an item has no such tag, the failed match
			// yields an empty string, so image[i] is empty.
			Match img = Regex.Match(item, "<media:content(.*?)url\\s*=\\s*\"(.*?)\"\\s*.*?>", RegexOptions.Singleline | RegexOptions.IgnoreCase); //<media:content url="11"

			title[i] = escapeTvml(t.Groups[1].Value);
			image[i] = escapeTvml(img.Groups[2].Value);

			i++;
		}

		numitem = i;

	}

	// スクリプトの引用符や改行を崩さないよう置き換える
	string escapeTvml(string s)
	{
		if (s == null) return string.Empty;
		// Double quotes become full-width ones so a value can't close text="..." early, and line
		// breaks become spaces because each command must stay on one line.
		return s.Replace("\"", "”").Replace("\r", " ").Replace("\n", " ");
	}

	string makeTvml()
	{
		string tvml = makeTvmlInit();
		for(int i=0; i < numitem ; i++){
			string imgname = "Imgplt" + i.ToString();

			tvml = tvml + "prop: openimageplate( name=" + imgname + ", filename=\""+image[i] + "\", hsize=1.2, vsize=0.9, aspect=fit )\n";
			tvml = tvml + "prop: position( name=" + imgname +", x=0.5, y=1.0, z=-0.5, rx=0.00, ry=0.00, rz=0.00, scale=1.3 )\n";
			tvml = tvml + "prop: visible( name=" + imgname + ", switch=on )\n";
			
			// wait=no lets the motion play while the talk command proceeds.
			tvml += "character: mocap(name=A, motion=I17, jointignored=LowerBody, wait=no)\n";
   
			tvml = tvml + "character: talk(name=A, text=\""+ title[i] + "\", caption=\"" + title[i] + "\", lipsync=2.0)\n";
			tvml = tvml + "prop: visible( name=" + imgname + ", switch=off )\n";

	     }
		return tvml;
	}
	string makeTvmlInit()
	{
		string s = string.Empty;

		s += "skipscript( switch=on )\n";
		s += "prop:openmodel(name=normal, filename=\"Setprops/newnormal/newnormal\")\n";
		s += "prop: position(name=normal, x=0.0, y=0.0, z=0.0, rx=0.0, ry=0.0, rz=0.0, scale=1.0)\n";

		s += "character: openmodel( model=BOB, filename=\"Characters/Bob/Bob\" )\n";
		s += "character: casting( name=A, model=BOB )\n";
	    s += "character: setvoice(name=A, voicetype=\"VoiceSommelier:Voice10\")\n";
		s += "character: position( name=A, x=-0.1, y=0.0, z=0.0, rx=0.00, ry=0.00, rz=0.00, posture=standing )\n";
		s += "character: blink(name=A, frequency=1.5)\n";
		s += "character: swing(name=A, degree=1, speed=2)\n";
		s += "character: gesture(name=A, switch=off)\n";
		s += "character: definepose(name=A, pose=def, joint=LeftLowerArm, rx=0)\n";
		s += "character: definepose(name=A, pose=def, joint=RightLowerArm, rx=0)\n";
		s += "character: pose(name=A, pose=def)\n";
		s += "character: openmocap(motion=I17, filename=\"BVHs/I17\")\n";
		s += "camera: position(name=Cam, x=0.274, y=0.9, z=1.0, rx=-0.0, ry=180.0, rz=0.0, vangle=50.0)\n";
		s += "camera: switch(name=Cam)\n";
		s += "light: flat(name=no1, r=0.5, g=0.5, b=0.5, vx=1.00, vy=-1.00, vz=-1.00)\n"; 
		s += "light: flat(name=no2, r=0.5, g=0.5, b=0.5, vx=-1.00, vy=-1.00, vz=-1.00)\n";


		s += "setcaption(fontsize=22, y=-40%, width=85%, height=20%, border=on, borderwidth=2, bordercolor=#ffffff, color=#ff0000)\n";
		s += "character: look(name=A, target=camera)\n";
		s += "skipscript( switch=off )\n";
		// Starts with //, so the parser treats this marker line as a comment.
		s += "//! ==========================initializeEnd\n";
		return s;
	}
}
