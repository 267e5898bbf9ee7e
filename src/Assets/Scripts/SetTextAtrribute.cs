/// <summary>
/// Holds the string settings of one text drawing, one public field per attribute, with no behaviour
/// of its own.
/// </summary>
public class SetTextAtrribute
{
	public string Name;
	public string Text;
	public string Parent;
	public string X;
	public string Y;
	public string Refmode;
	public string Width;
	public string Height;
	public string Align;
	public string OverText;
	public string Language;
	public string BaseColor;
	public string HalfTone;
}
