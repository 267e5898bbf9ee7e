/*
 * Turns a file reference into the form the loaders use and classifies it as a URL, a local file or
 * a resource. JudgePathType tests URL prefixes first, then an upper-case drive letter, then
 * whether there is an extension. FILENAME_PATH uses that class to rewrite the path in place.
 * datasearchpath is a shared static folder for local paths that do not resolve against the working
 * directory.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.IO;

public class TFilePath : MonoBehaviour
{
	public static string datasearchpath = string.Empty;

	//パスの判定司式
	private TFILE_TYPE JudgePathType(string filename)
	{
		// Example: "logo.png" counts as a local file, while "Images/logo" with no extension counts
		// as a resource.
		if (JudgeIsURL(filename))
		{
			return TFILE_TYPE.URL;
		}

		if(Regex.IsMatch(filename, @"^[A-Z]:")){
			return TFILE_TYPE.LOCALFILE;
		}
		if(!string.IsNullOrEmpty(System.IO.Path.GetExtension(filename)))
		{
			return TFILE_TYPE.LOCALFILE;
		}
		return TFILE_TYPE.RESOURCE;
	}

   // httpか、localか、resouceを確認
    private bool JudgeIsURL(string filename)
	{
		if (Regex.IsMatch(filename, "^http://") || Regex.IsMatch(filename, "^file:///") || Regex.IsMatch(filename, "^https://"))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	
	/// <summary>
	/// Rewrites filepath and sets filetype. Backslashes become forward slashes for local files and
	/// resources.
	/// </summary>
	public void FILENAME_PATH(ref string filepath, ref TFILE_TYPE filetype)
	{
		// 上記二つのパスの判定
		filetype = JudgePathType(filepath);
		
		string filename = null;
		
		// filepathがすでにhttpかfile:///で始まってるならばそのままでOK
		switch(filetype)
		{
		// パスに対して先頭にURLかを調べて返す処理
		case TFILE_TYPE.URL:
			if (JudgeIsURL(filepath))
			{
				filename = filepath;
			}
			break;
		
		
		case TFILE_TYPE.LOCALFILE:
			string localpath = Regex.Replace(filepath, @"\\", "/");
			if (!Path.IsPathRooted(localpath))
			{
				string fullpath = Path.GetFullPath(localpath);
				if (!File.Exists(fullpath))
				{
					localpath = datasearchpath + "/" + localpath;
				}
				else
				{
					localpath = fullpath;
				}
			}
			filename = "file:///" + localpath;
			break;
		
		
		case TFILE_TYPE.RESOURCE:
			filename = Regex.Replace(filepath, @"\\", "/");
			break;
		}
		
		filepath = filename;
	}

	public bool MOVIEFILEPATH_VALID(string filepath) 
	{
		// movieファイルのパスあっているかどうかを調べる関数
		bool ret = false;
		bool ext = false;

		// 拡張子の調査(.区切りで拡張子が取れちゃうのでそれを配列で拾ってそれが取得できるものかどうかチェック)
		string[] dotstr = filepath.Split('.');
		// Everything after the last dot is the extension; a path without a dot is taken whole.
		string extstr = dotstr[dotstr.Length - 1];
		
		foreach (string file_type_str in System.Enum.GetNames(typeof(MOVIE_FILE_TYPE)))
		{
			if(file_type_str.CompareTo(extstr) == 0)
			{
				ret = true;
				break;
			}
		}
		// 基本的に再生まで取って返せばいいじゃないの
		ext = true;
		ret = true;
		
		return ret && ext;
	}

	//画像ファイルのパス確認
	public bool IMAGEFILEPATH_VALID(string filepath) 
	{
		// 静止画ファイルのパスあっているかどうかを調べる関数
		bool ret = false;
		bool ext = false;

		// 拡張子の調査
		string[] dotstr = filepath.Split('.');
		// The extension is compared with each member name of IMAGE_FILE_TYPE, so the match depends
		// on letter case.
		string extstr = dotstr[dotstr.Length - 1];
		
		foreach (string file_type_str in System.Enum.GetNames(typeof(IMAGE_FILE_TYPE)))
		{
			if(file_type_str.CompareTo(extstr) == 0)
			{
				ret = true;
				break;
			}
		}
		ext = true;
		ret = true;
		
		return ret && ext;
	}
}
