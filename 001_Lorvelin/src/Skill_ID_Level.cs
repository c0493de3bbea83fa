/// <summary>
/// Key of the power-up table: a power-up id at one level. A struct, so two keys with the same id
/// and level are equal.
/// </summary>
public struct Skill_ID_Level
{
	public int id;
	public int level;

	public Skill_ID_Level(int id, int level)
	{
		this.id = id;
		this.level = level;
	}
}
