/*
 * Keeps one static error text for the whole program: the two Log overloads that take a GameObject
 * build it, GetError reads it and ResetError clears it. SetTVMLData and SetPlayRow store a line
 * array and a current index, and every Log overload adds the line at that index once both are set.
 */
using UnityEngine;
using System;
using System.Globalization;

public class TError
{
	static string[] tvmlArray = null;
	static int row = -1;
	static string outputmessage = string.Empty;

	public TError()
	{
	}

	public static string	GetError()
	{
		return outputmessage;
	}
	
	public static void		ResetError()
	{
		outputmessage = string.Empty;
	}

	public static void Log(GameObject obj, string message, Exception e)
	{
		// With the line context set, this assignment replaces any earlier text; without it, the
		// next line appends to whatever was logged before.
		if(tvmlArray != null && row != -1)
		{
			outputmessage = string.Format("Error!!\r\ntvml: {0}\r\n row : {1}\r\n",tvmlArray[row], row);
		}

		outputmessage += string.Format("Object: {0}\r\nException Message : \r\n{1}", obj.name, e.Message);

		outputmessage = outputmessage + "[" + System.DateTime.Now.ToString("G", new System.Globalization.CultureInfo("ja-JP")) + "] " + message + "\r\n";
	}
	
	public static void Log(GameObject obj, string message)
	{		
		if(tvmlArray != null && row != -1)
		{
			outputmessage = string.Format("Error!!\r\ntvml: {0}\r\n row : {1}\r\n",tvmlArray[row], row);
		}
		
		outputmessage += string.Format("Object: {0}\r\nException Message : \r\n{1}\r\n", obj.name, message);

		outputmessage = outputmessage + "[" + System.DateTime.Now.ToString("G", new System.Globalization.CultureInfo("ja-JP")) + "] " + message + "\r\n";
	}
	
	public static void Log(string message)
	{
		// Writes only to the Unity console, so outputmessage stays unchanged.
		Debug.Log(string.Format("Exception Message : \r\n{0}",message));
		if(tvmlArray != null && row != -1)
		{
			Debug.Log(string.Format("Error!!\r\ntvml: {0}\r\n row : {1}",tvmlArray[row], row));
		}
	}
	
	public static void	SetTVMLData(string[] _tvmlArray)
	{
		tvmlArray = _tvmlArray;
	}
	
	public static void SetPlayRow(int _row)
	{
		row =_row;
	}
}
