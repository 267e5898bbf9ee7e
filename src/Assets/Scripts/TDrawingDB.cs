/*
 * Keeps every on-screen drawing (base panels, images and texts) in one list, creates and replaces
 * drawings by name, stacks them by layer and lays them out against the screen. OpenBase, SetText
 * and SetImage all funnel into CreateNewDrawing. It packs the strings into the shared
 * DrawingAttribute field, removes any drawing with the same name, builds a TDrawing component on
 * one hidden generator object and appends it to DrawingServer. LatestLayerID is shared by
 * AttributePacker and LayerArranger to hand out the next layer. UpdateServer recomputes each
 * drawing's pixel rectangle, while Delete and Reset destroy the created game objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DrawingHelper;

public class TDrawingDB : MonoBehaviour
{
	/// <summary>
	/// Hidden game object that carries every TDrawing component added by CreateNewDrawing.
	/// </summary>
	GameObject TDrawingGenerator = null;
	
	/// <summary>
	/// Scratch attributes written by AttributePacker and read right after by CreateNewDrawing; each
	/// call replaces it.
	/// </summary>
	DrawingAttributes DrawingAttribute = null;
	
	/// <summary>
	/// Highest layer value seen so far. AttributePacker uses it as the base for automatic layer
	/// numbers, and LayerArranger may raise it.
	/// </summary>
	float LatestLayerID = 0;
	
	/// <summary>
	/// Layer name passed to every new TDrawing; changed only through SetLayerName.
	/// </summary>
	string _layername = "Default";

	/// <summary>
	/// All live drawings in creation order; null until Awake runs initialize.
	/// </summary>
	public List<TDrawing> DrawingServer = null;
	
	void Awake()
	{
		initialize();
	}
	
	/// <summary>
	/// Width and Height are fractions of the screen: on a 1920-pixel wide screen, Width 0.5 gives a
	/// 960-pixel layout area. Drawings with a parent take size and position from the parent's
	/// current pixelInset. A parent is appended before its children, so its rectangle is normally
	/// refreshed first in this loop.
	/// </summary>
	public void UpdateServer(float Width, float Height)
	{
		float width, height, x, y;

		float drawingserverwidth = Screen.width * Width;
		float drawingserverheight = Screen.height * Height;
		foreach (TDrawing tdrawing in DrawingServer)
		{
			// A base panel gets its size, then its position, then a shift by the reference mode,
			// all measured against the layout area.
			if (tdrawing.Type == DRAWING_TYPE.OPENBASE)
			{
				DrawingAccessories.GetPlaneSize(tdrawing.DA.width, tdrawing.DA.height, drawingserverwidth, drawingserverheight, out width, out height);
				DrawingAccessories.GetXYPosition(tdrawing.DA.x, tdrawing.DA.y, drawingserverwidth, drawingserverheight, out x, out y);
				DrawingAccessories.GetRefmode(x, y, width, height, tdrawing.DA.refmode, out x, out y);
				tdrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect (x, y, width, height);
			}
			if (tdrawing.Type == DRAWING_TYPE.SETIMAGE)
			{
				if (tdrawing.Parent == null)
				{
					DrawingAccessories.GetPlaneSize(tdrawing.DA.width, tdrawing.DA.height, drawingserverwidth, drawingserverheight, out width, out height);
				}
				else
				{
					//親がいればその幅で計算
					DrawingAccessories.GetPlaneSize(tdrawing.DA.width, tdrawing.DA.height, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height, out width, out height);
				}
				
				if (tdrawing.Parent == null)
				{
					DrawingAccessories.GetXYPosition(tdrawing.DA.x, tdrawing.DA.y, drawingserverwidth, drawingserverheight, out x, out y);
				}
				else
				{
					DrawingAccessories.GetXYPositionOnParent(tdrawing.DA.x, tdrawing.DA.y, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.x, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.y, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height, out x, out y);				
				}
				
				// Aspect may adjust the size from the texture before the rectangle is written.
				DrawingAccessories.GetAspect(tdrawing.DA.aspect, width, height, tdrawing.Texture, out width, out height);
				tdrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(x, y, width, height);
				
				// Reference-mode and alignment shifts are applied to the position. A child aligns
				// inside its parent's X, Y, Width and Height rather than inside the layout area.
				DrawingAccessories.GetRefmode(x, y, width, height, tdrawing.DA.refmode, out x, out y);
				if(tdrawing.Parent == null)
					DrawingAccessories.GetImageAlign(tdrawing.DA.align, x, y, width, height, drawingserverwidth, drawingserverheight, out x, out y);
				else
					DrawingAccessories.GetImageAlignOnParent(tdrawing.DA.align, x, y, width, height, tdrawing.Parent.Width, tdrawing.Parent.Height, tdrawing.Parent.X, tdrawing.Parent.Y, out x, out y);
				
				tdrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(x, y, width, height);
			}
			// Text drawings keep their previous layout when the computed box is under 10 pixels
			// tall or has no width.
			if (tdrawing.Type == DRAWING_TYPE.SETTEXT)
			{
				float pixel_offset_x = 0.0f;
				float pixel_offset_y = 0.0f;
				
				TextAnchor anchor;
				Color color;
				string tempstr = string.Empty;
				ArrayList borderobjects;
				if (tdrawing.Parent == null)
				{
					DrawingAccessories.GetPlaneSize(tdrawing.DA.width, tdrawing.DA.height, drawingserverwidth, drawingserverheight, out width, out height);
				}
				else
				{
					//親がいればその幅で計算(テキストは複数行に対応するため、高さ制限はしない)
					DrawingAccessories.GetPlaneSize(tdrawing.DA.width, tdrawing.DA.height, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height, out width, out height);
				}
				
				if (tdrawing.Parent == null)
				{
					DrawingAccessories.GetXYPosition(tdrawing.DA.x, tdrawing.DA.y, drawingserverwidth, drawingserverheight, out x, out y);
				}
				else
				{
					DrawingAccessories.GetXYPositionOnParent(tdrawing.DA.x, tdrawing.DA.y, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.x, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.y, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, tdrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height, out x, out y);				
				}
				
				if (height >= 10.0f && width > 0.0f)
				{
					DrawingAccessories.GetRefmode(x, y, width, height, tdrawing.DA.refmode, out x, out y);
					tdrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(x, y, width, height);
	
					tdrawing.DrawingText.GetComponent<GUIText>().text = tdrawing.DA.text;
					DrawingAccessories.GetAlign(tdrawing.DA.align, x, y, width, height, out pixel_offset_x, out pixel_offset_y,out anchor);
					tdrawing.DrawingText.GetComponent<GUIText>().anchor = anchor;
					tdrawing.DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(pixel_offset_x, pixel_offset_y);
					
					DrawingAccessories.GetColorWithTone(tdrawing.DA.basecolor, tdrawing.DA.halftone, out color);
					tdrawing.DrawingInstance.GetComponent<GUITexture>().color = color;
					
					// GetTextWithAttribute and GetOverText may each hand back a different text
					// object, which replaces DrawingText.
					DrawingAccessories.GetTextWithAttribute(tdrawing.DA.text, tdrawing.DrawingText, tdrawing.DrawingInstance, ref tempstr, out tdrawing.DrawingText, out borderobjects);
					DrawingAccessories.GetOverText(tdrawing.DA.overtext, tdrawing.DrawingText, tdrawing.DrawingInstance, out tdrawing.DrawingText);

					// Border objects from the last layout are destroyed before the new ones from
					// GetTextWithAttribute take their place, so repeated updates do not pile them
					// up.
					foreach(GameObject go in tdrawing.BorderObjects)
					{
						DestroyImmediate(go);
					}
					tdrawing.BorderObjects.Clear();
					
					DrawingAccessories.EffectToBorderElement(borderobjects, tdrawing.DrawingText);
					tdrawing.BorderObjects = borderobjects;
				}
			}
		}
	}

	/// <summary>
	/// Called from Awake so the list and generator exist before any Controller call.
	/// </summary>
	void initialize()
	{
		DrawingServer = new List<TDrawing>();
		TDrawingGenerator = new GameObject("TDrawingGenerator");
		TDrawingGenerator.hideFlags = HideFlags.HideInHierarchy;
	}
	
	/// <summary>
	/// Linear scan returning the first drawing with this exact name, or null if none matches.
	/// </summary>
	public TDrawing Search(string Name)
	{
		for(int i = 0; i < DrawingServer.Count; i++)
		{
			if(DrawingServer[i].Name == Name)
			{
				return DrawingServer[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Removes the first drawing named DrawingName so a new one can take the name. Its children go
	/// first through Delete, then its game objects, its entry in the parent's ChildList, the
	/// component and finally the list slot.
	/// </summary>
	void CheckDuplicatedName(string DrawingName)
	{
		int duplicated = -1;
		
		if(DrawingServer != null)
		{
			for(int i = 0; i < DrawingServer.Count; i++)
			{
				if(DrawingServer[i].Name == DrawingName)
				{
					duplicated = i;
					break;
				}
			}
		
			if(duplicated != -1)
			{
				//子要素も削除
				foreach(string child in DrawingServer[duplicated].ChildList.ToArray())
				{
					// The loop iterates over a copy because Delete removes each child's name from
					// this ChildList.
					Delete(child);
				}
				DestroyImmediate(DrawingServer[duplicated].DrawingInstance);
				if(DrawingServer[duplicated].Type == DRAWING_TYPE.SETTEXT)
				{
					DestroyImmediate(DrawingServer[duplicated].DrawingText);
					if(DrawingServer[duplicated].BorderObjects.Count > 0)
					{
						foreach(GameObject border in DrawingServer[duplicated].BorderObjects)
						{
							DestroyImmediate(border);
						}
						DrawingServer[duplicated].BorderObjects.Clear();
					}
				}
				if(DrawingServer[duplicated].Parent != null)
				{
					DrawingServer[duplicated].Parent.ChildList.Remove(DrawingName);
				}
				DestroyImmediate(DrawingServer[duplicated]);
				DrawingServer.RemoveAt(duplicated);
			}
		}
	}
	
	/// <summary>
	/// True when any drawing already holds this layer number; children count too.
	/// </summary>
	bool CheckDuplicatedID(float CurrentLayerID)
	{
		foreach(TDrawing currentdrawing in DrawingServer)
		{
			if(currentdrawing.LayerID == CurrentLayerID)
			{
				return true;
			}
		}
		return false;
	}

	// Controlerから呼ばれる
	public void OpenBase(string Name, string X, string Y, string Refmode, string Height, string Width, string Layer, string Color)
	{
		// Only a base panel takes Layer and Color, and it never has a parent.
		CreateNewDrawing(Name, null, null, null, X, Y, Refmode, Height, Width, Layer, null, null, null, null, Color, null, null, DRAWING_TYPE.OPENBASE);		
	}
	
	public void SetText(string Name, string Text, string Parent, string X, string Y, string Refmode, string Height, string Width, string Align, string Overtext, string Language, string Basecolor, string Halftone)
	{
		// No Layer is passed, so a text without a found parent is placed one above LatestLayerID.
		CreateNewDrawing(Name, null, Text, Parent, X, Y, Refmode, Height, Width, null, Align, null, Overtext, Language, null, Basecolor, Halftone, DRAWING_TYPE.SETTEXT);
	}
	
	public void SetImage(string Name, string FileName, string Parent, string X, string Y, string Refmode, string Height, string Width, string Align, string Aspect)
	{
		CreateNewDrawing(Name, FileName, null, Parent, X, Y, Refmode, Height, Width, null, Align, Aspect, null, null, null, null, null, DRAWING_TYPE.SETIMAGE);
	}	
	
	/// <summary>
	/// A Parent name that matches no drawing is dropped, making the new drawing top level.
	/// </summary>
	public void CreateNewDrawing(
	   string Name, string Filename, string Text, string Parent,
	   string X, string Y, string Refmode, string Height, string Width, string Layer,
	   string Align, string Aspect, string OverText, string Language, string Color,
	   string BaseColor, string Halftone, DRAWING_TYPE Type)
	{
		TDrawing Drawing;
		TDrawing ParentDrawing = null;
		
		//Parentが存在しないなら、nullに初期化
		if(!string.IsNullOrEmpty(Parent))
		{
			ParentDrawing = Search(Parent);
		}
		if(ParentDrawing == null)
		{
			Parent = null;
		}
		
		// Writes the shared DrawingAttribute field that Initialize reads below.
		AttributePacker(Name, Filename, Text, Parent, X, Y, Refmode,
		                Height, Width, Layer, Align, Aspect, OverText, Language,
		                Color, BaseColor, Halftone, Type); //global

		//同名レイヤーは削除
		CheckDuplicatedName(Name);
		
		// The same-named drawing was removed just above, so Search later finds this one. Every
		// TDrawing is a component on the single generator object.
		Drawing = TDrawingGenerator.AddComponent<TDrawing>().Initialize(DrawingAttribute, ParentDrawing, _layername);
		Drawing.drawingdb = this;
		
		// Only top-level drawings shift others on a layer clash and can raise LatestLayerID. The
		// new drawing is not yet in DrawingServer, so LayerArranger leaves it where it is.
		if(!Drawing.IsChild)
		{
			LayerArranger(Drawing.Name, Drawing.LayerID);

			if(Drawing.LayerID > LatestLayerID)
			{
				LatestLayerID = Drawing.LayerID;
			}
		}
		
		DrawingServer.Add(Drawing);
	}
	
	public void SetLayerName(string layername)
	{
		_layername = layername;
	}
	
	/// <summary>
	/// On a layer clash, every top-level drawing at or above CurrentLayerID moves one unit further
	/// along z, together with its text, borders and child drawings. Example: with drawings on
	/// layers 2 and 3, a new drawing on layer 2 pushes both existing ones back by 1.
	/// </summary>
	public void LayerArranger(string CurrentDrawingName, float CurrentLayerID)
	{
		if(CheckDuplicatedID(CurrentLayerID))
		{
			for(int i = 0; i < DrawingServer.Count; i++)
			{
				TDrawing drawingelem = DrawingServer[i];
				//Do not calclate Child Object
				if(drawingelem.IsChild)
				{
					continue;
				}
				//list the objects with layerID higher then the required one
				if(drawingelem.LayerID >= CurrentLayerID)
				{
					//initialize the required z-axis
					float currentzaxis = drawingelem.DrawingInstance.transform.position.z + 1.0f;
					drawingelem.DrawingInstance.transform.position = new Vector3(0.0f, 0.0f, currentzaxis);
					if(drawingelem.Type == DRAWING_TYPE.SETTEXT)
					{
						drawingelem.DrawingText.transform.position = new Vector3(0.0f, 0.0f, drawingelem.DrawingText.transform.position.z + 1.0f);
						if(drawingelem.BorderObjects.Count > 0)
						{
							foreach(GameObject border in drawingelem.BorderObjects)
							{
								border.transform.position = new Vector3(0.0f, 0.0f, border.transform.position.z + 1.0f);
							}
						}
					}
					if(drawingelem.ChildList.Count > 0)
					{
						foreach(string child in drawingelem.ChildList)
						{
							drawingelem = Search(child);
							drawingelem.DrawingInstance.transform.position = new Vector3(0.0f, 0.0f, drawingelem.DrawingInstance.transform.position.z + 1.0f);
							if(drawingelem.Type == DRAWING_TYPE.SETTEXT)
							{
								drawingelem.DrawingText.transform.position = new Vector3(0.0f, 0.0f, drawingelem.DrawingText.transform.position.z + 1.0f);
								if(drawingelem.BorderObjects.Count > 0)
								{
									foreach(GameObject border in drawingelem.BorderObjects)
									{
										border.transform.position = new Vector3(0.0f, 0.0f, border.transform.position.z + 1.0f);
									}
								}
							}
						}
					}
					// LatestLayerID may be raised to this z value, so later automatic layers start
					// above it.
					if(currentzaxis > LatestLayerID)
					{
						LatestLayerID = currentzaxis;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only the fields that belong to Type are copied; the rest stay null.
	/// </summary>
	void AttributePacker(string Name, string Filename, string Text, string Parent,
	                     string X, string Y, string Refmode, string Height, string Width, string Layer,
	                     string Align, string Aspect, string OverText, string Language, string Color,
	                     string BaseColor, string Halftone, DRAWING_TYPE Type)
	{
		DrawingAttribute = new DrawingAttributes();
		
		if(Type == DRAWING_TYPE.OPENBASE)
		{
			DrawingAttribute.name = Name;
			DrawingAttribute.x = X;
			DrawingAttribute.y = Y;
			DrawingAttribute.refmode = Refmode;
			DrawingAttribute.height = Height;
			DrawingAttribute.width = Width;
			DrawingAttribute.layer = Layer;
			DrawingAttribute.color = Color;
			DrawingAttribute.type = Type;
		}
		
		if(Type == DRAWING_TYPE.SETTEXT)
		{
			DrawingAttribute.name = Name;
			DrawingAttribute.text = Text;
			DrawingAttribute.parent = Parent;
			DrawingAttribute.x = X;
			DrawingAttribute.y = Y;
			DrawingAttribute.refmode = Refmode;
			DrawingAttribute.height = Height;
			DrawingAttribute.width = Width;
			DrawingAttribute.align = Align;
			DrawingAttribute.overtext = OverText;
			DrawingAttribute.language = Language;
			DrawingAttribute.basecolor = BaseColor;
			DrawingAttribute.halftone = Halftone;
			DrawingAttribute.type = Type;
		}
		
		if(Type == DRAWING_TYPE.SETIMAGE)
		{
			DrawingAttribute.name = Name;
			DrawingAttribute.filename = Filename;
			DrawingAttribute.parent = Parent;
			DrawingAttribute.x = X;
			DrawingAttribute.y = Y;
			DrawingAttribute.refmode = Refmode;
			DrawingAttribute.height = Height;
			DrawingAttribute.width = Width;
			DrawingAttribute.align = Align;
			DrawingAttribute.aspect = Aspect;
			DrawingAttribute.type = Type;
		}
		
		// A missing, non-numeric, zero or negative Layer counts as unspecified. In that case a
		// top-level drawing gets (int)LatestLayerID + 1 (so 3 gives 4), while a child keeps
		// LayerID 0.
		int layerNumber = 0;
		int.TryParse(Layer, out layerNumber);
		
		if((layerNumber <= 0) || Layer == null)
		{
			if(string.IsNullOrEmpty(Parent))
			{
				// 普通に指定がないときは、+1したレイヤになる
				DrawingAttribute.LayerID = (int)LatestLayerID + 1;
			}
		}
		else
		{
			// レイヤーが指定されているときはそのまま代入するだけ
			int.TryParse(Layer, out DrawingAttribute.LayerID);
		}
	}

	/// <summary>
	/// Destroys every drawing's game objects and component, then empties the list; LatestLayerID is
	/// kept.
	/// </summary>
	public void Reset()
	{
		if(DrawingServer.Count <= 0)
		{
			return;
		}
		
		foreach(TDrawing elem in DrawingServer)
		{
			DestroyImmediate(elem.DrawingInstance);
			if(elem.Type == DRAWING_TYPE.SETTEXT)
			{
				DestroyImmediate(elem.DrawingText);
				if(elem.BorderObjects != null)
				{
					foreach(GameObject childelem in elem.BorderObjects)
					{
						DestroyImmediate(childelem);
					}
				}
			}
			DestroyImmediate(elem);
		}
		
		DrawingServer.Clear();
		
		return;
	}

	/// <summary>
	/// Finds the drawing by name (the last match if names repeat) and its direct children, destroys
	/// their game objects and components, then drops them from the list. Nothing happens when the
	/// name is not found.
	/// </summary>
	public void Delete(string name)
	{
		if(DrawingServer.Count == 0)
		{
			return;
		}
		
		int deletedrawing = -1;
		ArrayList deletedrawing_child = new ArrayList();
		
		for(int i = 0; i < DrawingServer.Count; i++)
		{
			if(DrawingServer[i].Name == name)
			{
				deletedrawing = i;
			}
			else if(DrawingServer[i].Parent != null)
			{
				if(DrawingServer[i].Parent.Name == name)
				{
					deletedrawing_child.Add(i);
				}
			}
		}
		
		if(deletedrawing != -1)
		{
			foreach(int index in deletedrawing_child)
			{
				DestroyImmediate(DrawingServer[index].DrawingInstance);
				if(DrawingServer[index].Type == DRAWING_TYPE.SETTEXT)
				{
					DestroyImmediate(DrawingServer[index].DrawingText);
					if(DrawingServer[index].BorderObjects != null)
					{
						foreach(GameObject childelem in DrawingServer[index].BorderObjects)
						{
							DestroyImmediate(childelem);
						}
					}
				}
				DestroyImmediate(DrawingServer[index]);
				// Slots are nulled rather than removed so the collected indexes stay valid until
				// the sweep below.
				DrawingServer[index] = null;
			}
			
			DestroyImmediate(DrawingServer[deletedrawing].DrawingInstance);
			if(DrawingServer[deletedrawing].Type == DRAWING_TYPE.SETTEXT)
			{
				DestroyImmediate(DrawingServer[deletedrawing].DrawingText);
				if(DrawingServer[deletedrawing].BorderObjects != null)
				{
					foreach(GameObject childelem in DrawingServer[deletedrawing].BorderObjects)
					{
						DestroyImmediate(childelem);
					}
				}
			}
			if(DrawingServer[deletedrawing].Parent != null)
			{
				DrawingServer[deletedrawing].Parent.ChildList.Remove(name);
			}
			DestroyImmediate(DrawingServer[deletedrawing]);
			DrawingServer[deletedrawing] = null;		

			ArrayList deletedIndexes = new ArrayList();
			for(int i = 0; i < DrawingServer.Count; i++)
			{
				if(DrawingServer[i] == null)
				{
					deletedIndexes.Add(i);
				}
			}
			
			// Removing from the highest index down keeps the lower indexes pointing at the right
			// slots.
			for(int i = deletedIndexes.Count - 1; i >= 0; i--)
			{
				DrawingServer.RemoveAt((int)deletedIndexes[i]);
			}
		}
	}
}
