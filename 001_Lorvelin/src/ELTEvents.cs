/// <summary>
/// Ids of the game's LeanTween events (LeanTween.addListener / dispatchEvent).
/// </summary>
public enum ELTEvents
{
	FURY_OVER,
}
