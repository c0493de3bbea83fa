/// <summary>
/// Effect and sound of one elimination: ONE to THREE by how many symbols went, the rest set by a power.
/// </summary>
public enum ComboVFXLevel
{
	ONE,
	TWO,
	THREE,
	DOBLE_NORMAL_POWER,
	GAMBLE_ADDITION,
	GAMBLE_DECREASE,
}
