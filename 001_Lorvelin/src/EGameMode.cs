/// <summary>
/// Two game modes; TIME_CHALLENGE, as zero, is the default.
/// </summary>
public enum EGameMode
{
	TIME_CHALLENGE,
	STEP_BY_STEP,
}
