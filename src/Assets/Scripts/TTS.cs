/*
 * Turns text into speech on this object's AudioSource through one of two native engines, and
 * derives a per-frame mouth-opening value from the waveform being played. initializeTTS runs
 * first, and its flag is static, so it is shared by every instance. openTTS then picks the engine
 * by voice prefix and sets the filter and gain values. speakTTS hands text to that engine and
 * starts a coroutine that fetches the PCM, builds an AudioClip and plays it, while PlayFile plays
 * a recorded clip instead. Each path leaves the played samples in f_data and the rate in
 * Sampling_Rate, which GetLipsync reads to compute lipsync.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using WWUtils.Audio;

public class TTS : MonoBehaviour
{
	/// <summary>
	/// Entry points of the ttscore library. TtsOpen returns a handle, which openTTS treats as
	/// failed when it is IntPtr.Zero, and every per-voice call below takes that handle. SpeakThread
	/// treats a TtsGetStatus result of 0 as generation finished.
	/// </summary>
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsInitialize ();
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	IntPtr	TtsOpen ( string voicetype );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	IntPtr	TtsOpen ( string voicetype, int styleType );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	IntPtr	TtsOpenWithParam ( string voiceType, int styleType, string paramtype, float speed,float pitch, float intonation, float volume);
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsSetParameter ( IntPtr tts, string paramtype, float speed,float pitch, float intonation, float volume );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsSetParameter ( IntPtr tts, string paramtype, float speed,float pitch, float intonation, float volume, double param0 );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsSetParameter ( IntPtr tts, string paramtype, float speed,float pitch, float intonation, float volume, double param0, double param1 );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsSetParameter ( IntPtr tts, string paramtype, float speed,float pitch, float intonation, float volume, double param0, double param1, double param2 );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsSetText ( IntPtr tts, string text );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsSetText ( IntPtr tts, string text, int textType );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsGetData ( IntPtr tts, byte[] pcm );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	uint	TtsGetDataSize ( IntPtr tts );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]			static public extern	int		TtsGetStatus ( IntPtr tts );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsClose ( IntPtr tts );
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsClear ();
	[DllImport ("ttscore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]         static public extern	int		TtsGetSoundFormat(IntPtr tts, out int Sampling_Rate, out int pcm_format, out short channels);

	/// <summary>
	/// Entry points of the ttscaller library used when anotherVoice is 1. A calc call returns the
	/// size of the generated data, copyAquestalk copies that many bytes into a caller buffer, and
	/// deleteAquestalk is called right after the copy.
	/// </summary>
	[DllImport ("ttscaller")]			static public extern    void	initAquestalk();
	[DllImport ("ttscaller")]			static public extern    int		calcAquestalk(byte[] text, string voice, int speed);
	[DllImport ("ttscaller")]			static public extern    int		calcAquestalkKigou(byte[] text, string voice, int speed);
	[DllImport ("ttscaller")]			static public extern    int		copyAquestalk(byte[] b, int size);
	[DllImport ("ttscaller")]			static public extern    int		deleteAquestalk();
	[DllImport ("ttscaller")]			static public extern	int		PRINTFUCK(byte[] b);

	/// <summary>
	/// Static, so one initialization is shared by every TTS component, and terminateTTS clears it
	/// for all of them. GetLipsync does no level work while it is false.
	/// </summary>
	private static bool	m_bInit = false;
	/// <summary>
	/// Length of the level window in samples at 44100 Hz. GetLipsync scales it to the current rate,
	/// e.g. 400 * 22050 / 44100 = 200 samples.
	/// </summary>
	private	int		qSamples	= 400;                // array size
	private	float[]	samples;                // audio samples
	private	float PreaudioLevel = 0.0f;			// audio level
	/// <summary>
	/// Smoothing factor of the one-pole filter in GetLipsync at 60 fps; values closer to 1 make the
	/// mouth move more slowly. openTTS may override it, and wc is derived from it.
	/// </summary>
	private	float	AdjustVoiceLPF = 0.82f;		// Adjust Voice
	private	float	AdjustVoiceLevel = 5.0f;		// value
	public	float	lipsync = 0.0f;
	/// <summary>
	/// Per-engine and per-voice gains applied after filtering. openTTS or PlayFile copies one of
	/// them into lipsyncLevel.
	/// </summary>
	private	float	lipsyncLevel_Default				= 1.0f;
	private	float	lipsyncLevel_Flite					= 5.0f;
	private	float	lipsyncLevel_OpenJTalk				= 1.0f;
	private	float	lipsyncLevel_VoiceSommelier			= 3.5f;
	private	float	lipsyncLevel_Talkfile				= 2.0f;
	private	float	lipsyncLevel_aq_f1c					= 0.55f;
	private	float	lipsyncLevel_aq_f3a					= 0.75f;
	private	float	lipsyncLevel_aq_huskey				= 7.0f;
	private	float	lipsyncLevel_aq_m4b					= 1.0f;
	private	float	lipsyncLevel_aq_mf1					= 1.0f;
	private	float	lipsyncLevel_aq_rb2					= 2.0f;
	private	float	lipsyncLevel_aq_rb3					= 2.0f;
	private	float	lipsyncLevel_aq_rm					= 0.3f;
	private	float	lipsyncLevel_aq_robo				= 2.0f;
	private	float	lipsyncLevel_aq_yukkuri				= 1.0f;
	private	float	lipsyncLevel_ar_f4					= 0.4f;
	private	float	lipsyncLevel_ar_m5					= 0.6f;
	private	float	lipsyncLevel_ar_mf2					= 0.5f;
	private	float	lipsyncLevel_ar_rm3					= 0.4f;

	private	int Sampling_Rate = 0;
    private IntPtr m_pVoice = IntPtr.Zero;
	/// <summary>
	/// 1 when the ttscaller engine is selected and -1 when the ttscore handle is used; setParam and
	/// speakTTS branch on it.
	/// </summary>
	private int	anotherVoice = -1;
	private string	anotherVoicetype = "aq_f1c";
	/// <summary>
	/// Seconds of silence appended after ttscaller speech; at 8000 Hz, for example, this adds 3200
	/// zero samples.
	/// </summary>
	private float	intervalTimeBetweenUtterance = 0.4f;
	private float	speed = 1.0f;
	private	string	voice_type = string.Empty;

    /// <summary>
    /// Ring of the last calpis_num frame rates, seeded with 60 in Awake; calpis_tt is the next slot
    /// to overwrite. GetLipsync sorts the array in place on each call, so that slot is a position
    /// in sorted order.
    /// </summary>
    int[] calpis_st;             // calpis_time(0.1)
    int calpis_tt;               // calpis_count
    int calpis_num;
    float lipsyncLevel;          //母音指標の補正
    /// <summary>
    /// Frame counter that lets GetLipsync refresh the level only on every divide_scale-th frame at
    /// high frame rates.
    /// </summary>
    int tobi = 0;				 // 50fpsのajastu
    
    /// <summary>
    /// Samples of the clip being played, as returned by the engine or clip. It starts empty, so the
    /// level window sums nothing until audio has been produced.
    /// </summary>
    float[] f_data = new float[0];
    public float audioLevel;

    
    /// <summary>
    /// Filter angle derived from AdjustVoiceLPF. GetLipsync rebuilds the per-frame coefficient from
    /// it so that smoothing over time matches the 60 fps setting.
    /// </summary>
    public float wc;                    //フィルタ係数計算機

    
    private TFilePath m_fileScript;
   	private	TFILE_TYPE	filetype;
    
    /// <summary>
    /// True while a generation or file-loading coroutine is running; IsActive reports it together
    /// with playback.
    /// </summary>
    public bool run_thread = false;
    public UInt32 m_data_size = 0;
    
    int aq_size = 0;
    WAV wav;

	/// <summary>
	/// Adds the path resolver that PlayFile uses, so PlayFile cannot run before Start.
	/// </summary>
	void Start(){
		this.m_fileScript	= this.gameObject.AddComponent<TFilePath>();
	}
	
    /// <summary>
    /// Seeds every slot of the frame-rate ring with 60, so the median is usable before five frames
    /// have been measured.
    /// </summary>
    void Awake()
    {
        calpis_num = 5;
        calpis_st = new int[calpis_num];
        for (int i = 0; i < calpis_num; i++)
        {
            calpis_st[i] = 60;     //初期化 60fpsだと仮定
        }
        calpis_tt = 0;
        tobi = 0;
    }
    /// <summary>
    /// Initializes both native engines only on the first call process-wide and returns
    /// TtsInitialize's code then, otherwise -1. The level, lipsync and speed resets happen on every
    /// call.
    /// </summary>
    public int initializeTTS()
    {
		int			rc = -1;
		if( !m_bInit ){
			m_bInit = true;
			rc = TtsInitialize();
			initAquestalk();
		}
        PreaudioLevel = 0.0f;
        audioLevel = 0.0f;
        lipsync = 0.0f;
		speed = 1.0f;
        return rc;
    }
	/// <summary>
	/// Returns 0 on success and -1 when TtsOpen gives no handle. The ttscaller branch opens nothing
	/// native and always succeeds.
	/// </summary>
	public int	openTTS( string voice_type, int styleId,
						float adjustLevel, float adjustLpf, bool useDefaultAdjustLevel, bool useDefaultAdjustLpf )
    {
		Debug.Log(string.Format("{0}にTTS「{1}」をセットしました。", this.gameObject.name, voice_type));
		// The parameter shadows the field, so the trimmed value is copied into this.voice_type for
		// setParam's prefix test.
		voice_type = voice_type.Trim();
		this.voice_type = voice_type;
		
		if( voice_type.StartsWith("AquesTalk2:") ){
			anotherVoice = 1;
			// The text after the 11-character prefix, trimmed, names the ttscaller voice passed to
			// the calc calls.
			anotherVoicetype = voice_type.Substring(11).Trim();
            if (useDefaultAdjustLevel == false) {
                AdjustVoiceLevel = adjustLevel;
            }
            if (useDefaultAdjustLpf == false) {
                AdjustVoiceLPF = adjustLpf;
			}
			// Inverse of the coefficient formula in GetLipsync: with AdjustVoiceLPF 0.82 the
			// argument is 0.8038 / 0.82 ≈ 0.980 and wc ≈ 0.199, which GetLipsync turns back into
			// 0.82 at 60 fps.
			wc = Mathf.Acos((-0.5f + 2 * AdjustVoiceLPF - 0.5f * AdjustVoiceLPF * AdjustVoiceLPF) / (AdjustVoiceLPF));
			
			// Suffix tests run in this order and the first match wins; an unrecognised voice gets
			// the default gain of 1.
			if(	voice_type.EndsWith("aq_f1c") ){
				lipsyncLevel	= lipsyncLevel_aq_f1c;
			}else if( voice_type.EndsWith("aq_f3a") ){
				lipsyncLevel	= lipsyncLevel_aq_f3a;
			}else if( voice_type.EndsWith("aq_huskey") ){
				lipsyncLevel	= lipsyncLevel_aq_huskey;
			}else if( voice_type.EndsWith("aq_m4b") ){
				lipsyncLevel	= lipsyncLevel_aq_m4b;
			}else if( voice_type.EndsWith("aq_mf1") ){
				lipsyncLevel	= lipsyncLevel_aq_mf1;
			}else if( voice_type.EndsWith("aq_rb2") ){
				lipsyncLevel	= lipsyncLevel_aq_rb2;
			}else if( voice_type.EndsWith("aq_rb3") ){
				lipsyncLevel	= lipsyncLevel_aq_rb3;
			}else if( voice_type.EndsWith("aq_rm") ){
				lipsyncLevel	= lipsyncLevel_aq_rm;
			}else if( voice_type.EndsWith("aq_robo") ){
				lipsyncLevel	= lipsyncLevel_aq_robo;
			}else if( voice_type.EndsWith("aq_yukkuri") ){
				lipsyncLevel	= lipsyncLevel_aq_yukkuri;
			}else if( voice_type.EndsWith("ar_f4") ){
				lipsyncLevel	= lipsyncLevel_ar_f4;
			}else if( voice_type.EndsWith("ar_m5") ){
				lipsyncLevel	= lipsyncLevel_ar_m5;
			}else if( voice_type.EndsWith("ar_mf2") ){
				lipsyncLevel	= lipsyncLevel_ar_mf2;
			}else if( voice_type.EndsWith("ar_rm3") ){
				lipsyncLevel	= lipsyncLevel_ar_rm3;
			}else{
				lipsyncLevel	= lipsyncLevel_Default;
			}
			return 0;
		}
		
		// The handle returned below replaces m_pVoice.
		anotherVoice = -1;	// AquesTalk2 の後の声
		m_pVoice = TtsOpen(voice_type);
		if (m_pVoice == IntPtr.Zero) {
			TError.Log(this.gameObject, string.Format("TTSの展開に失敗しました。"));
			return -1;
		}
        if (useDefaultAdjustLevel == false) {
            AdjustVoiceLevel = adjustLevel;
        }
        if (useDefaultAdjustLpf == false) {
            AdjustVoiceLPF = adjustLpf;
        }
        wc = Mathf.Acos((-0.5f + 2 * AdjustVoiceLPF - 0.5f * AdjustVoiceLPF * AdjustVoiceLPF) / (AdjustVoiceLPF));

		// The gain is chosen by engine prefix rather than by voice.
		if(	voice_type.StartsWith("FLite:") ){
			lipsyncLevel	= lipsyncLevel_Flite;
		}else if( voice_type.StartsWith("OpenJTalk:") ){
			lipsyncLevel	= lipsyncLevel_OpenJTalk;
		}else if( voice_type.StartsWith("VoiceSommelier:") ){
			lipsyncLevel	= lipsyncLevel_VoiceSommelier;
		}else{
			lipsyncLevel	= lipsyncLevel_Default;
		}
        return 0;
    }
    /// <summary>
    /// For ttscaller only speed is kept, and speakTTS later uses it as a percentage. Otherwise the
    /// call goes to the TtsSetParameter overload matching the count of extra arguments; each extra
    /// is converted to float and then widened to double. Returns -1 without a handle or with more
    /// than three extras.
    /// </summary>
    public int	setParam(
		bool refrainVoiceSommelier, string paramtype, float speed,float pitch, float intonation, float volume, params object[] args
	){
		if( anotherVoice == 1 ){
			this.speed	= speed;
			return 0;
		}
		if( refrainVoiceSommelier && voice_type.StartsWith("VoiceSommelier:") ){
			return 0;
		}
        if (m_pVoice != IntPtr.Zero) {
			switch(args.Length){
			case 0:
	            return TtsSetParameter(m_pVoice, paramtype, speed, pitch, intonation, volume);
			case 1:
				float param0	= Convert.ToSingle(args[0]);
	            return TtsSetParameter(m_pVoice, paramtype, speed, pitch, intonation, volume, param0);
			case 2:
				param0	= Convert.ToSingle(args[0]);
				float param1	= Convert.ToSingle(args[1]);
	            return TtsSetParameter(m_pVoice, paramtype, speed, pitch, intonation, volume, param0, param1);
			case 3:
				param0	= Convert.ToSingle(args[0]);
				param1	= Convert.ToSingle(args[1]);
				float param2	= Convert.ToSingle(args[2]);
	            return TtsSetParameter(m_pVoice, paramtype, speed, pitch, intonation, volume, param0, param1, param2);
			}
        }
        return -1;
	}
    public int	speakTTS(string text, int textType)
    {
		// Empty text succeeds without doing anything.
		if( text == string.Empty ){
			return 0;
		}
		if( anotherVoice	== 1 ){
			bool		kigou;
			string		text2	= text.Trim();
			// Text wrapped in the tag pair goes to the symbol-input call with the tags removed.
			// With an 11-character opening tag around "ab", the closing tag starts at 13, so
			// Substring(11, 2) gives "ab".
			if( text2.StartsWith("<aquestalk>",StringComparison.OrdinalIgnoreCase) && text2.EndsWith("</aquestalk>",StringComparison.OrdinalIgnoreCase) ){
				kigou	= true;
				int		lastIndexEnd	= text2.LastIndexOf("</aquestalk>", StringComparison.OrdinalIgnoreCase);
				text2	= text2.Substring(11,lastIndexEnd-11);
			}else{
				kigou	= false;
			}
			
	        run_thread = true;
			// Speed becomes a percentage: 1.0 gives 100 and 1.5 gives 150.
			int		aq_speed	= (int)(100.0f * speed);
	
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
			byte[] buf	= enc.GetBytes(text2 + "\0");	// ネイティブ側は終端の 0 まで読む
			if( kigou ){
				aq_size	= calcAquestalkKigou(buf, anotherVoicetype, aq_speed);
			}else{
				aq_size	= calcAquestalk(buf, anotherVoicetype, aq_speed);
			}
			// A size of 0 or less means generation failed; run_thread is reset so IsActive does
			// not stay true.
			if( aq_size <= 0 ){
				TError.Log(this.gameObject, string.Format("AquesTalk2テキスト生成処理に失敗しました。"));
				run_thread = false;
				return -1;
			}
	        // StartCoroutine runs SpeakThreadAquestalk up to its first yield at once, so the
	        // native data is copied and freed before speakTTS returns.
	        StartCoroutine(SpeakThreadAquestalk());
			return 0;
		}
		
        // Without an open handle, the ttscore path returns 0 without speaking.
        if (m_pVoice != IntPtr.Zero) {
        
			Hashtable speakData = new Hashtable();
			speakData.Add("text", text);
			speakData.Add("textType", textType);
	        run_thread = true;

	        StartCoroutine(SpeakThread(speakData));
		}
        return 0;
    }
	/// <summary>
	/// True while a clip plays or while generation or loading is still in progress.
	/// </summary>
	public bool IsActive()
	{
		if (GetComponent<AudioSource>().isPlaying || run_thread)
		{
			return true;
		}
		return false;
	}
    public void stopTTS()
    {
        GetComponent<AudioSource>().Stop();
    }
	/// <summary>
	/// Sends the text and then polls up to 100 times, 0.01 s apart, for status 0. It reads whatever
	/// data is ready after that, even on timeout, and a TtsSetText failure is logged without
	/// stopping.
	/// </summary>
	private	IEnumerator SpeakThread(Hashtable speakData)
    {
		run_thread = true;
        int result = TtsSetText(m_pVoice, (string)speakData["text"], (int)speakData["textType"]);
		if(result != 0){
			TError.Log(this.gameObject, string.Format("テキスト生成処理に失敗しました。"));
		}

		yield return result;
        
        for (int nCount = 0; nCount < 100; nCount++)
        {
            result = TtsGetStatus(m_pVoice);
            if (result == 0)
            {
                break;
            }
			yield return new WaitForSeconds( 0.01f );
        }

        // A size of 0 is reported as a failed generation.
        m_data_size = TtsGetDataSize(m_pVoice);
        if (m_data_size > 0)
        {
            // An odd byte count is rounded up so bytesToFloats always reads whole 16-bit pairs;
            // the extra buffer byte stays 0.
            if ((m_data_size % 2) == 1)
            {
                m_data_size++;
            }
            int pcm_format;
            short channels;
            
            TtsGetSoundFormat(m_pVoice, out Sampling_Rate, out pcm_format, out channels);
            int fdata_size;
            // Two bytes per sample, and the clip length is counted in frames: 44100 bytes of
            // two-channel data give 22050 samples and 11025 frames.
            fdata_size = (int)(m_data_size / 2);
            
            AudioClip speechClip = AudioClip.Create("speech", fdata_size / channels, channels, Sampling_Rate, false, false);
            
            byte[] pcm = new byte[m_data_size];
            result = TtsGetData(m_pVoice, pcm);
            
            // Replacing f_data points GetLipsync at this utterance.
            f_data = bytesToFloats(pcm);
            
            speechClip.SetData(f_data, 0);
            
            GetComponent<AudioSource>().clip = speechClip;
            GetComponent<AudioSource>().Play();
        }
        else
        {
			TError.Log(this.gameObject, string.Format("音声データの生成に失敗しました。"));
        }
        run_thread = false;

	}
    private IEnumerator SpeakThreadAquestalk()
    {
		run_thread = true;
        // The copied bytes are parsed as WAV data, and only the left channel is used.
        byte[] buf = new byte[aq_size];
        copyAquestalk(buf, aq_size);
        deleteAquestalk();
        yield return null;

        wav		= new WAV(buf);
		Sampling_Rate	= wav.Frequency;
        int size = wav.SampleCount;
        // Pads the clip with intervalTimeBetweenUtterance seconds of zeros, so playback and
        // IsActive last through the gap.
        int add_size = (int)(Sampling_Rate * intervalTimeBetweenUtterance);
        int sizeWithpause = size + add_size;
        f_data = new float[sizeWithpause];
        for (int i = 0; i < sizeWithpause; i++)
        {
            if (i < size)
            {
                f_data[i] = wav.LeftChannel[i];
            }
            else
            {
                f_data[i] = 0.0f;
            }
        }

        AudioClip speechClip = AudioClip.Create("speech", sizeWithpause, 1, Sampling_Rate, false, false);
        speechClip.SetData(f_data, 0);
        GetComponent<AudioSource>().clip = speechClip;
        GetComponent<AudioSource>().Play();
		run_thread = false;
    }
    /// <summary>
    /// Reads little-endian signed 16-bit pairs and divides by 32767. Bytes FF 7F give 32767, which
    /// becomes 1.0, and bytes 00 80 give -32768, about -1.00003. The input length must be even.
    /// </summary>
    private static float[] bytesToFloats(byte[] bytes)
    {
        float[] bytesAsFloats = new float[bytes.Length / 2];

        short valueSigned;
        int offset = 0;
        for (int i = 0; i < bytes.Length; i += 2)
        {
            valueSigned = (short)(bytes[i] | bytes[i + 1] << 8);
            bytesAsFloats[offset] = valueSigned / 32767f;
            offset++;
        }
        return bytesAsFloats;
    }
	/// <summary>
	/// Records this frame's rate and takes the median of the last five. It then measures the mean
	/// square of the next window of f_data at the play position and smooths it into lipsync.
	/// Returns 0 once the AudioSource has stopped and -1 while it plays.
	/// </summary>
	public int	GetLipsync(){
        int rc = -1;
        if (m_bInit)
        {
            // A zero deltaTime is recorded as 10000 fps, and a rate truncated to 0 (a frame longer
            // than 1 s) becomes 1.
            if (Time.deltaTime != 0.0f)
            {
                calpis_st[calpis_tt] = (int)(1.0f / Time.deltaTime);
            }
            else{
                calpis_st[calpis_tt] = 10000;
            }
            if (calpis_st[calpis_tt] == 0) {
                calpis_st[calpis_tt] = 1;
            }
            calpis_tt++;
            if (calpis_tt == calpis_num) { calpis_tt = 0; }
            // Bubble sort, ascending, so index calpis_num / 2 = 2 holds the median of five.
            for (int p = 0; p < calpis_num - 1; p++)
            {
                for (int q = calpis_num - 1; q > p; q--)
                {
                    if (calpis_st[q] < calpis_st[q - 1])
                    {
                        int temp = calpis_st[q];
                        calpis_st[q] = calpis_st[q - 1];
                        calpis_st[q - 1] = temp;
                    }
                }
            }
            int frame_rate = calpis_st[calpis_num/2];        //FPSの中央値を摘出
			if( frame_rate==0 ){
				frame_rate	= 1;
			}

            int divide_scale = 1;
            // At 120 fps or more, divide_scale = frame_rate / 60, e.g. 144 gives 2. The level is
            // then refreshed only when tobi is 0 and kept on the other frames.
            if (frame_rate >= 10 * 12)    //フレームレートが120以上の場合はロスするフレームを算出
            {
                divide_scale = (frame_rate) / (5 * 12);
                if (tobi == 0)
                {
					int	qSamples2;
					if( Sampling_Rate != 0 ){
						qSamples2	= this.qSamples * Sampling_Rate / 44100;
					}else{
						qSamples2	= this.qSamples;
					}
			        // The offset follows the playback time. Indices past the end are skipped while
			        // the divisor stays the same, so the level falls toward 0 at the end of the
			        // clip.
			        int offset = (int)(GetComponent<AudioSource>().time * Sampling_Rate);
			        float rms = 0;
					int endOffset	= f_data.Length;
			        for (int i = offset; i < (offset + qSamples2); i++)
			        {
						if( i < endOffset ){
							rms = rms + (f_data[i] * f_data[i]);
						}
			        }
			        // This is the mean of squares; no square root is taken.
			        rms = rms / (qSamples2);
	                audioLevel = rms;
	                // This branch uses AdjustVoiceLPF directly rather than the frame-rate-adjusted
	                // coefficient.
	                float lpf = AdjustVoiceLPF; //フィルタのやつ
	                
	                if (audioLevel > 1.0f)
	                {
	                    audioLevel = 1.0f;
	                }
	                // PreaudioLevel keeps the unscaled running sum, and the output is scaled by (1
	                // - lpf). For example, mean square 0.02, gain 5, previous 0 and lpf 0.82 store
	                // 0.1 and output 0.018 before lipsyncLevel.
	                audioLevel = audioLevel * AdjustVoiceLevel;
	                audioLevel = audioLevel + lpf * PreaudioLevel;
	                PreaudioLevel = audioLevel;
	                audioLevel = audioLevel * (1.0f - lpf); //フィルタ
	                audioLevel = audioLevel * lipsyncLevel;
	                if (audioLevel > 1.0f)
	                {
	                    audioLevel = 1.0f;
	                }
	                lipsync = audioLevel;
                }
            }
            else
            {
				int	qSamples2;
				if( Sampling_Rate != 0 ){
					qSamples2	= this.qSamples * Sampling_Rate / 44100;
				}else{
					qSamples2	= this.qSamples;
				}
		        int offset = (int)(GetComponent<AudioSource>().time * Sampling_Rate);
		        float rms = 0;
				int endOffset	= f_data.Length;
		        for (int i = offset; i < (offset + qSamples2); i++)
		        {
					if( i < endOffset ){
						rms = rms + (f_data[i] * f_data[i]);
					}
		        }
		        rms = rms / (qSamples2);
                audioLevel = rms;
                // Scales the filter angle by 60 / frame_rate and rebuilds the coefficient. At 60
                // fps it returns 0.82; at 30 fps f ≈ 0.398 and lpf ≈ 0.675, so fewer, longer
                // frames smooth less each. The cap keeps 1 - lpf above zero.
                float f = (1.0f / (frame_rate)) * 60.0f * wc; //60fpsの時(1/2)の時の値を保ってlpfを再計算
                float fff = Mathf.Cos(f);
                float lpf = 2 - fff - Mathf.Sqrt((fff - 1) * (fff - 3)); //フィルタのやつ
                if (lpf >= 0.999f) { lpf = 0.999f; }

                if (audioLevel > 1.0f)
                {
                    audioLevel = 1.0f;
                }
                audioLevel = audioLevel * AdjustVoiceLevel;
                audioLevel = audioLevel + lpf * PreaudioLevel;
                PreaudioLevel = audioLevel;
                audioLevel = audioLevel * (1.0f - lpf); //フィルタ
                audioLevel = audioLevel * lipsyncLevel;
                if (audioLevel > 1.0f)
                {
                    audioLevel = 1.0f;
                }
                lipsync = audioLevel;
            }
            tobi++;
            // Below 120 fps divide_scale is 1, so tobi goes back to 0 every frame.
            if (tobi >= divide_scale) //50fpsでならす
            {
                tobi = 0;
            }
        }

        if (!GetComponent<AudioSource>().isPlaying)
        {
            rc = 0;
        }
        return rc;
    }
    /// <summary>
    /// Clears the handle even when TtsClose fails. Returns 0 on success, and -1 on failure or when
    /// no ttscore handle is open.
    /// </summary>
    public int closeTTS()
    {
        int rc = -1;
        
        if (m_pVoice != IntPtr.Zero) {
            rc = TtsClose(m_pVoice);
            if (rc != 0)
            {
				TError.Log(this.gameObject, string.Format("TTSのClose処理に失敗しました。"));
                rc = -1;
            }
            else
            {
                rc = 0;
            }
            m_pVoice = IntPtr.Zero;
        }
        
        return rc;
    }
    /// <summary>
    /// Returns TtsClear's code when initialized, otherwise -1. Clearing the static flag makes the
    /// next initializeTTS reinitialize both engines.
    /// </summary>
    public int terminateTTS()
    {
        if (m_bInit)
        {
            int rc = TtsClear();
            m_bInit = false;
            if (rc != 0)
            {
				TError.Log(this.gameObject, string.Format("TTSの終了処理に失敗しました。"));
            }
            return rc;
        }
        return -1;

    }

    /// <summary>
    /// Loads a clip by the resolved path type, copies its samples into f_data for GetLipsync, and
    /// plays it non-spatially. The coroutine ends early if no clip was set.
    /// </summary>
    public IEnumerator PlayFile(string Filename){
		this.run_thread	= true;

		// The resolver rewrites Filename and filetype in place, and filetype selects the loader.
		this.m_fileScript.FILENAME_PATH( ref Filename, ref this.filetype );
		switch (this.filetype) {
		case TFILE_TYPE.RESOURCE:
            GetComponent<AudioSource>().clip = (AudioClip)Resources.Load(Filename);
			break;
		case TFILE_TYPE.LOCALFILE:
			yield return StartCoroutine(this.LoadAudio(Filename, (value) => GetComponent<AudioSource>().clip = value));
			break;
		case TFILE_TYPE.URL:
			yield return StartCoroutine(this.LoadAudio(Filename, (value) => GetComponent<AudioSource>().clip = value));
			break;
		// This case leaves the current clip unchanged.
		case TFILE_TYPE.ANOTHER:
			break;
		}
		if (GetComponent<AudioSource>().clip == null) { this.run_thread = false; yield break; }	// 読み込めなかったとき
		// wc and Sampling_Rate are set here because this path skips openTTS.
		wc = Mathf.Acos((-0.5f + 2 * AdjustVoiceLPF - 0.5f * AdjustVoiceLPF * AdjustVoiceLPF) / (AdjustVoiceLPF));
        Sampling_Rate = GetComponent<AudioSource>().clip.frequency;
        f_data = new float[(int)(GetComponent<AudioSource>().clip.length * Sampling_Rate)];	// GetLipsync が読む波形
        GetComponent<AudioSource>().clip.GetData(f_data, 0);
        lipsyncLevel = lipsyncLevel_Talkfile;
		GetComponent<AudioSource>().spatialBlend = 0.0f;
		GetComponent<AudioSource>().Play();
		// Initialization is needed so that GetLipsync's m_bInit check passes.
		if( !m_bInit ){ initializeTTS(); }
		this.run_thread		= false;

	}
    /// <summary>
    /// Downloads through WWW with a 10-second budget counted in frame time. Result receives null
    /// when the file is rejected, times out or reports an error.
    /// </summary>
    IEnumerator LoadAudio(string Path, Action<AudioClip> Result)
    {
		if( CheckValidFile(Path) ){
			float elapsedTime = 0.0f;
			WWW www = new WWW(Path);
			while( !www.isDone ){
      			elapsedTime += Time.deltaTime;
      			if(elapsedTime >= 10.0f) break;
        		yield return null;
			}
      		if(!www.isDone || !string.IsNullOrEmpty(www.error)){
		    TError.Log(this.gameObject, string.Format("DownLoadError : \r\n{0}",www.error));
         		Result(null);
         		yield break;
      		}
      		Result(www.GetAudioClip());
		}else{
			Result(null);
		}
    }
    bool CheckValidFile( string filepath ){
		// Takes up to three lowercased characters after the last dot, so "a.Wave" gives "wav". A
		// path without a dot uses the whole path.
		string	ext	= filepath.Substring( filepath.LastIndexOf(".") + 1).ToLower();
		ext	= ext.Substring( 0, Math.Min( 3, ext.Length ) );
        // Check file extention for support compression
        RuntimePlatform platform = Application.platform;
        if( ext == "wav" || ext == "ogg" || ext == "mp3"){
		    // mp3 is accepted only on iOS and Android.
		    if( platform != RuntimePlatform.IPhonePlayer && platform != RuntimePlatform.Android ){
		        if( ext == "mp3" ){
			        TError.Log(this.gameObject, string.Format("System can not load {0}. {0}(Mobile Only)",ext));
			        return false;
		        }
		    }
		}else{
		    // Other extensions are accepted only for URLs with this fixed prefix.
		    if( filepath.StartsWith("http://translate.google.com/translate_tts") ){
                return true;
            }
            TError.Log(this.gameObject, string.Format("Unexpected file format {0}.Correct Format is Wav, Ogg(Mac/Win), mp3(Mobile)",filepath));
		    return false;
        }
        return true;
    }
}
