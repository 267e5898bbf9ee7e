/*
 * Creates, names and removes lights cloned from the Resources prefab "Light", keeping three lists
 * (names, objects, TLight components) aligned by index, with numlight as their shared count.
 * initialize must run, as Awake does, before any other call. SetLayerName only affects lights
 * added after it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TLightDB : MonoBehaviour
{
	List<string>	lname = null;			//名前のリスト
	List<GameObject> lightobject = null;	//プレハブオブジェクトと、その中に入っているインスタンスだったものが生成される
	List<TLight>	lightinstance = null;	//オブジェクトから、TLightだけ参照しているらしい
	int				numlight; //locallight数

	GameObject		prefablight = null;
	
	string _layername = "Default";

	void Awake()
	{
		initialize();
	}
	
	public void initialize()
	{
		//初期化で、プレハブを取得して、プレハブは中に格納
		prefablight = Resources.Load("Light") as GameObject;
		lname = new List<string>();
		lightobject = new List<GameObject>();
		lightinstance = new List<TLight>();
	}
	
	public void deleteAllLights()
	{
		// Clearing also resets the scene's ambient color to a fixed dark grey, undoing any Ambient
		// light.
		RenderSettings.ambientLight = new Color (0.2f, 0.2f, 0.2f, 1.0f);
		foreach(GameObject elem in lightobject)
		{
			Destroy(elem);
		}
		lightobject.Clear();
		lightinstance.Clear();
		lname.Clear();
		numlight = 0;
	}

	public void Delete(string name)
	{
		int index = lname.IndexOf(name);
		if(index != -1)
		{
			Destroy(lightobject[index]);
			lightinstance[index] = null;
			
			// Removing the same index from all three lists keeps them aligned; only the first
			// light with this name is removed.
			lname.RemoveAt(index);
			lightinstance.RemoveAt(index);
			lightobject.RemoveAt(index);
			numlight--;
		}
	}

	public TLight getLightByname(string tname){				//名前から、インスタンス呼び出す用。(最新版では未使用）
		// addLight does not check names for duplicates, so the earliest match wins.
		for(int i = 0; i < numlight; i++){
			if(lname[i] == tname) { return lightinstance[i]; }
		}
		
		return null;
	}
	
	public TLight getLightByid(int id){							//idから、インスタンス呼び出す用(最新版では未使用）
		return lightinstance[id];
	}
	
	public void addLight(string tname){				//Prefabからインスタンス生成して、配列に入れ込んで整理するところ。
		lname.Add (tname);
		lightobject.Add (Instantiate(prefablight) as GameObject);
		lightinstance.Add (lightobject[numlight].GetComponent<TLight>());
		lightinstance[numlight].initialize(tname);
		
		//////////////////////////////////////////////////
		//Layer対応
		//特殊処理
		if(LayerMask.LayerToName(0) != _layername)
		{
			int layerID = LayerMask.NameToLayer(_layername);
			lightobject[numlight].layer = layerID;
		}
		
		//////////////////////////////////////////////////
		
		
		numlight ++;
	}
	
	public void SetLayerName(string layername)
	{
		_layername = layername;
	}
}
