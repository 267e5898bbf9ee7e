using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// TPropDB.cs
/// TProps DB
/// 
/// (Check Your Manual)
/// </summary>
public class TPropDB:MonoBehaviour
{
	// ==========================
	// PRIVATE
	// ==========================
	// initial name
	List<string> pname;

	// props
	List<GameObject> propobject;
	List<TProp> propinstance;

	// ==========================
	// PUBLIC
	// ==========================
	// number of props
	[HideInInspector]	// Disabled from editing panel
	public int numprop;

	// ==========================
	// INTERNAL FUNCTION
	// ==========================
	// prefab
	GameObject prefabprop;
	string _layername="Default";

	void Awake()
	{
		initialize();
	}


	///
	// Initialize
	///
	public void initialize()
	{

		// init props
		try
		{
			prefabprop = 
				(GameObject)Resources.Load("Prop",
			                          typeof(GameObject));
			
			pname=new List<string>();
			propobject=new List<GameObject>();
			propinstance=new List<TProp>();
		}
		catch
		{
			TError.Log(gameObject,"Error:GameObject Prop prefab could not load");
		}		   
	}	


	///
	// delete every prop
	//
	public void deleteAllProps()
	{
		// search name
		foreach(var item in propobject){
			if(item!=null){
				Destroy(item);
			}
		}

		propobject.Clear();
		propinstance.Clear();
		pname.Clear();

		// NUM CHANGIG;
		numprop=0;

	}

	///
	// delete one prop
	//	
	public void Delete(string name)
	{
		int ind = pname.IndexOf(name);
		if( ind != -1)
		{
			Destroy(propobject[ind]);
			
			propobject[ind] = null;
			propinstance[ind] = null;
			pname[ind] = null;
			
			propobject.RemoveAt(ind);
			propinstance.RemoveAt(ind);
			pname.RemoveAt(ind);
			
			// COUNT DOWN
			numprop--;
		}		
	}
	///
	// get prop by name
	//
	public TProp getPropByname(string tname)
	{
		// search name
		for(int i=0;i<numprop;i++){
			if(pname[i]==tname){
				if(propinstance[i].checkAvailability()==false){
					return null;
				}
				return propinstance[i];
			}
		}	
		
		return null;
	}

	///
	// get prop by id
	//
	public TProp getPropByid(int id)
	{
		// @note no exception handling(use at internal)
		if(propinstance[id].checkAvailability()==false){
			return null;
		}
		return propinstance[id];	
	}	


	///
	// AddProp
	//
	public void addProp(string tname)
	{
		//  REGIST NAME
		pname.Add(tname);
		// INSTANCIATE PROP
		propobject.Add(
			Instantiate(prefabprop)
		);

		propinstance.Add(
			propobject[numprop].GetComponent<TProp>()
		);

		propinstance[numprop].initialize(tname);

		// set layer
		if(LayerMask.LayerToName(0)!=_layername)
		{
      		int layer = LayerMask.NameToLayer(_layername) ;
			propobject[numprop].gameObject.layer = layer; 
		}
		propinstance[numprop].SetLayerName(_layername);

		// COUNT UP
		numprop++;
	}
	
	///
	// set layer name 
	///
	public void SetLayerName(string layername){
      	_layername = layername ;
	}
}
