/*
 * Plain data holders for subtitles: SubtitleAttribute keeps display settings as raw strings, while
 * CalculatedAtrributeValue keeps numeric results such as size, position, colors and font sizes.
 */
using UnityEngine;

public class SubtitleAttribute
{
	public string Displaytime;
	public string Color;
	public string Font;
	public string FontSize;
	public string X ;
	public string Y ;
    public string Height;
    public string Width;
    public string Border;
    public string BorderWidth;
    public string BorderColor;
}


public class CalculatedAtrributeValue
{
    public string Name;
    public float Height;
    public float Width;
    public float X ;
    public float Y ;
    public float Z;
    public Color ColorWithTone;
    public Color BorderColor;
    public int FontSize;		//timed-text:croot:h
    public int DefaultFontSize;	//timed-text
}
