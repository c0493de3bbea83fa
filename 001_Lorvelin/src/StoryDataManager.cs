/*
 * Loads story lines from an XML resource when the component wakes and keeps them in
 * StoryDataDictionary, keyed by ID. LoadXml reads the text, ParseCharacterPropertyConfig builds
 * one StoryData per entry, and SetStoryType tags each scene by who speaks in it. Once DataState is
 * READY_TO_SHOW, GetStoryDataListByID walks the nextID links into a scene's ordered list. A load
 * or parse failure sets FAILED and drops the dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class StoryDataManager : MonoBehaviour {

	public enum EStoryDataState{
		UN_KNOWN,
		LOADING,
		READY_TO_SHOW,
		FAILED
	}

	private EStoryDataState _dataState;
	public EStoryDataState DataState{
		get { return _dataState; }
	}

	//用于存储每一个剧情数据
	public Dictionary<string,StoryData> StoryDataDictionary = new Dictionary<string,StoryData>();

	private  string storyXmlPath = "PVEStory";

	//直接读取xml文件
	private void Awake(){
		StartCoroutine (LoadXml ());
	}

	public void DestroyData(){
		if (StoryDataDictionary != null){
			StoryDataDictionary.Clear ();
			StoryDataDictionary = null;
		}
	}

	//读取xml文件并调用ParseCharacterPropertyConfig()
	private IEnumerator LoadXml(){
		_dataState = EStoryDataState.LOADING;
		bool isSuccess = false;
		try{
			// The content is first requested through ResourceManager. If that returns null, it is
			// read from a TextAsset in Resources, and a missing asset there throws into the catch.
			string storyDataContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(storyXmlPath, true);
			if (storyDataContent == null){
				storyDataContent = Resources.Load<TextAsset>(storyXmlPath).text;
			}
			isSuccess = ParseCharacterPropertyConfig(storyDataContent);
			if (isSuccess){
				_dataState = EStoryDataState.READY_TO_SHOW;
				Debug.Log("StoryDataManager.cs: LoadXml()--> Story's data load successful");
			}else{
				_dataState = EStoryDataState.FAILED;
				Debug.Log("StoryDataManager.cs: LoadXml()--> Story's data load failed");
				DestroyData ();
			}
		}catch (System.Exception ex) {
			//日志
			Debug.Log("StoryDataManager.cs: LoadXml()-->Failed findding Story xml file content. " + ex);
			_dataState = EStoryDataState.FAILED;
			DestroyData ();
		}
		// The whole load runs before this first yield, so DataState is already final when
		// StartCoroutine in Awake returns.
		yield return 0;
	}

	//解析xml文件内容的方法
	private bool ParseCharacterPropertyConfig(string content){
		StringReader stringReader = null;
		try{
			stringReader = new StringReader(content);

			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, external entities and DTDs referenced by the XML are not fetched.
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(stringReader);

			// LastChild skips an XML declaration before the root element. Each child of the root
			// is one story line.
			XmlNode xmlRoot = xmlDocument.LastChild;

			foreach (XmlNode xmlChildNode in xmlRoot.ChildNodes){
				StoryData storyData = new StoryData ();
				foreach (XmlNode xmlKeyNode in xmlChildNode.ChildNodes){
					switch (xmlKeyNode.Name){
					case "ID":  
						storyData.ID = ConvertToString (xmlKeyNode.InnerText);
						break;
					case "LorvelinID":  
						storyData.lorvelinID = ConvertToString (xmlKeyNode.InnerText);
						break;
					case "Words":  
						storyData.words = ConvertToLocString (xmlKeyNode.InnerText);
						break;
					case "NextID":  
						storyData.nextID = ConvertToString (xmlKeyNode.InnerText);
						break;
					}
				}
				// Add throws on a repeated or missing ID, which fails the whole parse.
				StoryDataDictionary.Add (storyData.ID, storyData);
			}
			SetStoryType();
			return true;
		}catch (System.Exception ex) {
			Debug.Log("<color=red>********StoryDataManager.cs: LoadXml()--> Failed reading Story xml file content. " + ex + "</color>");
			return false;
		}
	}

	//以下转化xml文件内容到相应数据类型的方法
	private int ConvertToInt(string value){
		// Empty text gives -1 instead of throwing, but other non-numeric text still throws from
		// Convert.ToInt32.
		int returnValue = -1;
		if(value != string.Empty){
			returnValue = System.Convert.ToInt32(value);
		}
		return returnValue;
	}

	private string ConvertToString(string value){
		string returnValue = string.Empty;
		if(value != string.Empty){
			returnValue = value;
		}
		return returnValue;
	}

	private string ConvertToLocString(string value){
		string returnValue = string.Empty;
		if(value != string.Empty){
			returnValue = LocalizationManager.Get(value);
		}
		return returnValue;
	}

	//设置剧情的类型
	private void SetStoryType(){
		List<StoryData> storyDataList = new List<StoryData>();
		int lorvelinCount = 0;
		int singggleCount = 0;
		// Lines are gathered in the dictionary's enumeration order until a line with nextID "0"
		// closes a scene. That scene is then tagged by its speakers. For example, A (Singgle), B
		// (another id) and C (Singgle, nextID "0") count 2 Singgle and 1 other, so all three
		// become lorvelin_singgle. Lines after the last "0" keep the default type.
		foreach (var item in StoryDataDictionary){
			storyDataList.Add (item.Value);
			if(item.Value.nextID == "0"){
				foreach(var data in storyDataList){
					if(data.lorvelinID == "Singgle"){
						singggleCount += 1;
					}else{
						lorvelinCount += 1;
					}
				}
				if(lorvelinCount > 0 && singggleCount == 0){
					foreach(var data in storyDataList){
						data.storyType = StoryData.EStoryType.one_lorvelin;
					}
				}
				if(lorvelinCount == 0 && singggleCount > 0){
					foreach(var data in storyDataList){
						data.storyType = StoryData.EStoryType.one_singgle;
					}
				}
				if(lorvelinCount > 0 && singggleCount > 0){
					foreach(var data in storyDataList){
						data.storyType = StoryData.EStoryType.lorvelin_singgle;
					}
				}
				singggleCount = 0;
				lorvelinCount = 0;
				storyDataList.Clear ();
			}
		}
	}

	//通过ID得到从此ID为起始的完整的剧情数据链
	public List<StoryData> GetStoryDataListByID(string ID){
		if (ID == null || ID == string.Empty) {
			return null;
		}
		List<StoryData> storyDataList = new List<StoryData>();
		string key = ID;
		// Follows nextID from the starting line until the "0" terminator, and any id missing from
		// the dictionary makes the whole result null. For example, s1 to s2 to "0" yields [s1,
		// s2].
		while (key != "0") {
			StoryData storyData = new StoryData ();
			if(StoryDataDictionary.TryGetValue (key,out storyData)){
				storyDataList.Add (storyData);
				key = storyData.nextID;
			}else{
				storyDataList = null;
				Debug.Log("StoryDataManager.cs: GetStoryDataListByID()--> Can not find the storyID: " + ID.ToString() +  " that you write in the pve-basic");
				return storyDataList;
			}
		}
		return storyDataList;
	}
}
