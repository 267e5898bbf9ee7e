/*
 * Keeps a name-indexed registry of movie objects instantiated from the "Movie" resource prefab.
 * Three parallel ArrayLists hold names, spawned GameObjects and their TMovie components at the
 * same index, and nummovie tracks their count. Adds and removes touch all three so indices stay
 * aligned. Awake loads the prefab and creates the lists before other calls.
 */
using UnityEngine;
using System.Collections;
using System;

public class TMovieDB : MonoBehaviour {

	[HideInInspector]
	public int nummovie;
	ArrayList mname;
	ArrayList movieobject;
	ArrayList movieinstance;
	GameObject prefabmovie;

	void Awake(){
		initialize();
	}
	
	public void initialize ()
	{
		try{
			prefabmovie = (GameObject)Resources.Load("Movie");
			mname = new ArrayList();
			movieobject = new ArrayList();
			movieinstance = new ArrayList();
		}catch{
			TError.Log(gameObject, "Error:GameObject Movie prefab could not load");
		}
	}

	public void deleteAllMovies(){
		foreach (GameObject iterator in movieobject) {
			Destroy(iterator);
		}
		for(int i=0;i<movieinstance.Count;i++){
			movieinstance[i] = null;
		}
		for(int i=0;i<mname.Count;i++){
			mname[i] = null;
		}
		movieobject.Clear();
		movieinstance.Clear();
		mname.Clear();
		nummovie = 0;
	}
	
	public void Delete(string name){
		int index;
		// IndexOf removes only the first entry with this name.
		index = mname.IndexOf(name);
		if(index!=-1){
			Destroy((GameObject)movieobject[index]);
			
			movieinstance[index]= null;
			mname[index] = null;
			movieobject.RemoveAt(index);
			movieinstance.RemoveAt(index);
			mname.RemoveAt(index);
			nummovie--;
		}
	}
	
	public TMovie getMovieByname (string tname)
	{
		// Linear search returns the first match, or null if none.
		for(int i=0;i<nummovie;i++){
			if((string)mname[i]==tname){
				return (TMovie)movieinstance[i];
			}
		}
		return null;
	}
	
	public TMovie getMovieByid (int id)
	{
		// The id is a list position, which shifts down after an earlier entry is deleted;
		// out-of-range ids throw.
		return (TMovie)movieinstance[id];
	}
			
	public void addMovie (string tname, string filename)
	{
		mname.Add(tname);
		movieobject.Add(GameObject.Instantiate(prefabmovie));
		// nummovie serves as the new entry's index, relying on it equal to list length before Add.
		movieinstance.Add(((GameObject)movieobject[nummovie]).GetComponent<TMovie>());
		((TMovie)movieinstance[nummovie]).initialize();
		((TMovie)movieinstance[nummovie]).Open(filename);
		nummovie++;
	}
}
