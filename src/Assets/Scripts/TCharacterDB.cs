/*
 * Keeps a registry of loaded model records and of the characters spawned from them. addModel
 * starts a coroutine that loads a prefab through the TLoadModels component, reads back the path
 * and file type the loader reports, loads a matching property XML into a ModelDB record and
 * appends it to modeldb. addCharacter instantiates a registered prefab, binds its TCharacter
 * component and appends to three parallel lists (names, objects, scripts) that share one index,
 * with numchar as their count. The temp fields, errors and the two load flags carry state between
 * the coroutine steps and are reset at the start of each load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

[RequireComponent (typeof(TLoadModels))]
public class TCharacterDB : MonoBehaviour
{
	//Characterの名前
	[HideInInspector]
	List<string> cname;
	//Characterのprefab
	List<GameObject> characterobject;
	//Characterスクリプトのインスタンス
	List<TCharacter> characterinstance;
	
	/// <summary>
	/// Model records in load order; getModelByname returns the first with a matching name, so a
	/// later record with the same name is never found.
	/// </summary>
	public List<ModelDB> modeldb;
	
	//モデルをロードするクラス
	public TLoadModels	m_loadModels;
	
	//Characterの個数
	[HideInInspector]
	public int numchar = 0;
	
	/// <summary>
	/// Incremented when a model load finishes; Delete decrements it and deleteAllCharacters resets
	/// it to zero.
	/// </summary>
	[HideInInspector]
	public int nummodel = 0;

	/// <summary>
	/// Prefab returned by the loader during the current load, copied into the record once the XML
	/// step is done.
	/// </summary>
	GameObject tempModelObject;
	/// <summary>
	/// Record being filled by the current load; addModel_core replaces it at the start, and the XML
	/// step replaces it again when no XML could be read.
	/// </summary>
	ModelDB tempmodel;
	
	/// <summary>
	/// Path and file type are read back from the loader after the prefab load; the type decides
	/// where the property XML is fetched from.
	/// </summary>
	string tempfilepath = null;
	TFILE_TYPE tempfiletype;
	
	XmlDocument	xmlDoc;
	XmlNodeList	temp_nodeListtext;
	XmlNodeList nodeListtext;

	int boneCount;
	
	//非同期読み込み状態
	[HideInInspector]
	public bool	loadWait;
	/// <summary>
	/// True from addModel until addModel_core ends; getStatusAddModel also clears it when the
	/// loader reports error code 1.
	/// </summary>
	bool loadStatus;
	
	/// <summary>
	/// Errors of the current load; any entry present before XML parsing makes the XML step skip
	/// parsing and produce an empty record.
	/// </summary>
	ArrayList errors;

	/// <summary>
	/// Layer given to characters created after it is set; addCharacter relayers only when this
	/// differs from the name of layer 0.
	/// </summary>
	private string _layername = "Default";

	void Awake()
	{
		initialize ();
	}

	/// <summary>
	/// Replaces all lists with empty ones and attaches a new loader, so a second call drops
	/// references to existing models and characters without destroying their objects.
	/// </summary>
	public void initialize ()
	{
		cname = new List<string>();
		characterobject = new List<GameObject>();
		characterinstance = new List<TCharacter>();
		modeldb = new List<ModelDB>();
		
		errors = new ArrayList();
		
		m_loadModels = this.gameObject.AddComponent<TLoadModels>();
		
		loadWait = false;
		loadStatus = false;
		tempfilepath = string.Empty;
	}
	
	/// <summary>
	/// Clears the model records and destroys the TFilePath and loader components; m_loadModels then
	/// refers to a destroyed component, so initialize has to run before the next addModel.
	/// </summary>
	public void deleteAllModels ()
	{
		modeldb.Clear();
		DestroyImmediate(this.gameObject.GetComponent<TFilePath>());
		DestroyImmediate(m_loadModels);
	}
	
	//Characterのリストを初期化
	public void deleteAllCharacters ()
	{
		// Each spawned object is destroyed along with its parent; Unity performs both at the end
		// of the frame.
		foreach (GameObject obj in characterobject)
		{
			if (obj != null)
			{
				if (obj.transform.parent.gameObject != null) {Destroy(obj.transform.parent.gameObject);}
				Destroy(obj);
			}
		}
		
		//スクリプトインスタンスのメモリ解放
		for (int i = 0; i < characterinstance.Count; i++)
		{
			if (characterinstance[i] != null)
			{
				// Lets each TCharacter release its own data before the lists are cleared.
				characterinstance[i].delete ();
			}
		}
		// Lists are cleared only after both loops, so the loop indexes stay valid while they run.
		characterobject.Clear ();
		characterinstance.Clear ();
		
		cname.Clear ();
		
		// modeldb is left intact, so addCharacter can spawn the same models again.
		numchar = 0;
		nummodel = 0;
	}
	
	// Charactersを破壊する
	public void Delete (string name)
	{
		// The loop does not stop at the first hit, so with repeated names the last one is removed;
		// for names a, b, a, Delete("a") removes index 2.
		int killnumber = -1;
		
		for (int i = 0; i < cname.Count; i++)
		{
			if (cname[i] == name) killnumber = i;
		}

		// An unknown name changes nothing.
		if (killnumber != -1)
		{
			//Characterインスタンスを破壊
			if (characterobject[killnumber].transform.parent.gameObject != null) {Destroy(characterobject[killnumber].transform.parent.gameObject);}
			Destroy(characterobject[killnumber]);
			characterobject[killnumber] = null;
			
			//スクリプトインスタンスのメモリ解放
			characterinstance[killnumber].delete ();
			characterinstance[killnumber] = null;
			// The same index is removed from all three lists to keep them aligned; characters
			// after it move down one place, so ids used with getCharacterByid shift.
			characterinstance.RemoveAt(killnumber);
			
			//配列内を前にずらす
			characterobject.RemoveAt(killnumber);
			cname.RemoveAt(killnumber);

			numchar--;
			nummodel--;
		}
	}
	
	// 名前指定でCharacterのインスタンスを見つける
	public TCharacter getCharacterByname (string tname)
	{
		// Bounded by numchar, which matches the list length while addCharacter and Delete update
		// both together; the first matching name is returned, or null.
		for (int i = 0; i < numchar; i++)
		{
			if (cname[i] == tname)
			{
				return characterinstance[i];
			}
		}
		
		return null;
	}
	
	// ID(何番目に生成されたか)でCharacterのインスタンスを見つける
	public TCharacter getCharacterByid (int id)
	{
		// The id is the current list index, not a fixed handle; an index outside the list makes
		// the List indexer throw.
		return characterinstance[id];
	}
	
	// 名前指定でModelの辞書を見つける
	public ModelDB ?getModelByname (string tname)
	{
		for (int i = 0; i < modeldb.Count; i++)
		{
			if (modeldb[i].name == tname)
			{
				return modeldb[i];
			}
		}
		return null;
	}
	
	// 生成されているキャラクターの総数
	public int GetNumberOfCharacters ()
	{
		return numchar;
	}
	
	//モデルの非同期ロードを使うかどうか
	public void setAddModelAsync (bool wait)
	{
		// Only sets the flag; addModel sets it to true itself and addModel_core sets it back to
		// false.
		loadWait = wait;
	}

	//現在モデルの非同期ロード中であるかどうか
	public bool getAddModelAsync ()
	{
		return	loadWait;
	}
	
	//モデルデータ読み込みを終えたかどうか
	public bool getStatusAddModel ()
	{
		// Returns true while a load is still running; loader error code 1 forces false so callers
		// polling this stop waiting.
		if (m_loadModels.CheckLoadmodelerror () == 1)
		{
			loadStatus = false;
		}
		
		return loadStatus;
	}
	
	/// <summary>
	/// The type passed to the loader is always ANOTHER; addModel_core afterwards reads the actual
	/// path and type back from the loader.
	/// </summary>
	IEnumerator LoadModelFromAssetBundle_core (string modelname, string url, string assetname)
	{
		tempfiletype = TFILE_TYPE.ANOTHER;
		
		//モデルのロード
		m_loadModels.SetPath(url, tempfiletype, assetname);
		// Waits for the loader's coroutine to finish before taking its model.
		yield return StartCoroutine(m_loadModels.LoadModel());
		tempModelObject = m_loadModels.GetModel();
		yield return null;
	}

	//モデルのプロパティ情報をXMLで読み込み
	IEnumerator LoadCharacterPropertyXml_core (string model, string url, string assetname)
	{
		//XMLをロードする仕様を無くしたので Ver1形式 じゃないと動かない
		string	xml = null;
		
		// For URL or local file types ".xml" is appended to the model path, so "models/chara" is
		// fetched as "models/chara.xml"; a download error goes into errors and parsing is skipped.
		if (tempfiletype == TFILE_TYPE.URL || tempfiletype == TFILE_TYPE.LOCALFILE)
		{
			//万が一プロパティファイルが添付されていないときサーバ側にロードするようにする
			//エラー処理も併せて行う
			url += ".xml";
			WWW		www = new WWW(url);
			//読み込み完了まで待機
			while (!www.isDone) {yield return new WaitForSeconds(0.1F);}
			yield return www;
			if (www.error == null)
			{
				xml = www.text;
			} else {
				//バイナリを読めなかったのか
				errors.Add (www.error);
			}
			www.Dispose ();
			www = null;
		}
		else if (tempfiletype == TFILE_TYPE.STREAMINGASSET)
		{
			// For streaming assets the path is an asset bundle, and the XML is the TextAsset named
			// assetname plus ".xml", e.g. "chara" gives "chara.xml".
			WWW www = new WWW(url);
			yield return www;
			
			AssetBundle bundle = www.assetBundle;
			
			if (bundle == null)
			{
				Debug.Log("bundle is Null.");
			} else {
				if (!String.IsNullOrEmpty(assetname))
				{
					UnityEngine.Object xmlasset = bundle.LoadAsset (assetname + ".xml", typeof(TextAsset));
					// Yielding a loaded object only waits one frame.
					yield return xmlasset;
					TextAsset xmlObject = (TextAsset)xmlasset;
					if (xmlObject != null) xml = xmlObject.text;
				}
				else
				{
					Debug.Log ("assetnameが指定されていません.");
				}
				// Unload(false) keeps the loaded TextAsset; its text has already been copied into
				// xml.
				bundle.Unload (false);
			}
			www.Dispose ();
			www = null;
		}
		else
		{
			// Other types treat the path as a Resources path; a missing asset leaves xml null and
			// produces an empty record.
			TextAsset temp_text0 = (TextAsset)Resources.Load(url, typeof(TextAsset));
			
			if (temp_text0 != null)
			{
				xml = temp_text0.text;
			}
		}
		
		// Parsing runs only when text was obtained and no earlier error is recorded; otherwise the
		// else branch builds a blank record.
		if (xml != null && errors.Count == 0)
		{
			//Hashtable初期化
			tempmodel.bonename = new Hashtable();
			
			//説明XML読み取り部
			xmlDoc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml (xml);
		
			// Each Bobmary item maps its name attribute to a float parsed with invariant culture,
			// so <item name="walk_stride">0.5</item> stores 0.5f; a parse error stops the rest of
			// this section and is only logged, not added to errors.
			nodeListtext = xmlDoc.SelectNodes ("CharacterProperty/Bobmary/item");
			tempmodel.bobmaryparam = new Hashtable();
			
			try
			{
				if (nodeListtext != null)
				{
					foreach (XmlNode node in nodeListtext)
					{
						XmlElement element = (XmlElement) node;
	
						float param = 0;
						param = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
						tempmodel.bobmaryparam [element.GetAttribute ("name")] = param;
					}
				}
				else
				{
					TError.Log(this.gameObject, string.Format("XMLError : \r\nXML NODE is NULL"));
				}
			}
			catch (Exception ex)
			{
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
		
			//テポーズフラグ
			nodeListtext = xmlDoc.SelectNodes ("CharacterProperty/Bones/item");
		
			try
			{
				if (nodeListtext != null)
				{ 
					foreach (XmlNode node in nodeListtext)
					{
						XmlElement element = (XmlElement) node;
		
						if (element.GetAttribute ("name") == "t_pose")
						{
							tempmodel.t_pose = Convert.ToBoolean (node.InnerText);
						}
						else if (element.GetAttribute ("name") == "lipsync_jaw_move")
						{
							tempmodel.lipsync_jaw_move = Convert.ToBoolean (node.InnerText);
						}
						else if (element.GetAttribute ("name") == "dont_use_bobmary_engine")
						{
							tempmodel.dont_use_bobmary_engine = Convert.ToBoolean (node.InnerText);
						}
						else if (element.GetAttribute ("name") == "blend_shape")
						{
							tempmodel.blend_shape = Convert.ToBoolean (node.InnerText);
						}
						else
						{
							tempmodel.bonename[element.GetAttribute("name")] = node.InnerText;
						}
					}
				}
				else
				{
					TError.Log(this.gameObject, string.Format("XMLError : \r\nXML NODE is NULL"));
				}
			}
			catch (Exception ex)
			{
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			
			
			try
			{
				// Animation items map name to text; a repeated name keeps the last value.
				XmlNodeList nodeListItem = xmlDoc.SelectNodes ("CharacterProperty/Animations/item");
				tempmodel.commandAnimations = new Hashtable();
				
				//モーション名取得
				foreach (XmlNode node in nodeListItem)
				{
					XmlElement element = (XmlElement) node;
	
					string temp_name = element.GetAttribute("name");
					tempmodel.commandAnimations[temp_name] = element.InnerText;
				}
			}
			catch (System.InvalidCastException ex)
			{
				// These three exception types are recorded in errors as well as logged; any other
				// exception is only logged. Recording here does not stop the later sections.
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (System.ArgumentException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (System.NullReferenceException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (Exception ex)
			{
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}

			try
			{
				// Index and text are appended to two lists at the same position; a non-numeric
				// index throws FormatException, which falls through to the last catch and is only
				// logged.
				XmlNodeList nodeListItem = xmlDoc.SelectNodes ("CharacterProperty/BlendShapes/item");
				tempmodel.blendShapesIndex = new ArrayList();
				tempmodel.blendShapesName = new ArrayList();

				//ブレンドシェイプ取得
				foreach (XmlNode node in nodeListItem)
				{
					XmlElement element = (XmlElement) node;
					int temp_index = int.Parse(element.GetAttribute("index"));
					tempmodel.blendShapesIndex.Add (temp_index);
					tempmodel.blendShapesName.Add (element.InnerText);
				}
			}
			catch (System.InvalidCastException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (System.ArgumentException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (System.NullReferenceException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (Exception ex)
			{
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}

			try
			{
				// With several matching elements the last one wins.
				XmlNodeList nodeListItem = xmlDoc.SelectNodes ("CharacterProperty/Blinks/IndexOfClosedEyesBlendShape");
				
				foreach (XmlNode node in nodeListItem)
				{
					XmlElement element = (XmlElement)node;
					tempmodel.IndexOfClosedEyesBlendShape = int.Parse (element.InnerText);
				}
			}
			catch (System.InvalidCastException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (System.ArgumentException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (System.NullReferenceException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (Exception ex)
			{
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			
			//ブレンドシェイプ用通常目パチ
			nodeListtext = xmlDoc.SelectNodes ("CharacterProperty/Blinks/Blink");
			
			if (nodeListtext != null)
			{
				// Two slots, indexed by the E_BLINK value parsed from each Blink's name; a name
				// that is not an E_BLINK member is logged and skipped.
				tempmodel.blinkNode = new SBlinkData[2];
	
				foreach (XmlNode node in nodeListtext)
				{
					XmlElement element = (XmlElement) node;
					
					string temp_name = element.GetAttribute("name");
	
					E_BLINK num;
					try
					{
						//XMLの順に入れる
						num = (E_BLINK)Enum.Parse(typeof(E_BLINK), temp_name);
					}
					catch (ArgumentException ex)
					{
						TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
						continue;
					}
					
					if (node.HasChildNodes)
					{
						Hashtable tempNodes = new Hashtable();
						
						// Each child whose name parses as E_NODE gets a Node whose x, y and z come
						// from its numeric children; other child names and non-numeric values are
						// ignored, and the Node is stored under its E_NODE key.
						foreach (XmlNode node2 in node.SelectNodes("*"))
						{
							XmlElement element2 = (XmlElement) node2;
							
							string node2_name = element2.GetAttribute("name");
							E_NODE num2;
							if (!Enum.TryParse(node2_name, out num2)) continue;
							
							Node n;
							n = new Node();
							if (node2.HasChildNodes)
							{
								foreach (XmlNode node3 in node2.SelectNodes("*"))
								{
									XmlElement element3 = (XmlElement) node3;
									
									string node3_name = element3.GetAttribute("name");
									string str = element3.InnerText;
									float param = 0f;
									if (float.TryParse (str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out param))
									{
										param = float.Parse (str, CultureInfo.InvariantCulture);
										
										switch (node3_name)
										{
											case "x":
												n.mx = param;
												break;
											case "y":
												n.my = param;
												break;
											case "z":
												n.mz = param;
												break;
											default:
												break;
										}
									}
								}
							}
							tempNodes[num2] = n;
						}
						tempmodel.blinkNode[(int)num].bonename = tempNodes;
					}
				}
			}
			
			//モーフィングによる表情パラメータを取得
			try
			{
				XmlNodeList nodeListItem = xmlDoc.SelectNodes ("CharacterProperty/ExpressionBonePositions/Expression");
				// Thirteen slots, one per expression name below; an unrecognised name leaves num
				// at 0 and writes into slot 0.
				tempmodel.expressionNode = new SExpressionData[13];

				foreach (XmlNode node in nodeListItem)
				{
					XmlElement element = (XmlElement) node;
					string node_name = element.GetAttribute("name");

					int num = 0;
					switch (node_name)
					{
					case "neutral" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_NEUTRAL;
						break;
					case "happy" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_HAPPY;
						break;
					case "fear" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_FEAR;
						break;
					case "sad" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_SAD;
						break;
					case "angry" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_ANGRY;
						break;
					case "surprise" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_SURPRISE;
						break;
					case "disgust" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_DISGUST;
						break;
					case "hatena" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_HATENA;
						break;
					case "komatta" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_KOMATTA;
						break;
					case "maitta" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_MAITTA;
						break;
					case "laugh" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_LAUGH;
						break;
					case "cool" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_COOL;
						break;
					case "kiai" :
						num = (int)E_CHARACTER_EXPRESSION_TYPE.ECET_KIAI;
						break;
					default :
						break;
					}
					
					if (node.HasChildNodes)
					{
						// Fifty Node slots per expression, indexed by the E_NODE value of each
						// child's name.
						tempmodel.expressionNode[num].bonename = new Node[50];

						foreach (XmlNode node2 in node)
						{
							XmlElement element2 = (XmlElement) node2;
							string nodename = element2.GetAttribute("name");
							
							if (node2.HasChildNodes)
							{
								foreach (XmlNode node3 in node2.ChildNodes)
								{
									XmlElement element3 = (XmlElement) node3;
									
									string node3_name = element3.GetAttribute("name");
									string str = element3.InnerText;
									float param = 0f;
									if (float.TryParse (str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out param))
									{
										param = float.Parse (str, CultureInfo.InvariantCulture);
										// A child name that is not an E_NODE member throws
										// ArgumentException here, which is recorded in errors and
										// ends the remaining expressions.
										E_NODE boneidname = (E_NODE)Enum.Parse(typeof(E_NODE), nodename);
										
										switch (node3_name)
										{
											case "x":
												tempmodel.expressionNode[num].bonename[(int)boneidname].mx = param;
												break;
											case "y":
												tempmodel.expressionNode[num].bonename[(int)boneidname].my = param;
												break;
											case "z":
												tempmodel.expressionNode[num].bonename[(int)boneidname].mz = param;
												break;
											default:
												break;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (System.InvalidCastException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (System.ArgumentException ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			catch (Exception ex)
			{
				errors.Add (ex);
				TError.Log(this.gameObject, string.Format("XMLError : \r\n{0}", ex.Message), ex);
			}
			
			//無かったらデフォ値を入れる
			if (tempmodel.bobmaryparam["sit_hiplevel"] == null) tempmodel.bobmaryparam["sit_hiplevel"] = 0f;
			if (tempmodel.bobmaryparam["sit_hipposition"] == null) tempmodel.bobmaryparam["sit_hipposition"] = -0.3f;
			if (tempmodel.bobmaryparam["initpose_hiplevel"] == null) tempmodel.bobmaryparam["initpose_hiplevel"] = 0.381f;
			if (tempmodel.bobmaryparam["walk_waistlevel"] == null) tempmodel.bobmaryparam["walk_waistlevel"] = 0.3534f;
			if (tempmodel.bobmaryparam["length_foot"] == null) tempmodel.bobmaryparam["length_foot"] = 0.033f;
			if (tempmodel.bobmaryparam["length_legUpper"] == null) tempmodel.bobmaryparam["length_legUpper"] = 0.18f;
			if (tempmodel.bobmaryparam["length_legLower"] == null) tempmodel.bobmaryparam["length_legLower"] = 0.18f;
			if (tempmodel.bobmaryparam["walk_stride"] == null) tempmodel.bobmaryparam["walk_stride"] = 0.402f;
			if (tempmodel.bobmaryparam["walk_raise"] == null) tempmodel.bobmaryparam["walk_raise"] = 0.081f;
			if (tempmodel.bobmaryparam["walk_updown"] == null) tempmodel.bobmaryparam["walk_updown"] = 0f;
			if (tempmodel.bobmaryparam["lipsync_jaw"] == null) tempmodel.bobmaryparam["lipsync_jaw"] = 70f;
			if (tempmodel.bobmaryparam["lipsync_head"] == null) tempmodel.bobmaryparam["lipsync_head"] = -20f;
			if (tempmodel.bobmaryparam["lipsync_jaw_limit"] == null) tempmodel.bobmaryparam["lipsync_jaw_limit"] = 30f;
			if (tempmodel.bobmaryparam["lipsync_head_limit"] == null) tempmodel.bobmaryparam["lipsync_head_limit"] = -30f;
			if (tempmodel.bobmaryparam["openmouth_degree"] == null) tempmodel.bobmaryparam["openmouth_degree"] = 0.6f;
			if (tempmodel.bobmaryparam["initpose_l_shoulder_rotx"] == null) tempmodel.bobmaryparam["initpose_l_shoulder_rotx"] = 0f;
			if (tempmodel.bobmaryparam["initpose_r_shoulder_rotx"] == null) tempmodel.bobmaryparam["initpose_r_shoulder_rotx"] = 0f;
			if (tempmodel.bobmaryparam["initpose_l_shoulder_roty"] == null) tempmodel.bobmaryparam["initpose_l_shoulder_roty"] = 0f;
			if (tempmodel.bobmaryparam["initpose_r_shoulder_roty"] == null) tempmodel.bobmaryparam["initpose_r_shoulder_roty"] = 0f;
			if (tempmodel.bobmaryparam["initpose_l_shoulder_rotz"] == null) tempmodel.bobmaryparam["initpose_l_shoulder_rotz"] = 0f;
			if (tempmodel.bobmaryparam["initpose_r_shoulder_rotz"] == null) tempmodel.bobmaryparam["initpose_r_shoulder_rotz"] = 0f;
			if (tempmodel.bobmaryparam["initpose_l_elbow_rotx"] == null) tempmodel.bobmaryparam["initpose_l_elbow_rotx"] = 0f;
			if (tempmodel.bobmaryparam["initpose_r_elbow_rotx"] == null) tempmodel.bobmaryparam["initpose_r_elbow_rotx"] = 0f;
			if (tempmodel.bobmaryparam["initpose_l_wrist_roty"] == null) tempmodel.bobmaryparam["initpose_l_wrist_roty"] = 0f;
			if (tempmodel.bobmaryparam["initpose_r_wrist_roty"] == null) tempmodel.bobmaryparam["initpose_r_wrist_roty"] = 0f;
		}
		else
		{
			// With no XML, or an earlier error, the record is replaced by one holding only an
			// empty bone map, leaving the other tables unset.
			tempmodel = new ModelDB ();
			tempmodel.bonename = new Hashtable();
		}
		yield return null;
	}
		
	/// <summary>
	/// Fixed order: reset, load prefab, read path and type from the loader, load XML, then fill and
	/// register the record.
	/// </summary>
	IEnumerator addModel_core (string model, string filename, string assetname)
	{
		//初期化
		tempmodel = new ModelDB ();
		// Clearing errors keeps a previous load's failures from blocking this load's XML parsing.
		errors.Clear ();
		
		//モデルプレハブをロード
		yield return StartCoroutine(LoadModelFromAssetBundle_core(model, filename, assetname));
		
		m_loadModels.GetPath(ref tempfilepath);
		m_loadModels.GetFilePathType(ref tempfiletype);
		
		//モデルのプロパティ情報をXMLからロード
		yield return StartCoroutine(LoadCharacterPropertyXml_core (model, tempfilepath, assetname));
		
		// Name and prefab are set after the XML step because that step can replace tempmodel.
		tempmodel.name = model;
		tempmodel.prefab = tempModelObject;
		// The record is appended even when the prefab or XML failed to load; the flags then drop
		// to false and nummodel rises.
		modeldb.Add (tempmodel);

		loadWait = false;
		loadStatus = false;
		nummodel++;
	}
	
	// DBパスを指定してキャラクターを追加する
	public bool addModel (string model, string filename, string assetname)
	{
		// Returns at once and always true; callers poll getAddModelAsync or getStatusAddModel to
		// learn when the coroutine has finished.
		loadWait = true;
		loadStatus = true;
		
		StartCoroutine(addModel_core (model, filename, assetname));
		
		return true;
	}
	
	//キャラクターを追加する
	public void addCharacter (string tname, string model)
	{
		ModelDB ?getmodel;
		
		//名前指定でリスト内の一致しているprefabを読み込む
		getmodel = getModelByname(model);
		
		// An unregistered model name adds nothing and reports nothing.
		if (getmodel == null)
		{
			return;
		}

		ModelDB	model_ = (ModelDB)getmodel;
		
		// numchar equals the current list length, so it is the index of the entry added here in
		// all three lists.
		characterobject.Add (Instantiate(model_.prefab) as GameObject);
		cname.Add(tname);
		
		//登録していたTCharacterクラスを見つけ、prefabからリセット
		characterinstance.Add(characterobject[numchar].GetComponent<TCharacter>());
		characterinstance[numchar].model = model_;
		characterinstance[numchar].expressionNode = model_.expressionNode;
		characterinstance[numchar].blinkNode = model_.blinkNode;
		characterinstance[numchar].initialize(tname);
		characterinstance[numchar].mandata.name = tname;

		//設定されているレイヤーへ状態をかえる
		if (LayerMask.LayerToName(0) != _layername)
		{
			// With SetLayerName("UI"), for example, the layer index for "UI" is applied to the
			// whole spawned hierarchy and to its parent object.
			int layerNo = LayerMask.NameToLayer(_layername);
			SetLayerRecursively(characterobject[numchar], layerNo);
			characterobject[numchar].transform.parent.gameObject.layer = layerNo;
		}

		// Incremented last so the statements above address the new slot.
		numchar++;
	}

	// キャラクターの表示レイヤーを変える
	public void SetLayerName(string layername)
	{
		// Affects only characters added afterwards; existing ones keep their layer.
		_layername = layername;
	}

	// 再帰的にレイヤーを変える
	private void SetLayerRecursively(GameObject obj, int newLayer)
	{
		// Depth-first: sets this object's layer and then recurses into each child transform.
		if (null == obj)
		{
			return;
		}
		
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform)
		{
			if (null == child)
			{
				continue;
			}
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}
}
