/// <summary>
/// A power of the collection: its string id (as in the profile), its power-up id and the
/// player's level of it (1 for a power not owned, whose level-1 card the collection shows).
/// </summary>
public class LorvelinPowerProperty
{
	public string id;
	public int powerUpID;
	public int level = 1;
	public bool isActivated;
}
