using UnityEngine;

/// <summary>
/// Trick that tints symbols on the cards with the manager's filter colour, each with the manager's
/// probability, until the trick ends.
/// </summary>
public class TrickColorFilter : Trick
{
	public override void InitTrick(TrickManager manager)
	{
		base.InitTrick(manager);
		isContinuous = false;
	}

	protected override void CastTrick()
	{
		base.CastTrick();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("symbol"))
		{
			if (Random.Range(0f, 1f) < trickManager.SymbolFilteredProbability)
			{
				go.GetComponent<Symbol>().CastColorTrick(trickManager.SymbolFilteredColor);
			}
		}
	}

	public override void DestroyTrick()
	{
		base.DestroyTrick();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("symbol"))
		{
			Symbol symbol = go.GetComponent<Symbol>();
			if (symbol.isColorTrick)
			{
				symbol.ResetSymbolColor();
			}
		}
	}

	public override void InterruptTrick()
	{
		base.InterruptTrick();
		DestroyTrick();
	}
}
