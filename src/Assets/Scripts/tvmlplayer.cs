/*
 * Desktop player for script files. Awake fixes the window size, and Start fits the engine's 16:9
 * view inside it, restores the last script folder from an XML settings file in the temp directory
 * and empties a log file there. OnGUI draws the controls, using four flags to decide which button
 * actions apply. Choosing a file saves its folder and starts the playscript coroutine, which hands
 * the file text to the engine.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;

using System.Windows.Forms;

public class tvmlplayer : MonoBehaviour {

	tvmlengine teg;

	string text;

	private string path;
    private string fntvml;
    private int flagplaypause;
    private bool flagpause;
	private bool flagstop;
	private bool flagfileload;

	public Texture btnplay;
	public Texture btnstop;
	public Texture btnpause;
	public Texture btnfile;
	public Texture btnlog;
	public Texture btnff;
	private float volume;

	// window size
	int wwidth;
	int wheight;
	// button positon
	int btnx;
	int btny;

	private Settings appSettings;
	private string settingfileName;


	public class Settings
	{
		private string _text = "Text";
		private int _number = 0;

		public Settings()
		{ }

		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}

		public int Number
		{
			get
			{
				return _number;
			}
			set
			{
				_number = value;
			}
		}
	}

	void Awake(){
		wwidth = 883;
		// 0.5625 is 9/16: with wwidth 883 the frame is 853 wide and 479.8 tall, and 55 pixels are
		// added for margins and buttons, so the height truncates to 534.
		wheight = (int)(0.5625f * (wwidth - 30) + 55);
		UnityEngine.Screen.SetResolution (wwidth, wheight, false);
	}

// Use this for initialization
	void Start () {
		teg = GetComponent<tvmlengine>();
		teg.initialize ();

		float frw = wwidth - 30;
		// Gives 15/883 from the left, 40/534 from the bottom, width 853/883 and height 479.8/534
		// (about 0.90). The frame keeps 16:9, and the bottom 40 pixels are left for the button row
		// at btny 504.
		teg.setPlayerViewPortRect (15 / (float)wwidth, 40 / (float)wheight, frw / wwidth, frw * 9 / 16 / wheight); // フレームの座標とサイズ　正規化座標

		btnx = 15;
		btny = wheight - 30;

		flagplaypause = 0;
        flagpause = false;
		flagstop = true;
		flagfileload = false;
	
		path = System.Windows.Forms.Application.ExecutablePath;
		path = System.IO.Path.GetDirectoryName(path);

		path = path + "\\TVMLScripts";

		// user setting
		appSettings = new Settings ();

		// foldername of setting file
		string tmpdir = System.IO.Path.GetTempPath ();
		settingfileName = tmpdir + "\\tvmlplayerSettings.log";
		
		if (System.IO.File.Exists (settingfileName)) {
			//XMLファイルから読み込み、逆シリアル化する
			readsetting ();
			path = appSettings.Text;    //前回の設定を読み込む
		}	

		// delete log
		string filename = System.IO.Path.GetTempPath () + "\\tvmlplayerLog.txt";
		// File.Delete does not throw when the file is absent; the StreamWriter then leaves an
		// empty log in its place.
		System.IO.File.Delete (filename);
		System.IO.StreamWriter tmpsw = new System.IO.StreamWriter (filename);
		tmpsw.Close ();

		AudioListener.volume = 1.0f;
		volume = 1.0f;

	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKey (KeyCode.A)){
				
		}
	}

	IEnumerator playscript() {
		WWW www = new WWW ("file:///" + fntvml);
		while (!www.isDone);
		
		text = www.text;
		path = System.IO.Path.GetDirectoryName (fntvml);
		teg.setDataSearchPath (path + "\\");
		teg.playScript (text);
		yield return 0;
	}


		
	void OnGUI(){
		// flagplaypause 0 shows Play and 1 shows Pause in the same spot. Play resumes a paused
		// script; otherwise it starts only when a file is loaded and playback is stopped.
		if (flagplaypause == 0) { // play button
			if (GUI.Button (new Rect (btnx, btny, 70, 20), new GUIContent(btnplay, "Play"))) {
				if (flagpause) {
					teg.play ();
					flagpause = false;
					flagplaypause = 1;
				} else if (flagstop && flagfileload && (fntvml != string.Empty) ) {
					StartCoroutine (playscript ());
					flagpause = false;
					flagplaypause = 1;
				}
			}
		} else if (flagplaypause == 1) { // pause button
			if (GUI.Button (new Rect (btnx, btny, 70, 20), new GUIContent(btnpause, "Pause"))) {
				teg.pause ();
				flagplaypause = 0;
				flagpause = true;
			}
		}

		if (GUI.Button (new Rect (btnx + 80, btny, 70, 20), new GUIContent(btnstop, "Stop"))) { // stop button
			if(flagfileload){
				teg.stop ();
				flagstop = true;
				flagpause = false;
				flagplaypause = 0;
			}
		}

		// GetKeyDown stays true for every OnGUI event in its frame, so the Repaint filter makes
		// one arrow press step only once. Stepping happens only while playing.
		if (GUI.Button (new Rect (btnx + 160, btny, 70, 20), new GUIContent(btnff, "FF (right arrow key)")) || (Input.GetKeyDown (KeyCode.RightArrow) && Event.current.type == EventType.Repaint)) { // FF button next button (キーは1フレームに1回)
			if (flagplaypause == 1) {
				teg.stepForwardLine ();
			}
		}
 
					  // file load button
		if (GUI.Button (new Rect (btnx+240, btny, 70, 20), new GUIContent(btnfile, "Select TVML script"))) {	
			OpenFileDialog dialog = new OpenFileDialog ();
			
			System.IO.Stream stream = null;

			dialog.InitialDirectory = path;
			dialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
			// FilterIndex is 1-based, so 2 preselects All files.
			dialog.FilterIndex = 2;
			dialog.RestoreDirectory = true;
			
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				try {
					fntvml = dialog.FileName;
					if( fntvml.Length != 0){
						if(teg.getStatusPlay()){
							teg.stop ();
						}
						flagfileload = true;
						flagstop = true;
						flagpause = false;
						flagplaypause = 0;

						appSettings.Text = System.IO.Path.GetDirectoryName(fntvml);

						writesetting ();
						
						StartCoroutine (playscript ());
						flagpause = false;
						flagplaypause = 1;
						
					}

				} catch (System.Exception) {
					Debug.Log("dialogerror");
				}
			}

		}


		// 音量調整スライダ
		volume = GUI.HorizontalSlider(new Rect(btnx+600, btny+5, 100, 20), volume, 0.0f, 1.0f);
		// Set on every GUI event, so the listener volume follows the slider within 0 to 1.
		AudioListener.volume = volume;
	
		GUI.contentColor = Color.black;

		// GUI.tooltip holds the tooltip of the hovered control, so this label names the button
		// under the mouse.
		GUI.Label (new Rect (btnx + 320,  btny,270f,25f), GUI.tooltip);
	}

	// 設定ファイルにXMLでセーブする
	void writesetting()
	{
		//XmlSerializerオブジェクトを作成
		//オブジェクトの型を指定する
		XmlSerializer serializer = new XmlSerializer(typeof(Settings));
		//書き込むファイルを開く（UTF-8 BOM無し）
		StreamWriter sw = new StreamWriter(settingfileName, false, new UTF8Encoding(false));
		//シリアル化し、XMLファイルに保存する
		serializer.Serialize(sw, appSettings);
		//ファイルを閉じる
		sw.Close();
	}
	
	// 設定ファイルから読み込む
	void readsetting()
	{

		//XmlSerializerオブジェクトを作成
		//オブジェクトの型を指定する
		XmlSerializer serializer = new XmlSerializer(typeof(Settings));
		//読み込むファイルを開く
		StreamReader sr = new StreamReader(settingfileName, new UTF8Encoding(false));
		// Reads with the same BOM-less UTF-8 that writesetting uses. With no XmlResolver, the
		// reader does not fetch external resources named in the XML. The result replaces
		// appSettings as a whole.
		XmlReaderSettings xmlsettings = new XmlReaderSettings();
		xmlsettings.XmlResolver = null;
		XmlReader xr = XmlReader.Create(sr, xmlsettings);
		//XMLファイルから読み込み、逆シリアル化する
		appSettings = (Settings)serializer.Deserialize(xr);
		//ファイルを閉じる
		sr.Close();
	}
}
