/*
 * Shows the outcome of a daily solo run. SetResult stores the result and battle data and starts a
 * coroutine that fills the win or lose panel and the three score texts within one frame. The try
 * again, leaderboard and close buttons only play a sound and invoke their callbacks, so the real
 * work lies with whoever assigned them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogDailySoloResult : UIViewControlBase
{
	public Callback onClickTryAgain;

	public Callback onClickLeaderBoard;

	[SerializeField]
	private Text _txtResultScore;

	[SerializeField]
	private Text _txtWinResult;

	[SerializeField]
	private Text _txtLoseResult;

	[SerializeField]
	private Image _imgResultbg;

	[SerializeField]
	private Text _txtScoreToBeat;

	[SerializeField]
	private Text _txtBestScore;

	[SerializeField]
	private Button _btnTryAgain;

	[SerializeField]
	private Button _btnLeaderBoard;

	[SerializeField]
	private Button _btnClose;

	[SerializeField]
	private Sprite _spWinBg;

	[SerializeField]
	private Sprite _spLoseBg;

	private GameDailySoloResult _gameResult;

	private BattleData _battleData;

	/// <summary>
	/// Unlike the two public callback fields, close is an event, so outside code can only subscribe
	/// to it or unsubscribe from it.
	/// </summary>
	public event Callback onClickClose;

	private void Start()
	{
		_btnTryAgain.onClick.AddListener(OnClickTryAgain);
		_btnLeaderBoard.onClick.AddListener(OnClickLeaderBoard);
		_btnClose.onClick.AddListener(OnClickClose);
	}

	private void Update()
	{
	}

	public void SetResult(GameDailySoloResult result, BattleData battleData)
	{
		_gameResult = result;
		_battleData = battleData;
		StartCoroutine(ShowDialogProcess(_gameResult, _battleData));
	}

	private IEnumerator ShowDialogProcess(GameDailySoloResult result, BattleData battleData)
	{
		// The panel and sprite follow isWin, but the text key comes from ResultDialogue, which
		// compares the total with scoreToBeat on its own terms.
		if (result.isWin)
		{
			_imgResultbg.sprite = _spWinBg;
			_txtWinResult.gameObject.SetActive(true);
			_txtLoseResult.gameObject.SetActive(false);
			_txtWinResult.text = LocalizationManager.Get(result.ResultDialogue);
		}
		else
		{
			_txtWinResult.gameObject.SetActive(false);
			_txtLoseResult.gameObject.SetActive(true);
			_imgResultbg.sprite = _spLoseBg;
			_txtLoseResult.text = LocalizationManager.Get(result.ResultDialogue);
		}
		// The n0 format adds group separators and drops decimals, so 12345 becomes 12,345 under an
		// English culture.
		_txtResultScore.text = $"{result.gameScoreResult.totalScore:n0}";
		_txtScoreToBeat.text = $"{result.GetScoreToBeat:n0}";
		_txtBestScore.text = $"{result.GetBestScore:n0}";
		yield break;
	}

	private void OnClickTryAgain()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		if (onClickTryAgain != null)
		{
			onClickTryAgain();
		}
	}

	private void OnClickLeaderBoard()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		if (onClickLeaderBoard != null)
		{
			onClickLeaderBoard();
		}
	}

	private void OnClickClose()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		if (onClickClose != null)
		{
			onClickClose();
		}
	}
}
