using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// TSetDB.cs
/// TSet DB.
/// 
/// (Check Your Manual)
/// </summary>
public class TSetDB : MonoBehaviour
{
	// ==========================
	// PRIVATE
	// ==========================
	// initial name
	List<string> sname;

	// set
	List<GameObject> setobject;
	List<TSet> setinstance;	

	// ==========================
	// INTERNAL FUNCTION
	// ==========================
	// prefabs
	GameObject prefabset;
	string _layername="Default";	
	
	// ==========================
	// PUBLIC
	// ==========================
	// number of sets
	[HideInInspector]	// Disabled from editing panel
	public int numset;

	void Awake()
	{
		initialize();
	}


	///
	// Initialize
	///
	public void initialize()
	{
		// init sets
		prefabset = (GameObject)Resources.Load("Set");
		
		sname=new List<string>();
		setobject=new List<GameObject>();
		setinstance=new List<TSet>();
	}



	///
	// delete every set 
	//
	public void deleteAllSets()
	{
		foreach(var item in setobject){
			Destroy(item);
		}

		setobject.Clear();
		setinstance.Clear();

		sname.Clear();
		
		// NUM SETUNG;
		numset=0;

	}


	///
	// get set by name
	//
	public TSet getSetByname(string tname)
	{
		// search name
		for(int i=0;i<numset;i++){
			if(sname[i]==tname){
				return setinstance[i];
			}
		}	
		
		return null;
	}

	public TSet getSetByid(int id)
	{
		try{
			return setinstance[id];
		}
		catch{
			return null;
		}
	}

	///
	// get Actived Set
	//
	public TSet getActiveSet()
	{
			// search name
			for(int i=0;i<numset;i++){
				if(setinstance[i].isActive){
					return setinstance[i];
				}
			}	

			return null;
	}

	///
	// AddSet
	//
	public void addSet(string tname)
	{
		//  REGIST NAME
		sname.Add(tname);
		// INSTANCIATE SET
		setobject.Add(
			Instantiate(prefabset) as GameObject
		);

		setinstance.Add(
			setobject[numset].GetComponent<TSet>()
		);

		setinstance[numset].initialize(tname);

        if (numset == 0)
        {
            setinstance[numset].isActive = true;
        }
        else
        {
            setinstance[numset].isActive = false;
        }

		// set layer
		if(LayerMask.LayerToName(0)!=_layername)
		{
			setinstance[numset].SetLayerName(_layername);
		}	
		// COUNT UP
		numset++;
	}
	
	///
	// set layer name 
	///
	public void SetLayerName(string layername){
      	_layername = layername ;
	}
}
