/*
 * Holds one character's display data, level, power-up id, skill id list and activation and equip
 * flags. Each copying constructor gives the new instance its own skill list when the source has
 * one, so later edits to either list do not reach the other, and a null source list stays null.
 * ToString turns the fields into one readable sentence.
 */
using System.Collections.Generic;

public class LorvelinCharacterSet
{
	public string id { get; set; }

	public int level { get; set; }

	public int powerUpID { get; set; }

	public string icon { get; set; }

	public string name { get; set; }

	public string description { get; set; }

	public string artAsset { get; set; }

	public List<int> ownSkillID { get; set; }

	public bool isActivated { get; set; }

	public bool isEquiped { get; set; }

	/// <summary>
	/// The text fields start as the literal string "null" rather than a null reference, so the
	/// ToString calls on id, name and description do not throw on a default instance; icon alone
	/// starts empty, and level and powerUpID stay 0.
	/// </summary>
	public LorvelinCharacterSet()
	{
		icon = string.Empty;
		id = "null";
		name = "null";
		description = "null";
		artAsset = "null";
		ownSkillID = null;
		isActivated = false;
		isEquiped = false;
	}

	/// <summary>
	/// Icon is not passed in, so it stays null here, and level and powerUpID stay 0.
	/// </summary>
	public LorvelinCharacterSet(string id, string name, string description, string artAsset, List<int> ownSkillID)
	{
		this.id = id;
		this.name = name;
		this.description = description;
		this.artAsset = artAsset;
		if (ownSkillID != null)
		{
			this.ownSkillID = new List<int>();
			this.ownSkillID.AddRange(ownSkillID);
		}
		else
		{
			this.ownSkillID = null;
		}
		isActivated = false;
		isEquiped = false;
	}

	public LorvelinCharacterSet(LorvelinCharacterSet source)
	{
		icon = source.icon;
		id = source.id;
		level = source.level;
		powerUpID = source.powerUpID;
		name = source.name;
		description = source.description;
		artAsset = source.artAsset;
		if (source.ownSkillID != null)
		{
			ownSkillID = new List<int>();
			ownSkillID.AddRange(source.ownSkillID);
		}
		else
		{
			ownSkillID = null;
		}
		isActivated = source.isActivated;
		isEquiped = source.isEquiped;
	}

	public LorvelinCharacterSet(LorvelinCharacterProperty source)
	{
		icon = source.icon;
		id = source.id;
		level = source.level;
		powerUpID = source.powerUpID;
		name = source.name;
		description = source.description;
		artAsset = source.artAsset;
		if (source.ownSkillID != null)
		{
			ownSkillID = new List<int>();
			ownSkillID.AddRange(source.ownSkillID);
		}
		else
		{
			ownSkillID = null;
		}
		isActivated = source.isActivated;
		isEquiped = source.isEquiped;
	}

	public override string ToString()
	{
		string text = ". ";
		string text2 = "My name is " + id.ToString() + '-' + name.ToString() + text;
		text2 = text2 + "I can " + description.ToString() + text;
		text2 += "I own skill: ";
		if (ownSkillID != null)
		{
			for (int i = 0; i < ownSkillID.Count; i++)
			{
				text2 = text2 + ownSkillID[i].ToString() + text;
			}
		}
		if (isActivated)
		{
			text2 = text2 + "I am activated" + text;
		}
		if (isEquiped)
		{
			text2 = text2 + "I am equiped" + text;
		}
		return text2;
	}
}
