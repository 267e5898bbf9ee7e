/*
 * Holds one scene set. initialize adds a TLoadModels component, and OpenModel then runs a
 * coroutine that loads a model through it, instantiates a copy under this object, stops its
 * animation, zeroes its local position and applies the stored layer to the whole hierarchy. Once
 * an instance exists, Update keeps renderer visibility matching isActive. Action plays named clips
 * and records them in m_setMove, and the getters let callers poll load and animation state.
 * initialize must run before OpenModel, Action or clearStatus, because they use the objects it
 * creates.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(TLoadModels))]
public class TSet : MonoBehaviour {
	bool openmodelWait=false;
	string _layername="Default";

	public SetData m_setData;
	SetMove 	m_setMove;

    public bool isActive = false;

    GameObject m_setInstance = null;
    TLoadModels m_loadModel;
    bool m_isLoaded = false;

	// Update is called once per frame
	void Update ()
	{
		// Visibility is reapplied every frame, so a direct SetVisible call is overridden by
		// isActive on the next frame.
		if (m_setInstance != null) { 
			SetVisible(isActive);
		}
    }

	public void initialize(string tname){
		// clear set info
		m_setData=new SetData();
		m_setMove = new SetMove();
		
		gameObject.name=tname;

        // add component to self script
        m_loadModel = gameObject.AddComponent<TLoadModels>();
	}

	public void clearStatus()
	{
		m_setMove.action.status=false;
	}    

    IEnumerator LoadModel_core(string filename, string assetname)
    {
        TFILE_TYPE filetype = TFILE_TYPE.ANOTHER;

        m_loadModel.SetPath(filename, filetype, assetname);
        yield return StartCoroutine(m_loadModel.LoadModel());
        m_setInstance = m_loadModel.GetModel();
    }



    IEnumerator LoadModel(string filename, string assetname)
    {
        yield return StartCoroutine(LoadModel_core(filename, assetname));

        // When the loader yields no model, m_setInstance stays null, so the setup, m_isLoaded and
        // the layer pass are all skipped.
        if (m_setInstance != null)
        {
           // instantiate loaded model
            m_setInstance = (GameObject)Instantiate(m_setInstance);
            m_setInstance.transform.parent = transform;
            if (m_setInstance.GetComponent<Animation>() != null){
                    m_setInstance.GetComponent<Animation>().Stop();
            }
            m_setInstance.transform.localPosition = new Vector3(0, 0, 0);
            m_isLoaded = true;

			// set layer
      		int layer = LayerMask.NameToLayer(_layername) ;
			// Starting from this object gives both the set root and every child of the new
			// instance the layer, so SetLayerName must be called before OpenModel for it to take
			// effect.
			SetLayerRecursively(this.gameObject,layer);
        }
    }
    

    /// <summary>
    /// Open model.
    /// </summary>
    public void OpenModel(string filename, string assetname)
    {
        // Cleared before the coroutine starts and set again only when an instance has been
        // created.
        m_isLoaded = false;
        StartCoroutine(LoadModel(filename, assetname));
    }

	public bool getOpenmodelAsync(){
		return openmodelWait;
	}
	
	public void setOpenmodelAsync(bool wait){
		openmodelWait=wait;
	}
	
	/// <summary>
	/// Returns true only while no instance exists and the loader does not report error code 1; an
	/// error and a finished load both return false.
	/// </summary>
	public bool getStatusOpenmodel()
	{
        // check thread result 
        // done == false
		if(m_loadModel.CheckLoadmodelerror()==1){
            return false;
		}

		//---
		if(m_setInstance==null){
			return true;
		}

        return false;
	}


    // set position
	public void SetPosition(Vector3 position)
	{
		try{
			transform.position = position;
		}
		catch
		{
			throw new Exception("ERROR: Could not set psition");
		}
    }

	public void SetVisible(bool onoff)
	{
        if (m_setInstance == null) return;

        // REALLY SET
		m_setData.isVisible = onoff;

        // Collects renderers from this whole object, not only the loaded instance.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        if (renderers.Length > 0)
        {
            foreach (Renderer renderer in renderers)
                renderer.enabled = onoff;
		}
	}
	
	///
	// SetVisible temporary
	// execute event will wake up component of this game object!
	//
	public IEnumerator SetVisible_IE(bool onoff)
	{
		SetVisible(onoff);
		yield return new WaitForSeconds(100f);		
	}
	
	public void Action(string action, float speed)
	{
		try
		{
			// Is acitve animation??
			bool match=false;
			// Checks that the clip name exists before playing; if there is no instance or
			// Animation component, the exception is caught and Action does nothing.
			foreach(AnimationState state in m_setInstance.GetComponent<Animation>())
			{
				if(state.name == action )match=true;
			}			
			if(match)
			{
				m_setInstance.GetComponent<Animation>()[action].speed = speed;
				m_setInstance.GetComponent<Animation>().Play(action);
				
				m_setMove.action.trigger = true;
				m_setMove.action.status = true;
				m_setMove.action.speed = speed;
				m_setMove.action.action = action;
			}
		}
		catch
		{
		}
	}

	public void setActionAsync(bool wait){
		m_setMove.action.wait=wait;
	}

	public bool getActionAsync(){
		return m_setMove.action.wait; 
	}

	public bool getStatusAction(){
		// Recomputed on every call, false when the instance has no Animation component.
		m_setMove.action.status=m_setInstance.GetComponent<Animation>()!=null && m_setInstance.GetComponent<Animation>().isPlaying;
		return m_setMove.action.status; 
	}

	public IEnumerator LoadObject(string filepath)
	{
		yield return m_setInstance = (GameObject)Instantiate(Resources.Load(filepath));
	}

	///
	// set layer name 
	///
	public void SetLayerName(string layername){
      	_layername = layername ;
	}
	
	// ==========================
	// INTERNAL FUNCTIONS
	// ==========================
	// traverse the hierarchy
	void SetLayerRecursively( GameObject obj, int newLayer )
	{
		if ( null == obj )
		{
			return;
		}
		
		obj.layer = newLayer;
		
		foreach ( Transform child in obj.transform )
		{
			if ( null == child )
			{
				continue;
			}
			SetLayerRecursively( child.gameObject, newLayer );
		}
	}	
}
