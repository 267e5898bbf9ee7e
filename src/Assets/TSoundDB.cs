/*
 * Keeps TSound components, all attached to one hidden GameObject made when Start runs, in a list
 * searched by name. Creating an audio under a name already in the list first destroys the old
 * entry. The layer name is passed to each new TSound when it is created.
 */
using UnityEngine;
using System.Collections.Generic;

public class TSoundDB : MonoBehaviour {
    private GameObject TSoundGenerator;
    public List<TSound> AudioServer;
	string _layername="Default";

	// Use this for initialization
	void Start () {
        initialize();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    /// <summary>
    /// Start calls this, so AudioServer and the generator exist only after Start; before then only
    /// Reset checks for a null list.
    /// </summary>
    void initialize()
    {
        AudioServer = new List<TSound>();
        TSoundGenerator = new GameObject("TSoundGenerator");
        // hide TSoundGenerator in hierarchy
        TSoundGenerator.hideFlags = HideFlags.HideInHierarchy;
    }

    public void CreateNewAudio(string Name,string FileName)
    {
        //Name duplication check
        CheckDuplicatedName(Name);


        // Each TSound is a component on the shared generator, and Initialize's return value is
        // what gets stored.
        TSound LocalData = TSoundGenerator.AddComponent<TSound>().
            // set sound
            Initialize(Name,FileName,
                       // set layer
            _layername  );




        AudioServer.Add(LocalData);
    }

    public TSound Search(string Name)
    {
        for (int i = 0; i < AudioServer.Count; i++)
        {
            if (AudioServer[i].Name == Name)
            {
                return AudioServer[i];
            }
        }
        return null;
    }

    private void CheckDuplicatedName(string Name)
    {
            for (int i = 0; i < AudioServer.Count; i++)
            {
                if (AudioServer[i].Name == Name)
                {
                    DestroyImmediate(AudioServer[i].AudioObject);
                    DestroyImmediate(AudioServer[i]);
                    // Stepping i back makes the loop recheck this index, which now holds the next
                    // item, so matches at 1 and 2 both go.
                    AudioServer.RemoveAt(i--);
                }
            }
    }

    public void Reset()
    {

        if (AudioServer == null) return;

        foreach (TSound obj in AudioServer)
        {
            obj.Stop();
            // AudioObject is read from the component, so it is destroyed first.
            DestroyImmediate(obj.AudioObject);
            DestroyImmediate(obj);
        }
        AudioServer.Clear();
    }

	///
	// DELETE
	///
	public void Delete(string name)
	{
		for (int i = 0; i < AudioServer.Count; i++)
		{
			if (AudioServer[i].Name == name)
			{
                AudioServer[i].Stop();
				DestroyImmediate(AudioServer[i].AudioObject);
				DestroyImmediate(AudioServer[i]);
				AudioServer.RemoveAt(i--);
			}
		}		
	}
	
	///
	// set layer name 
	///
	public void SetLayerName(string layername){
      	// Only audios created after this call get the new layer.
      	_layername = layername ;
	}
}
