/// <summary>
/// A symbol theme of the collection, by theme number.
/// </summary>
public class ThemeSet
{
	public int id;
	public int level;

	public ThemeSet(int id, int level)
	{
		this.id = id;
		this.level = level;
	}
}
