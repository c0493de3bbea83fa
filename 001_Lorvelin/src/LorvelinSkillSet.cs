/// <summary>
/// Data record for one skill's icon, id, level, texts, selectable kind and equip state. It can be
/// built empty, from basic values, or as a copy of another LorvelinSkillSet or a
/// LorvelinSkillProperty, and ToString renders it as sentences.
/// </summary>
public class LorvelinSkillSet
{
	public LorvelinSkillSet()
	{
		// -1 marks id, level, selectable and equipedSlot as unset. icon keeps its default null.
		this.id = -1;
		this.level = -1;
		this.name = null;
		this.description = null;
		this.selectable = -1;
		this.isActivated = false;
		this.isEquiped = false;
		this.equipedSlot = -1;
	}

	public LorvelinSkillSet(int skillID, int level, string name, string description)
	{
		this.id = skillID;
		this.level = level;
		this.name = name;
		this.description = description;
		this.selectable = -1;
		this.isActivated = false;
		this.isEquiped = false;
		this.equipedSlot = -1;
	}

	public LorvelinSkillSet(LorvelinSkillSet souce)
	{
		// Copies each value into a new object, so later changes to either object do not affect the
		// other.
		this.icon = souce.icon;
		this.id = souce.id;
		this.level = souce.level;
		this.name = souce.name;
		this.description = souce.description;
		this.selectable = souce.selectable;
		this.isActivated = souce.isActivated;
		this.isEquiped = souce.isEquiped;
		this.equipedSlot = souce.equipedSlot;
	}

	public LorvelinSkillSet(LorvelinSkillProperty souce)
	{
		// Reads the same-named members of the property object, so both types must keep matching
		// member names.
		this.icon = souce.icon;
		this.id = souce.id;
		this.level = souce.level;
		this.name = souce.name;
		this.description = souce.description;
		this.selectable = souce.selectable;
		this.isActivated = souce.isActivated;
		this.isEquiped = souce.isEquiped;
		this.equipedSlot = souce.equipedSlot;
	}

	public string icon { get; set; }

	public int id { get; set; }

	public int level { get; set; }

	public string name { get; set; }

	public string description { get; set; }

	/// <summary>
	/// ToString treats 0 as active and 1 as passive, and any other value prints neither line.
	/// </summary>
	public int selectable { get; set; }

	public bool isActivated { get; set; }

	public bool isEquiped { get; set; }

	public int equipedSlot { get; set; }

	public override string ToString()
	{
		string line_break = @". ";
		string data = "My name is " + this.id.ToString() + '-' + this.name.ToString() + line_break;
		data += "I'm " + this.level.ToString() + " level old" + line_break;
		data += "I can " + this.description.ToString() + line_break;
		if (this.selectable == 0)
		{
			data += "Im an active power" + line_break;
		}
		else if (this.selectable == 1)
		{
			data += "Im an passive power" + line_break;
		}
		if (this.isActivated == true)
		{
			data += "I am activated" + line_break;
		}
		if (this.isEquiped == true)
		{
			data += "I am equiped" + line_break;
		}

		return data;
	}
}
