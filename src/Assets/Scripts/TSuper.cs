/*
 * Displays one rich-text caption. initialize creates a hidden GUIText, and SuperOn sets its text,
 * places it by percentage offsets from the centre and shrinks the font until it fits. SuperOff
 * clears the caption, SetViewPortRect narrows the area used for placement and fitting, deleteAll
 * destroys the object, and SetLayerName moves it to a render layer.
 */
using UnityEngine;

/// <summary>
/// 文字スーパー用
/// HTMLタグが使用可能
/// </summary>
public class TSuper : MonoBehaviour {

  [HideInInspector]
  public bool isActive;


  private GameObject superObj;

  //változók
  private GUIText guiTextComp = new GUIText();

  /// <summary>
  /// Full screen size at first; SetViewPortRect rescales these.
  /// </summary>
  private float screenWidth;
  private float screenHeight;

  void Awake() {
    this.screenWidth = Screen.width;
    this.screenHeight = Screen.height;
  }

  /**
   * 初期化用メソッド
   * 使用前に必ず呼ぶこと
   */
  public void initialize() {
    //スーパー用オブジェクト生成
    this.superObj = new GameObject();
    this.superObj.transform.localPosition = new Vector3(0, 0, 100);
    this.superObj.AddComponent(typeof(GUIText));

    //GUITextからコンポーネント取得
    this.guiTextComp = this.superObj.GetComponent<GUIText>();
    this.guiTextComp.anchor = TextAnchor.MiddleCenter;
    this.guiTextComp.alignment = TextAlignment.Center;
    this.guiTextComp.fontSize = 16;  //フォントサイズ
    this.guiTextComp.richText = true;//リッチテキスト有効

    this.guiTextComp.text = string.Empty;//表示テキスト

    this.superObj.name = "SuperObj";//オブジェクト名
    this.guiTextComp.enabled = false;//描画オフ
    //スーパーのアクティブ状態
    this.isActive = false;

  }

  /// <summary>
  /// Width and height are viewport fractions: 0.5 on a 1920-pixel screen gives 960.
  /// </summary>
  public void SetViewPortRect(float width, float height) {
    this.screenWidth = Screen.width * width;
    this.screenHeight = Screen.height * height;
  }

  /**
   * スーパー削除用メソッド
   */
  public void deleteAll() {
    this.guiTextComp = null;
    GameObject.Destroy(this.superObj);
    this.superObj = null;
  }

  public void SuperOn(float kx, float ky, string ktext) {
    this.guiTextComp.text = ktext;

    //座標変換
    float px;
    float py;
    ConvertXY(kx, ky, out px, out py);

    //スーパーの座標を指定する
    this.guiTextComp.pixelOffset = new Vector2(px, py);

    //文字サイズ
    this.guiTextComp.fontSize = 50;//フォントサイズ(文字の大きさ)

    //スクリーンに表示しきれないほど大きすぎないように自動調整
    for (int i = this.guiTextComp.fontSize; i > 0; i--) {
      this.guiTextComp.fontSize = i;
      Rect r = this.guiTextComp.GetScreenRect();
      if (this.screenWidth * 0.9f > r.width) {
        break;
      }
    }

    //スーパーをアクティブにする
    this.isActive = true;
    this.guiTextComp.enabled = true;//描画オン (initialize でオフにしたまま)
  }

  /// <summary>
  /// Text and position are reset, but the component stays enabled.
  /// </summary>
  public void SuperOff() {
    this.guiTextComp.pixelOffset = new Vector2(0, 0);
    this.guiTextComp.text = string.Empty;//表示テキスト

    this.isActive = false;
  }

  /// <summary>
  /// kx and ky are percentages from the centre: with a width of 800 and kx 25, px is 400 + 200 =
  /// 600.
  /// </summary>
  private void ConvertXY(float kx, float ky, out float px, out float py) {

    px = 0;
    py = 0;

    kx *= 0.01f;
    ky *= 0.01f;

    px = screenWidth / 2 + screenWidth * kx;
    py = screenHeight / 2 + screenHeight * ky;
  }

  public void SetLayerName(string layername)
  {
    int newLayer = LayerMask.NameToLayer(layername);
        
    this.SetLayerRecursively(this.superObj, newLayer);
  }
    
  /// <summary>
  /// Depth-first walk that sets the layer on obj and all descendants; a null obj just returns.
  /// </summary>
  private void SetLayerRecursively(GameObject obj, int newLayer)
  {
    if (null == obj)
      {
	return;
      }
        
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
}
