using UnityEngine;

/// <summary>
/// One dialogue line; nextID "0" ends a chain.
/// </summary>
public class StoryData{
	public enum EStoryType{
		one_lorvelin,
		one_singgle,
		lorvelin_singgle
	}

	public string ID;
	public string lorvelinID;
	public string words;
	public string nextID;
	public EStoryType storyType;

	public StoryData(){
	
	}
		
	/// <summary>
	/// Throws if ID, lorvelinID or nextID is null, for example when the XML lacks that element.
	/// </summary>
	public override string ToString (){
		string returnString = null;
		returnString += "ID: " + ID.ToString ();
		returnString += "Lorvelin: " + lorvelinID.ToString ();
		returnString += "nextID: " + nextID.ToString ();
		returnString += "Type: " + storyType.ToString ();
		return returnString;
	}
}
