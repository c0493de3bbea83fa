/// <summary>
/// The type of an item from its id: the currencies SC (gold), HC (gems), AP (energy) and OE
/// (online energy), DuelPoint, Experience, boxes Bx_*, cards LorvelinCard_n / PowerCard_n,
/// characters Lorvelin_n, powers Power_n, symbols Symbol_n, and the gacha gold of a box.
/// </summary>
public static class ItemTypeUtilty
{
	public static ItemType GetType(string id)
	{
		switch (id)
		{
			case "SC": return ItemType.Gold;
			case "HC": return ItemType.Gem;
			case "AP": return ItemType.Energy;
			case "OE": return ItemType.OnlineEnergy;
			case "DuelPoint": return ItemType.DuelPoint;
			case "Experience": return ItemType.Experience;
		}
		if (id.StartsWith("Bx_")) return ItemType.Box;
		if (id.StartsWith("LorvelinCard")) return ItemType.LorvelinCard;
		if (id.StartsWith("PowerCard")) return ItemType.PowerCard;
		if (id.StartsWith("Lorvelin_")) return ItemType.Lorvelin;
		if (id.StartsWith("Power_")) return ItemType.Power;
		if (id.StartsWith("Symbol")) return ItemType.Symbol;
		if (id.ToLower().StartsWith("gacha_gold")) return ItemType.Default;
		return ItemType.Unknown;
	}
}
