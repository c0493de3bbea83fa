/*
 * Shows one ladder at a time in a shared list, loading the gold ladder each time the dialog opens.
 * In parallel it loads the player's own rank into a separate cell. Each ladder request runs as a
 * coroutine that waits on the network, then rebuilds the list. The own rank found is passed to the
 * reward table dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorvelin.Net;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Duel leaderboards: the gold, silver and bronze ladders, the player's own rank, the MMR (PWW) ranking and the
/// weekly reward table.
/// </summary>
public class UIDialogDuelRanking : MonoBehaviour
{
    /// <summary>
    /// Each ladder shows ranks 1 through 100.
    /// </summary>
    private const int LADDER_SIZE = 100;
    private const string PREFAB_RANK_CELL = "UIControlRankingCell";
    private const string PREFAB_REWARD_INFO = "UIDialogDuelRewardInfo";

    [SerializeField] private RectTransform _rtfContent;
    [SerializeField] private UIControlDuelRankCell _ownRankCell;
    [SerializeField] private UIDialogPWWRanking _uiPWWRanking;
    [SerializeField] private Button _btnGold;
    [SerializeField] private Button _btnSilver;
    [SerializeField] private Button _btnBronze;
    [SerializeField] private Button _btnMMR;
    [SerializeField] private Button _btnRewardInfo;
    [SerializeField] private Button _btnClose;

    /// <summary>
    /// Stays -1 until RefreshOwnRank succeeds, and that is the value the reward dialog gets if
    /// opened earlier or after a failure.
    /// </summary>
    private int _ownRank = -1;

    void Awake()
    {
        // The three ladder buttons differ only in API and parameter types. Each maps its result to
        // the same list of UserLadderInfo.
        _btnGold.onClick.AddListener(() => ShowLadder<IGetGoldLadderAPI, GetGoldLadderParameter, GetGoldLadderResult>(
            new GetGoldLadderParameter { startRank = 1, count = LADDER_SIZE }, r => r.infos));
        _btnSilver.onClick.AddListener(() => ShowLadder<IGetSilverLadderAPI, GetSilverLadderParameter, GetSilverLadderResult>(
            new GetSilverLadderParameter { startRank = 1, count = LADDER_SIZE }, r => r.infos));
        _btnBronze.onClick.AddListener(() => ShowLadder<IGetBronzeLadderAPI, GetBronzeLadderParameter, GetBronzeLadderResult>(
            new GetBronzeLadderParameter { startRank = 1, count = LADDER_SIZE }, r => r.infos));
        _btnMMR.onClick.AddListener(() => _uiPWWRanking.gameObject.SetActive(true));
        _btnRewardInfo.onClick.AddListener(OnClickRewardInfo);
        _btnClose.onClick.AddListener(() => gameObject.SetActive(false));
    }

    void OnEnable()
    {
        _uiPWWRanking.gameObject.SetActive(false);
        // Invoking the gold button runs the same path as a click, so the dialog always opens on
        // the gold ladder.
        _btnGold.onClick.Invoke();
        StartCoroutine(RefreshOwnRank());
    }

    private IEnumerator RefreshOwnRank()
    {
        var result = NetworkManager.instance.SendMessage<IGetCharacterRankAPI, GetCharacterRankParameter, GetCharacterRankResult>(new GetCharacterRankParameter());
        yield return StartCoroutine(result);
        // On error the own-rank cell and _ownRank keep whatever they held before.
        if (result.hasError) yield break;
        _ownRank = result.result.info.rank;
        // The reset comes first, so the own row starts clean before the ladder value is drawn. The
        // name and icon then come from the local profile instead of the server record.
        _ownRankCell.InitDefault();
        _ownRankCell.ladderInfo = result.result.info;
        _ownRankCell.SetIconAndName(UserProfile.current.userInfo.nickname, UserProfile.current.userInfo.iconId);
        _ownRankCell.SetOwnCellBG();
    }

    private void ShowLadder<TApi, TParam, TResult>(TParam param, Func<TResult, List<UserLadderInfo>> infos)
        where TApi : INetGameAPI<TParam, TResult, NetError> where TParam : NetParameter where TResult : NetResult
    {
        // The coroutine runs on this dialog, so closing the dialog stops any ladder that is still
        // loading.
        StartCoroutine(ShowLadderProc<TApi, TParam, TResult>(param, infos));
    }

    private IEnumerator ShowLadderProc<TApi, TParam, TResult>(TParam param, Func<TResult, List<UserLadderInfo>> infos)
        where TApi : INetGameAPI<TParam, TResult, NetError> where TParam : NetParameter where TResult : NetResult
    {
        var result = NetworkManager.instance.SendMessage<TApi, TParam, TResult>(param);
        yield return StartCoroutine(result);
        // The list is cleared only after the response and on both success and error, so a failed
        // request leaves the list empty. Detaching the children makes them leave the list at once,
        // because Destroy waits until frame end.
        for (int i = _rtfContent.childCount - 1; i >= 0; i--)
        {
            Destroy(_rtfContent.GetChild(i).gameObject);
            _rtfContent.GetChild(i).SetParent(null);
        }
        if (result.hasError) yield break;
        foreach (var info in infos(result.result))
        {
            var cell = Instantiate(Resources.Load<GameObject>(PREFAB_RANK_CELL)).GetComponent<UIControlDuelRankCell>();
            cell.name = info.userId;
            cell.transform.SetParent(_rtfContent, false);
            cell.InitDefault();
            cell.ladderInfo = info;
            // The portrait and name are filled in later through a callback, so rows first show the
            // ladder's own nickname.
            MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo(cell.SetIconAndName, info.userId);
        }
    }

    private void OnClickRewardInfo()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        var dialog = Instantiate(Resources.Load<GameObject>(PREFAB_REWARD_INFO)).GetComponent<UIDialogDuelRewardInfo>();
        dialog.transform.SetParent(GameManager.instance.dialogContainer.transform, false);
        // _ownRank may still be -1 here if the own-rank request has not finished or has failed.
        dialog.Init(PVPDataManager.instance.PvpReward, _ownRank);
        dialog.InitDuelPoint();
    }
}
