/*
 * Shows one subtitle line styled by a SubtitleAttribute. Initialize creates a GUIText object with
 * a translucent GUITexture backdrop as its child, and SetSubtitleParameter and SetDialog supply
 * the style and the text. Update then runs a flag-driven chain: CalculationLayer measures the
 * active camera and converts the attribute values, SetValueLayer applies them, wraps the text and
 * optionally builds border copies, and Flush enables drawing. Each step sets the next step's flag,
 * so the whole chain can finish within one frame. LineNumberListner starts a countdown that hides
 * everything at zero. Off, On and Reset hide, re-enable or tear down the objects, and after Reset,
 * Initialize must run again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class TSubtitle : MonoBehaviour 
{
		/// <summary>
		/// Style source, replaced as a whole by SetSubtitleParameter and read again on every
		/// recalculation.
		/// </summary>
		private SubtitleAttribute SubtitleAttribute;
		private GameObject SubtitleText ;		
    	private GameObject SubtitleContainer;
        /// <summary>
        /// Pixel-space results of CalculationLayer, which SetValueLayer consumes.
        /// </summary>
        private CalculatedAtrributeValue CalculatedSubtitleAttributeValue;
		/// <summary>
		/// GUIText copies drawn behind the subtitle as an outline; they are destroyed whenever the
		/// text changes or is hidden, and rebuilt by SetValueLayer.
		/// </summary>
		[SerializeField]
		private List<GameObject> Border;
		/// <summary>
		/// Screen size by default, replaced by the active camera's pixel size in CalculationLayer.
		/// </summary>
		private float ScreenWidth;
		private float ScreenHeight;
		private float DisplayTime;
		private float TextAreaWidth;
		private float TextAreaHeight;
		/// <summary>
		/// Set by Initialize; SetDialog ignores text until it is true.
		/// </summary>
		private bool ExistSubtitleObject 	= false;
		/// <summary>
		/// Set by Off so that SetDialog will not start a new layout; cleared by On or by a repeat
		/// Initialize.
		/// </summary>
		private bool SWITCH_OFF 				= false;
		private bool START_UPDATE         = false;
		private bool START_TIMER 					= false;
		private bool SETVALUE_LAYER 			= false;
		private bool READY 								= false;
		private string Dialog;

    void Update ()
    {
			// Layout is also redone when the camera rectangle changes, so the subtitle follows a
			// viewport resize even without new text.
			if (START_UPDATE || 	tvmlengine.cameradb.CameraRectIsChanged){
				CalculationLayer();//設置値事前計算処理
			}
			
			if (SETVALUE_LAYER){
				SetValueLayer();//設置値設定処理
			}

			if (READY){
			    Flush();//描画処理
			}
			if (START_TIMER){
				Timer();
			}
    }

		public void SetDialog(string dialog){
			if (ExistSubtitleObject){
				Dialog = dialog;

				if (!START_UPDATE && !SWITCH_OFF){
					START_UPDATE	= true;
				}
				
				// A new dialog cancels a running countdown; LineNumberListner arms it again.
				if (START_TIMER){
					START_TIMER	= false;	
				}

				// Old borders go at once; SetValueLayer builds fresh ones for the new text if
				// borders are on.
				if (Border 	!=	null){
					foreach (GameObject o in Border){
						DestroyImmediate(o);
					}
				}
			}
 		}

		public void LineNumberListner(int LineNumber){
			if (LineNumber == 1 && !START_TIMER){
				float T	= System.Convert.ToInt16(SubtitleAttribute.Displaytime);
				// A negative display time such as -1 arms no countdown, so the subtitle stays
				// until something else hides it.
				if (T	> -1){
					DisplayTime		= T;
					START_TIMER		= true;
					START_UPDATE	= false;
				}
			}
			return;
		}

		public void SetSubtitleParameter(SubtitleAttribute subtitleattribute){
			SubtitleAttribute = subtitleattribute;
		}

		private void Timer(){
			DisplayTime	-= Time.deltaTime;
			// START_TIMER stays set, so after reaching zero the value is clamped and the hide
			// steps repeat each frame until SetDialog clears the flag; a display time of 3 at 60
			// fps lasts about 180 frames.
			if (DisplayTime <=	0){
				DisplayTime	=	0;
				
				if (SubtitleText != null){
	
					SubtitleText.GetComponent<GUIText>().enabled				=	false;
				}

				if (SubtitleContainer != null){
					SubtitleContainer.GetComponent<GUITexture>().enabled				=	false;
				}

				if (Border != null){
					foreach (GameObject o in Border){
						DestroyImmediate(o);
					}
				}
			}
		}

		void Start(){
			ScreenWidth = Screen.width;
			ScreenHeight = Screen.height;
		}

		public void Initialize(){
			if (!ExistSubtitleObject){
				SubtitleAttribute								=	new SubtitleAttribute();
				CalculatedSubtitleAttributeValue	=	new CalculatedAtrributeValue();

				SubtitleText				=	new GameObject();
				SubtitleText.name			=	"SubtitleText";
				SubtitleText.AddComponent<GUIText>();
				SubtitleText.transform.localScale					=	new Vector3(0.1f, 0.1f, 0);
				SubtitleText.transform.position				=	new Vector3(0, 0, 100);
				SubtitleText.GetComponent<GUIText>().anchor								=	TextAnchor.MiddleCenter;
				SubtitleText.GetComponent<GUIText>().alignment							=	TextAlignment.Center;
				SubtitleText.GetComponent<GUIText>().fontStyle							=	FontStyle.Normal;
				SubtitleText.GetComponent<GUIText>().text					=	null;
				SubtitleText.GetComponent<GUIText>().enabled				=	false;
		
				SubtitleContainer				=	new GameObject();
				SubtitleContainer.name			=	"SubtitleContainer";
				SubtitleContainer.AddComponent<GUITexture>();
				SubtitleContainer.GetComponent<GUITexture>().texture	=	(Texture2D)Resources.Load("Draw/clear");
				// With zero scale, the backdrop's size comes only from the pixelInset that
				// SetValueLayer assigns.
				SubtitleContainer.transform.localScale					=	new Vector3(0.0f, 0.0f, 0);
				SubtitleContainer.transform.position				=	new Vector3(0, 0, 1);
				SubtitleContainer.GetComponent<GUITexture>().enabled				=	false;
				// Together with the next lines this makes the backdrop black at 20% opacity.
				SubtitleContainer.GetComponent<GUITexture>().color								=	new Color32(0, 0, 0, 0);
				Color ccon																					=	SubtitleContainer.GetComponent<GUITexture>().color;
				ccon.a																									=	0.2f;
				SubtitleContainer.GetComponent<GUITexture>().color								=	ccon;
				// Parenting the backdrop under the text makes it move with the text object.
				SubtitleContainer.transform.parent												=	SubtitleText.transform;
				ExistSubtitleObject																=	true;
			}else if (SWITCH_OFF){
				SWITCH_OFF = false;
			}
		}

		private void CalculationLayer(){
			// Without text, START_UPDATE stays set, so the layout is retried every frame until a
			// dialog arrives.
			if(string.IsNullOrEmpty(Dialog)){
				return;
			}
			START_UPDATE = false;

			TCamera Cam = tvmlengine.cameradb.getActiveCamera();
			if(Cam != null){
				ScreenWidth = Cam.GetComponent<Camera>().pixelWidth;
				ScreenHeight = Cam.GetComponent<Camera>().pixelHeight;
			}

			// Backslashes become forward slashes for Resources.Load, so "a\b" becomes "a/b".
			string convertedFontName = Regex.Replace(SubtitleAttribute.Font, @"\\", "/");
			Font font = (Font)Resources.Load(convertedFontName, typeof(Font));
			if(font != null){
				SubtitleText.GetComponent<GUIText>().font						=	font;
				SubtitleText.GetComponent<GUIText>().material			=	null;
			} else if (SubtitleAttribute.Font != "$" && SubtitleAttribute.Font == string.Empty){
				SubtitleText.GetComponent<GUIText>().font						=	null;
				SubtitleText.GetComponent<GUIText>().material			=	null;
			}

			// The text area is computed first because the font size below is derived from
			// TextAreaHeight.
			DrawingHelper.DrawingAccessories.GetPlaneSize(SubtitleAttribute.Width, SubtitleAttribute.Height, ScreenWidth,
																ScreenHeight, out TextAreaWidth, out TextAreaHeight);

			DrawingHelper.DrawingAccessories.GetXYPosition(SubtitleAttribute.X, SubtitleAttribute.Y, ScreenWidth,
																ScreenHeight, out CalculatedSubtitleAttributeValue.X, out CalculatedSubtitleAttributeValue.Y);
			
			CalculatedSubtitleAttributeValue.ColorWithTone	=	DrawingHelper.DrawingAccessories.GetColor(SubtitleAttribute.Color);
			CalculatedSubtitleAttributeValue.FontSize		=	DrawingHelper.DrawingAccessories.GetFontSize(SubtitleAttribute.FontSize, TextAreaHeight);
			CalculatedSubtitleAttributeValue.BorderColor		=	DrawingHelper.DrawingAccessories.GetColor(SubtitleAttribute.BorderColor);

			SETVALUE_LAYER	= true;
		}

		private void SetValueLayer(){
			SETVALUE_LAYER	= false;
			if(SubtitleText == null){
				return;
			}
			
			SubtitleText.GetComponent<GUIText>().fontSize					=	CalculatedSubtitleAttributeValue.FontSize;
			SubtitleText.GetComponent<GUIText>().material.color				=	CalculatedSubtitleAttributeValue.ColorWithTone;
			SubtitleText.GetComponent<GUIText>().pixelOffset				= 	new Vector2(CalculatedSubtitleAttributeValue.X, CalculatedSubtitleAttributeValue.Y);
			
			// Wrapping measures the live GUIText, so the font and size must already be applied;
			// the wrapped result then replaces the measuring text.
			SubtitleText.GetComponent<GUIText>().text						=	FormatText(Dialog, TextAreaWidth, TextAreaHeight);
			// The backdrop inset copies the wrapped text's screen rect, so it covers the drawn
			// text.
			SubtitleContainer.GetComponent<GUITexture>().pixelInset			=	SubtitleText.GetComponent<GUIText>().GetScreenRect();
			
			// The value is trimmed before comparing, so " on " also matches.
			if (SubtitleAttribute.Border.Trim() == "on"){
				// Earlier copies are destroyed first so repeated layouts do not stack outlines.
				if (Border	!=	null){
					foreach (GameObject o in Border){
						DestroyImmediate(o);
					}
				}
				Border 					=	DrawingHelper.DrawingAccessories.CreateBorderObject(System.Convert.ToInt16(SubtitleAttribute.BorderWidth),
																				"Subtitle", CalculatedSubtitleAttributeValue.X, 
																				CalculatedSubtitleAttributeValue.Y, CalculatedSubtitleAttributeValue.BorderColor);
				string convertedFontName = Regex.Replace(SubtitleAttribute.Font, @"\\", "/");
				Font font = (Font)Resources.Load(convertedFontName, typeof(Font));
				// Each copy gets the subtitle's wrapped text, size and alignment, but the border
				// colour.
				foreach (GameObject b in Border){
					if(font != null){
						b.GetComponent<GUIText>().font	=	font;
						b.GetComponent<GUIText>().material			=	null;
					}
					b.GetComponent<GUIText>().text						=	SubtitleText.GetComponent<GUIText>().text;
					b.GetComponent<GUIText>().fontSize					=	CalculatedSubtitleAttributeValue.FontSize;
					b.GetComponent<GUIText>().anchor					=	TextAnchor.MiddleCenter;
					b.GetComponent<GUIText>().alignment					=	TextAlignment.Center;
					b.GetComponent<GUIText>().material.color			=	CalculatedSubtitleAttributeValue.BorderColor;
				}
			}
			READY	= true;
		}

		private void Flush(){
			SETVALUE_LAYER	=	false;
			READY			=	false;
			
			SubtitleText.GetComponent<GUIText>().enabled			=	true;
			
			// The backdrop is shown only when borders are "off"; with borders on, the copies take
			// its place.
			if (SubtitleAttribute.Border.Trim() == "off"){
				SubtitleContainer.GetComponent<GUITexture>().enabled	=	true;
			}
		}

		/// <summary>
		/// Greedy per-character wrap. After each character it measures the live GUIText, and while
		/// that width stays under TextAreaWidth minus 10 pixels the character is appended;
		/// otherwise a newline goes before it and the measuring text restarts empty. With a
		/// 300-pixel area, a break comes once the measured line reaches 290. Returns null for null
		/// or empty input.
		/// </summary>
		private string FormatText(string Text, float textAreaWidth, float textAreaHeight)
		{
			if (string.IsNullOrEmpty(Text)){
				return null;
			}
			
			string	Ret			=   string.Empty;

			Text					=	Text.Trim();
			SubtitleText.GetComponent<GUIText>().text	=	null;

			for (int i = 0; i < Text.Length; i++){
				if (SubtitleText.GetComponent<GUIText>().GetScreenRect().width < TextAreaWidth -10){
					SubtitleText.GetComponent<GUIText>().text	+= Text[i];
					Ret					+= Text[i];
				}else{
					Ret					+=	"\n" 	+ Text[i];
					SubtitleText.GetComponent<GUIText>().text	= null;
				}
			}
			return	Ret;
		}


		public void On(){
			SWITCH_OFF = false;
		}

		
		/// <summary>
		/// Clearing Dialog also makes CalculationLayer return early, so a camera change cannot
		/// redraw the hidden subtitle.
		/// </summary>
		public void Off(){
			Dialog	= string.Empty;

			SWITCH_OFF = true;
			if (SubtitleText != null){
				SubtitleText.GetComponent<GUIText>().enabled			=	false;
			}
			if (SubtitleContainer != null){
				SubtitleContainer.GetComponent<GUITexture>().enabled	=	false;
			}
			if (Border != null){
				foreach (GameObject o in Border){
					DestroyImmediate(o);
				}
			}
		}

        /// <summary>
        /// Destroys both objects and drops the attribute data; Initialize must run before SetDialog
        /// accepts text again.
        /// </summary>
        public void Reset()
        {
			DestroyImmediate(SubtitleText.GetComponent<GUIText>());
			DestroyImmediate(SubtitleText);
			DestroyImmediate(SubtitleContainer);
			SubtitleText	=	null;
			SubtitleContainer	=	null;
			CalculatedSubtitleAttributeValue	=	null;
			SubtitleAttribute	=	null;
			ExistSubtitleObject = false;
			Dialog		= string.Empty;
			if (Border != null){
				foreach (GameObject o in Border){
					DestroyImmediate(o);
				}
			}
        }
		 /// <summary>
		 /// Applied to the text and its backdrop; the backdrop, being a child, gets the layer
		 /// twice.
		 /// </summary>
		 public void SetLayerName(string layername)
    {
        int newLayer = LayerMask.NameToLayer(layername);
        
        this.SetLayerRecursively(SubtitleText, newLayer);
        this.SetLayerRecursively(SubtitleContainer, newLayer);
    }

    /// <summary>
    /// Depth-first walk that sets the layer on obj and every descendant; a null obj just returns.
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
