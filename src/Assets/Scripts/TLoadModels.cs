/*
 * Loads a GameObject, either straight from Resources or as a named asset inside an asset bundle
 * fetched through WWW, and reports the outcome through GetModel and an error flag. Callers run
 * SetPath first and then yield LoadModel. LoadModel_core starts the bundle loader as a separate
 * coroutine and polls the shared fields m_gameObject and loadmodelerror until one of them changes.
 * A Resources miss falls back to a bundle file under StreamingAssets, or else under
 * TFilePath.datasearchpath.
 */
using UnityEngine;
using System.Collections;
using System.IO;

[RequireComponent(typeof(TFilePath))]
public class TLoadModels : MonoBehaviour
{
	TFilePath m_fileScript;
    GameObject m_gameObject;
    string m_modelName;
	WWW m_www;

	string m_filepath;
    TFILE_TYPE m_filetype;
    E_MODELTYPE m_modeltype;
	/// <summary>
	/// 0 while loading or after success; 1 after a download error or when no GameObject came out of
	/// the bundle. It is reset at the start of each load.
	/// </summary>
	int loadmodelerror;

    void Awake()
    {
		m_fileScript = gameObject.AddComponent<TFilePath>();

		m_filetype = TFILE_TYPE.ANOTHER;
		loadmodelerror = 0;
    }

	public void SetPath(string filepath, TFILE_TYPE filetype, string modelname)
	{
		// Both values are passed by ref, so what gets stored is whatever FILENAME_PATH leaves in
		// them, not necessarily the arguments.
		m_fileScript.FILENAME_PATH(ref filepath, ref filetype);
		m_filepath = filepath;
		m_filetype = filetype;
		m_modelName = modelname;
	}

	public void GetPath(ref string filepath)
	{
		filepath = m_filepath;
	}

	public void GetFilePathType(ref TFILE_TYPE filetype)
	{
		filetype = m_filetype;
	}

    public IEnumerator LoadModel()
	{
        yield return StartCoroutine(LoadModel_core());
	}

    public GameObject GetModel()
	{
		return ( m_gameObject );
	}

	public int CheckLoadmodelerror()
	{
	    return( loadmodelerror );
	}

    IEnumerator LoadModel_core()
    {
		m_gameObject = null;
		loadmodelerror = 0;
        switch ( m_filetype )
        {
            case TFILE_TYPE.RESOURCE:
				m_gameObject = Resources.Load(m_filepath, typeof(GameObject)) as GameObject;
                if (m_gameObject == null)
                {
                    Debug.Log( m_filepath + "が内部リソースに存在しない為StreamingAssetsフォルダに検索をかけます" );
                    string url = SetStreamingAssetBundlePath(m_filepath);
                    if (File.Exists(url.Substring("file:///".Length)))
                    {
                        m_filepath = url;
                    }
                    else
                    {
                        m_filepath = "file:///" + TFilePath.datasearchpath + m_filepath;
                    }
                    // This call is not yielded: the loader runs alongside, and the wait loop below
                    // sees its outcome through the shared fields.
                    StartCoroutine( LoadModelFromURL(m_filepath));
                }
                break;

            case TFILE_TYPE.LOCALFILE:
                StartCoroutine(LoadModelFromURL(m_filepath));
                break;

            case TFILE_TYPE.URL:
                StartCoroutine(LoadModelFromURL(m_filepath));
                break;

			case TFILE_TYPE.ANOTHER:
				yield return null;
				break;

			default:
				yield return null;
				break;
        }

        while (m_gameObject == null && loadmodelerror == 0)
        {
			yield return 0;
        }

        yield return null;
    }

    string SetStreamingAssetBundlePath(string filepath)
    {
        // As a side effect, GetFilePathType reports STREAMINGASSET from here on, even when the
        // datasearchpath fallback is the one used.
        m_filetype = TFILE_TYPE.STREAMINGASSET;
        string url = "file:///" + Application.dataPath + "/StreamingAssets/" + filepath;
        return ( url );
    }

    IEnumerator LoadModelFromURL(string url)
    {
        while (!Caching.ready)
        {
            yield return null;
        }

        // With the version fixed at 1, a bundle already cached for this URL is loaded from the
        // cache instead of being downloaded again.
        WWW www = WWW.LoadFromCacheOrDownload(url, 1);

        // ダウンロード(or ロード)が終わるまで待つ
        yield return www;

        // エラーチェック
        if (www.error != null)
        {
	        loadmodelerror = 1;
            Debug.Log(www.error);
        }
        else
        {
            // アセットバンドル取得
            AssetBundle bundle = www.assetBundle;
            if (bundle == null)
            {
                Debug.Log("bundle is Null."); 
            }
            else
            {
                if (!string.IsNullOrEmpty(m_modelName))
                {
                    AssetBundleRequest request = bundle.LoadAssetAsync(m_modelName, typeof(GameObject));
                    yield return request;
                    m_gameObject = request.asset as GameObject;
                    m_filetype = TFILE_TYPE.STREAMINGASSET;
                }
                else
                {
                    Debug.Log("assetnameが指定されていません.");
                }
           
                // Unload(false) frees the bundle but keeps objects already loaded from it, so
                // m_gameObject stays usable.
                bundle.Unload(false);
            }
        }
        www.Dispose();

        // This check covers a null bundle, an empty asset name and an asset that is not in the
        // bundle, none of which set the flag earlier. Without it, the wait loop in LoadModel_core
        // would not end.
        if (m_gameObject == null)
        {
            loadmodelerror = 1; 
        }
    }
}
