/// <summary>
/// Which matched symbol a tutorial hint points at: the one with the fewest or the most copies.
/// </summary>
public enum HintType
{
	LEAST,
	MOST,
}
