/*
 * Keeps a registry of cameras as three parallel lists (names, instantiated prefab objects and
 * their TCamera components) that share one index, plus the index of the one active camera. Awake
 * calls initialize, which loads the "Camera" prefab from Resources and creates empty lists;
 * addCamera then appends new disabled instances. switchCamera and activateCamera toggle
 * Camera.enabled between entries, while Delete and deleteAllCameras destroy objects and keep the
 * lists and active index aligned. Every frame, Update copies the shared X, Y, Width, Height rect
 * onto the active camera under the engine's conditions.
 */
using UnityEngine;
using System.Collections.Generic;

//Static Database for TVCamera
public class TCameraDB : MonoBehaviour
{

    public List<string> cname;   //name
    public List<GameObject> camobject;
    public List<TCamera> caminstance;
    [HideInInspector]
    public int numcam;
    /// <summary>
    /// Index into the parallel lists; Delete decrements it when an earlier entry is removed so it
    /// still names the same camera.
    /// </summary>
    public int id_ActiveCamera;

    GameObject prefabcam;

    tvmlengine tveng;

    public float X, Y, Width, Height;

    /// <summary>
    /// Forces Update to apply the rect once; it is cleared only when an active camera exists.
    /// </summary>
    public bool CameraRectIsChanged;

    /// <summary>
    /// New cameras are moved onto this layer unless it equals layer 0's name.
    /// </summary>
    private string _layername = "Default";

    void Awake()
    {
        initialize();
    }
	// Use this for initialization
	public void initialize ()
    {
        prefabcam = (GameObject)Resources.Load("Camera");
        // Without the prefab, initialize returns before creating the lists or finding the engine.
        if (prefabcam == null)
        {
            return;
        }

        cname = new List<string>();
        camobject = new List<GameObject>();
        caminstance = new List<TCamera>();

        id_ActiveCamera = 0;

        tveng = GameObject.Find("tvml").GetComponent<tvmlengine>();

        CameraRectIsChanged = false;
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	    // The rect is reapplied every frame while the engine reports a positive line number and is
	    // not skipping script, or once after CameraRectIsChanged is set.
	    if((tveng.getLineNumber() > 0 && tveng.getSkipScript() == false)||CameraRectIsChanged)
        {
            TCamera cam = getActiveCamera();
            if (cam != null)
            {
                cam.GetComponent<Camera>().rect = new Rect(X, Y, Width, Height);
                CameraRectIsChanged = false;
            }
        }
	}

    //switch camera "cam" to active camera
    public void switchCamera(string cam, bool skipscript)
    {
        int target = getCameraIdByname(cam);
        if (target == -1)
        {
            return;
        }

        // Without this return, enabling and then disabling the same camera would leave it
        // disabled.
        if (target == id_ActiveCamera)
        {
            return;
        }

        TCamera to = getCameraByid(target);
        TCamera from = getActiveCamera();

        // When skipping, the target stays disabled but still becomes active; activateCamera can
        // enable it later.
        if (!skipscript)
        {
            to.GetComponent<Camera>().enabled = true;
        }

        from.GetComponent<Camera>().enabled = false;
        
        id_ActiveCamera = target;

    }

    //activate current active camera
    public void activateCamera()
    {
        TCamera from = getCameraByid(id_ActiveCamera);

        from.GetComponent<Camera>().enabled = true;
    }

    //delete all cameras
    public void deleteAllCameras()
    {
        foreach (var cameraObj in camobject)
        {
            if (cameraObj != null)
            {
                if (cameraObj.transform.parent.gameObject != null)
                {
                    Destroy(cameraObj.transform.parent.gameObject);
                }
                Destroy(cameraObj);
            }
        }

        camobject.Clear();
        caminstance.Clear();
        cname.Clear();
        
        numcam = 0;
        id_ActiveCamera = 0;
    }

    //delete a camera
    public void Delete(string name)
    {
        int id = cname.IndexOf(name);

        //active camera cant be deleted here
        if (id != -1 && id_ActiveCamera != id)
        {
            if(camobject[id].transform.parent.gameObject != null)
            {
                Destroy(camobject[id].transform.parent.gameObject);
            }


			Destroy (camobject [id]);
			camobject [id] = null;
			caminstance [id] = null;
			cname [id] = null;
			caminstance.RemoveAt (id);
			camobject.RemoveAt(id);
			cname.RemoveAt(id);

			// Example: active is 3 and entry 1 is removed; the lists shift, so active becomes 2,
			// the same camera.
			if (id < id_ActiveCamera)
			{
				id_ActiveCamera--;
			}

			numcam--;
		}
	}

    //find camera object by camera name
	public TCamera getCameraByname(string tname)
    {
        for(int i =0;i<caminstance.Count;i++)
        {
            if (cname[i] == tname)
            {
                return caminstance[i];
            }
        }

        return null;
    }

    //find camera object id by camera name
    public int getCameraIdByname(string tname)
    {
        for (int i = 0; i < caminstance.Count; i++)
        {
            if (cname[i] == tname)
            {
                return i;
            }
        }

        return -1;
    }

    //find camera object by id
    public TCamera getCameraByid(int id)
    {
        return caminstance[id];
    }

    //add camera
    public void addCamera(string tname)
    {
        cname.Add(tname);
        camobject.Add((GameObject)Instantiate(prefabcam));
        // numcam is used as the new element's index, so it must equal the list counts before the
        // add.
        caminstance.Add(camobject[numcam].GetComponent<TCamera>());
        caminstance[numcam].GetComponent<Camera>().rect = new Rect(X, Y, Width, Height);
        caminstance[numcam].GetComponent<Camera>().backgroundColor = Color.black; 
        caminstance[numcam].initialize(tname);
        
        caminstance[numcam].GetComponent<Camera>().enabled=false;

        // Layer 0's name is compared because NameToLayer is only applied when a non-default layer
        // is configured.
        if (LayerMask.LayerToName(0) != _layername)
        {
			int number = LayerMask.NameToLayer(_layername);
            
			camobject[numcam].layer = number;
            camobject[numcam].transform.parent.gameObject.layer = number;

            //culling all layers first
            caminstance[numcam].GetComponent<Camera>().cullingMask = 0;
            //add other layer back
            caminstance[numcam].GetComponent<Camera>().cullingMask |= 1 << number;
        }

        //dummy camera
        if (numcam == 0)
        {
            caminstance[numcam].GetComponent<Camera>().rect = new Rect(0f,0f,0f,0f);
        }

        numcam++;
    }

    //get active camera object
    public TCamera getActiveCamera()
    {
        return caminstance[id_ActiveCamera];
    }

    public void SetLayerName(string layername)
    {
        _layername = layername;
    }
}
