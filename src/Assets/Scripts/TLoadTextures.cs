/*
 * Loads either an image Texture or a MovieTexture from Resources, a local file or a URL, and keeps
 * a separate result and error flag for each kind. SetPath normalises the path and type through
 * TFilePath and clears both results, and the caller then yields LoadTexture or LoadMovieTexture.
 * Each core method checks the path with TFilePath, starts the matching loader as a separate
 * coroutine, and polls until its result field is set or its flag becomes 1.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TFilePath))]
public class TLoadTextures : MonoBehaviour
{
	TFilePath m_fileScript;
    Texture m_texture;
    MovieTexture m_movieTexture;

	string m_filepath;
    TFILE_TYPE m_filetype;
	int textureloaderror;
	int movietextureloaderror;

    void Awake()
    {
		m_fileScript = gameObject.AddComponent<TFilePath>();

		m_filetype = TFILE_TYPE.ANOTHER;
		textureloaderror = 0; 
		movietextureloaderror = 0; 
    }

	public void SetPath(string filepath, TFILE_TYPE filetype)
    {
		m_fileScript.FILENAME_PATH(ref filepath, ref filetype);
        m_filepath = filepath;
        m_filetype = filetype;
        // Both results are cleared so the getters never hand back the asset of a previous path
        // after a new one is set.
        m_texture = null;
        m_movieTexture = null;
    }

	public IEnumerator LoadMovieTexture()
	{
        yield return StartCoroutine(LoadMovieTexture_core());
	}

	public MovieTexture GetMovieTexture()
	{
		return ( m_movieTexture );
	}

	public int CheckMovietextureloaderror()
	{
	    return( movietextureloaderror );
	}

	IEnumerator LoadMovieTexture_core()
	{
		movietextureloaderror = 0;
		m_movieTexture = null;

	    if (m_fileScript.MOVIEFILEPATH_VALID(m_filepath)==true)
		{
	        switch ( m_filetype )
	        {
	            case TFILE_TYPE.RESOURCE:
                    // The loader is started, not yielded; the loop below watches m_movieTexture
                    // and movietextureloaderror for its outcome.
                    StartCoroutine(LoadMovieFromResource(m_filepath));
					break;
	            case TFILE_TYPE.LOCALFILE:
				case TFILE_TYPE.URL:
                    StartCoroutine(LoadMovieTextureFromURL(m_filepath));
					break;
                default:
					break;
	        }
		}

        while ( m_movieTexture == null && movietextureloaderror == 0)
        {
			yield return 0;
        }
	}

    IEnumerator LoadMovieFromResource(string filepath)
    {
		// Resources.Load is synchronous, so the result or the error flag is already set before the
		// end-of-frame yield.
		m_movieTexture = (MovieTexture) Resources.Load(filepath, typeof(MovieTexture));
        if (m_movieTexture == null)
        {
			movietextureloaderror = 1;
            TError.Log(gameObject,"ERROR: faild loading movie from Resource!");
        }

        yield return new WaitForEndOfFrame();
    }

    IEnumerator LoadMovieTextureFromURL(string url)
    {
        WWW www = new WWW(url);

        // Polling isDone each frame and then yielding the WWW both wait for completion, so the
        // second wait returns at once.
        while(www.isDone==false)
        {
            yield return 0;
        }

        // ダウンロード(or ロード)が終わるまで待つ
        yield return www;

        // エラーチェック
        if (www.error != null)
        {
			movietextureloaderror = 1;
			TError.Log(gameObject,www.error);
        }
        else
        {
			m_movieTexture = www.GetMovieTexture();
            if (m_movieTexture == null)
            {
				movietextureloaderror = 1;
                TError.Log( gameObject,"ERROR: faild to load movietexture");
            }
        }
    }

	public IEnumerator LoadTexture()
	{
        yield return StartCoroutine(LoadTexture_core());
	}

	public Texture GetTexture()
	{
		return ( m_texture );
	}

	public int CheckTextureloaderror()
	{
	    return( textureloaderror );
	}

	IEnumerator LoadTexture_core()
	{
		textureloaderror = 0;
		m_texture = null;

		if (m_fileScript.IMAGEFILEPATH_VALID(m_filepath)==true)
		{
	        switch ( m_filetype )
	        {
	            case TFILE_TYPE.RESOURCE:
                    StartCoroutine(LoadImageFromResource(m_filepath));
					break;
	            case TFILE_TYPE.LOCALFILE:
				case TFILE_TYPE.URL:
                    // URL and LOCALFILE share this loader because WWW reads both remote URLs and
                    // file URLs.
                    StartCoroutine(LoadImageTextureFromURL(m_filepath));
					break;
                default:
					break;
	        }
		}

        while ( m_texture == null && textureloaderror == 0)
        {
			yield return 0;
        }
	}

    IEnumerator LoadImageFromResource(string filepath)
    {
        m_texture = (Texture)Resources.Load(filepath, typeof(Texture));
        if (m_texture == null)
        {
            TError.Log(gameObject,"ERROR: faild loading texture from Resource!");
			textureloaderror = 1;
        }

        yield return new WaitForEndOfFrame();
    }

    IEnumerator LoadImageTextureFromURL(string url)
    {
        WWW www = new WWW(url);

		// ダウンロード(or ロード)が終わるまで待つ
        while(www.isDone==false)
        {
            // Checks ten times a second rather than every frame.
            yield return new WaitForSeconds(0.1f);
        }

        // ダウンロード(or ロード)が終わるまで待つ
        yield return www;

        // エラーチェック
        if (string.IsNullOrEmpty(www.error))
        {
			// Texture初期化
			Texture2D _texture = www.texture;
			// Copies the downloaded pixels into a new Texture2D with Unity's default format and a
			// mipmap chain. Apply(true) uploads it and recalculates the mipmaps, and the WWW
			// texture is then destroyed so only the copy is kept.
			Texture2D texture = new Texture2D(_texture.width, _texture.height);
    		texture.SetPixels(_texture.GetPixels());
    		texture.Apply(true);
    		Destroy(_texture);
    		m_texture = texture;
        }
        else
        {
            TError.Log(gameObject,www.error);
			// No texture is produced on this path, so setting the flag is what ends the wait loop
			// in LoadTexture_core.
			textureloaderror = 1;
        }
        www.Dispose();
    }
}
