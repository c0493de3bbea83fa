/*
 * Drives the normal-mode card sequence from FixedUpdate as a state machine over CardStates. In
 * CLEAR_MATCHED_SYMBOLS_BEGIN it calls EliminateSymbols on each fixed step. Once the state is
 * CLEAR_MATCHED_SYMBOLS_END and isScorePopUpComplete is set, it moves to
 * MOVE_AND_CLEAR_BOTTOM_BEGIN and starts MoveSymbolToCardA.
 */
using UnityEngine;
using System.Collections;

public class CardStateController : MonoBehaviour {
	public enum CardStates{
		IDLE,
		CLEAR_MATCHED_SYMBOLS_BEGIN,
		CLEAR_MATCHED_SYMBOLS_DURATION,
		CLEAR_MATCHED_SYMBOLS_END,
		MOVE_AND_CLEAR_BOTTOM_BEGIN,
		MOVE_AND_CLEAR_BOTTOM_DURATION,
		MOVE_AND_CLEAR_BOTTOM_END,
		FILL_BOTTOM,
		TRICK_NAME,
		TRICK_EFFECT,
	}
	public CardStates currentState;

	public bool isScorePopUpComplete;

	private CardController cardController;
	
	// Use this for initialization
	void Start () {
		cardController=BattleManager.Instance.cardController;
	}
	
	void FixedUpdate () {
		if(currentState==CardStates.CLEAR_MATCHED_SYMBOLS_END && isScorePopUpComplete){
			isScorePopUpComplete=false;
			currentState=CardStates.MOVE_AND_CLEAR_BOTTOM_BEGIN;
		}
		switch(currentState){
		case CardStates.CLEAR_MATCHED_SYMBOLS_BEGIN:
			cardController.EliminateSymbols();
			break;
		case CardStates.MOVE_AND_CLEAR_BOTTOM_BEGIN:
			// Switching to DURATION before starting the coroutine stops later fixed steps from
			// starting it again.
			currentState=CardStates.MOVE_AND_CLEAR_BOTTOM_DURATION;
			StartCoroutine(MoveSymbolToCardA());
			break;
		}
	}

	/// <summary>
	/// Waits 0.1 s, adds symbols to the top card, then waits SymbolMoveTime (0.5 s unless
	/// configured) before marking the step as ended.
	/// </summary>
	IEnumerator MoveSymbolToCardA(){
		yield return new WaitForSeconds(0.1f);
		cardController.AddSymbolForTopCard();
		yield return null;
		float moveTime=0.5f;
        BattleConfigs.TryGetValue("SymbolMoveTime", ref moveTime);
		yield return new WaitForSeconds(moveTime);
		currentState=CardStates.MOVE_AND_CLEAR_BOTTOM_END;
	}
}
