/*
 * Shows a webcam on this object's renderer. Play, Pause, Stop and Resume only set a requested
 * status, and Update makes the camera calls and moves to the settled state: Play becomes Playing,
 * Pause becomes Pausing, Resume becomes Playing, Stop becomes Ready. Initialize must run first,
 * because Update does nothing while no texture exists.
 */
using UnityEngine;

public class TWebCamera : MonoBehaviour {
	private enum Status{
		Ready		= 0,
		Play		= 1,
		Playing		= 2,
		Pause		= 3,
		Pausing		= 4,
		Stop		= 5,
		Resume		= 6,
	}
	private	WebCamTexture	webcamTexture;
	[SerializeField]private	Status	webcamstatus = Status.Ready;
	


	public void Initialize (string devicename) {
		//デバイス一覧の取得
		WebCamDevice[] devices = WebCamTexture.devices;
		
		// The named device is used only when it exists; otherwise the default camera is used.
		bool flag = false;
		foreach(WebCamDevice d in devices){
			if(d.name == devicename){
				flag = true;
			}
		}

		if(devices.Length > 0){
			// The previous camera is stopped and its material destroyed before replacements are
			// made.
			if(webcamTexture != null){
				webcamTexture.Stop();	// 前のカメラを離す
				Destroy(this.GetComponent<Renderer>().material);
			}
			if(flag){
				//検出成功
				Debug.Log("Use WebCamDevice : " + devicename);
				webcamTexture = new WebCamTexture(devicename);
			}else{
				//デバイスを指定しない(デフォルトを利用する)
				webcamTexture = new WebCamTexture();
			}
			//スクリーンに表示するためののMaterialを作成
			this.GetComponent<Renderer>().material = new Material(Shader.Find("Transparent/Diffuse"));
			this.GetComponent<Renderer>().material.mainTexture = null;
			webcamstatus = Status.Ready;


		}else{
			//検出失敗
			Debug.Log("Webカメラが検出できませんでした");
		}
	}
	void Update()
	{
		if(webcamTexture == null){
			return;
		}
		if(webcamTexture != null && webcamstatus == Status.Play){
            if (webcamTexture.isPlaying == false) {
                this.GetComponent<Renderer>().material.mainTexture = webcamTexture;
                webcamTexture.Play();
                webcamstatus = Status.Playing;
                // If the camera did not start, the Stop block below runs in the same Update and
                // returns the status to Ready.
                if (webcamTexture.isPlaying == false){
                    webcamstatus = Status.Stop;
                }
            }else{
                webcamstatus = Status.Playing;
			}
		}
		
		if( (webcamstatus == Status.Pause) ){
			webcamTexture.Pause();
			webcamstatus = Status.Pausing;
		}
		
		if( (webcamstatus == Status.Resume) ){
			webcamTexture.Play();
			webcamstatus = Status.Playing;
		}
		
		if( (webcamstatus == Status.Stop) ){
			webcamTexture.Stop();
			this.GetComponent<Renderer>().material.mainTexture = null;
			webcamstatus = Status.Ready;
		}
	}
	public void Play()
	{
		//Playにするだけ
		webcamstatus = Status.Play;
	}
	public void Pause()
	{
		webcamstatus = Status.Pause;
	}
	public void Stop()
	{
		webcamstatus = Status.Stop;
	}
	public void Resume()
	{
		// Only a settled pause can be resumed; in any other status the call is ignored.
		if(webcamstatus == Status.Pausing){
			webcamstatus = Status.Resume;
		}
	}
	void OnDestroy()
	{
		if(webcamTexture != null){
			webcamTexture.Stop();
		}
	}
}
