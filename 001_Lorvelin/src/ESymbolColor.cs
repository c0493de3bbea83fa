/// <summary>
/// A symbol's colour in its theme (SymbolColorConfigs); UNKNOWN for a colour the table does not name.
/// </summary>
public enum ESymbolColor
{
	UNKNOWN,
	BLUE,
	GREEN,
	GREY,
	ORANGE,
	PURPLE,
	RED,
	YELLOW,
	FURY_GRADIENT,
}
