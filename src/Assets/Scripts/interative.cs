/*
 * Lets a keyboard drive a running script engine. Start requires a GameObject named tvml that
 * carries a tvmlengine, initializes that engine and gives it the full screen. Each frame an energy
 * value decays and Space adds to it, and threshold crossings inject short script fragments. The
 * PLAY button plays the attached text asset.
 */
using UnityEngine;


public class interative : MonoBehaviour
{
	private GameObject tvmlobj;
	private tvmlengine tvmleng;

	public TextAsset textData;

	public float energy;
	public float preenergy;
	public int trigger;
	public float decay;
	public float powerup;

	private string scrpt = string.Empty;

	// Use this for initialization
	void Start ()
	{
		tvmlobj = GameObject.Find("tvml");
		tvmleng = tvmlobj.GetComponent<tvmlengine>();
		tvmleng.initialize();
		tvmleng.setPlayerViewPortRect(0.0f, 0.0f, 1.0f, 1.0f); // フレームの座標とサイズ　正規化座標

		energy = 0f;
		preenergy = 0f;

		trigger = 0;

		decay = 0.99f;
		powerup = 1.0f;

	}

	// Update is called once per frame
	void Update ()
	{
		// Energy shrinks by 1% per frame and each Space press adds 1. Crossings are found against
		// preenergy, so each fires once: rising past 10 sends the walk-up fragment and falling
		// under 1 sends the walk-back one. Falling from 10 to under 1 takes about 230 frames.
		energy *= decay;

		if (Input.GetKeyDown (KeyCode.Space)) {
			energy += powerup;
		}

		if (energy > 10f && preenergy < 10f) {
			trigger = 1;
		}
		if (energy < 1f && preenergy > 1f) {
			trigger = 2;
		}
		
		preenergy = energy;

		if (trigger == 1) {
			trigger = 0;
			scrpt = "character: look( name=A, target=camera )\n";
			scrpt = scrpt + "character: walk( name=A, x=0, z=7, updown=0.1, armswing=40, headswing=10, bodyswing=-10 )\n";
			scrpt = scrpt + "character: talk( name=A, text=\"いちいち呼ぶな。\")\n";
			tvmleng.interruptScriptThenReturnToMain (scrpt);
		}

		if (trigger == 2) {
			trigger = 0;
			scrpt = "//character: look( name=A, target=lookforward )\n";
			scrpt = scrpt + "character: walk( name=A, x=0, z=0, updown=0.1, armswing=40, headswing=10, bodyswing=-10 )\n";
			tvmleng.interruptScriptThenReturnToMain (scrpt);
		}

	}

	void OnGUI ()
	{
		if (GUI.Button (new Rect (10, 30, 60, 20), "PLAY")) {
			scrpt = textData.ToString ();
			tvmleng.playScript (scrpt);
		}

		GUI.Box (new Rect (10, 10, 350, 22), "Press Play to start / Hit Space Key to get ENERGY.");
		GUI.Box (new Rect (100, 30, 150, 22), "ENERGY = " + energy.ToString ("f1"));
	}
}
