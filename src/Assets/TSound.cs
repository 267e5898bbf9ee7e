using UnityEngine;
using System;
using System.Collections;

public class TSound : MonoBehaviour {
	public GameObject AudioObject;

    private bool Infiniterepeater = false;
    private bool playStatus = false;
	private bool playWait=false;
	public  bool fadeStatus = false;
	public  bool fadeWait=false;
	
	public bool IsPlaying;
    public string Name;
    public string AudioPath;
	TFILE_TYPE filetype;

    private bool ForcedToStop = false;

    private float From;
    private float SectionFrom;	// repeat で戻る from
    private float To;
    private float Repeat;

    private TFilePath m_fileScript;

	// Use this for initialization
	void Start () 
    {

	}

    void Update()
    {
        if (AudioObject != null)
        {
            // PlayTimeChecker runs before StatusUpdater so a repeat has already restarted the
            // source when isPlaying is read; in the other order playStatus would drop at the end
            // of every loop.
            PlayTimeChecker();
        }

		if (IsPlaying)
		{
			StatusUpdater();
		}
    }

    public TSound Initialize(string Name, string Path, string layer)
    {
        this.Name = Name;
        AudioObject = new GameObject(Name);
        AudioObject.AddComponent<AudioSource>();
        AudioPath = Path;
        // set local file extend
        m_fileScript = this.gameObject.AddComponent<TFilePath>();

		filetype=TFILE_TYPE.ANOTHER;


		// A name equal to layer 0's keeps the default layer; other names are looked up.
		if (layer != LayerMask.LayerToName(0))
		{      		
            AudioObject.layer = LayerMask.NameToLayer(layer);
		}
        return this;

    }

	public void clearStatus(){
		playStatus = false;
		fadeStatus = false;
	}
    /// <summary>
    /// Plays the audio.
    /// 
    /// if:from == 0              IN :Play from first
    /// if:from  &lt; 0           IN :Play from first
    /// if:from  &gt; length   IN :Play from first
    /// 
    /// if:to    == 0             IN : Play to last
    /// if:to    &lt; 0           IN : Play to last
    /// if:to    &gt; length    IN : Play to last
    /// if:to    = from          IN : Play to last
    /// 
    /// if:repeat == 0        IN : Play infinite
    /// if:repeat &lt; 0       IN : Play infinite
    /// </summary>
    /// <param name="From">From.</param>
    /// <param name="To">To.</param>
    /// <param name="Repeat">Repeat.</param>
	/// 
	/// 
    public void Play(float From, float To, float Repeat)
    {
        IsPlaying = false;	// 読み込んで鳴らすまで前の再生の終わりで playStatus を落とさない
		// Set before loading so a waiting caller waits through the load too; PlayAudio clears it
		// if no clip loads.
		playStatus=true;
        StartCoroutine(PlayAudio(From, To, Repeat));
    }
	public void setPlayAsync(bool wait){
		playWait=wait;
	}
	public bool getPlayAsync(){
		return playWait;
	}	
	public bool getStatusPlay(){
		return playStatus;
	}
    public void Stop()
    {
        ForcedToStop = true;
        AudioObject.GetComponent<AudioSource>().Stop();
    }

    public void Pause()
    {
        ForcedToStop = true;
        // The position is kept in From so Resume, or the next Play with an out-of-range from,
        // starts there.
        From =  AudioObject.GetComponent<AudioSource>().time;
        AudioObject.GetComponent<AudioSource>().Pause();
    }

    public void Resume()
    {
        ForcedToStop = false;
        // With no saved position, Play continues from where the source was paused.
        if (From > 0)
        {
            AudioObject.GetComponent<AudioSource>().time = From ;
        }
        AudioObject.GetComponent<AudioSource>().Play();
        playStatus = IsPlaying;	// 再開した音も wait_play で待つ
        From = 0;
    }

    public void Goto(string Time)
    {
        float theTime = 0;
        // An unparsable time leaves 0, so playback restarts from the beginning.
        Single.TryParse(Time, out theTime);
        if (AudioObject.GetComponent<AudioSource>().isPlaying)
        {
            AudioObject.GetComponent<AudioSource>().Stop();
        }

        AudioObject.GetComponent<AudioSource>().time = theTime;
        // To and SectionFrom are unchanged, so PlayTimeChecker still ends or repeats the section.
        AudioObject.GetComponent<AudioSource>().Play();	
    }

	/// <summary>
    /// UPDATE:Status;Update
	/// 
	/// 
	/// <returns>The status updater.</returns>
	/// </summary>
	
    private void StatusUpdater()
    {
		if (AudioObject != null)
		{
			if (!AudioObject.GetComponent<AudioSource>().isPlaying)
			{
				playStatus=false;
			
			}
		}


    }
	
	///
	// fade audio
	// level:	target level (0 to 1)
	// speed:	time to reach terget level
	///
	public void Fade(float level,float speed)
	{
        StartCoroutine(fadeaudio(level, speed));
        // fadeaudio always yields at least once before clearing fadeStatus, so setting it after
        // StartCoroutine still leaves it true during the fade.
        fadeStatus = true;
    }

	public void setFadeAsync(bool wait){
		fadeWait=wait;
	}
	public bool getFadeAsync(){
		return fadeWait;
	}
	
	public bool getStatusFade(){
		return fadeStatus;
	}

	/// <summary>
	/// timer is in seconds and must be positive; with a negative value i never grows and the loop
	/// does not end.
	/// </summary>
	public IEnumerator fadeaudio(float level, float timer)
	{
	  	float start = AudioObject.GetComponent<AudioSource>().volume;
	  	float end = level ;

	  	float dstart = 20f * Mathf.Log10(Mathf.Max(start, 0.001f));	// 無音 (0) からは -60dB から
	  	// Used only outside fade-out mode.
	  	float dend = 20f * Mathf.Log10(end);

        float i = 0.0f;
        float step = 1f / timer;

        bool fadeoutmode = false;
        float THRE = 0.6f;
        float THREDB = -30f;
        // About 0.0316 in linear volume; fade-out mode applies only when going down to this level
        // or lower.
        float THRELEVEL = Mathf.Pow(10f, THREDB / 20f );    //  -30dB
        if (start > end)
        {
            if ( end <= THRELEVEL ){
                fadeoutmode = true;
            }
        }
        float dlevel;
        float translevel;
        // Crossover point of a fade-out: from volume 1 (0 dB), Lerp(0, -30, 0.6) is -18 dB, about
        // 0.126; the last 40% of the fade then goes linearly in amplitude from there to the
        // target.
        dlevel = Mathf.Lerp(dstart, THREDB, THRE);
        translevel = Mathf.Pow(10f, dlevel / 20f);  // some dB level

        while (i <= 1)
		{
            if (fadeoutmode) {
                if (i < THRE)
                {
                    dlevel = Mathf.Lerp(dstart, THREDB, i);
                    AudioObject.GetComponent<AudioSource>().volume = Mathf.Pow(10f, dlevel / 20f);
                }
                else
                {
                    AudioObject.GetComponent<AudioSource>().volume = Mathf.Lerp(translevel, end , (i-THRE) / (1-THRE) );
                }
            }
            else
            {
                dlevel = Mathf.Lerp(dstart, dend, i);
                AudioObject.GetComponent<AudioSource>().volume = Mathf.Pow(10f, dlevel / 20f);
            }
			// Progress is time-based, so the fade lasts timer seconds whatever the frame rate.
			i += step * Time.deltaTime;
            yield return null;
		}
		// The loop stops once i passes 1, so the exact target is set here.
		AudioObject.GetComponent<AudioSource>().volume = end;
		fadeStatus=false;
    }	
	

    public void Level(float Volume)
    {
        AudioObject.GetComponent<AudioSource>().volume = Volume;
    }

    /// <summary>
    /// Plays the audio.
    /// </summary>
    /// <param name='from'>
    /// From.
    /// </param>
    /// <param name='To'>
    /// To.
    /// </param>
    /// <param name='Repeat'>
    /// Repeat.
    /// </param>
	/// 
	/// 
    IEnumerator PlayAudio(float from, float To, float Repeat)
    {
		// Rewrites AudioPath and filetype through TFilePath; for ANOTHER nothing is loaded and an
		// existing clip is reused.
		Load();	// set info colleted by name & prefix

        switch (filetype)
	  	{
			case TFILE_TYPE.RESOURCE: LoadFromResource();  break;
		  	// The callback assigns null on failure, which the clip check below reports.
		  	case TFILE_TYPE.LOCALFILE: yield return StartCoroutine(LoadAudio(AudioPath, (value)=>AudioObject.GetComponent<AudioSource>().clip = value)); break;
		  	case TFILE_TYPE.URL: yield return StartCoroutine(LoadAudio(AudioPath, (value)=>AudioObject.GetComponent<AudioSource>().clip = value)); break;
            // already load end
            case TFILE_TYPE.ANOTHER:
                break;
	  	}

        if (AudioObject.GetComponent<AudioSource>().clip != null)
        {
            // set audio action

            float length = AudioObject.GetComponent<AudioSource>().clip.length;
            // A from of exactly 0, or at or past the clip length, is treated as out of range.
            if (from > 0 && from < length)
            {
                this.From = from;
            }
            else
            {
                // An out-of-range from keeps a position left in From by Pause; otherwise playback
                // starts at 0.
                if (this.From <= 0)
                {
                    this.From = 0.0f;
                }
            }
            // from,to,repeat
            if (To > 0 && To < length && To > From)
            {
                // Kept only when inside the clip and after the resolved start field From, not the
                // from argument; e.g. length 10, from 3, To 2 falls back to To = 10.
                this.To = To;
            }
            else
            {
                this.To = length;
            }

            if (Repeat <= 0)
            {
                this.Infiniterepeater = true;
            }
            else
            {
                this.Infiniterepeater = false;
                // Repeat counts total plays: SoundRepeater restarts while Repeat > 1 and then
                // decrements, so 3 gives three plays.
                this.Repeat = Repeat;
            }
            
            // Saved before From is cleared so every repeat returns to the section start.
            this.SectionFrom = this.From;
            AudioObject.GetComponent<AudioSource>().time = this.From;
            AudioObject.GetComponent<AudioSource>().Play();
            this.From = 0;	// from は一回きり (Resume と同じ)

            IsPlaying = true;
            ForcedToStop = false;
        }
        else

        {
			TError.Log(gameObject, "Error: sound \"" + Name + "\" could not load " + AudioPath);
			playStatus = false;	// 読み込めなかった音は待たない
        }
    }

    /// <summary>
    /// Plays the time checker.
    /// </summary>
    private void PlayTimeChecker()
    {
        // Also fires whenever the source is not playing, including after Stop or Pause;
        // ForcedToStop keeps SoundRepeater from restarting it.
        if (To <= AudioObject.GetComponent<AudioSource>().time || !AudioObject.GetComponent<AudioSource>().isPlaying)
        {
            AudioObject.GetComponent<AudioSource>().Stop();
            SoundRepeater();
        }
    }

    /// <summary>
    /// Sounds the repeater.
    /// </summary>
    private void SoundRepeater()
    {
        // After Pause, From holds the paused position, so the section start is not restored here.
        if (From <= 0)
        {
            AudioObject.GetComponent<AudioSource>().time = SectionFrom;

        }

        if (Repeat > 1 && !ForcedToStop)
        {
            AudioObject.GetComponent<AudioSource>().Play();
            Repeat--;
        }

        // With no repeat count, restarts until Stop or Pause sets ForcedToStop.
        if (Infiniterepeater && !ForcedToStop)
        {
            AudioObject.GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Loads the audio.
    /// </summary>
    /// <returns>
    ///  The audio.
    ///  </returns>
    /// <param name='Path'>
    /// Path.
    /// </param>
    /// <param name='Result'>
    /// Result.
    /// </param>
    IEnumerator LoadAudio(string Path, System.Action<AudioClip> Result)
    {
        float elapsedtime = 0.0f;
        WWW www = new WWW(Path);
        
        // Firefox対策
        while (!www.isDone)
        {
            elapsedtime += Time.deltaTime;
            // Gives up after 10 seconds; the unfinished request counts as a failure.
            if (elapsedtime >= 10f) break;
            yield return null;
        }
        
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Load Failed");
            Result(null);
            yield break;
        }    
		// false requests a 2D clip.
		Result(www.GetAudioClip(false));
	}

    /// <summary>
    /// Loads from resource.
    /// </summary>
    private void LoadFromResource()
    {
        // Null when the resource is missing or not an AudioClip.
        AudioObject.GetComponent<AudioSource>().clip = Resources.Load(AudioPath) as AudioClip;
    }

    /// <summary>
    /// Load this instance.
    /// </summary>
    private void Load()
    {
		// CUT INFO & GET RIGHT FILE PATH
		m_fileScript.FILENAME_PATH(ref AudioPath,ref filetype);
		Debug.Log(AudioPath + "::::::"+filetype);
    }
}
