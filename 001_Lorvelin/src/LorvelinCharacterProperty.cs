using System.Collections.Generic;

/// <summary>
/// One row of the character table (level 1 until the profile gives the owned level);
/// LorvelinCharacterSet is built from it. The copy constructor
/// gives the copy its own skill list.
/// </summary>
public class LorvelinCharacterProperty
{
	public string id;
	public int level = 1;
	public int powerUpID;
	public string icon;
	public string name;
	public string description;
	public string artAsset;
	public string uniSklt;
	public List<int> ownSkillID = new List<int>();
	public bool isActivated;
	public bool isEquiped;

	public LorvelinCharacterProperty()
	{
	}

	public LorvelinCharacterProperty(LorvelinCharacterProperty source)
	{
		id = source.id;
		level = source.level;
		powerUpID = source.powerUpID;
		icon = source.icon;
		name = source.name;
		description = source.description;
		artAsset = source.artAsset;
		uniSklt = source.uniSklt;
		ownSkillID = new List<int>(source.ownSkillID);
		isActivated = source.isActivated;
		isEquiped = source.isEquiped;
	}
}
