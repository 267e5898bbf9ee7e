/*
 * Runs an automatic director for a conversation scene. Every frame it checks which character is
 * talking and keeps a history of the last four speakers. It uses that history to turn characters'
 * gaze, to make them nod and to pick camera shots. Awake wires the engine and the character and
 * camera databases from the "tvml" object, ResetAuto arms the controller, and ExecuteAuto first
 * waits for someone to talk before it enters its running phase. Camera choice weighs each
 * speaker's recent utterance lengths and is throttled by shot hold times and percentage draws from
 * randomInt.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(TCharacterDB))]
[RequireComponent(typeof(TCameraDB))]
public class TAutomation : MonoBehaviour {
	/// <summary>
	/// Static, so every instance shares the databases most recently assigned in any Awake.
	/// </summary>
	public static TCharacterDB characterdb;
	public static TCameraDB cameradb;

	private GameObject			tvmlobj  = null;
	/// <summary>
	/// Queried at the end of ExecuteAuto for its auto-switching setting and told which camera name
	/// to cut to.
	/// </summary>
	private tvmlengine			tvmleng  = null;

	/// <summary>
	/// Read from the character database when automation starts; the running phase accepts only 2 to
	/// 10.
	/// </summary>
	private int			NumOfChar;				// 自動制御対象の人数
	/// <summary>
	/// Row is character number minus one. Column 0 holds that character's latest finished
	/// utterance, and older ones shift right. Each cell is 0 (none), 1 (under 5 s) or 2 (5 s or
	/// longer), so a row sum ranges from 0 to 30.
	/// </summary>
	private int[,]		UtteranceValueArray;	// 人毎の発話の重要度の配列
	private string		CurrentCharName;		// 現在の発話キャラクタ名
	private string		PreviousCharName;		//前の1つの発話キャラクタ名
	private string		PrevPrevCharName;		//前の2つの発話キャラクタ名
	private string		PrevPrevPrevCharName;	//前の3つの発話キャラクタ名
	private string		TalkingCharName;		// 発話中のキャラクタ名
	/// <summary>
	/// Character numbers are 1-based (1 maps to "A"); 0 means that history slot has no speaker yet.
	/// </summary>
	private int			CurrentCharNum;			//現在の発話キャラクタ番号
	private int			PreviousCharNum;		//前の1つの発話キャラクタ番号
	private int			PrevPrevCharNum;		//前の2つの発話キャラクタ番号
	private int			PrevPrevPrevCharNum;	//前の3つの発話キャラクタ番号
	/// <summary>
	/// Encodes the framed range as upper*100 + lower character number, so 402 frames characters 2
	/// to 4. 0 means no shot chosen yet. 3001 decodes to upper 30 and lower 1, which counts every
	/// character as framed.
	/// </summary>
	private int			CameraNum;				// 現在のカメラ番号
	private string		CameraName;				// 現在のカメラ名
	/// <summary>
	/// Percentage chance of leaving the current shot, recomputed while the shot is between 5 and 20
	/// seconds old.
	/// </summary>
	private float		shotThreshold;			// カメラの固定時間に関するしきい値
	/// <summary>
	/// All times here are seconds relative to Timer, and 0 doubles as "not set yet": talkStartTime
	/// == 0 means no speaker has been handled.
	/// </summary>
	private float		talkStartTime;			// 現在のキャラクタが発話開始した時刻
	private float		shotStartTime;			// 現在のカメラショット開始した時刻
	/// <summary>
	/// Nonzero while the camera stays on a shot that misses the speaker; it gives a 3 second grace
	/// before the hold rules stop protecting that shot.
	/// </summary>
	private float		outOfFlameStartTime;	// 現在のカメラに写っていない場合でも追い続けている場合の時刻
	/// <summary>
	/// Character number the current speaker is looking at, 0 when there is none.
	/// </summary>
	private int			lookedCharNum;			// 見返している人を目撃した場合のキャラクターの番号
	private float		lookStartTime;			// 見返している人を目撃した時刻
	private float		nodTimeForCharLooked;	// 見返している人を目撃した場合のうなずきの最後の時刻
	private float		nodTimeForCharNotLooked;	// 見返していない人のうなずきの最後の時刻
	private float		lookThreshold;			// 見返している人を目撃を終了するかどうかの判定用しきい値
	private float		nodThresholdForCharLooked;		// 見返している人を目撃した場合のうなずき頻度に関するしきい値
	private float		nodThresholdForCharNotLooked;	// 現在話しているキャラクタでも見返しているキャラクタでもない場合のうなずき頻度に関するしきい値
	/// <summary>
	/// While true, ExecuteAuto only waits for the first speaker and returns.
	/// </summary>
	private bool		initializeFlg;			// 初期化が終了したか示すフラグ
	/// <summary>
	/// Defaults to false, so nothing runs until ResetAuto is called; it is set false again if the
	/// cast size falls outside 2 to 10.
	/// </summary>
	private bool		automationValidFlg;		// 自動制御が可能か示すフラグ
	/// <summary>
	/// Time.time when the first speaker was seen; every stored time is Time.time minus this value.
	/// </summary>
	private float		Timer;					// 自動制御を開始してからの時間を記録するタイマー

	/// <summary>
	/// Needs a scene object named "tvml" carrying the engine and both databases. The array is sized
	/// for at most 10 characters and 15 remembered utterances each.
	/// </summary>
	void Awake() {
		tvmlobj  = GameObject.Find("tvml");
		tvmleng  = tvmlobj.GetComponent< tvmlengine >();
		cameradb = tvmlobj.GetComponent< TCameraDB  >();
		characterdb  = tvmlobj.GetComponent< TCharacterDB >();
		UtteranceValueArray = new int [10,15];
	}

	void Start() {
	}

	/// <summary>
	/// キャラクター番号からキャラクター名に変換する.
	/// </summary>
	/// <returns>変換の可否を返す。</returns>
	private bool convertCharNumToName( int CharNum, ref string CharNamePointer ) {
		// The target must already be non-null, such as String.Empty. On a null target or a number
		// outside 1 to 10 it returns false and leaves the target unchanged.
		if( CharNamePointer == null ){
			return false;
		}

		// Numbers 1 to 10 map to the single letters "A" to "J", the names the character database
		// is searched by.
		switch (CharNum) {
		case 1:
			CharNamePointer = "A";
			break;
		case 2:
			CharNamePointer = "B";
			break;
		case 3:
			CharNamePointer = "C";
			break;
		case 4:
			CharNamePointer = "D";
			break;
		case 5:
			CharNamePointer = "E";
			break;
		case 6:
			CharNamePointer = "F";
			break;
		case 7:
			CharNamePointer = "G";
			break;
		case 8:
			CharNamePointer = "H";
			break;
		case 9:
			CharNamePointer = "I";
			break;
		case 10:
			CharNamePointer = "J";
			break;
		default:
			return false;
		}
		return true;
	}

	/// <summary>
	/// カメラ番号からカメラ名に変換する.
	/// </summary>
	/// <returns>変換の可否を返す。</returns>
	private bool convertCameraNumToName( int CameraNum, ref string CameraNamePointer ) {
		// Same contract as the character converter: the target must be non-null, and an unknown
		// code leaves the old name in place.
		if( CameraNamePointer == null ){
			return false;
		}

		// Codes follow upper*100 + lower. Equal parts such as 303 give a one-character shot
		// "CamC", a pair such as 302 (upper 3, lower 2) gives "CamBC", and 3001 gives "CamOTHER";
		// any other code, including 0, returns false.
		switch (CameraNum) {
		case 101:
			CameraNamePointer = "CamA";
			break;
		case 202:
			CameraNamePointer = "CamB";
			break;
		case 303:
			CameraNamePointer = "CamC";
			break;
		case 404:
			CameraNamePointer = "CamD";
			break;
		case 505:
			CameraNamePointer = "CamE";
			break;
		case 606:
			CameraNamePointer = "CamF";
			break;
		case 707:
			CameraNamePointer = "CamG";
			break;
		case 808:
			CameraNamePointer = "CamH";
			break;
		case 909:
			CameraNamePointer = "CamI";
			break;
		case 1010:
			CameraNamePointer = "CamJ";
			break;
		case 201:
			CameraNamePointer = "CamAB";
			break;
		case 301:
			CameraNamePointer = "CamAC";
			break;
		case 401:
			CameraNamePointer = "CamAD";
			break;
		case 501:
			CameraNamePointer = "CamAE";
			break;
		case 601:
			CameraNamePointer = "CamAF";
			break;
		case 701:
			CameraNamePointer = "CamAG";
			break;
		case 801:
			CameraNamePointer = "CamAH";
			break;
		case 901:
			CameraNamePointer = "CamAI";
			break;
		case 1001:
			CameraNamePointer = "CamAJ";
			break;
		case 302:
			CameraNamePointer = "CamBC";
			break;
		case 402:
			CameraNamePointer = "CamBD";
			break;
		case 502:
			CameraNamePointer = "CamBE";
			break;
		case 602:
			CameraNamePointer = "CamBF";
			break;
		case 702:
			CameraNamePointer = "CamBG";
			break;
		case 802:
			CameraNamePointer = "CamBH";
			break;
		case 902:
			CameraNamePointer = "CamBI";
			break;
		case 1002:
			CameraNamePointer = "CamBJ";
			break;
		case 403:
			CameraNamePointer = "CamCD";
			break;
		case 503:
			CameraNamePointer = "CamCE";
			break;
		case 603:
			CameraNamePointer = "CamCF";
			break;
		case 703:
			CameraNamePointer = "CamCG";
			break;
		case 803:
			CameraNamePointer = "CamCH";
			break;
		case 903:
			CameraNamePointer = "CamCI";
			break;
		case 1003:
			CameraNamePointer = "CamCJ";
			break;
		case 504:
			CameraNamePointer = "CamDE";
			break;
		case 604:
			CameraNamePointer = "CamDF";
			break;
		case 704:
			CameraNamePointer = "CamDG";
			break;
		case 804:
			CameraNamePointer = "CamDH";
			break;
		case 904:
			CameraNamePointer = "CamDI";
			break;
		case 1004:
			CameraNamePointer = "CamDJ";
			break;
		case 605:
			CameraNamePointer = "CamEF";
			break;
		case 705:
			CameraNamePointer = "CamEG";
			break;
		case 805:
			CameraNamePointer = "CamEH";
			break;
		case 905:
			CameraNamePointer = "CamEI";
			break;
		case 1005:
			CameraNamePointer = "CamEJ";
			break;
		case 706:
			CameraNamePointer = "CamFG";
			break;
		case 806:
			CameraNamePointer = "CamFH";
			break;
		case 906:
			CameraNamePointer = "CamFI";
			break;
		case 1006:
			CameraNamePointer = "CamFJ";
			break;
		case 807:
			CameraNamePointer = "CamGH";
			break;
		case 907:
			CameraNamePointer = "CamGI";
			break;
		case 1007:
			CameraNamePointer = "CamGJ";
			break;
		case 908:
			CameraNamePointer = "CamHI";
			break;
		case 1008:
			CameraNamePointer = "CamHJ";
			break;
		case 1009:
			CameraNamePointer = "CamIJ";
			break;
		case 3001:
			CameraNamePointer = "CamOTHER";
			break;
		default:
			return false;
		}
		return true;
	}

	/// <summary>
	/// 0～99までの乱数を生成する.
	/// </summary>
	/// <returns>0～99までの乱数を返す。</returns>
	private int randomInt() {
		int rand;
		// The truncated value is used as a percentage draw: randomInt() < 30 succeeds about 30% of
		// the time.
		rand = (int)(UnityEngine.Random.value * 100);
		return rand;
	}

	/// <summary>
	/// 制御を初期化する.
	/// </summary>
	public void ResetAuto() {
		// Empty strings rather than null keep the ref-based name converters able to write their
		// results.
		CurrentCharName			=			String.Empty;
		PreviousCharName		=			String.Empty;
		PrevPrevCharName		=			String.Empty;
		PrevPrevPrevCharName	=			String.Empty;
		TalkingCharName			=			String.Empty;
		CurrentCharNum			=			0;
		PreviousCharNum			=			0;
		PrevPrevCharNum			=			0;
		PrevPrevPrevCharNum		=			0;
		CameraNum				=			0;
		CameraName				=			String.Empty;
		shotThreshold			=			0f;
		talkStartTime			=			0f;
		shotStartTime			=			0f;
		outOfFlameStartTime		=			0f;
		lookedCharNum			=			0;
		lookStartTime			=			0f;
		nodTimeForCharLooked	=			0f;
		nodTimeForCharNotLooked	=			0f;
		lookThreshold			=			0f;
		nodThresholdForCharLooked =			0f;
		nodThresholdForCharNotLooked =		0f;
		// Arms the controller: ExecuteAuto will wait for the next speaker, then recount characters
		// and restart Timer.
		initializeFlg			=			true;
		automationValidFlg		=			true;

		// Reseeds Unity's global generator, which also affects any other code drawing from
		// UnityEngine.Random.
		UnityEngine.Random.seed = System.Environment.TickCount;
	}

	void Update() {
		// Runs the whole controller once per frame, so every probability below is drawn again each
		// frame.
		ExecuteAuto();
	}

	/// <summary>
	/// 自動制御を実行する.
	/// </summary>
	private void ExecuteAuto() {
		int			i, j;
		TCharacter	chara,chara2;
		string		CharacterName	= string.Empty;
		int			X				= 0;
		int			Y				= 0;
		int			PrevUtterance	= 0;
		int			CurrUtterance	= 0;
		int			Rand			= 0;	
		TCamera		cam				= null;
		float		time			= 0;

		// 自動制御が不能の場合、戻る
		if( !automationValidFlg ){
			return;
		}

		// キャラクターデータベースが無い場合、戻る
		if( characterdb == null ){
			return;
		}


		if( initializeFlg ){
			NumOfChar = characterdb.GetNumberOfCharacters();

			// 発話中のキャラクターがいるか探す
			i = 1;
			// Probes names "A", "B" and so on, skipping characters that are missing. It stops at
			// the first character whose talk status is on, or after NumOfChar probes.
			do{
				convertCharNumToName( i, ref TalkingCharName );
				chara = characterdb.getCharacterByname( TalkingCharName );

				if( chara == null ){
					i++;
				}else{
					if ( chara.getStatusTalk() == false) {
						chara = null;
					}
					i++;
				}

			}while( (chara == null) && (i < (NumOfChar+1))  );

			// 誰かが発話中の場合
			if( chara != null ){

				NumOfChar = characterdb.GetNumberOfCharacters();
				// キャラクター人数が 2人以上10人以下以外の場合、自動制御ができない
				if(		(NumOfChar < 2) || (10 < NumOfChar) ){
					automationValidFlg = false;
					return;
				}

				// 初期化
				for( i = 0 ; i < 10 ; i++ ){
					for( j = 0 ; j < 15 ; j ++ ){
						UtteranceValueArray[i,j] = 0;
					}
				}
				// Every later time in this class is measured from this moment.
				Timer = Time.time;
				initializeFlg = false;
			}
			// Returns whether or not a speaker was found, so the running phase starts on the next
			// frame at the earliest.
			return;
		}else{
			cam = null;
			// カメラを動かす前提というのがわかるのでチェック
			for( i = 1 ; i < (NumOfChar+1); i ++ ){
				convertCharNumToName( i, ref TalkingCharName );
				chara = characterdb.getCharacterByname( TalkingCharName );
				if( chara == null ){
					return;
				}
			}

			// 発話中のキャラクターがいるか探す
			chara = null;
			i = 1;
			// Same search as during initialization. On exit i is one past the speaker found, which
			// is why CurrentCharNum below is i-1. When nobody talks, TalkingCharName is left on
			// the last name probed.
			do{
				convertCharNumToName( i, ref TalkingCharName );
				chara = characterdb.getCharacterByname( TalkingCharName );

				if( chara == null ){
					i++;
				}else{
					if ( chara.getStatusTalk() == false) {
						chara = null;
					}
					i++;
				}

			}while( (chara == null) && (i < (NumOfChar+1))  );

			// 誰かが発話中の場合の処理
			if( (chara != null) && (TalkingCharName != CurrentCharName) ){
				// 今まで話していたキャラクターの情報を確保
				PrevPrevPrevCharName = PrevPrevCharName;
				PrevPrevPrevCharNum = PrevPrevCharNum;
				PrevPrevCharName = PreviousCharName;
				PrevPrevCharNum  = PreviousCharNum;
				PreviousCharName = CurrentCharName;
				PreviousCharNum  = CurrentCharNum;

				// 発話していたキャラクターのカメラとの重要度情報を更新
				CurrentCharName = TalkingCharName;
				CurrentCharNum  = i-1;
				if( talkStartTime != 0f ){	// 自動制御開始してから2人目以降の発話の場合

					// 今まで発話にかかっていた時間から重要度情報を更新
					for( j = 14; j > 0;j-- ){

						UtteranceValueArray[ PreviousCharNum-1, j ]  = UtteranceValueArray[ PreviousCharNum-1, j-1 ];

					}

					if( (Time.time - Timer - talkStartTime) < 5f ){

						UtteranceValueArray[ PreviousCharNum-1, 0 ]  = 1;

					}else if( (Time.time - Timer - talkStartTime) >= 5f ){

						UtteranceValueArray[ PreviousCharNum-1, 0 ]  = 2;

					}

				}else{						// 自動制御開始してから1人目の場合
					// First speaker since the start: every other character with auto gesture on
					// turns to them. No camera choice happens yet because there is no previous
					// speaker.
					for( X = 1; X < (NumOfChar+1); X++ ){

						if( X != CurrentCharNum ){

							convertCharNumToName( X, ref CharacterName );
							chara = characterdb.getCharacterByname( CharacterName );

							// 発話していないキャラがオートジェスチャを有効にしている場合の処理
							if( ( chara != null ) && ( chara.GetAutogestureSwitch() == true ) ){

								chara2 = characterdb.getCharacterByname( CurrentCharName );

								if( chara2 != null ){

									// 自動制御開始時に話し出したキャラを見る
									chara.Look( chara2, 1f, "normal", true, false );

								}
							}
						}
					}

					// 自動制御開始してから現在までの時刻を記録する(発話開始時刻と実カメラショット開始時刻と見返していない人のうなずいた時刻は0では無くなる)
					talkStartTime = Time.time-Timer;
					shotStartTime = Time.time-Timer;
					nodTimeForCharNotLooked = Time.time - Timer;		

					// Returning here skips camera selection for this frame.
					return;
				}

				// 自動制御開始してから現在までの時刻を記録する(発話開始時刻は0では無くなる)
				talkStartTime = Time.time-Timer;

				// 今まで話していたキャラクターを見返す設定を行う
				for( X = 1; X < (NumOfChar+1); X++ ){

					if( (X == CurrentCharNum) && (PreviousCharNum != 0) ){

						chara = characterdb.getCharacterByname( CurrentCharName );

						// 発話したキャラにオートジェスチャ無効に関する処理
						if( chara != null ){

							// 発話したキャラにオートジェスチャがオンの場合は視線を切り替える
							if( chara.GetAutogestureSwitch() == true ){

								chara2 = characterdb.getCharacterByname ( PreviousCharName );

								if( chara2 != null ){

									chara.Look( chara2, 1f, "normal", true, false );

									// キャラクターを見返した場合の設定を行う
									lookedCharNum = PreviousCharNum;
									lookStartTime = Time.time-Timer;
									nodTimeForCharLooked = Time.time-Timer;		

								}


							}else{
								// Without auto gesture the speaker holds no looked-at target, so
								// the nod and drift rules for a looked-at character stay idle.
								lookedCharNum = 0;
							}


						}else{
							lookedCharNum = 0;
						}

					}else if( X != CurrentCharNum ){
						convertCharNumToName( X, ref CharacterName );
						chara = characterdb.getCharacterByname( CharacterName );

						// 発話していないキャラがオートジェスチャを有効にしている場合の処理
						if( ( chara != null ) && ( chara.GetAutogestureSwitch() == true ) ){

							chara2 = characterdb.getCharacterByname( CurrentCharName );

							if( chara2 != null ){

								chara.Look( chara2, 1f, "normal", true, false );

							}
						}
					}
				}

				// 一定確率でのみ以下の処理を実行する
				if( (randomInt() >= 80) || (CameraNum == 3001)  ){

					// 一時的に発話したキャラクタが現在のカメラに写ってない状態になっていた場合、ターゲットに写った時間を記録する
					if( CameraNum != 0 ){
						// Decoding example: for 402, Y = 4 and X = 2, so the speaker is framed
						// only if 2 <= CurrentCharNum <= 4.
						Y = CameraNum/100;
						X = CameraNum - Y*100;

						if( (CurrentCharNum < X) || (Y < CurrentCharNum) ){
							// Starts the 3 second grace, after which the hold rules no longer
							// protect this shot.
							outOfFlameStartTime = Time.time-Timer;
						}
					}
					return;
				}

			}else{

				// 見返している人がいる場合
				if( ( lookedCharNum != 0 ) ){
					// Look is issued again every frame while a target is held.
					chara = characterdb.getCharacterByname( CurrentCharName );

					// 発話したキャラにオートジェスチャ無効に関する処理
					if( chara != null ){

						// 発話したキャラにオートジェスチャがオンの場合は視線を切り替える
						if( chara.GetAutogestureSwitch() == true ){

							convertCharNumToName( lookedCharNum, ref CharacterName );
							chara2 = characterdb.getCharacterByname( CharacterName );

							if( chara2 != null ){

								chara.Look( chara2, 1f, "normal", true, false );

							}
						}


					}else{
						lookedCharNum = 0;
					}
				}

				// 自動制御開始してから現在の時刻
				time = Time.time-Timer;

				// うなずき実行に関する処理
				for( X = 1 ; X < (NumOfChar+1) ; X ++ ){

					// 見返している人に一定間隔でうなずかせる場合の処理
					if( (X == lookedCharNum) && ( (3f <= time-nodTimeForCharLooked) && (time-nodTimeForCharLooked <= 10f) ) ){

						nodThresholdForCharLooked = ( 200.0f/14.0f ) * ( time - ( nodTimeForCharLooked + 3 ) );

						if( randomInt() < nodThresholdForCharLooked ){

							convertCharNumToName( X, ref CharacterName );
							chara = characterdb.getCharacterByname( CharacterName );

							// 見返している人がオートジェスチャを有効にしている場合の処理
							if( ( chara != null ) && ( chara.GetAutogestureSwitch() == true ) ){

								chara.Bow( 2f, 30, "casual", false );

								// 見返している人のうなずいた時刻を記録し、確率を初期化する
								nodTimeForCharLooked = time;
								nodThresholdForCharLooked = 0;
							}

						}

					// 見返している人に一定間隔でうなずかせる場合の処理(確率が100%になったら強制的にうなずかせる)
					}else if( (X == lookedCharNum) && (10f < time-nodTimeForCharLooked) ){

						convertCharNumToName( X, ref CharacterName );
						chara = characterdb.getCharacterByname( CharacterName );

						// 見返している人がオートジェスチャを有効にしている場合の処理
						if( ( chara != null ) && ( chara.GetAutogestureSwitch() == true ) ){

							chara.Bow( 2f, 30, "casual", false );

							// 見返している人のうなずいた時刻を記録し、確率を初期化する
							nodTimeForCharLooked = time;
							nodThresholdForCharLooked = 0;
						}


					// 見返している人でも現在発話している人でもない人がうなずく場合の処理
					}else if( (X != lookedCharNum) && (X != CurrentCharNum) && ( (5f <= time-nodTimeForCharNotLooked) && (time-nodTimeForCharNotLooked <= 12f) ) ){

						nodThresholdForCharNotLooked = ( 200.0f/14.0f ) * ( time - ( nodTimeForCharNotLooked + 5 ) );

						if( randomInt() < nodThresholdForCharNotLooked ){

							convertCharNumToName( X, ref CharacterName );
							chara = characterdb.getCharacterByname( CharacterName );

							// キャラクターがオートジェスチャを有効にしている場合の処理
							if( ( chara != null ) && ( chara.GetAutogestureSwitch() == true ) ){

								chara.Bow( 2f, 30, "casual", false );

								// 普通の人のうなずいた時刻を記録し、確率を初期化する
								nodTimeForCharNotLooked = time;
								nodThresholdForCharNotLooked = 0;
							}

						}

					// 見返している人でも現在発話している人でもない人がうなずく場合の処理(確率が100%になったら強制的にうなずかせる)
					}else if( (X != lookedCharNum) && (X != CurrentCharNum) && (12f < time-nodTimeForCharNotLooked) ){

						convertCharNumToName( X, ref CharacterName );
						chara = characterdb.getCharacterByname( CharacterName );

						// キャラクターがオートジェスチャを有効にしている場合の処理
						if( ( chara != null ) && ( chara.GetAutogestureSwitch() == true ) ){

							chara.Bow( 2f, 30, "casual", false );

							// 普通の人のうなずいた時刻を記録し、確率を初期化する
							nodTimeForCharNotLooked = time;
							nodThresholdForCharNotLooked = 0;
						}

					}
				}

					// 見返させる場合で、人数が2人を超えていた場合の処理
					if( (PrevPrevCharNum != 0) && (PrevPrevPrevCharNum != 0) && (NumOfChar != 2) ){

						chara = characterdb.getCharacterByname( CurrentCharName );

						// 発話したキャラにオートジェスチャがオンの場合
						if( ( chara != null ) && ( chara.GetAutogestureSwitch() == true ) ){

							// 自動制御開始してから現在の時刻
							time = Time.time-Timer;

							// すでに1発話前のキャラクターを見ている場合、キャラクターを見る確率を設定し、一定間隔で判定して2発話前または3発話前のキャラクタに目が移る場合の処理
							if( (lookedCharNum == PreviousCharNum) && ( (3f <= time-lookStartTime) && (time-lookStartTime <= 10f) ) ){

								lookThreshold = ( 200.0f/14.0f ) * ( time - (lookStartTime + 3) );

								if( randomInt() < lookThreshold ){

									// 50%の確率で2発話前または3発話前の発話者を見る
									if( randomInt() < 50 ){
										if( CurrentCharNum != PrevPrevCharNum ){
											chara2 = characterdb.getCharacterByname( PrevPrevCharName );

											if( chara2 != null ){

												chara.Look( chara2, 1f, "normal", true, false );
												lookedCharNum = PrevPrevCharNum;
												lookStartTime = time;
												lookThreshold = 100;
												nodTimeForCharLooked = time;
												nodThresholdForCharLooked = 0;

											}
										}else{
											chara2 = characterdb.getCharacterByname( PrevPrevPrevCharName );

											if( chara2 != null ){

												chara.Look( chara2, 1f, "normal", true, false );
												lookedCharNum = PrevPrevPrevCharNum;
												lookStartTime = time;
												lookThreshold = 100;
												nodTimeForCharLooked = time;
												nodThresholdForCharLooked = 0;

											}
										}
									}else{

										if( CurrentCharNum != PrevPrevPrevCharNum ){
											chara2 = characterdb.getCharacterByname( PrevPrevPrevCharName );

											if( chara2 != null ){

												chara.Look( chara2, 1f, "normal", true, false );
												lookedCharNum = PrevPrevPrevCharNum;
												lookStartTime = time;
												lookThreshold = 100;
												nodTimeForCharLooked = time;
												nodThresholdForCharLooked = 0;

											}
										}else{
											chara2 = characterdb.getCharacterByname( PrevPrevCharName );

											if( chara2 != null ){

												chara.Look( chara2, 1f, "normal", true, false );
												lookedCharNum = PrevPrevCharNum;
												lookStartTime = time;
												lookThreshold = 100;
												nodTimeForCharLooked = time;
												nodThresholdForCharLooked = 0;

											}

										}
									}

								}


							}else if( (lookedCharNum == PreviousCharNum) && (10f < time-lookStartTime) ) {

								// すでに1発話前を見ているが、10秒間経過した場合の処理（確率を100%にして強制的に見返す）
								// 50%の確率で2発話前または3発話前の発話者を見る
								if( randomInt() < 50 ){
									if( CurrentCharNum != PrevPrevCharNum ){
										chara2 = characterdb.getCharacterByname( PrevPrevCharName );

										if( chara2 != null ){

											chara.Look( chara2, 1f, "normal", true, false );
											lookedCharNum = PrevPrevCharNum;
											lookStartTime = time;
											lookThreshold = 100;
											nodTimeForCharLooked = time;
											nodThresholdForCharLooked = 0;

										}
									}else{
										chara2 = characterdb.getCharacterByname( PrevPrevPrevCharName );

										if( chara2 != null ){

											chara.Look( chara2, 1f, "normal", true, false );
											lookedCharNum = PrevPrevPrevCharNum;
											lookStartTime = time;
											lookThreshold = 100;
											nodTimeForCharLooked = time;
											nodThresholdForCharLooked = 0;

										}
									}
								}else{

									if( CurrentCharNum != PrevPrevPrevCharNum ){
										chara2 = characterdb.getCharacterByname( PrevPrevPrevCharName );

										if( chara2 != null ){

											chara.Look( chara2, 1f, "normal", true, false );
											lookedCharNum = PrevPrevPrevCharNum;
											lookStartTime = time;
											lookThreshold = 100;
											nodTimeForCharLooked = time;
											nodThresholdForCharLooked = 0;

										}
									}else{
										chara2 = characterdb.getCharacterByname( PrevPrevCharName );

										if( chara2 != null ){

											chara.Look( chara2, 1f, "normal", true, false );
											lookedCharNum = PrevPrevCharNum;
											lookStartTime = time;
											lookThreshold = 100;
											nodTimeForCharLooked = time;
											nodThresholdForCharLooked = 0;

										}

									}
								}



							}else if( ((( lookedCharNum == PrevPrevCharNum ) || ( lookedCharNum == PrevPrevPrevCharNum )) && ( ( 2f <= time-lookStartTime ) && (time-lookStartTime <= 4f ) ) ) ){

								// 2発前または3発前を見ていて、時刻が 2f <= X <= 4fの場合のしきい値の設定を行い、見返す

								lookThreshold = 50f * ( time - ( lookStartTime + 1 ) );

								if( randomInt() < lookThreshold ){
									chara2 = characterdb.getCharacterByname( PreviousCharName );

									if( chara2 != null ){

										chara.Look( chara2, 1f, "normal", true, false );
										lookedCharNum = PreviousCharNum;
										lookStartTime = time;
										lookThreshold = 100;
										nodTimeForCharLooked = time;
										nodThresholdForCharLooked = 0;

									}
								}


							}else if( ((( lookedCharNum == PrevPrevCharNum ) || ( lookedCharNum == PrevPrevPrevCharNum )) && ( 4f < time-lookStartTime ))){

								// 2発前または3発前を見ていて、時刻が 4f < X の場合の処理（キャラクター見返し中止、前発話者を見る）
								chara2 = characterdb.getCharacterByname( PreviousCharName );

								if( chara2 != null ){

									chara.Look( chara2, 1f, "normal", true, false );
									lookedCharNum = PreviousCharNum;
									lookStartTime = time;
									lookThreshold = 100;
									nodTimeForCharLooked = time;
									nodThresholdForCharLooked = 0;

								}




							}
						}

					}

				// 自動制御開始してから現在の時刻
				time = Time.time-Timer;

				// Same decoding as above: j is the lowest and Y the highest framed character
				// number.
				Y = CameraNum/100;
				j = CameraNum - Y*100;
				// 発話者が現在のカメラに写っておらず、追い続けて3秒未満でもない場合は固定時間に関係なくカメラを切り替える
				if( !( ( (CurrentCharNum < j)||(Y < CurrentCharNum) )
					&& (CameraNum != 0)
					&& !( (outOfFlameStartTime != 0.0f) && ((time-outOfFlameStartTime) < 3f) ) ) ){

					//	現在のカメラショットに変更がないカメラ固定時間が５秒以内ならリターン
					if( (shotStartTime != 0) && (time-shotStartTime) <= 5f ){
						return;
					// カメラ変更後から5秒~20秒間の場合は、ターゲットを追い続ける
					}else if( (shotStartTime != 0) && (5f < time-shotStartTime) && (time-shotStartTime) <= 20f ){
			
						// 経過した時刻に応じて新しいカメラに切り替える確率を上げる
						shotThreshold = ((time-(shotStartTime+5f))*6.66666665f);
			
						if(randomInt() >= (int)shotThreshold ){
							return;
						}
					}
				}
			}

			// 前の発話者がいない場合は戻る
			if( PreviousCharNum == 0 ){
				// Camera choice needs two speakers, both for the importance comparison and for
				// two-shots.
				return;
			}

			// 重要度の計算
			for( X = 0; X < 15; X ++ ){
				// Importance is a row sum of recent utterance lengths: three long and two short
				// utterances give 8.
				PrevUtterance += UtteranceValueArray[ PreviousCharNum-1, X ];
				CurrUtterance += UtteranceValueArray[ CurrentCharNum-1, X ];
			}

			Y = CameraNum/100;
			j = CameraNum - Y*100;
			// Taken when the speaker lies outside the current shot, which includes the case where
			// no shot exists yet (code 0).
			if( (CurrentCharNum < j) || (Y < CurrentCharNum) ){
				if( CameraNum != 0 ){
					// With a real shot that misses the speaker, a more important speaker gets a
					// close-up. Otherwise it is 30% close-up, 55% two-shot and 15% CamOTHER.
					if( PrevUtterance < CurrUtterance ){
						CameraNum = CurrentCharNum*100 + CurrentCharNum;
						convertCameraNumToName( CameraNum, ref CameraName );
					}else{
						Rand = randomInt();
						if(  Rand < 30 ){
							CameraNum = CurrentCharNum*100 + CurrentCharNum;
							convertCameraNumToName( CameraNum, ref CameraName );
						}else if((30 <= Rand) && (Rand < 85)){
							if( PreviousCharNum < CurrentCharNum ){
								// Two-shot codes put the higher number first: speaker 2 and
								// previous 4 give 402, "CamBD".
								CameraNum = ( CurrentCharNum*100 + PreviousCharNum );
								convertCameraNumToName( CameraNum, ref CameraName );
							}else{
								CameraNum = ( PreviousCharNum*100 + CurrentCharNum );
								convertCameraNumToName( CameraNum, ref CameraName );
							}
						}else{
							CameraNum = 3001;
							convertCameraNumToName( CameraNum, ref CameraName );
						}
					}
					outOfFlameStartTime = 0;
				}else{
					// With no shot yet, the weights match the both-framed case below.
					if( PrevUtterance < CurrUtterance ){
						Rand = randomInt();
						if( Rand < 80 ){
							CameraNum = CurrentCharNum*100 + CurrentCharNum;
							convertCameraNumToName( CameraNum, ref CameraName );
						}else{
							if( PreviousCharNum < CurrentCharNum ){
								CameraNum = ( CurrentCharNum*100 + PreviousCharNum );
								convertCameraNumToName( CameraNum, ref CameraName );
							}else{
								CameraNum = ( PreviousCharNum*100 + CurrentCharNum );
								convertCameraNumToName( CameraNum, ref CameraName );
							}
						}
						outOfFlameStartTime = 0;
					}else{
						Rand = randomInt();
						if( Rand < 10 ){
							CameraNum = CurrentCharNum*100 + CurrentCharNum;
							convertCameraNumToName( CameraNum, ref CameraName );
							outOfFlameStartTime = 0;
						}else if(Rand < 60){
							if( PreviousCharNum < CurrentCharNum ){
								CameraNum = ( CurrentCharNum*100 + PreviousCharNum );
								convertCameraNumToName( CameraNum, ref CameraName );
							}else{
								CameraNum = ( PreviousCharNum*100 + CurrentCharNum );
								convertCameraNumToName( CameraNum, ref CameraName );
							}
							outOfFlameStartTime = 0;
						}else if(Rand < 80){
							// A close-up of the previous speaker leaves the current speaker out of
							// frame, so the grace timer starts.
							CameraNum = PreviousCharNum*100 + PreviousCharNum;
							convertCameraNumToName( CameraNum, ref CameraName );
							outOfFlameStartTime = Time.time-Timer;	// 追い続けられなくなった時刻を記録
						}else{

							CameraNum = 3001;
							convertCameraNumToName( CameraNum, ref CameraName );
							outOfFlameStartTime = 0;
						}
					}
				}
			}else{	// 2人とも写っていた場合
				// If the current speaker is more important: 80% close-up and 20% two-shot.
				// Otherwise: 10% close-up of the speaker, 50% two-shot, 20% close-up of the
				// previous speaker and 20% CamOTHER.
				if( PrevUtterance < CurrUtterance ){
					Rand = randomInt();
					if( Rand < 80 ){
						CameraNum = CurrentCharNum*100 + CurrentCharNum;
						convertCameraNumToName( CameraNum, ref CameraName );
					}else{
						if( PreviousCharNum < CurrentCharNum ){
							CameraNum = ( CurrentCharNum*100 + PreviousCharNum );
							convertCameraNumToName( CameraNum, ref CameraName );
						}else{
							CameraNum = ( PreviousCharNum*100 + CurrentCharNum );
							convertCameraNumToName( CameraNum, ref CameraName );
						}
					}
					outOfFlameStartTime = 0;	// 両方写っている場合はリセットする
				}else{
					Rand = randomInt();
					if( Rand < 10 ){
						CameraNum = CurrentCharNum*100 + CurrentCharNum;
						convertCameraNumToName( CameraNum, ref CameraName );
						outOfFlameStartTime = 0;
					}else if(Rand < 60){
						if( PreviousCharNum < CurrentCharNum ){
							CameraNum = ( CurrentCharNum*100 + PreviousCharNum );
							convertCameraNumToName( CameraNum, ref CameraName );
						}else{
							CameraNum = ( PreviousCharNum*100 + CurrentCharNum );
							convertCameraNumToName( CameraNum, ref CameraName );
						}
						outOfFlameStartTime = 0;
					}else if(Rand < 80){
						CameraNum = PreviousCharNum*100 + PreviousCharNum;
						convertCameraNumToName( CameraNum, ref CameraName );
						outOfFlameStartTime = Time.time-Timer;	// 追い続けられなくなった時刻を記録
					}else{
						CameraNum = 3001;
						convertCameraNumToName( CameraNum, ref CameraName );
						outOfFlameStartTime = 0;
					}
				}
			}
		}

		// 自動制御開始してから現在の時刻(実際に発話中のキャラクタをカメラに写す時刻は0では無くなる)
		shotStartTime = Time.time - Timer;


		// 実際にカメラを動かす処理;
		cam = cameradb.getCameraByname(CameraName);
		// Cuts only when the engine's auto-switching is on and the camera database knows the name.
		if( (tvmleng.getCameraAutoswitchingSwitch()==true) && (cam != null) ) {
			tvmleng.switchCamera(CameraName);
		}	


	}

}
