/*
 * Creates, lays out and animates one screen element, which is a base panel, a text block or an
 * image, using legacy GUITexture and GUIText components. Initialize takes a DrawingAttributes
 * record, an optional parent and a layer name. It builds the GameObjects, derives a z value from
 * the parent's record of earlier children, and sizes and places the rect through
 * DrawingHelper.DrawingAccessories. Image elements load their texture in a coroutine, and Update
 * finishes their layout once after it arrives. Move and Fade run coroutines that step the rect or
 * the alpha over time, carry listed children along, and clear moveStatus or fadeStatus when done.
 * Each child's Initialize writes its name, type and z into the parent's fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DrawingHelper;

//オブジェクト単位
public class TDrawing : MonoBehaviour
{
    /// <summary>
    /// Resolves the child names held in ChildList into TDrawing instances for Move, Fade and
    /// Display. The Search result is dereferenced directly, so this must be assigned and each
    /// listed name must resolve before those methods touch children.
    /// </summary>
    public TDrawingDB drawingdb;

    //cameraから取得
    int ScreenWidth;
    /// <summary>
    /// Pixel size of the active camera, taken in Initialize, or Screen.width/height when no camera
    /// gave a non-zero value. Root elements lay out against these, and MoveObject resolves every
    /// target against them, including targets of child elements.
    /// </summary>
    int ScreenHeight;

    /// <summary>
    /// Transparent placeholder loaded in Awake and put on each new DrawingInstance, so an image
    /// element shows nothing until its real texture replaces it.
    /// </summary>
    Texture2D BaseTexture;

    /// <summary>
    /// Holds the GUITexture whose pixelInset is the element's current screen rect in pixels. Layout
    /// writes that rect, MoveObject shifts it, and children read it as their reference area.
    /// </summary>
    public GameObject DrawingInstance;
    /// <summary>
    /// Exists only for SETTEXT elements. It is created in Initialize, but the text helpers return
    /// it through out parameters and may replace it with another object.
    /// </summary>
    public GameObject DrawingText;

    /// <summary>
    /// Used as the z coordinate of DrawingInstance, which orders overlapping GUI elements. Children
    /// derive theirs from the parent's value in Initialize.
    /// </summary>
    public float LayerID;
    public string Name;
    public DRAWING_TYPE Type;
    /// <summary>
    /// GUIText objects returned by GetTextWithAttribute for a text element. MoveObject shifts them
    /// together with the text. The field stays null when text layout is skipped or the element is
    /// not SETTEXT.
    /// </summary>
    public ArrayList BorderObjects;

    /// <summary>
    /// z of the newest child created under a SETTEXT or SETIMAGE parent. A value of 0 means no
    /// child has been placed yet.
    /// </summary>
    public float LatestChildID = 0;
    /// <summary>
    /// Set to true only when Initialize receives a non-null parent.
    /// </summary>
    public bool IsChild = false;

    /// <summary>
    /// These two flags are only stored and returned through setMoveAsync/getMoveAsync and
    /// setFadeAsync/getFadeAsync. Stop also clears moveWait.
    /// </summary>
    public bool moveWait;
    public bool fadeWait;
    /// <summary>
    /// moveStatus turns true in Move and false when MoveObject finishes both axes, or when Stop or
    /// clearStatus runs. fadeStatus behaves the same way for Fade and FadeObject.
    /// </summary>
    public bool moveStatus = false;
    public bool fadeStatus = false;

    /// <summary>
    /// TextureIsLoaded is set by LoadTexture_IE once a texture arrives. SetTextureAttribute is set
    /// at the end of CalculateTextureAttribute, so Update applies the image layout exactly once.
    /// </summary>
    public bool TextureIsLoaded = false;
    public bool SetTextureAttribute = false;

    /// <summary>
    /// Names of this element's direct children. Each child's Initialize appends its own name, so
    /// the parent's Initialize must have run first to create the list.
    /// </summary>
    public ArrayList ChildList;
    /// <summary>
    /// These two counters are used only when this element is an OPENBASE parent. Text and image
    /// children each keep a separate running z.
    /// </summary>
    public float LatestChildSetTextID = 0;
    public float LatestChildSetImageID = 0;
    /// <summary>
    /// Type of the most recently created child. For a SETTEXT or SETIMAGE parent it chooses whether
    /// the next child's z step is 0.03 or 0.01.
    /// </summary>
    public DRAWING_TYPE LatestChildType;

    /// <summary>
    /// Written by Display. Children of an OPENBASE parent copy it into their enabled state when
    /// they are created.
    /// </summary>
    public bool ActiveStatus = false;

    /// <summary>
    /// Copied from DA.refmode in Initialize. MoveObject passes it to GetRefmode when it turns a
    /// target into a center point.
    /// </summary>
    public string Refmode;
    /// <summary>
    /// Passed by reference to GetTextWithAttribute, so that helper can read and update it.
    /// </summary>
    public string FontSize;

    public TDrawing Parent;
    /// <summary>
    /// Kept for the later image layout. MoveObject overwrites DA.x and DA.y with the move target,
    /// so any layout that runs after a move uses the new position.
    /// </summary>
    public DrawingHelper.DrawingAttributes DA;

    /// <summary>
    /// Last computed layout values. Children of a SETIMAGE parent read the parent's Width, Height,
    /// X and Y fields in GetImageAlignOnParent. MoveObject changes the rect but not these fields.
    /// </summary>
    public float Width;
    public float Height;
    public float X;
    public float Y;

    /// <summary>
    /// Added only for SETIMAGE elements. For other types it stays null, and GetStatusTexture allows
    /// for that.
    /// </summary>
    TLoadTextures m_TLoadTexture;

    /// <summary>
    /// The loaded texture. GetAspect reads it to adjust the image's width and height.
    /// </summary>
    public Texture Texture;

    public static bool FinishedCapturing = false;

    void Awake()
    {
        // Awake runs when the component is added. The placeholder is therefore ready before
        // Initialize assigns it, provided the host GameObject is active.
        BaseTexture = (Texture2D)Resources.Load("Draw/clear");
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        //テクスチャが読み込み完了した場合一度のみ処理を行う
        if (TextureIsLoaded && !SetTextureAttribute)
        {
            // Checked every frame. Because CalculateTextureAttribute sets SetTextureAttribute, the
            // image layout runs once, on the first frame after the texture is loaded.
            CalculateTextureAttribute();
        }

    }

    /// <summary>
    /// DrawingのLeave処理
    /// </summary>
    public void clearStatus()
    {
        // Clears both status flags without stopping any running move or fade coroutine. Such a
        // coroutine continues, and it clears its own flag again when it ends.
        this.moveStatus = false;
        this.fadeStatus = false;
    }

    /// <summary>
    /// Drawingの初期化を行います。
    /// このメソッドはパーサで実行されます。
    /// </summary>
    /// <param name="DA"></param>
    /// <param name="Parent"></param>
    /// <param name="layername"></param>
    /// <returns></returns>
    public TDrawing Initialize(DrawingHelper.DrawingAttributes DA, TDrawing Parent, string layername)
    {

        // Screen size comes from the active camera first, then from a Camera under a GameObject
        // named "Acam". If neither gives a non-zero value, the Screen fallbacks below apply.
        TCamera cam = tvmlengine.cameradb.getActiveCamera();

        if (cam != null)
        {
            ScreenWidth = cam.GetComponent<Camera>().pixelWidth;
            ScreenHeight = cam.GetComponent<Camera>().pixelHeight;
        }
        else
        {

            GameObject acam = GameObject.Find("Acam");

            if (acam != null)
            {
                Camera Cam = acam.GetComponentInChildren<Camera>();
                ScreenWidth = Cam.GetComponent<Camera>().pixelWidth;
                ScreenHeight = Cam.GetComponent<Camera>().pixelHeight;
            }
            else
            {
                // Only logs the problem and continues. The zero checks below then fill in the
                // screen size.
                TError.Log(string.Format(" Drawing Error : \r\nPlease Set Camera 'Acam'"));
            }
        }

        //上記のスクリプトを経由しなかった場合（カメラが存在しない場合）
        if (ScreenWidth == 0)
        {
            // The field is still 0 when neither camera path assigned it. Any non-zero value left
            // from earlier is kept.
            ScreenWidth = Screen.width;
        }

        //上記のスクリプトを経由しなかった場合（カメラが存在しない場合）
        if (ScreenHeight == 0)
        {
            ScreenHeight = Screen.height;
        }

        this.Name = DA.name;
        this.Type = DA.type;
        this.Refmode = DA.refmode;

        // Created before any child exists. A child's Initialize calls Parent.ChildList.Add, so a
        // parent must be initialized before its children.
        ChildList = new ArrayList();

        // Created as a separate root GameObject named after the element, not under this
        // component's GameObject, and starts with the transparent placeholder texture.
        DrawingInstance = new GameObject(DA.name);
        DrawingInstance.AddComponent<GUITexture>();
        DrawingInstance.GetComponent<GUITexture>().texture = BaseTexture;

        float offsetX;
        float offsetY;
        Color color;
        TextAnchor align;

        // The layer changes only when layername differs from the name of layer 0. Otherwise the
        // new object keeps the default layer.
        if (LayerMask.LayerToName(0) != layername)
        {
            int LayerNum = LayerMask.NameToLayer(layername);
            DrawingInstance.layer = LayerNum;
        }

        this.Parent = Parent;
        this.DA = DA;

        // A localScale of zero lets pixelInset alone set the GUITexture's on-screen rect. The
        // element starts disabled until Display or an OPENBASE parent's ActiveStatus enables it.
        DrawingInstance.transform.localScale = Vector3.zero;
        DrawingInstance.GetComponent<GUITexture>().enabled = false;

        // Chooses z from the parent's counters. Example with an OPENBASE parent at z 1: text
        // children get 1.01, then 1.04 and 1.07, while image children get 1.0001, then 1.0002, so
        // images stay in a thin band above the base. Under a SETTEXT parent at z 2: a text child
        // gets 2.03, a following image 2.06 (the previous child was text), and a following text
        // 2.07 (the previous child was an image). Any combination not listed leaves LayerID at its
        // field value.
        if (Parent != null)
        {
            if (Parent.Type == DRAWING_TYPE.OPENBASE)
            {
                //OPENBASE -> SETTEXT
                if (this.Type == DRAWING_TYPE.SETTEXT)
                {
                    if (Parent.LatestChildSetTextID == 0)
                    {
                        LayerID = Parent.LayerID + 0.01f;
                    }
                    else
                    {
                        LayerID = Parent.LatestChildSetTextID + 0.03f;
                    }
                    Parent.LatestChildSetTextID = LayerID;

                }
                //OPENBASE -> SETIMAGE
                if (this.Type == DRAWING_TYPE.SETIMAGE)
                {
                    if (Parent.LatestChildSetImageID == 0)
                    {
                        LayerID = Parent.LayerID + 0.0001f;
                    }
                    else
                    {
                        LayerID = Parent.LatestChildSetImageID + 0.0001f;
                    }
                    Parent.LatestChildSetImageID = LayerID;
                }
            }

            //SETTEXT -> ANY
            if (Parent.Type == DRAWING_TYPE.SETTEXT)
            {
                //SETTEXT -> SETTEXT
                if (this.Type == DRAWING_TYPE.SETTEXT)
                {
                    if (Parent.LatestChildID == 0)
                    {
                        LayerID = Parent.LayerID + 0.03f;
                    }
                    else if (Parent.LatestChildType == DRAWING_TYPE.SETTEXT)
                    {
                        LayerID = Parent.LatestChildID + 0.03f;
                    }
                    else
                    {
                        LayerID = Parent.LatestChildID + 0.01f;
                    }
                    Parent.LatestChildID = LayerID;
                }
                //SETTEXT -> SETIMAGE
                if (this.Type == DRAWING_TYPE.SETIMAGE)
                {
                    if (Parent.LatestChildID == 0)
                    {
                        LayerID = Parent.LayerID + 0.03f;
                    }
                    else if (Parent.LatestChildType == DRAWING_TYPE.SETTEXT)
                    {
                        LayerID = Parent.LatestChildID + 0.03f;
                    }
                    else
                    {
                        LayerID = Parent.LatestChildID + 0.01f;
                    }
                    Parent.LatestChildID = LayerID;
                }
            }
            //SETIMAGE -> ANY
            if (Parent.Type == DRAWING_TYPE.SETIMAGE)
            {
                //SETIMAGE -> SETTEXT
                if (this.Type == DRAWING_TYPE.SETTEXT)
                {
                    if (Parent.LatestChildID == 0)
                    {
                        LayerID = Parent.LayerID + 0.01f;
                    }
                    else if (Parent.LatestChildType == DRAWING_TYPE.SETTEXT)
                    {
                        LayerID = Parent.LatestChildID + 0.03f;
                    }
                    else
                    {
                        LayerID = Parent.LatestChildID + 0.01f;
                    }
                    Parent.LatestChildID = LayerID;
                }
                //SETIMAGE -> SETIMAGE
                if (this.Type == DRAWING_TYPE.SETIMAGE)
                {
                    if (Parent.LatestChildID == 0)
                    {
                        LayerID = Parent.LayerID + 0.03f;
                    }
                    else if (Parent.LatestChildType == DRAWING_TYPE.SETTEXT)
                    {
                        LayerID = Parent.LatestChildID + 0.03f;
                    }
                    else
                    {
                        LayerID = Parent.LatestChildID + 0.01f;
                    }
                    Parent.LatestChildID = LayerID;
                }
            }

            // Registration happens after z is computed, because that computation read the previous
            // LatestChildType. Children are recorded by name only, so later lookups depend on
            // drawingdb.Search resolving that same name.
            this.IsChild = true;
            Parent.ChildList.Add(this.Name);
            Parent.LatestChildType = this.Type;

            // Only OPENBASE parents pass their visibility on at creation. Children of other
            // parents stay disabled until Display is called.
            if (Parent.Type == DRAWING_TYPE.OPENBASE)
            {
                //親がベースならば親のStatusを参照して子要素の描画を行う
                DrawingInstance.GetComponent<GUITexture>().enabled = Parent.ActiveStatus;
            }
        }
        //子要素“でない”場合Z値はDAのものとする。
        else
        {
            // A root element takes its z directly from the attributes.
            LayerID = DA.LayerID;
        }
        DrawingInstance.transform.position = new Vector3(0, 0, LayerID);

        // OPENBASE layout always uses the screen size, even when a parent exists. It computes
        // size, then position, then shifts the position by refmode, then sets the color.
        if (DA.type == DRAWING_TYPE.OPENBASE)
        {
            //Widthを初期化
            DrawingHelper.DrawingAccessories.GetPlaneSize(DA.width, DA.height,
                                            ScreenWidth, ScreenHeight,
                                            out Width, out Height);

            //X,Yを算出
            DrawingHelper.DrawingAccessories.GetXYPosition(DA.x, DA.y,
                                         ScreenWidth, ScreenHeight,
                                         out X, out Y);

            //refmodeを算出
            DrawingHelper.DrawingAccessories.GetRefmode(
                X, Y, Width, Height,
                DA.refmode,
                out X, out Y);


            //Colorを算出する
            DrawingHelper.DrawingAccessories.GetColor(DA.color,
                                    out color);

            DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(X, Y, Width, Height);
            DrawingInstance.GetComponent<GUITexture>().color = color;
        }

        if (DA.type == DRAWING_TYPE.SETTEXT)
        {
            // The text lives on its own GameObject, named with a ":Text" suffix and put on the
            // same layer, because GUIText and GUITexture are separate components placed
            // separately.
            DrawingText = new GameObject(DA.name + ":Text");
            DrawingText.AddComponent<GUIText>();

            if (LayerMask.LayerToName(0) != layername)
            {
                int LayerNum = LayerMask.NameToLayer(layername);
                DrawingText.layer = LayerNum;
            }

            DrawingText.GetComponent<GUIText>().alignment = TextAlignment.Center;
            DrawingText.transform.localScale = Vector3.zero;

            DrawingInstance.transform.position = new Vector3(0, 0, LayerID);
            // The text is placed 0.001 further along z than its own background rect, and below the
            // next sibling's 0.01 or 0.03 step.
            DrawingText.transform.position = new Vector3(0, 0, LayerID + 0.001f);

            //親がOpenBaseの場合は親のStatusを参照して表示
            if (Parent != null && Parent.Type == DRAWING_TYPE.OPENBASE)
            {
                DrawingText.GetComponent<GUIText>().enabled = Parent.ActiveStatus;
            }
            else
            {
                DrawingText.GetComponent<GUIText>().enabled = false;
            }

            //Widthを初期化
            if (Parent == null)
            {
                DrawingHelper.DrawingAccessories.GetPlaneSize(DA.width, DA.height,
                                            ScreenWidth, ScreenHeight,
                                            out Width, out Height);
            }
            else
            {
                DrawingHelper.DrawingAccessories.GetPlaneSize(DA.width, DA.height,
                                            Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height,
                                            out Width, out Height);
            }

            //X,Yを算出
            if (Parent == null)
            {
                DrawingHelper.DrawingAccessories.GetXYPosition(DA.x, DA.y,
                                             ScreenWidth, ScreenHeight,
                                             out X, out Y);
            }
            else
            {
                DrawingHelper.DrawingAccessories.GetXYPositionOnParent(DA.x, DA.y,
                                             Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.x, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.y,
                                             Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height,
                                             out X, out Y);
            }

            // Rects shorter than 10 pixels, or with no width, skip all text layout. The text
            // object then has no text, and BorderObjects stays null. For example, Height 8 skips
            // this block.
            if (Height >= 10 && Width > 0)
            {
                //refmodeを算出
                DrawingHelper.DrawingAccessories.GetRefmode(
                    X, Y, Width, Height,
                    DA.refmode,
                    out X, out Y);

                // The rect is written only after refmode has shifted X and Y, so the background
                // and the alignment offsets below share the same origin.
                DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(X, Y, Width, Height);

                DrawingText.GetComponent<GUIText>().text = DA.text;

                //border,offsetを算出
                DrawingHelper.DrawingAccessories.GetAlign(DA.align,
                                        X, Y, Width, Height,
                                        out offsetX, out offsetY, out align);

                DrawingText.GetComponent<GUIText>().anchor = align;
                DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(offsetX, offsetY);

                //Colorを算出する //Tone=HalfTone
                DrawingHelper.DrawingAccessories.GetColorWithTone(DA.basecolor, DA.halftone,
                                            out color);

                DrawingInstance.GetComponent<GUITexture>().color = color;
                //文字の描画処理を行う
                DrawingHelper.DrawingAccessories.GetTextWithAttribute(DA.text, DrawingText, DrawingInstance,
                                                    ref FontSize, out DrawingText, out BorderObjects);

                // Overtext is applied to the text object that the previous call returned. Border
                // effects are then recomputed against the final text object.
                DrawingHelper.DrawingAccessories.GetOverText(DA.overtext, DrawingText, DrawingInstance,
                                out DrawingText);
                DrawingHelper.DrawingAccessories.EffectToBorderElement(BorderObjects, DrawingText);
            }
        }

        if (DA.type == DRAWING_TYPE.SETIMAGE)
        {
            // The loader is added to this component's GameObject, and its coroutine runs here. The
            // image layout waits until Update sees TextureIsLoaded.
            m_TLoadTexture = this.gameObject.AddComponent<TLoadTextures>();
            LoadTexture(DA.filename, DrawingInstance);
        }
        // Returns the same instance.
        return this;
    }

    /// <summary>
    /// テクスチャの読み込みが完了次第テクスチャの属性を計算して適用する
    /// </summary>
    private void CalculateTextureAttribute()
    {

        //Widthを初期化
        if (Parent == null)
        {
            // Repeats the layout steps used for text, with the parent's current pixelInset as the
            // reference area when a parent exists.
            DrawingHelper.DrawingAccessories.GetPlaneSize(DA.width, DA.height,
                                        ScreenWidth, ScreenHeight,
                                        out Width, out Height);
        }
        else
        {
            DrawingHelper.DrawingAccessories.GetPlaneSize(DA.width, DA.height,
                                        Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height,
                                        out Width, out Height);

        }

        //X,Yを算出
        if (Parent == null)
        {
            DrawingHelper.DrawingAccessories.GetXYPosition(DA.x, DA.y,
                                         ScreenWidth, ScreenHeight,
                                         out X, out Y);
        }
        else
        {
            DrawingHelper.DrawingAccessories.GetXYPositionOnParent(DA.x, DA.y,
                                         Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.x, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.y,
                                         Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height,
                                         out X, out Y);
        }

        //Aspectを算出
        DrawingHelper.DrawingAccessories.GetAspect(DA.aspect,
                                    Width, Height,
                                    Texture,
                                    out Width, out Height);

        // This intermediate rect holds the position before refmode and alignment are applied. It
        // is overwritten with the final rect below.
        DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(this.X, this.Y, this.Width, this.Height);

        //refmodeを算出
        DrawingHelper.DrawingAccessories.GetRefmode(
            X, Y, Width, Height,
            DA.refmode,
            out X, out Y);

        // Alignment for a root element uses the screen size. For a child it uses the parent's
        // stored Width, Height, X and Y fields, not its pixelInset.
        if (Parent == null)
        {
            DrawingHelper.DrawingAccessories.GetImageAlign(DA.align,
                                        X, Y, Width, Height,
                                        ScreenWidth, ScreenHeight,
                                        out X, out Y);
        }
        else
        {
            DrawingHelper.DrawingAccessories.GetImageAlignOnParent(DA.align,
                                        X, Y, Width, Height,
                                        Parent.Width, Parent.Height,
                                        Parent.X, Parent.Y,
                                        out X, out Y);
        }

        DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(X, Y, Width, Height);

        // Marks the layout as done so Update stops calling this method.
        SetTextureAttribute = true;
    }

    IEnumerator LoadTexture_IE(string filename, GameObject ImagePlane)
    {
        // Sets the path with file type ANOTHER, then waits for the loader's coroutine to finish.
        // If the loader returns no texture, TextureIsLoaded stays false and the image layout never
        // runs.
        TFILE_TYPE filetype = TFILE_TYPE.ANOTHER;
        m_TLoadTexture.SetPath(filename, filetype);
        yield return StartCoroutine(m_TLoadTexture.LoadTexture());
        if (null != m_TLoadTexture.GetTexture())
        {
            Texture _Texture = m_TLoadTexture.GetTexture();
            ImagePlane.GetComponent<GUITexture>().texture = _Texture;
            Texture = _Texture;
            TextureIsLoaded = true;
        }
    }

    void LoadTexture(string filename, GameObject ImagePlane)
    {
        // Runs on this MonoBehaviour, so disabling or destroying this component ends the load.
        StartCoroutine(LoadTexture_IE(filename, ImagePlane));
    }

    /// <summary>
    /// テクスチャの読み込みステータスを返します。
    /// </summary>
    /// <returns></returns>
    public bool GetStatusTexture()
    {
        // Reports true once the texture is loaded, and also when the loader's error check returns
        // 1, so a failed load also counts as finished. Elements without a loader return
        // TextureIsLoaded, which stays false for them.
        bool status = TextureIsLoaded;
        if (m_TLoadTexture != null)
        {
            if (m_TLoadTexture.CheckTextureloaderror() == 1)
            {
                status = true;
            }
        }
        return status;
    }

    // [ move ]

    Coroutine moveCoroutine;

    /// <summary>
    /// オブジェクトの移動を行います。
    /// </summary>
    /// <param name="X"></param>
    /// <param name="Y"></param>
    /// <param name="Speed"></param>
    /// <param name="SkipScript"></param>
    public void Move(string X, string Y, float Speed, bool SkipScript)
    {
        // moveStatus is raised before the coroutine starts. Only the latest coroutine handle is
        // kept, and that is the one Stop can end.
        moveStatus = true;
        moveCoroutine = StartCoroutine(MoveObject(X, Y, Speed, SkipScript));
    }

    public void Stop()
    {
        // Stops the stored move coroutine if there is one, then clears moveStatus and moveWait.
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }
        moveStatus = false;
        this.setMoveAsync(false);
    }

    /// <summary>
    /// asyncの移動をキャンセル可能にする
    /// </summary>
    /// <param name="wait"></param>
    public void setMoveAsync(bool wait)
    {
        moveWait = wait;
    }

    /// <summary>
    /// moveWaitを返す
    /// </summary>
    /// <returns></returns>
    public bool getMoveAsync()
    {

        return moveWait;
    }

    /// <summary>
    /// 現在のmove状態を取得する
    /// </summary>
    /// <returns></returns>
    public bool getStatusMove()
    {
        return moveStatus;
    }

    /// <summary>
    /// 実際に移動を実行するコルーチン
    /// </summary>
    /// <param name="X"></param>
    /// <param name="Y"></param>
    /// <param name="Speed"></param>
    /// <param name="SkipScript"></param>
    /// <returns></returns>
    public IEnumerator MoveObject(string X, string Y, float Speed, bool SkipScript)
    {
        //Speedの誤作動防止
        if (Speed == 0)
        {
            // A speed of 0 would divide by zero when the step size is computed below, so it
            // becomes 1.
            Speed = 1;
        }

        //Secondsを変換する
        Speed = Speed * 60;

        string MemberX = X;
        string MemberY = Y;

        bool Stop = false;
        bool IncreaseXPoint = false;
        bool IncreaseYPoint = false;
        bool WithBorder = BorderObjects == null ? false : true;
        bool WithChild = ChildList == null ? false : true;
        bool XIsFinished = false;
        bool YIsFinished = false;

        float ResultX = 0;
        float ResultY = 0;
        float TargetX = 0;
        float TargetY = 0;
        float MoveXPixel = 0;
        float MoveYPixel = 0;

        float XCenter = DrawingInstance.GetComponent<GUITexture>().pixelInset.x + (DrawingInstance.GetComponent<GUITexture>().pixelInset.width / 2);
        float YCenter = DrawingInstance.GetComponent<GUITexture>().pixelInset.y + (DrawingInstance.GetComponent<GUITexture>().pixelInset.height / 2);

        // An empty target axis is resolved as "0%", but the check below marks that axis finished,
        // so it does not move. DA.x or DA.y is still overwritten with "0%".
        if (string.IsNullOrEmpty(X))
        {
            MemberX = "0%";
        }

        if (string.IsNullOrEmpty(Y))
        {
            MemberY = "0%";
        }

        this.DA.x = MemberX;
        this.DA.y = MemberY;

        //DAに現在の座標を格納
        DrawingHelper.DrawingAccessories.GetXYPosition(MemberX, MemberY, ScreenWidth, ScreenHeight, out ResultX, out ResultY);
        ResultX = ResultX + DrawingInstance.GetComponent<GUITexture>().pixelInset.width / 2;
        ResultY = ResultY + DrawingInstance.GetComponent<GUITexture>().pixelInset.height / 2;

        DrawingHelper.DrawingAccessories.GetRefmode(
            ResultX, ResultY,
            DrawingInstance.GetComponent<GUITexture>().pixelInset.width, DrawingInstance.GetComponent<GUITexture>().pixelInset.height,
            this.Refmode,
            out ResultX, out ResultY);

        //移動させたい座標を計算
        TargetX = ResultX - XCenter;
        TargetY = ResultY - YCenter;

        //XYが'Null'か’％’が存在しない場合または誤値の場合は移動しないようにする
        int indexX = string.IsNullOrEmpty(X) ? -1 : X.IndexOf('%');
        int indexY = string.IsNullOrEmpty(Y) ? -1 : Y.IndexOf('%');
        float tempX;
        if (string.IsNullOrEmpty(X) || (indexX != -1 && !float.TryParse(X.Substring(0, indexX), out tempX)))
        {
            TargetX = 0;
            XIsFinished = true;
        }
        float tempY;
        if (string.IsNullOrEmpty(Y) || (indexY != -1 && !float.TryParse(Y.Substring(0, indexY), out tempY)))
        {
            TargetY = 0;
            YIsFinished = true;
        }

        //絶対値
        TargetX = Mathf.Abs(TargetX);
        TargetY = Mathf.Abs(TargetY);

        //移動値（ピクセル/SkipScript : <break/>指定の際本来の移動値を超えてしまうのを修正）
        if (SkipScript)
        {
            MoveXPixel = TargetX;
            MoveYPixel = TargetY;
        }
        else
        {
            MoveXPixel = TargetX / Speed;
            MoveYPixel = TargetY / Speed;
        }
        //フラグを設定
        if (XCenter < ResultX)
        {
            IncreaseXPoint = true;
        }
        if (YCenter < ResultY)
        {
            IncreaseYPoint = true;
        }

        //PixelInsetを変更
        while (!Stop && DrawingInstance != null)
        {
            //現在位置の再計算
            XCenter = DrawingInstance.GetComponent<GUITexture>().pixelInset.x + (DrawingInstance.GetComponent<GUITexture>().pixelInset.width / 2);
            YCenter = DrawingInstance.GetComponent<GUITexture>().pixelInset.y + (DrawingInstance.GetComponent<GUITexture>().pixelInset.height / 2);

            //移動の完了処理
            if ((XIsFinished) && (YIsFinished))
            {
                moveStatus = false;
                Stop = true;
                break;
            }

            TDrawing TDrawingChild;

            //PixelInset
            if (IncreaseXPoint)
            {
                //Xが未移動でXが移動完了していない場合
                if (XCenter < ResultX && !XIsFinished)
                {
                    // The last step is cut to the remaining distance so the center lands exactly
                    // on the target. For example, with a step of 2.5 and 1 pixel left, it moves 1.
                    // The next pass then sees no distance and finishes the axis.
                    MoveXPixel = Mathf.Min(MoveXPixel, ResultX - XCenter);	// 最後の一歩は目標まで
                    //X・WidthはIncreasePointで増やしてく
                    DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(DrawingInstance.GetComponent<GUITexture>().pixelInset.x + MoveXPixel,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.y,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.width,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.height);

                    // The GUIText offset is independent of the GUITexture rect, so it must be
                    // shifted by the same amount.
                    if (this.Type == DRAWING_TYPE.SETTEXT)
                    {
                        //SetTextのPixelOffsetを変更
                        DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(DrawingText.GetComponent<GUIText>().pixelOffset.x + MoveXPixel,
                                                                                      DrawingText.GetComponent<GUIText>().pixelOffset.y);
                    }

                    //輪郭取り部分の移動
                    if (WithBorder)
                    {
                        foreach (GameObject obj in BorderObjects)
                        {
                            obj.GetComponent<GUIText>().pixelOffset = new Vector2(obj.GetComponent<GUIText>().pixelOffset.x + MoveXPixel,
                                                                                  obj.GetComponent<GUIText>().pixelOffset.y);
                        }
                    }

                    //子要素の移動
                    if (WithChild)
                    {
                        // Each direct child listed by name is shifted by the same step, including
                        // its text and border objects. Children of those children are not walked
                        // here.
                        foreach (string child in ChildList)
                        {
                            TDrawingChild = drawingdb.Search(child);

                            TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.x + MoveXPixel,
                                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.y,
                                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.width,
                                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.height);

                            if (TDrawingChild.Type == DRAWING_TYPE.SETTEXT)
                            {
                                TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset.x + MoveXPixel,
                                                                                              TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset.y);

                                //輪郭取り部分の移動
                                if (TDrawingChild.BorderObjects != null)
                                {

                                    foreach (GameObject obj in TDrawingChild.BorderObjects)
                                    {
                                        obj.GetComponent<GUIText>().pixelOffset = new Vector2(obj.GetComponent<GUIText>().pixelOffset.x + MoveXPixel,
                                                                                              obj.GetComponent<GUIText>().pixelOffset.y);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Once the center reaches or passes the target, the axis stays finished for
                    // the rest of the move.
                    XIsFinished = true;
                }
            }
            else
            {
                //Xが未移動でXが移動完了していない場合
                if (XCenter > ResultX && !XIsFinished)
                {
                    // Mirrors the increasing case, with the step subtracted and cut to the
                    // remaining distance.
                    MoveXPixel = Mathf.Min(MoveXPixel, XCenter - ResultX);	// 最後の一歩は目標まで
                    //X・WidthはDecreaseをベースに計算する
                    DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(DrawingInstance.GetComponent<GUITexture>().pixelInset.x - MoveXPixel,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.y,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.width,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.height);

                    if (this.Type == DRAWING_TYPE.SETTEXT)
                    {
                        //SetTextのPixelOffsetを変更
                        DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(DrawingText.GetComponent<GUIText>().pixelOffset.x - MoveXPixel,
                                                                                      DrawingText.GetComponent<GUIText>().pixelOffset.y);
                    }

                    //輪郭取り部分の移動
                    if (WithBorder)
                    {
                        foreach (GameObject obj in BorderObjects)
                        {
                            obj.GetComponent<GUIText>().pixelOffset = new Vector2(obj.GetComponent<GUIText>().pixelOffset.x - MoveXPixel,
                                                                                  obj.GetComponent<GUIText>().pixelOffset.y);
                        }
                    }

                    //子要素の移動
                    if (WithChild)
                    {
                        foreach (string child in ChildList)
                        {
                            TDrawingChild = drawingdb.Search(child);

                            TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.x - MoveXPixel,
                                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.y,
                                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.width,
                                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.height);

                            if (TDrawingChild.Type == DRAWING_TYPE.SETTEXT)
                            {
                                TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset.x - MoveXPixel,
                                                                                              TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset.y);

                                //輪郭取り部分の移動
                                if (TDrawingChild.BorderObjects != null)
                                {

                                    foreach (GameObject obj in TDrawingChild.BorderObjects)
                                    {
                                        obj.GetComponent<GUIText>().pixelOffset = new Vector2(obj.GetComponent<GUIText>().pixelOffset.x - MoveXPixel,
                                                                                              obj.GetComponent<GUIText>().pixelOffset.y);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {

                    XIsFinished = true;
                }
            }

            // The Y axis is handled in the same pass as X, so diagonal moves advance both axes
            // each frame.
            if (IncreaseYPoint)
            {
                //Yが未移動でYが移動完了していない場合
                if (YCenter < ResultY && !YIsFinished)
                {
                    MoveYPixel = Mathf.Min(MoveYPixel, ResultY - YCenter);	// 最後の一歩は目標まで
                    //Y・HeightはIncreasePointで増やしてく
                    DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(DrawingInstance.GetComponent<GUITexture>().pixelInset.x,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.y + MoveYPixel,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.width,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.height);

                    if (this.Type == DRAWING_TYPE.SETTEXT)
                    {
                        //SetTextのPixelOffsetを変更
                        DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(DrawingText.GetComponent<GUIText>().pixelOffset.x,
                                                                                      DrawingText.GetComponent<GUIText>().pixelOffset.y + MoveYPixel);
                    }

                    //輪郭取り部分の移動
                    if (WithBorder)
                    {
                        foreach (GameObject obj in BorderObjects)
                        {
                            obj.GetComponent<GUIText>().pixelOffset = new Vector2(obj.GetComponent<GUIText>().pixelOffset.x,
                                                                                  obj.GetComponent<GUIText>().pixelOffset.y + MoveYPixel);
                        }
                    }

                    //子要素の移動
                    if (WithChild)
                    {
                        foreach (string child in ChildList)
                        {
                            TDrawingChild = drawingdb.Search(child);

                            TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.x,
                                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.y + MoveYPixel,
                                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.width,
                                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.height);

                            if (TDrawingChild.Type == DRAWING_TYPE.SETTEXT)
                            {
                                TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset.x,
                                                                                              TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset.y + MoveYPixel);
                                //輪郭取り部分の移動
                                if (TDrawingChild.BorderObjects != null)
                                {
                                    foreach (GameObject obj in TDrawingChild.BorderObjects)
                                    {
                                        obj.GetComponent<GUIText>().pixelOffset = new Vector2(obj.GetComponent<GUIText>().pixelOffset.x,
                                                                                              obj.GetComponent<GUIText>().pixelOffset.y + MoveYPixel);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {

                    YIsFinished = true;
                }
            }
            else
            {
                //Yが未移動でYが移動完了していない場合
                if (YCenter > ResultY && !YIsFinished)
                {
                    // Mirrors the increasing Y case, with the step subtracted.
                    MoveYPixel = Mathf.Min(MoveYPixel, YCenter - ResultY);	// 最後の一歩は目標まで
                    //Y・HeightはDecreaseをベースに計算する
                    DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(DrawingInstance.GetComponent<GUITexture>().pixelInset.x,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.y - MoveYPixel,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.width,
                                                                                     DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
                    if (this.Type == DRAWING_TYPE.SETTEXT)
                    {
                        //SetTextのPixelOffsetを変更
                        DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(DrawingText.GetComponent<GUIText>().pixelOffset.x,
                                                                                      DrawingText.GetComponent<GUIText>().pixelOffset.y - MoveYPixel);
                    }

                    //輪郭取り部分の移動
                    if (WithBorder)
                    {
                        foreach (GameObject obj in BorderObjects)
                        {
                            obj.GetComponent<GUIText>().pixelOffset = new Vector2(obj.GetComponent<GUIText>().pixelOffset.x,
                                                                                  obj.GetComponent<GUIText>().pixelOffset.y - MoveYPixel);
                        }
                    }

                    //子要素の移動
                    if (WithChild)
                    {
                        foreach (string child in ChildList)
                        {
                            TDrawingChild = drawingdb.Search(child);

                            TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.x,
                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.y - MoveYPixel,
                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.width,
                                                                                           TDrawingChild.DrawingInstance.GetComponent<GUITexture>().pixelInset.height);

                            if (TDrawingChild.Type == DRAWING_TYPE.SETTEXT)
                            {
                                TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset.x,
                                                                                              TDrawingChild.DrawingText.GetComponent<GUIText>().pixelOffset.y - MoveYPixel);
                                //輪郭取り部分の移動
                                if (TDrawingChild.BorderObjects != null)
                                {
                                    foreach (GameObject obj in TDrawingChild.BorderObjects)
                                    {
                                        obj.GetComponent<GUIText>().pixelOffset = new Vector2(obj.GetComponent<GUIText>().pixelOffset.x,
                                                                                              obj.GetComponent<GUIText>().pixelOffset.y - MoveYPixel);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {

                    YIsFinished = true;

                }
            }

            // A zero-second wait resumes on the next frame, so each pass is one frame.
            yield return new WaitForSeconds(0f);
        }
    }

    /// <summary>
    /// オブジェクトのフェード処理を行います。
    /// </summary>
    /// <param name="Transparent"></param>
    /// <param name="Speed"></param>
    /// <param name="SkipScript"></param>
    public void Fade(string Transparent, float Speed, bool SkipScript)
    {
        // The fade coroutine handle is not stored, so nothing in this class can stop a fade early.
        fadeStatus = true;
        StartCoroutine(FadeObject(Transparent, Speed, SkipScript));
    }

    /// <summary>
    /// Fade中でも次を実行できるようにする
    /// </summary>
    /// <param name="wait"></param>
    public void setFadeAsync(bool wait)
    {
        fadeWait = wait;
    }

    /// <summary>
    /// fadeWaitを返す
    /// </summary>
    /// <returns></returns>
    public bool getFadeAsync()
    {
        return fadeWait;
    }

    /// <summary>
    /// Fadeのステータス（終了か否か）を返す
    /// </summary>
    /// <returns></returns>
    public bool getStatusFade()
    {
        return fadeStatus;
    }

    public IEnumerator FadeObject(string Transparent, float Speed, bool SkipScript)
    {

        // The percentage is scaled to an alpha between 0 and 1. For example, "50%" or "５０％"
        // becomes 0.5. Text that cannot be parsed gives 0, which means fully transparent.
        float transparent = ParseFloat(Transparent);
        float speed = Speed;

        transparent = transparent / 100;

        // Only root elements pass the fade to their children. Each child runs its own coroutine
        // and keeps its own fadeStatus, and a child does not pass it further because its Parent is
        // set.
        if ((Parent == null) && (ChildList.Count > 0))
        {
            for (int i = 0; i < ChildList.Count; i++)
            {
                string ChildName = (string)ChildList[i];
                TDrawing ChildTDrawing = drawingdb.Search(ChildName);
                ChildTDrawing.Fade(Transparent, Speed, SkipScript);
            }
        }

        if (this.Type == DRAWING_TYPE.SETTEXT)
        {
            // For text, only the GUIText material's alpha fades, not the background GUITexture.
            // The RGB values are captured once at the start.
            Color color = DrawingText.GetComponent<GUIText>().material.color;
            float fluctuate = color.a - transparent;
            if (speed > 0)
            {

                // Each step changes alpha by the difference divided by speed times 10, and then
                // waits 0.1 s, so the fade lasts about speed seconds. Example: alpha 1 to 0.5 at
                // speed 2 gives steps of 0.025, which makes 20 steps over about 2 s. The Max clamp
                // stops exactly at the target so the loop ends.
                float fluctuateValue = fluctuate / speed / 10;

                if (fluctuate > 0)
                {
                    while (transparent < DrawingText.GetComponent<GUIText>().material.color.a)
                    {
                        DrawingText.GetComponent<GUIText>().material.color = new Color(color.r, color.g, color.b, Mathf.Max(transparent, DrawingText.GetComponent<GUIText>().material.color.a - fluctuateValue));
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                else
                {
                    // The difference is negative when fading in, so the step is negated to become
                    // positive. If alpha already equals the target, this loop does not run.
                    fluctuateValue = fluctuateValue * -1;
                    while (transparent > DrawingText.GetComponent<GUIText>().material.color.a)
                    {
                        DrawingText.GetComponent<GUIText>().material.color = new Color(color.r, color.g, color.b, Mathf.Min(transparent, DrawingText.GetComponent<GUIText>().material.color.a + fluctuateValue));
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
            else if (speed == 0 || !SkipScript)
            {
                DrawingText.GetComponent<GUIText>().material.color = new Color(color.r, color.g, color.b, transparent);
            }
        }
        else if ((this.Type == DRAWING_TYPE.SETIMAGE) || (this.Type == DRAWING_TYPE.OPENBASE))
        {
            // Base and image elements fade the GUITexture color with the same stepping as text.
            Color color = DrawingInstance.GetComponent<GUITexture>().color;
            float fluctuate = color.a - transparent;
            if (speed > 0)
            {
                float fluctuateValue = fluctuate / speed / 10;
                if (fluctuate > 0)
                {
                    while (transparent < DrawingInstance.GetComponent<GUITexture>().color.a)
                    {
                        DrawingInstance.GetComponent<GUITexture>().color = new Color(color.r, color.g, color.b, Mathf.Max(transparent, DrawingInstance.GetComponent<GUITexture>().color.a - fluctuateValue));
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                else
                {
                    fluctuateValue = fluctuateValue * -1;
                    while (transparent > DrawingInstance.GetComponent<GUITexture>().color.a)
                    {
                        DrawingInstance.GetComponent<GUITexture>().color = new Color(color.r, color.g, color.b, Mathf.Min(transparent, DrawingInstance.GetComponent<GUITexture>().color.a + fluctuateValue));
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
            else if (speed == 0 || !SkipScript)
            {
                DrawingInstance.GetComponent<GUITexture>().color = new Color(color.r, color.g, color.b, transparent);
            }
        }
        // Cleared for every type once this element's own fade ends, regardless of its children's
        // fades.
        fadeStatus = false; // フェード終了
    }

    private static float ParseFloat(string value)
    {
        string TransparentStr = value;

        // A full-width percent sign is first turned into '%', and everything from the last '%'
        // onward is then removed. For example, "50%" becomes "50".
        if (0 <= TransparentStr.IndexOf("％"))
        {
            TransparentStr = TransparentStr.Replace("％", "%");
        }

        int Index = TransparentStr.LastIndexOf("%");
        //"%"が見つかった場合のみ作用
        if (Index != -1)
        {
            //パーセントの削除
            TransparentStr = TransparentStr.Remove(Index);
        }
        //全角文字から半角文字への変換処理
        string ParseStr = string.Empty;
        // Full-width digits are mapped one by one to ASCII digits, and every other character is
        // kept. For example, "５０" becomes "50".
        for (int i = 0; i < TransparentStr.Length; i++)
        {
            if (TransparentStr[i] == '０')
            {
                ParseStr = ParseStr + "0";
            }
            else if (TransparentStr[i] == '１')
            {
                ParseStr = ParseStr + "1";
            }
            else if (TransparentStr[i] == '２')
            {
                ParseStr = ParseStr + "2";
            }
            else if (TransparentStr[i] == '３')
            {
                ParseStr = ParseStr + "3";
            }
            else if (TransparentStr[i] == '４')
            {
                ParseStr = ParseStr + "4";
            }
            else if (TransparentStr[i] == '５')
            {
                ParseStr = ParseStr + "5";
            }
            else if (TransparentStr[i] == '６')
            {
                ParseStr = ParseStr + "6";
            }
            else if (TransparentStr[i] == '７')
            {
                ParseStr = ParseStr + "7";
            }
            else if (TransparentStr[i] == '８')
            {
                ParseStr = ParseStr + "8";
            }
            else if (TransparentStr[i] == '９')
            {
                ParseStr = ParseStr + "9";
            }
            else
            {
                ParseStr = ParseStr + TransparentStr[i].ToString();
            }
        }

        TransparentStr = ParseStr;

        //曖昧さの除去
        float Result = 0;

        // Parsing uses the current culture's number format. Any failure gives 0.
        if (!float.TryParse(TransparentStr, out Result))
        {
            //floatにparseError処理
            Result = 0;
        }

        return Result;
    }

    public void Display(string Switch)
    {
        // Only the exact lowercase string "on" shows the element. Any other value hides it.
        bool Switcher = Switch == "on" ? true : false;
        // Stored so that children created later under an OPENBASE parent start with this
        // visibility.
        ActiveStatus = Switcher;
        DrawingInstance.GetComponent<GUITexture>().enabled = Switcher;
        if (this.Type == DRAWING_TYPE.SETTEXT)
        {
            DrawingText.GetComponent<GUIText>().enabled = Switcher;
            // Border effects are refreshed after the text is enabled or disabled so they match its
            // new state.
            DrawingHelper.DrawingAccessories.EffectToBorderElement(BorderObjects, DrawingText);
        }

        // Every direct child in ChildList gets the same visibility, whatever the parent's type.
        // Children of those children are not visited.
        if (ChildList != null)
        {
            foreach (string childname in ChildList)
            {
                TDrawing child = drawingdb.Search(childname);
                child.DrawingInstance.GetComponent<GUITexture>().enabled = Switcher;
                if (child.Type == DRAWING_TYPE.SETTEXT)
                {
                    child.DrawingText.GetComponent<GUIText>().enabled = Switcher;
                    DrawingHelper.DrawingAccessories.EffectToBorderElement(child.BorderObjects, child.DrawingText);
                }
            }
        }

    }

}
