using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(TLoadTextures))]
public class TMovie : MonoBehaviour
{
	private enum E_MOVIE_PLAY_STATUS
	{
		NOTLOAD = 0,
		LOADED,
		PLAY,
		PLAYING,
		PLAYEND,
		PAUSE,
		RESUME,
		STOP
	}
	
	/// <summary>
	/// Static, so it is shared by every movie. It is counted once each time a non-looping repeat
	/// sequence finishes.
	/// </summary>
	static int m_playCount = 0;

	MovieTexture m_movieTexture;
	
	string m_filepath;
	TLoadTextures m_TLoadTexture;
	TFILE_TYPE m_filetype;
	
	MovieData m_movieData;

	bool m_isLoadingFile;

	E_MOVIE_PLAY_STATUS m_status;

	int m_repeatCount;
	bool m_loopFlg;

	float m_playedTime;
	
	bool moviefileloadWaiting;
	
	bool flagavailable;
	

	// 初期化
	public void initialize ()
	{
		// initialize must run before Open, because the loading coroutine uses m_TLoadTexture and
		// Play uses the AudioSource added here.
		m_TLoadTexture = gameObject.AddComponent<TLoadTextures> ();
		m_filetype = TFILE_TYPE.ANOTHER;
		m_movieTexture = null;
		m_isLoadingFile = false;
		gameObject.AddComponent<AudioSource>();
		m_status = E_MOVIE_PLAY_STATUS.NOTLOAD;

		moviefileloadWaiting = true;
		flagavailable = false;
	}

	public void clearStatus ()
	{
		StatusManager (E_MOVIE_PLAY_STATUS.STOP,false);
	}

	public MovieTexture GetMovieTexture ()
	{
		return m_movieTexture;
	}
	
	// 指定フォルダの動画を探す
	public void Open(string filename){
		StartCoroutine (LoadMovieTexture (filename));
	}
	
	//----------------------------------------------------------
	// 更新
	void Update ()
	{
		if (m_movieTexture != null) {
			if (m_movieTexture.isReadyToPlay) {
				if (m_movieTexture.isPlaying) {
					m_status = E_MOVIE_PLAY_STATUS.PLAYING;
				} else {
					// Ending is detected over two frames. The first non-playing frame after
					// PLAYING marks PLAYEND. The next frame either replays or stops. With repeat
					// 3, the movie plays three times in total.
					if (m_status == E_MOVIE_PLAY_STATUS.PLAYING) {
						m_status = E_MOVIE_PLAY_STATUS.PLAYEND;
					} else if (m_status == E_MOVIE_PLAY_STATUS.PLAYEND) {
						if (!m_loopFlg) {
							if (m_repeatCount > 1) {
								m_repeatCount--;
								m_movieTexture.Stop ();
								GetComponent<AudioSource>().Stop();
								m_movieTexture.Play ();
								GetComponent<AudioSource>().Play();
							} else {
								m_playCount++;
								m_movieTexture.Stop ();
								m_status = E_MOVIE_PLAY_STATUS.STOP;
								m_playedTime = 0.0f;
							}
						}
					}
				}
			} else {
				// A texture that is not ready forces NOTLOAD, whatever was requested.
				m_status = E_MOVIE_PLAY_STATUS.NOTLOAD;
			}
		}
	}

	// 更新
	void FixedUpdate ()
	{
		if (m_movieTexture != null) {
			if (m_movieTexture.isPlaying) {
				// This accumulates only while the texture is playing. TProp waits for more than
				// 0.1 s of it before showing a movie plate.
				m_playedTime += Time.deltaTime;
			}
		}
	}

	//----------------------------------------------------------
	// 状態更新
	// 再生状況を管理
	void StatusManager (E_MOVIE_PLAY_STATUS nextStatus, bool skipscript)
	{
		// Every request is dropped until a texture is loaded and ready to play.
		if (!m_movieTexture) {
			return;
		}
		if (!m_movieTexture.isReadyToPlay) {
			return;
		}
		m_status = nextStatus;

		// 現在の状態に応じて
		switch (nextStatus) {
		case E_MOVIE_PLAY_STATUS.PAUSE:
			m_movieTexture.Pause ();
			GetComponent<AudioSource>().Pause();
			break;
		case E_MOVIE_PLAY_STATUS.RESUME:
			if (!m_movieTexture.isPlaying && m_movieTexture.isReadyToPlay) {
				m_movieTexture.Play ();
				GetComponent<AudioSource>().Play();
			}
			break;
		case E_MOVIE_PLAY_STATUS.PLAY:
			if (m_movieTexture.isPlaying) {
				GetComponent<AudioSource>().clip = m_movieTexture.audioClip;
				m_movieTexture.Stop ();
				GetComponent<AudioSource>().Stop();
			}
			// When skipping, the movie still plays but muted. SkipScript(false) restores the
			// volume.
			GetComponent<AudioSource>().volume = (skipscript==true)?0.0f:1.0f;
			GetComponent<AudioSource>().clip = m_movieTexture.audioClip;

			m_movieTexture.Play();
			GetComponent<AudioSource>().Play();
			break;
		case E_MOVIE_PLAY_STATUS.STOP:
			m_movieTexture.Stop ();
			GetComponent<AudioSource>().Stop();
			m_playedTime = 0.0f;
			break;
		}
	}

	public void SkipScript(bool skipscript)
	{
		if(!skipscript){
			GetComponent<AudioSource>().volume = 1.0f;
		}
	}
	
	// 再生
	public void Play (int repeat,bool skipscript)
	{
		// リピート処理
		if (repeat == 0) {
			m_loopFlg = true;
			m_repeatCount = 0;
			m_movieTexture.loop = true;
		} else {
			m_loopFlg = false;
			m_repeatCount = repeat;
			m_movieTexture.loop = false;	// 前のループ再生を残さない
		}
		GetComponent<AudioSource>().loop = m_loopFlg;
		
		StatusManager (E_MOVIE_PLAY_STATUS.PLAY,skipscript);
	}
	
	// 一時停止
	public void Pause ()
	{
		StatusManager (E_MOVIE_PLAY_STATUS.PAUSE,false);
	}

	// 停止
	public void Stop ()
	{
		StatusManager (E_MOVIE_PLAY_STATUS.STOP,false);
	}
	
	// 再開
	public void Resume ()
	{
		StatusManager (E_MOVIE_PLAY_STATUS.RESUME,false);
	}

	IEnumerator LoadMovieTexture (string filename)
	{
		m_isLoadingFile = true;
		m_filepath = filename;
		m_TLoadTexture.SetPath (m_filepath, m_filetype);
		yield return StartCoroutine (m_TLoadTexture.LoadMovieTexture ());
		// If the loader returns no texture, m_isLoadingFile stays true and flagavailable stays
		// false. The failure shows up through getStatusMovieFileLoad.
		if (m_TLoadTexture.GetMovieTexture () != null) {
			m_movieTexture = m_TLoadTexture.GetMovieTexture ();
			m_isLoadingFile = false;
			flagavailable = true;
			m_status = E_MOVIE_PLAY_STATUS.NOTLOAD;
		}
	}

	
	// wait;
	public void setMovieAsync(bool wait){
		m_movieData.wait = wait;
	}
	
	public bool getMoviePlayAsync(){
		return m_movieData.wait;
	}
	
	/// <summary>
	/// True while playback should be waited on. PLAYEND counts too, because Update may still start
	/// another repeat from it.
	/// </summary>
	public bool getStatusMovie(){
		if (m_movieTexture != null) {
			if(m_status == E_MOVIE_PLAY_STATUS.PLAY ||
			   m_status == E_MOVIE_PLAY_STATUS.RESUME ||	// 再開した動画も待つ
			   m_status == E_MOVIE_PLAY_STATUS.PLAYING ||
			   m_status == E_MOVIE_PLAY_STATUS.PLAYEND){
				return true;
			}
		}
		return false;
	}
	
	public void setMovieFileLoadAsync(bool wait){
		moviefileloadWaiting = wait;
	}
	
	public bool getMovieFileLoadAsync(){
		return moviefileloadWaiting;
	}
	
	/// <summary>
	/// True while loading is still pending. False once loaded, or on a load error, which also marks
	/// the movie unavailable.
	/// </summary>
	public bool getStatusMovieFileLoad(){
		if(m_TLoadTexture.CheckMovietextureloaderror()!= 0){
			flagavailable = false;
			return false;
		}else{
			return m_isLoadingFile;
		}
	}
	
	public bool checkAvailability(){
		return flagavailable;
	}

	public float getPlayedTime(){
		return m_playedTime;
	}
}
