/*
 * Runs one scene prop whose single child display instance can be a loaded model, an image plate, a
 * movie plate, a webcam plate or a frame-by-frame animation plate. The instance's transform is
 * driven from a PropData record. Script-facing commands such as Movepos, Moverot, Movescale,
 * Action and Attach mostly write targets and trigger/status flags into the PropMove record. Update
 * then calls calc, which starts one of three TMove helpers when it sees a trigger and steps it
 * each frame, and setdata2unitynode copies the resulting PropData onto the transform. Loading runs
 * in coroutines, and callers poll the get/setXxxAsync and getStatusXxx pairs to decide whether to
 * keep waiting. initialize must run first, because it creates PropData and adds the helper
 * components every other method relies on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using MiniJSON;

/// <summary>
/// レイヤ情報の受け取り・切り替え関数の追加
/// </summary>
[RequireComponent(typeof(TMove))]
[RequireComponent(typeof(TLoadTextures))]
[RequireComponent(typeof(TLoadModels))]
public class TProp : MonoBehaviour
{
    /// <summary>
    /// 表示物情報
    /// </summary>
    private PropData m_propData;

    /// <summary>
    /// 動作情報
    /// </summary>
    private PropMove m_propMove;

    /// <summary>
    /// 表示インスタンス
    /// </summary>
    private GameObject m_propInstance;

    /// <summary>
    /// アクティブか
    /// </summary>
    private bool isActive;

    /// <summary>
    /// 位置移動クラス
    /// </summary>
    private TMove m_MoveP;

    /// <summary>
    /// 回転移動クラス
    /// </summary>
    private TMove m_MoveR;

    /// <summary>
    /// スケール移動クラス
    /// </summary>
    private TMove m_MoveS;

    /// <summary>
    /// prop3Dモデルの種類
    /// </summary>
    public enum PROP_MODEL_TYPE
    {
        /// <summary>
        /// m_modelType holds one of these values and selects the branches taken by Update, Visible
        /// and the getOpenXxxAsync/getStatusXxx pollers; each Open method sets it for the instance
        /// it builds.
        /// </summary>
        MODEL,              //通常のモデル
        IMAGEPLATE,         //板ポリ
        MOVIEPLATE,     //動画板ポリ
        WEBCAM,         //Webカメラ
        ANIMATIONPLATE, //アニメーション板ポリ
    };

    /// <summary>
    /// prop3Dモデルの種類
    /// </summary>
    private PROP_MODEL_TYPE m_modelType;

    /// <summary>
    /// テクスチャを読み込んだか
    /// </summary>
    private bool m_isLoadedTexture;

    /// <summary>
    /// テクスチャを読み込むクラス
    /// </summary>
    private TLoadTextures m_TLoadTexture;

    /// <summary>
    /// モデルを読み込むクラス
    /// </summary>
    private TLoadModels m_loadModel;  

    /// <summary>
    /// 読み込んだかどうか
    /// </summary>
    private bool m_isLoaded;

    /// <summary>
    /// アニメーション板ポリの再生
    /// </summary>
    private bool m_animatedPlay;

    /// <summary>
    /// アニメーション板ポリの速度
    /// </summary>
    private float m_fps;

    /// <summary>
    /// アニメーション板ポリのアスペクト比
    /// </summary>
    private String m_anim_aspect = String.Empty;

    /// <summary>
    /// アニメーション板ポリの横のサイズ
    /// </summary>
    private float m_anim_hsize;

    /// <summary>
    /// アニメーション板ポリの縦のサイズ
    /// </summary>
    private float m_anim_vsize;

    /// <summary>
    /// アニメーション板ポリのアスペクト比
    /// </summary>
    private bool m_anim_aspectCalc;

    /// <summary>
    /// 動画板ポリの実態
    /// </summary>
    private TMovie m_TMovie;

    /// <summary>
    /// マテリアル
    /// </summary>
    private Material m_mat; 

    /// <summary>
    /// アニメーション板ポリ用のテクスチャアセットバンドルクラスのリスト
    /// </summary>
    private List<TLoadTextures> m_loadanimationtextures;

    /// <summary>
    /// アニメーション板ポリ用のテクスチャのリスト
    /// </summary>
    private Texture[] m_animationstextures;

    /// <summary>
    /// Load時間計測用(動画再生待ちの時のみ)
    /// </summary>
    private float animationloadtimer;

    /// <summary>
    /// モデル読み込みで待機するかどうか
    /// </summary>
    private bool openmodelWait;

    /// <summary>
    /// 画像・ウェブカム板ポリ読み込み中
    /// </summary>
    private bool openimageplateWait;

    /// <summary>
    /// アニメーション板ポリ読み込み中
    /// </summary>
    private bool openanimationimageplateWait;

    /// <summary>
    /// 読み込み成功状態
    /// </summary>
    private bool flagavailable;

    /// <summary>
    /// レイヤー名
    /// </summary>
    private String _layername = "Default";

    /// <summary>
    /// Per-frame driver, which does nothing until an instance exists. The animation frame and plate
    /// size are set first. Visible then applies isActive to every renderer under this object, and
    /// calc advances the tweens before setdata2unitynode writes the result to the transform in the
    /// same frame.
    /// </summary>
    void Update()
    {
        // nullチェック
        if (m_propInstance == null)
        {
            return;
        }

        //再生開始で表示
        if (this.m_modelType == PROP_MODEL_TYPE.MOVIEPLATE && (m_TMovie != null) && m_TMovie.getPlayedTime() > 0.1) {DisplayImageTemplate();}

        // AnimationPlay sets m_animatedPlay only when its filtered frame array holds at least one
        // texture, so the modulo below has a nonzero divisor after a normal play call.
        if(this.m_modelType == PROP_MODEL_TYPE.ANIMATIONPLATE && isActive == true && m_animatedPlay == true)
        {

            // The frame index comes from global time, not from the moment playback began. With
            // m_fps 12, Time.time 2.5 and 8 frames, (int)30 % 8 gives frame 6.
            int num = (int)(Time.time * m_fps) % m_animationstextures.Length;

            m_propInstance.GetComponent<Renderer>().material.mainTexture = m_animationstextures[num];

            // The fit adjustment runs once per OpenAnimationPlate, because m_anim_aspectCalc is
            // reset there. It uses the aspect of the first frame shown and shrinks one side so the
            // plate keeps that aspect inside the hsize by vsize box.
            if(m_anim_aspect == "fit" && m_anim_aspectCalc == false)
            {
                float aspect1 = (float)m_propInstance.GetComponent<Renderer>().material.mainTexture.width / (float)m_propInstance.GetComponent<Renderer>().material.mainTexture.height;
                float aspect2 = m_anim_hsize / m_anim_vsize;

                // For a 1920x1080 frame aspect1 is about 1.78; with a 4 by 4 box aspect2 is 1, so
                // the else branch sets vsize to 4 / 1.78, about 2.25. A 1080x1920 frame (0.5625)
                // takes this branch and sets hsize to 4 * 0.5625 = 2.25.
                if (aspect1 <= aspect2)
                {
                    m_anim_hsize = m_anim_vsize * aspect1;
                }
                else
                {
                    m_anim_vsize = m_anim_hsize / aspect1;
                }

                m_anim_aspectCalc = true;
            }

            // The stored sizes are reapplied every frame, so the fitted values from the block
            // above persist.
            SetVHSize(m_anim_hsize,m_anim_vsize);

            m_propInstance.GetComponent<Renderer>().enabled = true;
        }
        else if (m_propInstance.GetComponent<Renderer>() != null) {m_propInstance.GetComponent<Renderer>().enabled = false;} 

        Visible(isActive);
        this.calc();
        this.setdata2unitynode();
    }
    /// <summary>
    /// The layer is looked up by name and applied to this object and every descendant each frame,
    /// so children parented later through addChild or Attach also take this prop's layer.
    /// </summary>
    void LateUpdate()
    {
        int layer = LayerMask.NameToLayer(_layername);
        SetLayerRecursively(this.gameObject,layer);
    }

    /// <summary>
    /// Position goes through SetPosition, which is skipped while no instance exists, whereas
    /// rotation (Euler degrees) and scale are written straight to the local transform.
    /// </summary>
    public void setdata2unitynode()
    {
        SetPosition(new Vector3(m_propData.position.x, m_propData.position.y, m_propData.position.z));        
        gameObject.transform.localRotation = Quaternion.Euler(m_propData.rotation);
        gameObject.transform.localScale = m_propData.scale;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="tname">名前</param>
    public void initialize(string tname)
    {
        // 初期化
        m_propData = new PropData();
        m_propData.scale = Vector3.one; // 位置指定までの大きさ (構造体の既定値は0)
        this.isActive = true;

        // Component.name renames the GameObject this prop sits on.
        this.name = tname;
        m_propMove.move.status = false;

        this.m_isLoadedTexture = false;
    
        this.m_animatedPlay = false;

        this.openmodelWait = false;

        this.openimageplateWait = false;

        // flagavailable starts true. It is cleared by a failed start in OpenModel or by a load
        // error seen in getStatusOpenmodel or getStatusOpenimageplate, and checkAvailability
        // reports it.
        this.flagavailable = true;

        // コンポーネントを取付け
        this.m_MoveP = this.gameObject.AddComponent<TMove>();
        this.m_MoveR = this.gameObject.AddComponent<TMove>();
        this.m_MoveS = this.gameObject.AddComponent<TMove>();

        // m_TLoadTexture serves image plates and m_loadModel serves models. Animation plates get
        // one extra TLoadTextures per frame, tracked in m_loadanimationtextures.
        this.m_TLoadTexture = this.gameObject.AddComponent<TLoadTextures>();
        this.m_loadModel = this.gameObject.AddComponent<TLoadModels>();
        this.m_loadanimationtextures = new List<TLoadTextures>();

        // Plates assign this shared material. Reading Renderer.material afterwards gives each
        // renderer its own instance, so setting mainTexture on one plate leaves the others
        // unchanged.
        this.m_mat = (Material)Resources.Load("Material/T2Vmat");
    }

    // クリア
    public void clearStatus()
    {
        // Only the status flags are cleared. A pending trigger still makes calc restart that tween
        // on the next Update, and the wait flags keep their values.
        m_propMove.action.status = false;
        m_propMove.move.status = false;
        m_propMove.movepos.status = false;
        m_propMove.moverot.status = false;
        m_propMove.movescale.status = false;
    }

    //モデルをロードのコルーチン
    IEnumerator LoadModel_core(string filename, string assetname)
    {
        // The type is passed as ANOTHER, and how the path is resolved is left to TLoadModels.
        TFILE_TYPE filetype = TFILE_TYPE.ANOTHER;
	
	    this.m_loadModel.SetPath(filename,filetype, assetname);
	    // This waits for the loader coroutine to finish; LoadModel then checks the returned model
	    // for null.
	    yield return StartCoroutine(this.m_loadModel.LoadModel());

	    m_propInstance = this.m_loadModel.GetModel();
    }

    //クローンで表示するように
    IEnumerator LoadModel(string filename, string assetname)
    {
        yield return StartCoroutine(LoadModel_core(filename, assetname));

        if (m_propInstance != null)
        {
            // The displayed object is a clone of the loaded model and belongs to this prop; the
            // Open methods destroy this clone, not the loader's copy.
            m_propInstance = Instantiate<GameObject>(m_propInstance);
            // Any built-in animation is stopped so nothing plays until Action names a clip.
            if (m_propInstance.GetComponent<Animation>() != null) {m_propInstance.GetComponent<Animation>().Stop();}

            // Parented under this prop with a zero offset, the clone follows the transform that
            // setdata2unitynode writes. Visible(false) hides it until the next Update applies
            // isActive.
            m_propInstance.transform.parent = this.transform;
            Visible(false);
	        m_propInstance.transform.localPosition = new Vector3(0, 0, 0);

	        // m_modelType becomes MODEL and m_isLoaded becomes true only here, after a non-null
	        // model was cloned.
	        this.m_modelType = PROP_MODEL_TYPE.MODEL;
	        this.m_isLoaded = true;
	        this.flagavailable = true;
        }
    }

    //モデルをロード
    public void OpenModel(string filename, string assetname)
	{
        // The previous instance is destroyed before loading starts, and m_isLoaded stays false
        // until LoadModel succeeds.
        if (m_propInstance != null) { GameObject.Destroy(m_propInstance); }
        try
        {
            this.m_isLoaded = false;
            StartCoroutine(LoadModel(filename,assetname));
        }
        catch {this.flagavailable = false;TError.Log(this.gameObject, "Error: prop object could not load::filename=" + filename); }
	}

    //モデルを読み込む
    public bool getOpenmodelAsync()
    {
        // Non-model props report false, so a caller never waits on a model load for another prop
        // type.
        if (this.m_modelType != PROP_MODEL_TYPE.MODEL) {return false;}
        return this.openmodelWait;
    }
    public void setOpenmodelAsync(bool wait)
    {
        this.openmodelWait = wait;
    }
    /// <summary>
    /// Returns true while a model load is still pending: the type is MODEL, the loader reports no
    /// error code 1 and no instance exists yet. Error code 1 also marks the prop unavailable.
    /// </summary>
    public bool getStatusOpenmodel()
    {
        // m_modelType only becomes MODEL after a successful load, so this check passes during
        // loading only when the type was already MODEL, as it is on a fresh prop where MODEL is
        // the enum's default value.
        if (this.m_modelType != PROP_MODEL_TYPE.MODEL) {return false;}

        if (this.m_loadModel.CheckLoadmodelerror() == 1)
        {
            this.flagavailable = false;
            return false;
        }
        if (m_propInstance != null) return false;

        return true;
    }

    //動画板ポリ
    public void OpenMoviePlate(string name, ref TMovie movieInstance, float hsize, float vsize)
    {
        // The previous instance and movie link are dropped, and the texture flag is reset before
        // the new plate is built.
        if (m_propInstance != null) { GameObject.Destroy(m_propInstance); }
        this.m_TMovie = null;
        this.m_isLoadedTexture = false;

        // Unity's Quad primitive comes with a MeshCollider, which is removed below so the plate
        // has no collider; AddMeshCollider can add one back.
        m_propInstance = GameObject.CreatePrimitive(PrimitiveType.Quad);
        m_modelType = PROP_MODEL_TYPE.MOVIEPLATE;

        GameObject.Destroy(m_propInstance.GetComponent<MeshCollider>());

        if (m_propInstance == null) { return; }

        // The plate stays hidden until Update sees the movie playing.
        m_propInstance.GetComponent<Renderer>().enabled = false;

        m_propInstance.transform.parent = this.transform;

        // If the movie texture is absent or not ready to play at this call, m_TMovie stays null
        // and no rotation or size is applied; nothing here tries again later.
        if (movieInstance.GetMovieTexture() != null)
        {
            MovieTexture movieTextureMovie = movieInstance.GetMovieTexture();
            m_propInstance.GetComponent<Renderer>().material = this.m_mat;
            m_propInstance.GetComponent<Renderer>().material.mainTexture = movieTextureMovie;

            if (movieTextureMovie.isReadyToPlay == true)
            {
                this.m_isLoadedTexture = true;
                this.flagavailable = true;

                this.DisplayImageTemplate();

                this.m_TMovie = movieInstance;
                // This sets the world rotation, whereas the image, webcam and animation plates set
                // localRotation.
                m_propInstance.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
                this.SetVHSize(hsize, vsize);
            }
        }
    }

    //板ポリ
    public void OpenImagePlate(string name, string filename, float hsize, float vsize, string aspect)
    {
        // The texture arrives asynchronously. m_isLoadedTexture stays false until LoadTexture
        // succeeds, and Visible skips image plates while it is false, so the renderer stays off
        // until then.
        if (m_propInstance != null) { GameObject.Destroy(m_propInstance); }
        m_isLoadedTexture = false;

        m_propInstance = GameObject.CreatePrimitive(PrimitiveType.Quad);

        GameObject.Destroy(m_propInstance.GetComponent<MeshCollider>());

        m_modelType = PROP_MODEL_TYPE.IMAGEPLATE;

        if (m_propInstance == null) {return;} 
        m_propInstance.name = name;

        m_propInstance.GetComponent<Renderer>().enabled = false;
        m_propInstance.transform.parent = this.transform;
        StartCoroutine(LoadTexture(filename, hsize, vsize, aspect));
    }

    /// <summary>
    /// The webcam plate is sized and rotated at once. Visible's texture gate applies only to image
    /// plates, so this plate follows isActive from the next Update.
    /// </summary>
    public void OpenWebCamPlate(string name, float hsize, float vsize, string devicename)
    {
        if (m_propInstance != null) { GameObject.Destroy(m_propInstance); }
        this.m_isLoadedTexture = false;

        m_propInstance = GameObject.CreatePrimitive(PrimitiveType.Quad);

        this.m_modelType = PROP_MODEL_TYPE.WEBCAM;

        GameObject.Destroy(m_propInstance.GetComponent<MeshCollider>());

        if (m_propInstance == null) { return; }

        m_propInstance.GetComponent<Renderer>().enabled = false;
        m_propInstance.transform.parent = this.transform;

        m_propInstance.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));

        // The TWebCamera component lives on the quad and receives the device name, so destroying
        // the instance also removes it.
        TWebCamera m_WebCam = m_propInstance.AddComponent<TWebCamera>();
        m_WebCam.Initialize(devicename);
        SetVHSize(hsize, vsize);
    }

    //アニメーション板ポリ
    public void OpenAnimationPlate(string jsonfile, float hsize,float vsize,string aspect, float fps)
    {
        // Frame loaders from a previous animation plate are components on this object, so they are
        // destroyed and the list is emptied before the new JSON is read.
        if (m_propInstance != null) { GameObject.Destroy(m_propInstance); }
        foreach (TLoadTextures t in this.m_loadanimationtextures) { Destroy(t); }
        this.m_loadanimationtextures.Clear();

        m_propInstance = GameObject.CreatePrimitive(PrimitiveType.Quad);
        m_modelType = PROP_MODEL_TYPE.ANIMATIONPLATE;

        // These parameters are kept in fields because Update applies the frames, the fit and the
        // size every frame, not just once.
        this.m_fps = fps;
        this.m_anim_aspectCalc = false;
        this.m_anim_hsize = hsize;
        this.m_anim_vsize = vsize;
        this.m_anim_aspect = aspect;

        GameObject.Destroy(m_propInstance.GetComponent<MeshCollider>());

        if (m_propInstance == null) { return; }
        m_propInstance.GetComponent<Renderer>().enabled = false;
        m_propInstance.transform.parent = this.transform;
        m_propInstance.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));

        // m_isLoaded true marks that the JSON is still being fetched; LoadTextures clears it once
        // the frame loads are queued or the fetch fails.
        m_isLoaded = true;
        this.openanimationimageplateWait = false;
        StartCoroutine(LoadTextures(jsonfile));
    }
    /// <summary>
    /// Builds the frame array from the loaders in list order and drops any frame not loaded yet.
    /// With 5 loaders and the second still pending, playback uses 4 frames until AnimationPlay is
    /// called again.
    /// </summary>
    public void AnimationPlay(bool sw)
    {
        if (m_modelType != PROP_MODEL_TYPE.ANIMATIONPLATE) { return; }
        m_animationstextures = new Texture[m_loadanimationtextures.Count];

        for(int i = 0;i<m_loadanimationtextures.Count;i++)
        {
            if (m_loadanimationtextures[i].GetTexture() != null) { m_animationstextures[i] = m_loadanimationtextures[i].GetTexture(); }
        }
        // Array.FindAll keeps only the non-null entries, so the array length equals the number of
        // frames ready at this call.
        m_animationstextures = Array.FindAll(m_animationstextures, t => t != null);

        // Stopping also rebuilds the array, but leaves the current mainTexture on the plate.
        if (sw == false)
        {
            m_animatedPlay = false;
            return;
        }
        if (m_animationstextures.Length!=0)
        {
            // Resetting the timer starts the 10-second window that
            // getStatusOpenAnimationimageplate counts while playback runs.
            this.animationloadtimer = 0f;
            m_animatedPlay = true;
        }
        else
        {
            m_animatedPlay = false;
        }
    }

    //アニメーション板ポリの読み込み
    public bool getOpenAnimationimageplateAsync()
    {
        // openanimationimageplateWait is shared: callers set it as a wait request, LoadTextures
        // sets it to true on success, and Visible treats false as not ready.
        if (this.m_modelType != PROP_MODEL_TYPE.ANIMATIONPLATE) { return false; }
        return this.openanimationimageplateWait;
    }
    public void setOpenAnimationimageplateAsync(bool wait)
    {
        this.openanimationimageplateWait = wait;
    }

    /// <summary>
    /// Returns true while the caller should keep waiting, and each polled frame adds Time.deltaTime
    /// to animationloadtimer. During the JSON fetch, or while any frame is missing, that lasts
    /// until the timer passes 10 seconds. After a failed fetch, or once every frame has loaded, it
    /// returns false at once.
    /// </summary>
    public bool getStatusOpenAnimationimageplate()
    {
        if (this.m_modelType != PROP_MODEL_TYPE.ANIMATIONPLATE) { return false; }
        if (m_isLoaded == false)
        {            
            if (this.openanimationimageplateWait)
            {
                foreach(TLoadTextures t in this.m_loadanimationtextures)
                {
                    if(t.GetTexture()==null)
                    {
                        // Only the first missing frame is checked, and the timer grows only while
                        // this method is polled. Outside this method the timer is reset only by
                        // AnimationPlay, not by OpenAnimationPlate.
                        this.animationloadtimer += Time.deltaTime;
                        if (this.animationloadtimer > 10.0f)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        else
        {
            //再生が終わるまでそのラインを抜さない
            this.animationloadtimer += Time.deltaTime;
            if (this.animationloadtimer > 10.0f)
            {
                return false;
            }
            else
            {
                return true;
            }
        }  
    }

    /// <summary>
    /// The JSON root must be an object with an "Images" array of path strings, for example
    /// {"Images":["a.png","b.png"]}. Each entry gets its own TLoadTextures component on this
    /// object.
    /// </summary>
    IEnumerator LoadTextures(string jsonfile)
    {
        TFilePath m_filePath = new TFilePath();
        TFILE_TYPE jsonfiletype = TFILE_TYPE.RESOURCE;
        // FILENAME_PATH may rewrite both the path and its type through the ref parameters before
        // the request is made.
        m_filePath.FILENAME_PATH(ref jsonfile, ref jsonfiletype);

        WWW www = new WWW(jsonfile);

        yield return www;

        if (www.error == null)
        {
            if (www.text != null)
            {
                string strJson = www.text;

                var json = Json.Deserialize(strJson) as Dictionary<string, System.Object>;

                var imageslist = (IList)json["Images"];

                foreach (var imagename in imageslist)
                {
                    var imagefilename = (String)imagename;

                    TFILE_TYPE filetypetemp = TFILE_TYPE.ANOTHER;
                    TLoadTextures m_TLoadTexturetemp = this.gameObject.AddComponent<TLoadTextures>();
                    m_TLoadTexturetemp.SetPath(imagefilename, filetypetemp);
                    // Frame loads are started without waiting, so they can finish in any order
                    // while the list keeps the JSON order that AnimationPlay uses.
                    StartCoroutine(m_TLoadTexturetemp.LoadTexture());
                    this.m_loadanimationtextures.Add(m_TLoadTexturetemp);
                }
                // These two flags switch getStatusOpenAnimationimageplate from the fetch phase to
                // the frame-loading phase and let Visible show the plate.
                this.m_isLoaded = false;
                this.openanimationimageplateWait = true;
                
			    // Only the material is set here; Update assigns the actual frame textures once
			    // AnimationPlay has collected them.
			    m_propInstance.GetComponent<Renderer>().material = this.m_mat;
            }
            else
            {
                TError.Log(this.gameObject, "テキスト形式のファイルではないため処理を終了します。");
                m_isLoaded = false;
            }
        }
        else
        {
            TError.Log(gameObject, www.error);
            m_isLoaded = false;
        }
    }

    //板ポリを読み込むメインロジック
    IEnumerator LoadTexture(string filename, float hsize, float vsize, string aspect)
    {
        // Image plates reuse the single m_TLoadTexture, so a new plate replaces the texture loaded
        // for the previous one.
        TFILE_TYPE filetype = TFILE_TYPE.ANOTHER;

        this.m_TLoadTexture.SetPath(filename, filetype);
        yield return StartCoroutine(this.m_TLoadTexture.LoadTexture());

        // If no texture comes back, the plate keeps its disabled renderer and m_isLoadedTexture
        // stays false.
        if (this.m_TLoadTexture.GetTexture() != null)
        {
			m_propInstance.GetComponent<Renderer>().material = this.m_mat;
			this.m_propInstance.GetComponent<Renderer>().material.mainTexture = this.m_TLoadTexture.GetTexture();
            // A mip bias of 0 leaves Unity's automatic mip level choice unshifted.
            m_propInstance.GetComponent<Renderer>().material.mainTexture.mipMapBias = 0.0f;

            this.m_isLoadedTexture = true;
            this.flagavailable = true;

            this.DisplayImageTemplate();

            m_propInstance.transform.localRotation = Quaternion.Euler(new Vector3(90f,0,0));
            // For an 800x600 texture in a 3 by 3 box, aspect1 is about 1.33 and aspect2 is 1, so
            // vsize becomes 3 / 1.33 = 2.25 while hsize stays 3.
            if (aspect == "fit")
            {
                float aspect1 = (float)m_propInstance.GetComponent<Renderer>().material.mainTexture.width / (float)m_propInstance.GetComponent<Renderer>().material.mainTexture.height;
                float aspect2 = hsize / vsize;

                if (aspect1 <= aspect2)
                {
                    hsize = vsize * aspect1;
                }
                else
                {
                    vsize = hsize / aspect1;
                }
            }

            this.SetVHSize(hsize, vsize);
        }
    }
    //板ポリはハードコーディング
    public bool getOpenimageplateAsync()
    {
        // Only image plates report their wait flag; every other type returns false.
        if (this.m_modelType != PROP_MODEL_TYPE.IMAGEPLATE) { return false; }
        return this.openimageplateWait;
    }
    public void setOpenimageplateAsync(bool wait)
    {
        this.openimageplateWait = wait;
    }
    /// <summary>
    /// Returns true while the texture is still loading: no error code and no texture yet. Any
    /// nonzero error code marks the prop unavailable. Unlike the model and animation pollers, this
    /// one does not check m_modelType.
    /// </summary>
    public bool getStatusOpenimageplate()
    {
        if (this.m_TLoadTexture.CheckTextureloaderror() != 0)
        {
            this.flagavailable = false;
            return false;
        }
        if (m_TLoadTexture.GetTexture() != null) return false;

        return true;
    }

    public bool checkAvailability()
    {
        return this.flagavailable;
    }

    /// <summary>
    /// setActive is called with the current isActive value; renderers are switched by Visible in
    /// Update.
    /// </summary>
    void DisplayImageTemplate() {setActive(isActive); }

    /// <summary>
    /// アクション登録
    /// </summary>
    /// <param name="action">アクション名</param>
    public void Action(string action)
    {
        // nullチェック
        if (m_propInstance == null)
        {
            return;
        }
        // エラー処理
        try
        {
            // The clip is played only if the instance's Animation component has a state with this
            // exact name. An unknown name or a missing component leaves the action record
            // unchanged, and any exception is swallowed.
            bool actionflg = false;
            if (m_propInstance.GetComponent<Animation>() != null)
            {

                foreach (AnimationState t in m_propInstance.GetComponent<Animation>())
                {
                    if (t.name == action)
                    {
                        actionflg = true;
                    }
                }

                if (actionflg)
                {
                    m_propInstance.GetComponent<Animation>().Play(action);
                    this.m_propMove.action.trigger = true;
                    this.m_propMove.action.status = true;
                    this.m_propMove.action.speed = 1f;
                    this.m_propMove.action.action = action;
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// アクションの非同期フラグ
    /// </summary>
    /// <param name="wait">強制停止</param>
    public void setActionAsync(bool wait)
    {
        this.m_propMove.action.wait = wait;
    }

    public bool getActionAsync()
    {
        return this.m_propMove.action.wait;
    }

    /// <summary>
    /// アクションのステータス
    /// </summary>
    /// <returns></returns>
    public bool getStatusAction()
    {
        // Status is recomputed from Animation.isPlaying on each poll, so it turns false once the
        // clip ends. It is also false when there is no instance or no Animation component.
        if (m_propInstance == null) { return false; }
        this.m_propMove.action.status = m_propInstance.GetComponent<Animation>() != null && m_propInstance.GetComponent<Animation>().isPlaying;
        return this.m_propMove.action.status;
    }

    /// <summary>
    /// アタッチ
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <param name="targettype">ターゲットタイプ</param>
    /// <param name="joint">ジョイント名</param>
    /// <param name="sw">オンオフ</param>
    /// <param name="x">中心からのシフトX</param>
    /// <param name="y">中心からのシフトY</param>
    /// <param name="z">中心からのシフトZ</param>
    /// <param name="rx">中心からのシフト回転X</param>
    /// <param name="ry">中心からのシフト回転Y</param>
    /// <param name="rz">中心からのシフト回転Z</param>
    /// <param name="scale">スケール</param>
    public void Attach(object target, E_CAMERA_TARGET targettype, E_JOINT joint, bool sw, float x, float y, float z, float rx, float ry, float rz, float scale)
    {
        // Trigger and status are set before the target checks, so they stay set even when this
        // method returns early.
        this.m_propMove.attach.trigger = true;
        this.m_propMove.attach.status = true;

        // キャラクターに付けるか、TPropに付けるか
        if (targettype == E_CAMERA_TARGET.ECT_CHARACTER)
        {
            // Joint names map to the character's node names. RestOfAll shares the root node with
            // Root, and any joint not listed here ends the call without attaching.
            E_NODE node;
            if (joint == E_JOINT.Root)
            {
                node = E_NODE.root;
            }
            else if (joint == E_JOINT.LeftThigh)
            {
                node = E_NODE.lhip;
            }
            else if (joint == E_JOINT.LeftShin)
            {
                node = E_NODE.lknee;
            }
            else if (joint == E_JOINT.LeftFoot)
            {
                node = E_NODE.lankle;
            }
            else if (joint == E_JOINT.RightThigh)
            {
                node = E_NODE.rhip;
            }
            else if (joint == E_JOINT.RightShin)
            {
                node = E_NODE.rknee;
            }
            else if (joint == E_JOINT.RightFoot)
            {
                node = E_NODE.rankle;
            }
            else if (joint == E_JOINT.Hip)
            {
                node = E_NODE.hip;
            }
            else if (joint == E_JOINT.Chest)
            {
                node = E_NODE.chest;
            }
            else if (joint == E_JOINT.LeftUpperArm)
            {
                node = E_NODE.lshoulder;
            }
            else if (joint == E_JOINT.LeftLowerArm)
            {
                node = E_NODE.lelbow;
            }
            else if (joint == E_JOINT.LeftHand)
            {
                node = E_NODE.lwrist;
            }
            else if (joint == E_JOINT.RightUpperArm)
            {
                node = E_NODE.rshoulder;
            }
            else if (joint == E_JOINT.RightLowerArm)
            {
                node = E_NODE.relbow;
            }
            else if (joint == E_JOINT.RightHand)
            {
                node = E_NODE.rwrist;
            }
            else if (joint == E_JOINT.Neck)
            {
                node = E_NODE.neck;
            }
            else if (joint == E_JOINT.Jaw)
            {
                node = E_NODE.jaw;
            }
            else if (joint == E_JOINT.Head)
            {
                node = E_NODE.head;
            }
            else if (joint == E_JOINT.LeftEye)
            {
                node = E_NODE.leye;
            }
            else if (joint == E_JOINT.RightEye)
            {
                node = E_NODE.reye;
            }
            else if (joint == E_JOINT.RestOfAll)
            {
                node = E_NODE.root;
            }
            else
            {
                return;
            }
            // A target of the wrong type makes this cast throw InvalidCastException; a null target
            // passes the cast and is caught by the check below.
            TCharacter target2 = (TCharacter)target;
            if (target2 == null) { return; }
            if (sw == true)
            {
                // The offsets are written only when the character accepted the child.
                // setdata2unitynode then applies them as a local transform under the new parent on
                // the next Update.
                if (target2.addChild(node, this.gameObject))
                {
                    this.m_propData.position = new Vector3(x, y, z);
                    this.m_propData.scale = Vector3.one * scale;
                    this.m_propData.rotation = new Vector3(rx, ry, rz);
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Detaching leaves PropData as it was. Once the parent is gone, the same local
                // values are applied as world values on the next Update.
                target2.removeChild(this.gameObject);
            }
        }
        else if (targettype == E_CAMERA_TARGET.ECT_PROP)
        {
            TProp target2 = (TProp)target;
            if (target2 == null) { return; }
            if (sw == true)
            {
                // addChild resets this object's local transform, and the PropData written below
                // replaces it on the next Update.
                target2.addChild(gameObject);
                this.m_propData.position = new Vector3(x, y, z);
                this.m_propData.scale = Vector3.one * scale;
                this.m_propData.rotation = new Vector3(rx, ry, rz);
            }
            else
            {
                target2.removeChild(this.gameObject);
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// 移動
    /// </summary>
    /// <param name="x">位置X</param>
    /// <param name="y">位置Y</param>
    /// <param name="z">位置Z</param>
    /// <param name="rx">回転X</param>
    /// <param name="ry">回転Y</param>
    /// <param name="rz">回転Z</param>
    /// <param name="scale">スケール</param>
    /// <param name="tspeed">移動速度</param>
    /// <param name="rspeed">回転速度</param>
    /// <param name="sspeed">スケール速度</param>
    /// <param name="skipscript">スキップ</param>
    public void Move(float x, float y, float z, float rx, float ry, float rz, float scale, float tspeed, float rspeed, float sspeed,bool skipscript)
    {
        // The single scale value fills sx, sy and sz, so this move record always holds a uniform
        // scale.
        this.m_propMove.move.trigger = true;
        this.m_propMove.move.status = true;
        this.m_propMove.move.x = x;
        this.m_propMove.move.y = y;
        this.m_propMove.move.z = z;
        this.m_propMove.move.rx = rx;
        this.m_propMove.move.ry = ry;
        this.m_propMove.move.rz = rz;
        this.m_propMove.move.sx = scale;
        this.m_propMove.move.sy = scale;
        this.m_propMove.move.sz = scale;
        this.m_propMove.move.tspeed = tspeed;
        this.m_propMove.move.rspeed = rspeed;
        this.m_propMove.move.sspeed = sspeed;
    }

    /// <summary>
    /// 移動の非同期フラグ
    /// </summary>
    /// <param name="wait">強制停止</param>
    public void setMoveAsync(bool wait)
    {
        this.m_propMove.move.wait = wait;
    }

    public bool getMoveAsync()
    {
        return this.m_propMove.move.wait;
    }

    /// <summary>
    /// 移動のステータス
    /// </summary>
    /// <returns></returns>
    public bool getStatusMove()
    {
        // Move sets this flag; initialize and clearStatus clear it.
        return this.m_propMove.move.status;
    }

    /// <summary>
    /// 移動用コマンド
    /// </summary>
    /// <param name="tx">移動位置X</param>
    /// <param name="ty">移動位置Y</param>
    /// <param name="tz">移動位置Z</param>
    /// <param name="flagx">移動有効フラグX</param>
    /// <param name="flagy">移動有効フラグY</param>
    /// <param name="flagz">移動有効フラグZ</param>
    /// <param name="ttime">移動時間（時間制指定時）</param>
    /// <param name="speedType">スピードタイプ(speedもしくはtime)</param>
    /// <param name="skipscript">スキップ</param>
    public void Movepos(float tx, float ty, float tz, E_PARSER_PARAMETER_IS flagx, E_PARSER_PARAMETER_IS flagy, E_PARSER_PARAMETER_IS flagz, float ttime, E_PARSER_PARAMETER_TYPE speedType,bool skipscript)
    {

        // Targets and axis flags are always stored. skipscript decides whether they apply at once
        // or through a tween started by calc on the next Update.
        this.m_propMove.movepos.tx = tx;
        this.m_propMove.movepos.ty = ty;
        this.m_propMove.movepos.tz = tz;
        this.m_propMove.movepos.flagx = flagx;
        this.m_propMove.movepos.flagy = flagy;
        this.m_propMove.movepos.flagz = flagz;

        this.m_propMove.movepos.ttime = ttime;
        this.m_propMove.movepos.speedType = speedType;

        // An instant move writes only the axes whose flag is not EPPI_OMITTED. For example, with x
        // given and y omitted, x jumps to tx and y keeps its value. Clearing trigger and status
        // stops calc from also tweening.
        if (skipscript)
        {
            this.m_propMove.movepos.trigger = false;
            this.m_propMove.movepos.status = false;

            if (this.m_propMove.movepos.flagx != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.position.x = tx;
            }
            if (this.m_propMove.movepos.flagy != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.position.y = ty;
            }
            if (this.m_propMove.movepos.flagz != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.position.z = tz;
            }

        }
        else
        {
            this.m_propMove.movepos.trigger = true;
            this.m_propMove.movepos.status = true;
        }
    }

    /// <summary>
    /// 回転用コマンド
    /// </summary>
    /// <param name="rx">回転値X</param>
    /// <param name="ry">回転値Y</param>
    /// <param name="rz">回転値Z</param>
    /// <param name="flagrx">回転有効フラグX</param>
    /// <param name="flagry">回転有効フラグY</param>
    /// <param name="flagrz">回転有効フラグZ</param>
    /// <param name="rtime">回転時間（時間制指定時）</param>
    /// <param name="speedType">スピードタイプ(speedもしくはtime)</param>
    /// <param name="skipscript">スキップ</param>
    public void Moverot(float rx, float ry, float rz, E_PARSER_PARAMETER_IS flagrx, E_PARSER_PARAMETER_IS flagry, E_PARSER_PARAMETER_IS flagrz, float rtime, E_PARSER_PARAMETER_TYPE speedType, bool skipscript)
    {
        // Rotation targets are Euler angles in degrees, the same values setdata2unitynode passes
        // to Quaternion.Euler.
        this.m_propMove.moverot.rx = rx;
        this.m_propMove.moverot.ry = ry;
        this.m_propMove.moverot.rz = rz;
        this.m_propMove.moverot.flagx = flagrx;
        this.m_propMove.moverot.flagy = flagry;
        this.m_propMove.moverot.flagz = flagrz;

        this.m_propMove.moverot.rtime = rtime;
        this.m_propMove.moverot.speedType = speedType;

        if (skipscript)
        {
            this.m_propMove.moverot.trigger = false;
            this.m_propMove.moverot.status = false;

            if (this.m_propMove.moverot.flagx != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.rotation.x = rx;
            }
            if (this.m_propMove.moverot.flagy != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.rotation.y = ry;
            }
            if (this.m_propMove.moverot.flagz != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.rotation.z = rz;
            }

        }
        else
        {
            this.m_propMove.moverot.trigger = true;
            this.m_propMove.moverot.status = true;
        }
    }

    /// <summary>
    /// スケール用コマンド
    /// </summary>
    /// <param name="scale">スケール値</param>
    /// <param name="flagscale">スケール有効フラグ</param>
    /// <param name="stime">スケール時間（時間制指定時）</param>
    /// <param name="speedType">スピードタイプ(speedもしくはtime)</param>
    /// <param name="skipscript">スキップ</param>
    public void Movescale(float scale, E_PARSER_PARAMETER_IS flagscale, float stime, E_PARSER_PARAMETER_TYPE speedType, bool skipscript)
    {
        // A single flag governs all three scale axes, so scale is either set uniformly or left
        // untouched.
        this.m_propMove.movescale.scale = scale;
        this.m_propMove.movescale.flags = flagscale;

        this.m_propMove.movescale.stime = stime;
        this.m_propMove.movescale.speedType = speedType;

        if (skipscript)
        {
            this.m_propMove.movescale.trigger = false;
            this.m_propMove.movescale.status = false;

            // With skipscript the scale jumps straight to the target on all three axes, and no
            // tween starts.
            if (this.m_propMove.movescale.flags != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.scale.x = scale;
                this.m_propData.scale.y = scale;
                this.m_propData.scale.z = scale;
            }
        }
        else
        {
            this.m_propMove.movescale.trigger = true;
            this.m_propMove.movescale.status = true;
        }
    }

    /// <summary>
    /// 位置の非同期フラグ
    /// </summary>
    /// <param name="w">強制停止</param>
    public void setMoveposAsync(bool w)
    {
        this.m_propMove.movepos.wait = w;
    }

    public bool getMoveposAsync()
    {
        return this.m_propMove.movepos.wait;
    }

    /// <summary>
    /// 位置のステータス
    /// </summary>
    /// <returns></returns>
    public bool getStatusMovepos()
    {
        return this.m_propMove.movepos.status;
    }

    /// <summary>
    /// 回転の非同期フラグ
    /// </summary>
    /// <param name="w">強制停止</param>
    public void setMoverotAsync(bool w)
    {
        this.m_propMove.moverot.wait = w;
    }

    public bool getMoverotAsync()
    {
        return this.m_propMove.moverot.wait;
    }

    /// <summary>
    /// 回転のステータス
    /// </summary>
    /// <returns></returns>
    public bool getStatusMoverot()
    {
        return this.m_propMove.moverot.status;
    }

    /// <summary>
    /// スケールの非同期フラグ
    /// </summary>
    /// <param name="w">強制停止</param>
    public void setMovescaleAsync(bool w)
    {
        this.m_propMove.movescale.wait = w;
    }

    public bool getMovescaleAsync()
    {
        return this.m_propMove.movescale.wait;
    }

    /// <summary>
    /// スケールのステータス
    /// </summary>
    /// <returns></returns>
    public bool getStatusMovescale()
    {
        return this.m_propMove.movescale.status;
    }

    /// <summary>
    /// 子供を加える
    /// </summary>
    /// <param name="obj">加える小要素</param>
    public void addChild(GameObject obj)
    {
        // The child is placed at this prop's origin with identity rotation and unit scale. Attach
        // then overrides that through the child's own PropData.
        if (obj == null) { return; }
        obj.transform.parent = this.transform;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 子供を外す
    /// </summary>
    /// <param name="obj">外す子要素</param>
    public void removeChild(GameObject obj)
    {
        if (obj == null) { return; }
        // Assigning Transform.parent keeps the object's world position while removing it from this
        // prop's hierarchy.
        obj.transform.parent = null;
    }

    /// <summary>
    /// 位置の設定
    /// </summary>
    /// <param name="position">位置</param>
    public void SetPosition(Vector3 position)
    {
        // Nothing is stored while no instance exists. Otherwise the prop's local position is set,
        // and the instance's own offset is reset to zero each call, so any offset given to the
        // instance itself is lost.
        if (this.m_propInstance == null) { return; }
        this.gameObject.transform.localPosition = position;

        m_propInstance.transform.localPosition = new Vector3(0, 0, 0);
        this.m_propData.position = position;
    }

    /// <summary>
    /// 回転の設定
    /// </summary>
    /// <param name="rotation">回転</param>
    public void SetRotation(Vector3 rotation)
    {
        // The rotation is only stored; it reaches the transform on the next Update through
        // setdata2unitynode.
        if (m_propInstance == null) { return; }

        this.m_propData.rotation = rotation;
    }

    /// <summary>
    /// スケールの設定
    /// </summary>
    /// <param name="scale">スケール値</param>
    public void SetScale(float scale)
    {
        // Negative values fall back to 1 and zero is kept, so SetScale(-2) gives scale 1.
        if (scale < 0) { scale = 1; }
        this.gameObject.transform.localScale = Vector3.one * scale;
        this.m_propData.scale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// スケールの設定
    /// </summary>
    /// <param name="hsize">スケール値</param>
    /// <param name="vsize">スケール値</param>
    public void SetVHSize(float hsize, float vsize)
    {
        if (m_propInstance == null) { return; }

        // The final local scale is a tenth of the given sizes: hsize 20 and vsize 10 give (2, 0.1,
        // 1). The plates' 90-degree X rotation decides which world axes these sizes follow.
        Vector3 size = new Vector3(hsize, 1f, vsize);
        m_propInstance.transform.localScale = size;
        size *= 0.1f;
        m_propInstance.transform.localScale = size;
    }

    /// <summary>
    /// 表示の設定
    /// </summary>
    /// <param name="onoff">オンオフ</param>
    public void Visible(bool onoff)
    {
        // Non-model plates pass these gates only once their content is ready: an image plate after
        // its texture loads, and an animation plate after its frames were queued.
        if (this.m_propInstance == null) { return; }
        if (this.m_modelType == PROP_MODEL_TYPE.IMAGEPLATE && this.m_isLoadedTexture == false) {return;}
        if (this.m_modelType == PROP_MODEL_TYPE.ANIMATIONPLATE && this.openanimationimageplateWait == false) { return; }

        // Renderers are collected from this whole object, so props or objects attached as children
        // are switched along with the instance.
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();

        if (renderers.Length > 0)
        {
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = onoff;
            }
        }
    }

    /// <summary>
    /// 表示の状態
    /// </summary>
    /// <param name="onoff">オンオフ</param>
    public void setActive(bool onoff)
    {
        // Only the flag is stored; renderers follow it on the next Update through Visible.
        this.isActive = onoff;
    }

    /// <summary>
    /// 表示の状態
    /// </summary>
    public bool getActive()
    {
        return this.isActive;
    }

    /// <summary>
    /// 位置の取得
    /// </summary>
    public void getPosition(ref float dx, ref float dy, ref float dz)
    {
        // nullチェック
        if (m_propInstance == null)
        {
            // When no instance exists, the ref outputs keep the values the caller passed in.
            return;
        }
        System.Collections.ArrayList values_x = new System.Collections.ArrayList();
        System.Collections.ArrayList values_y = new System.Collections.ArrayList();
        System.Collections.ArrayList values_z = new System.Collections.ArrayList();

        // Rendererコンポーネント郡を取得
        Renderer[] renderers = m_propInstance.GetComponentsInChildren<Renderer>();
        if (renderers.Length > 0)
        {
            foreach (Renderer renderer in renderers)
            {
                values_x.Add(renderer.bounds.center.x);
                values_y.Add(renderer.bounds.center.y);
                values_z.Add(renderer.bounds.center.z);
            }
        }

        // With several renderers, the midpoint of the smallest and largest renderer bounds centres
        // on each axis is used. Sorting boxed floats in an ArrayList gives the ascending order
        // that [0] and the reversed [0] rely on.
        if (values_x.Count > 1)
        {
            float minx, miny, minz;
            System.Collections.ArrayList values_y2 = new System.Collections.ArrayList();

            values_x.Sort();
            values_y.Sort();
            values_z.Sort();

            // The clone keeps the ascending order, because values_y is reversed below and the
            // second-smallest y is needed afterwards.
            values_y2 = (System.Collections.ArrayList)values_y.Clone();

            minx = (float)values_x[0];
            miny = (float)values_y[0];
            minz = (float)values_z[0];
            values_x.Reverse();
            values_y.Reverse();
            values_z.Reverse();
            float maxx = (float)values_x[0];
            float maxy = (float)values_y[0];
            float maxz = (float)values_z[0];

            //糸目は両端にいるだろうから
            float size_h = Mathf.Abs(maxx - minx);
            float size_v = Mathf.Abs(maxy - miny);
            // When the spread of centres is under half as wide as it is tall, the lowest centre is
            // dropped. For y centres 0, 1.0 and 1.6 with an x spread of 0.2, the ratio is 0.125,
            // so miny becomes 1.0 and dy = (1.0 + 1.6) / 2 = 1.3.
            if ((size_h / size_v) < 0.5f && values_y.Count > 1) { miny = (float)values_y2[1]; }

            dx = (minx + maxx) / 2.0f;
            dy = (miny + maxy) / 2.0f;
            dz = (minz + maxz) / 2.0f;

        }
        else
        {
            float size_h = Mathf.Abs(renderers[0].bounds.max.x - renderers[0].bounds.min.x);
            float size_v = Mathf.Abs(renderers[0].bounds.max.y - renderers[0].bounds.min.y);
			float ymin = renderers[0].bounds.min.y;

            // For a single tall renderer the lower bound is raised by size_v * (1 - size_h /
            // size_v). With width 1, height 4 and min y 0, ymin becomes 3 and dy = (4 + 3) / 2 =
            // 3.5; at a ratio of 0.5 or more, dy is the plain centre.
            if ((size_h / size_v) < 0.5f)
            {
				// Sqrt(size_v * size_v) equals size_v here, because size_v comes from Mathf.Abs
				// and is not negative.
				float d_y = Mathf.Sqrt(size_v*size_v);
				ymin += d_y*(1-size_h/size_v);
			}

            dx = (renderers[0].bounds.max.x + renderers[0].bounds.min.x) / 2.0f;
            dy = (renderers[0].bounds.max.y + ymin) / 2.0f;
            dz = (renderers[0].bounds.max.z + renderers[0].bounds.min.z) / 2.0f;
        }
    }

    /// <summary>
    /// 位置の取得
    /// </summary>
    public void getAlignment(ref float minx,ref float miny,ref float minz,ref float maxx,ref float maxy,ref float maxz, ref  float d)
    {
        // nullチェック
        if (m_propInstance == null)
        {
            return;
        }
        
        // Returns the world-space axis-aligned box that covers the bounds of every renderer under
        // the instance. When no instance exists, the outputs keep the caller's values.
        System.Collections.ArrayList values_x = new System.Collections.ArrayList();
        System.Collections.ArrayList values_y = new System.Collections.ArrayList();
        System.Collections.ArrayList values_z = new System.Collections.ArrayList();

        //bound.center/boundからサイズを取ることで回転にも対応
        float depth=0, newminx = depth, newminy = depth, newminz = depth, newmaxx = depth, newmaxy = depth, newmaxz = depth;

        // Rendererコンポーネント郡を取得
        Renderer[] renderers = m_propInstance.GetComponentsInChildren<Renderer>();
        if (renderers.Length > 0)
        {
            foreach (Renderer renderer in renderers)
            {
                values_x.Add(renderer.bounds.max.x);
                values_x.Add(renderer.bounds.min.x);
                values_y.Add(renderer.bounds.max.y);
                values_y.Add(renderer.bounds.min.y);
                values_z.Add(renderer.bounds.max.z);
                values_z.Add(renderer.bounds.min.z);
            }
        }

        //modelじゃない物
        if (values_x.Count>0 && values_y.Count>0 && values_z.Count>0)
        {
            values_x.Sort();
            values_y.Sort();
            values_z.Sort();

            newminx = (float)values_x[0];
            newminy = (float)values_y[0];
            newminz = (float)values_z[0];
            values_x.Reverse();
            values_y.Reverse();
            values_z.Reverse();

            newmaxx = (float)values_x[0];
            newmaxy = (float)values_y[0];
            newmaxz = (float)values_z[0];            
        }

        minx = newminx;
        miny = newminy;
        minz = newminz;
        maxx = newmaxx;
        maxy = newmaxy;
        maxz = newmaxz;
    }

    /// <summary>
    /// URLかを判定
    /// </summary>
    /// <param name="filename">パス</param>
    /// <returns></returns>
    bool JudgeIsURL(string filename)
    {
        if (System.Text.RegularExpressions.Regex.IsMatch(filename, @"^http://")
               || System.Text.RegularExpressions.Regex.IsMatch(filename, @"^file://")
               || System.Text.RegularExpressions.Regex.IsMatch(filename, @"^https://"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// ファイル形式かを判定
    /// </summary>
    /// <param name="filename">パス</param>
    /// <returns></returns>
    TFILE_TYPE JudgePathType(string filename)
    {
        if (this.JudgeIsURL(filename))
          {
              return TFILE_TYPE.URL;
          }
        // An uppercase drive letter and colon, such as "C:", means a local file. Otherwise any
        // extension, as in "logo.png", still means a local file, while "textures/logo" falls
        // through to RESOURCE.
        if (System.Text.RegularExpressions.Regex.IsMatch(filename, @"^[A-Z]:"))
        {
              return TFILE_TYPE.LOCALFILE;
        }
        if (string.IsNullOrEmpty(System.IO.Path.GetExtension(filename)) == false)   
          {
              return TFILE_TYPE.LOCALFILE;
          }
        return TFILE_TYPE.RESOURCE;
    }


    /// <summary>
    /// 計算
    /// </summary>
    void calc()
    {
        // x, y and z are shared output buffers for all three tweens. Only axes whose flag is not
        // EPPI_OMITTED are copied from them into PropData.
        float x = 0f;
        float y = 0f;
        float z = 0f;

        // 位置
        if (this.m_propMove.movepos.trigger == true)
        {
            // A trigger seen here starts the tween from the current PropData value. A Movepos
            // issued while an earlier one is still running therefore restarts from wherever the
            // object is now.
            this.m_propMove.movepos.trigger = false;
            this.m_propMove.movepos.status = true;
            this.m_MoveP.initMove(this.m_propData.position.x, this.m_propData.position.y, this.m_propData.position.z,
                this.m_propMove.movepos.tx, this.m_propMove.movepos.ty, this.m_propMove.movepos.tz, this.m_propMove.movepos.ttime, this.m_propMove.movepos.speedType,
                E_MOVETYPE.EPPT_POSITION);
        }
        if (this.m_propMove.movepos.status == true)
        {
            this.m_MoveP.MoveNext(ref x, ref y, ref z);
            if (this.m_propMove.movepos.flagx != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.position.x = x;
            }
            if (this.m_propMove.movepos.flagy != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.position.y = y;
            }
            if (this.m_propMove.movepos.flagz != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.position.z = z;
            }

            // The tween ends when TMove reports it has finished, and the position status that
            // callers poll goes false in the same frame.
            if (this.m_MoveP.statusMove() == false)
            {
                this.m_propMove.movepos.status = false;
            }
        }

        // 回転
        if (this.m_propMove.moverot.trigger == true)
        {
            this.m_propMove.moverot.trigger = false;
            this.m_propMove.moverot.status = true;
            this.m_MoveR.initMove(this.m_propData.rotation.x, this.m_propData.rotation.y, this.m_propData.rotation.z,
                this.m_propMove.moverot.rx, this.m_propMove.moverot.ry, this.m_propMove.moverot.rz, this.m_propMove.moverot.rtime, this.m_propMove.moverot.speedType,
                E_MOVETYPE.EPPT_ROTATION);
        }
        if (this.m_propMove.moverot.status == true)
        {
            this.m_MoveR.MoveNext(ref x, ref y, ref z);
            if (this.m_propMove.moverot.flagx != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.rotation.x = x;
            }
            if (this.m_propMove.moverot.flagy != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.rotation.y = y;
            }
            if (this.m_propMove.moverot.flagz != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.rotation.z = z;
            }

            if (this.m_MoveR.statusMove() == false)
            {
                this.m_propMove.moverot.status = false;
            }
        }

        // スケール
        if (this.m_propMove.movescale.trigger == true)
        {
            this.m_propMove.movescale.trigger = false;
            this.m_propMove.movescale.status = true;
            // The start point takes each axis's current scale, while the target is the same
            // uniform value on all three axes.
            this.m_MoveS.initMove(this.m_propData.scale.x, this.m_propData.scale.y, this.m_propData.scale.z,
                this.m_propMove.movescale.scale, this.m_propMove.movescale.scale, this.m_propMove.movescale.scale,
                this.m_propMove.movescale.stime, this.m_propMove.movescale.speedType, E_MOVETYPE.EPPT_SCALE);
        }
        if (this.m_propMove.movescale.status == true)
        {
            this.m_MoveS.MoveNext(ref x, ref y, ref z);
            // One flag decides all three axes, so a scale tween always writes x, y and z together.
            if (this.m_propMove.movescale.flags != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.scale.x = x;
            }
            if (this.m_propMove.movescale.flags != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.scale.y = y;
            }
            if (this.m_propMove.movescale.flags != E_PARSER_PARAMETER_IS.EPPI_OMITTED)
            {
                this.m_propData.scale.z = z;
            }

            if (this.m_MoveS.statusMove() == false)
            {
                this.m_propMove.movescale.status = false;
            }
        }
    }

    // <summary>
    //レイヤー名を登録
    //string layername：レイヤー名
    // <summary>
    public void SetLayerName(String layername)
    {
        // The new name takes effect on the next LateUpdate, which reapplies it to the whole
        // hierarchy.
        _layername = layername;
    }

    //オブジェクトとその配下をレイヤ名changeする関数
    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }
        // The layer is set on the object before its children, and the recursion walks every
        // descendant depth-first.
        obj.layer = newLayer;
        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    /// <summary>
    /// メッシュコライダーの追加
    /// </summary>
    public void AddMeshCollider()
    {
        // Requires an instance to exist. The collider goes on the instance, not on this object, so
        // it is removed along with the instance when an Open method destroys it.
        m_propInstance.AddComponent<MeshCollider>();
    }

}
