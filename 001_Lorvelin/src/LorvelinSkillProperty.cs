/// <summary>
/// One row of the power-up table (an id at one level): the members shared with LorvelinSkillSet
/// plus the battle tuning values.
/// </summary>
public class LorvelinSkillProperty
{
	public int id;
	public int level;
	public string name;
	public string description;
	public string icon;
	public int selectable;
	public bool isActivated;
	public bool isEquiped;
	public int equipedSlot = -1;

	public string characterID;
	public string castVFX;
	public int levelUpGold;
	public int levelUpCard;
	public LorvelinSkill.ESkillState initialSkillState;
	public LorvelinSkill.ESkillType skillType;
	public float cooldown;
	public float block;
	public float castDuration;
	public float castCooldown;
	public float buffDuration;
	public int castNumber;
	public string[] powerParameters;
	public string[] powerParameterNames;

	public LorvelinSkillProperty()
	{
	}

	public LorvelinSkillProperty(LorvelinSkillProperty source)
	{
		foreach (var field in typeof(LorvelinSkillProperty).GetFields())
			field.SetValue(this, field.GetValue(source));
	}
}
