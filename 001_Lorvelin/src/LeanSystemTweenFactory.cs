/// <summary>
/// Ids of the system-wide LeanTween events, after the game's own ELTEvents.
/// </summary>
public class LeanSystemTweenFactory
{
	public enum SystemEvents
	{
		FLUSH_HAND = ELTEvents.FURY_OVER + 1,
	}
}
