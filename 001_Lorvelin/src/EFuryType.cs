/// <summary>
/// Kinds of fury mode; FURY_NULL, as zero, is the default.
/// </summary>
public enum EFuryType
{
	FURY_NULL,
	FURY_SCORE,
	FURY_EXTRA,
}
