/*
 * Maps a symbol's ESymbolColor to a display Color, either from this component's own field through
 * GetColor or from any value passed to the static GetSymbolColor. Both switches hold the same
 * table, and UNKNOWN, FURY_GRADIENT and unlisted values give white.
 */
using UnityEngine;

public class SymbolColor : MonoBehaviour {

	/// <summary>
	/// Symbol.InitSymbol writes this from the theme colour configuration.
	/// </summary>
	public ESymbolColor color;

	public Color GetColor () {
		Color retColor = Color.white;
		switch (color) {
		case ESymbolColor.UNKNOWN:
			retColor = Color.white;
			break;
		case ESymbolColor.PURPLE:
			// Each component is given on a 0 to 255 scale and divided by 255f into Unity's 0 to 1
			// range. This three-argument constructor leaves alpha at 1.
			retColor = new Color (252 / 255f, 127 / 255f, 255 / 255f);
			break;
		case ESymbolColor.ORANGE:
			retColor = new Color (254 / 255f, 200 / 255f, 126 / 255f);
			break;
		case ESymbolColor.RED:
			retColor = new Color (255 / 255f, 127 / 255f, 127 / 255f);
			break;
		case ESymbolColor.YELLOW:
			retColor = new Color (255 / 255f, 240 / 255f, 127 / 255f);
			break;
		case ESymbolColor.BLUE:
			retColor = new Color (120 / 255f, 206 / 255f, 241 / 255f);
			break;
		case ESymbolColor.GREEN:
			retColor = new Color (160 / 255f, 255 / 255f, 127 / 255f);
			break;
		case ESymbolColor.GREY:
			retColor = new Color (230 / 255f, 230 / 255f, 230 / 255f);
			break;
		case ESymbolColor.FURY_GRADIENT:
			retColor = Color.white;
			break;
		default:
			break;
		}
		return retColor;
	}

	/// <summary>
	/// Static form for callers that hold an ESymbolColor but no SymbolColor component.
	/// </summary>
	public static Color GetSymbolColor(ESymbolColor aColor)
	{
		switch (aColor) {
		case ESymbolColor.UNKNOWN:
			return Color.white;
		case ESymbolColor.PURPLE:
			return new Color (252 / 255f, 127 / 255f, 255 / 255f);
		case ESymbolColor.ORANGE:
			return new Color (254 / 255f, 200 / 255f, 126 / 255f);
		case ESymbolColor.RED:
			return new Color (255 / 255f, 127 / 255f, 127 / 255f);
		case ESymbolColor.YELLOW:
			return new Color (255 / 255f, 240 / 255f, 127 / 255f);
		case ESymbolColor.BLUE:
			return new Color (120 / 255f, 206 / 255f, 241 / 255f);
		case ESymbolColor.GREEN:
			return new Color (160 / 255f, 255 / 255f, 127 / 255f);
		case ESymbolColor.GREY:
			return new Color (230 / 255f, 230 / 255f, 230 / 255f);
		case ESymbolColor.FURY_GRADIENT:
			return Color.white;
		default:
			return Color.white;
		}
	}
}
