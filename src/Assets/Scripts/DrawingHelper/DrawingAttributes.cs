/*
 * Plain data holders for drawings. DrawingAttributes keeps the raw string settings of one drawing
 * plus its layer number and kind. Move pairs string coordinates with a speed. TextAndAttribute
 * attaches tags to a text, and each Tag keeps its keys and its values in two separate lists.
 */
using System.Collections.Generic;
namespace DrawingHelper
{
	public class Move
	{
		public string X;
		public string Y;
		public float Speed;
	}

	public class DrawingAttributes
	{
		/// <summary>
		/// Set by TDrawingDB either from an explicit positive layer or from its running latest
		/// layer plus one. It stays 0 for a parented drawing with no positive layer.
		/// </summary>
		public int LayerID;
		public string name = null;
		public string text = null;
		public string filename = null;
		public string parent = null;
		public string x = null;
		public string y = null;
		public string refmode = null;
		public string height= null;
		public string width = null;
		public string align = null;
		public string overtext = null;
		public string language = null;
		public string aspect = null;
		public string layer = null;
		public string color = null;
		public string basecolor = null;
		public string halftone = null;
		public string wait = null;
		public string switch_ = null;
		public string speed = null;
		public DRAWING_TYPE type;
	}

	public class Tag
	{
		public string TagName;
		public List<string> Key = new List<string>();
		public List<string> Value = new List<string>();
	}
	
	public class TextAndAttribute
	{
		public string Text;
		public List<Tag> Tags = new List<Tag>();
	}
}
