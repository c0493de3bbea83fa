/// <summary>
/// A power of the collection: its string id (as in the profile), its power-up id and the
/// player's level of it.
/// </summary>
public class LorvelinPowerProperty
{
	public string id;
	public int powerUpID;
	public int level;
	public bool isActivated;
}
