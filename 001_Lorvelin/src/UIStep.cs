using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the steps left of a step-by-step round.
/// </summary>
public class UIStep : MonoBehaviour
{
	[SerializeField]
	private Text txtStep;
	private GameStepCounter gameStepCounter;

	public void SetGameStepCounter(GameStepCounter counter)
	{
		gameStepCounter = counter;
	}

	void Update()
	{
		if (gameStepCounter != null)
		{
			txtStep.text = gameStepCounter.leftStep.ToString();
		}
	}
}
