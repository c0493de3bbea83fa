/*
 * Runs the client side of PVP duels as a MonoSingleton. It refreshes battle infos, records, duel
 * points and mail from the server, runs duel, bot and tutorial battles through BattleManager, and
 * reports the scores back. Each network step is a coroutine that yields on a NetworkManager or
 * NetAPI request, shows LoadingManager progress, writes its results into
 * UserProfile.current.gameInfo and then saves. StartBattle stores the battle in _info and hooks
 * OnGameFinished, which chooses StartChallenge, FinishChallenge or EndBotBattle from whether
 * _botInfo is set and whether the player is the attacker. Those paths end by opening the duel
 * result dialog, whose Ok handler restores the duel scene and whose rematch handler spends energy
 * and starts a new battle built by PrepareBattleInfo.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lorvelin;
using Lorvelin.Net;
using LitJson;
using UnityEngine;
using EventDispatcher = MemoryDispatcher.EventDispatcher;

#endregion

/// <summary>
/// Reached through PVPManager.instance; StartTutorialBattle and StartPVPBattle run their coroutines
/// on that instance.
/// </summary>
public class PVPManager : MonoSingleton<PVPManager>
{
    public enum EMessType
    {
        BattleStart,
        BattleFinish
    }

    /// <summary>
    /// Localization keys. Each is passed to LocalizationManager.Get, and the text is shown as the
    /// LoadingManager progress message for the matching network step.
    /// </summary>
    public const string LOC_GETMAIL = "LOC_NOT_MAILLIST";
    public const string LOC_GETREWARD = "LOC_NOT_GETREWARD";
    public const string LOC_GETBATTLEINFO = "LOC_NOT_BATTLEINFO";
    public const string LOC_STARTBATTLE = "LOC_NOT_STARTBATTLE";
    public const string LOC_FINISHBATTLE = "LOC_NOT_BATTLEEND";
    public const string LOC_MATCHING = "LOC_NOT_MATCHING";
    public const string LOC_GETRANKDATA = "LOC_NOT_RANKDATA";
    public const string LOC_LOADMORE = "LOC_NOT_LOADMORE";

    /// <summary>
    /// Resource name loaded with Resources.Load when StartRefreshReward finds an unpicked PVPReward
    /// mail.
    /// </summary>
    private const string UI_DIALOG_DUEL_REWARD = "UIDialogDuelReward";

    public const string BOT_BATTLE_ID = "BOT001";

    /// <summary>
    /// Battle data for the game being played. StartBattle and StartTutorialBattleProc take it from
    /// PVPDataManager by gameId, overwrite its theme fields and assign it to
    /// BattleManager.battleData.
    /// </summary>
    private BattleData _data;
    /// <summary>
    /// Last GameResult received by OnGameFinished or OnTutorialBattleFinish.
    /// </summary>
    private GameResult _result;

    /// <summary>
    /// The battle in progress. StartBattle sets it from the caller and SendStartChallenge replaces
    /// it with the server's battle. The finish paths then fill in scores, winner and rewards before
    /// showing it in the result dialog.
    /// </summary>
    public PVPBattleInfo _info;
    /// <summary>
    /// Non-null only for a bot battle. OnGameFinished uses it to choose EndBotBattle and to read
    /// the bot's score for the game.
    /// </summary>
    private BotInfo _botInfo;

    /// <summary>
    /// Set to Bot by BotMatch.
    /// </summary>
    public ERivalMatchType currRivalMatchType;
    public event Callback onFinishRefreshDuelInfo = null;
    /// <summary>
    /// Raised by WorldMatchProcess with success, rival id, nickname, duel point and level. On
    /// failure the strings are null and the numbers are 0.
    /// </summary>
    public event Callback<bool, string, string, int, int> onFinishWorldMatch = null;
    public event Callback<bool> onFinishGetFriends = null;
    /// <summary>
    /// Raised by BotMatchProcess; the BotInfo is null whenever the flag is false.
    /// </summary>
    public event Callback<bool, BotInfo> onFinishBotMatch = null;
    /// <summary>
    /// Reward dialog created by StartRefreshReward. StartGetPVPReward destroys it before opening
    /// the box scene.
    /// </summary>
    private GameObject _goDialogDuelReward = null;

    /// <summary>
    /// Fills in portrait icons for every stored battle info and record, asking UserPortraitManager
    /// once for all info rivals and once for all record rivals. Both requests run at once, and the
    /// loop at the end waits for them. For each entry whose rival was found, the icon goes on the
    /// side opposite the player: defenderPortrait when the player is the attacker, else
    /// attackerPortrait.
    /// </summary>
    private IEnumerator StartGetDetailDuelInfo()
    {
        var isError = false;
        var isBattlleInfoAllReturn = false;
        var isRecordInfosAllReturn = false;
        List<string> pvpBattleInfoList = new List<string>();
        List<string> pvpBattleRecordList = new List<string>();

        // Collects one rival id per entry, so a rival met in several battles is listed several
        // times.
        foreach (var item in UserProfile.current.gameInfo.pvpBattleInfos)
        {
            pvpBattleInfoList.Add(item.Value.rivalId);
        }

        foreach (var item in UserProfile.current.gameInfo.pvpBattleRecords)
        {
            pvpBattleRecordList.Add(item.Value.rivalId);
        }

        MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo((infos) =>
        {
            isBattlleInfoAllReturn = true;

            foreach (var item in UserProfile.current.gameInfo.pvpBattleInfos)
            {
                // An entry whose rival id is not in the reply keeps its old portrait.
                var single = infos.Find((s) => s.id == item.Value.rivalId);
                if (single != null)
                {
                    if (UserProfile.current.account.id == item.Value.attackerId)
                    {
                        item.Value.defenderPortrait = single.iconId;
                    }
                    else
                    {
                        item.Value.attackerPortrait = single.iconId;
                    }
                }
            }
        }, pvpBattleInfoList.ToArray(), (e) =>
        {
            isError = true;
        });

        MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo((infos) =>
        {
            foreach (var item in UserProfile.current.gameInfo.pvpBattleRecords)
            {
                var single = infos.Find((s) => s.id == item.Value.rivalId);
                if (single != null)
                {
                    if (UserProfile.current.account.id == item.Value.attackerId)
                    {
                        item.Value.defenderPortrait = single.iconId;
                    }
                    else
                    {
                        item.Value.attackerPortrait = single.iconId;
                    }
                }
            }

            isRecordInfosAllReturn = true;
        }, pvpBattleRecordList.ToArray(), (e) =>
        {
            isError = true;
        });

        // Waits one frame at a time. An error from either request ends the wait even if the other
        // is still pending, so the caller continues with portraits only partly filled.
        while ((!isBattlleInfoAllReturn || !isRecordInfosAllReturn) && isError == false)
        {
            yield return null;
        }

        Debug.Log("<color=green>get pvp player simplified info end</color>");
    }

    /// <summary>
    /// Loads the name and portrait for one battle. Only the opponent's id is requested: the
    /// defender when the player attacked, else the attacker. Each returned player is still matched
    /// against both ids, so whichever side it matches gets its nickname and icon. On error the info
    /// is left as it was.
    /// </summary>
    public IEnumerator StartNetGetPVPInfo(PVPBattleInfo pvpInfo)
    {
        GetSimplifiedPlayerInfoParameter param = new GetSimplifiedPlayerInfoParameter();
        if (UserProfile.current.account.id == pvpInfo.attackerId)
        {
            param.playerIds.Add(pvpInfo.defenderId);
        }
        else
        {
            param.playerIds.Add(pvpInfo.attackerId);
        }
        var api = NetAPI.GetAPI<IGetSimplifiedPlayerInfo>();
        var result = api.Execute(param);
        yield return StartCoroutine(result);
        if (result.hasError)
        {
            Debug.Log(string.Format( "<color=red> get  simplified player info wrong </color>"));
            yield break;
        }

        foreach (var info in result.result.players)
        {
            if (info.id == pvpInfo.attackerId)
            {
                pvpInfo.attackerName = info.nickName;
                pvpInfo.attackerPortrait = info.iconId;
            }
            else if (info.id == pvpInfo.defenderId)
            {
                pvpInfo.defenderName = info.nickName;
                pvpInfo.defenderPortrait = info.iconId;
            }

            Debug.Log(string.Format( "<color=green>NET: id:{0} nickname {1}  IconID:{2}" +
                                    "</color>", info.id ?? "null", info.nickName ?? "null", info.iconId ?? "null" ));
        }
    }

    /// <summary>
    /// Batch form. It requests one opponent id per battle in list order, then pairs the returned
    /// players with the battles by position, with no nickname copied. Example: battles [A, B],
    /// where the player attacked A, send [A.defenderId, B's other side]. Reply player 0 is not A's
    /// attacker, so it goes into A's defenderId and defenderPortrait.
    /// </summary>
    public IEnumerator StartNetGetPVPInfo(List<PVPBattleInfo> pvpInfos)
    {
        var param = new GetSimplifiedPlayerInfoParameter();
        var idList = new List<string>();
        foreach (var item in pvpInfos)
        {
            if (UserProfile.current.account.id == item.attackerId)
            {
               idList.Add(item.defenderId);
            }
            else
            {
                idList.Add(item.attackerId);
            }
        }
        param.playerIds.AddRange(idList.ToArray());
        
        var api = NetAPI.GetAPI<IGetSimplifiedPlayerInfo>();
        var result = api.Execute(param);
        yield return StartCoroutine(result);
        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red> get  simplified player info wrong </color>"));
        }
        else
        {
            var index = 0;
            foreach (var info in result.result.players)
            {
                // If the Nth player's id equals the Nth battle's attackerId, attacker id and
                // portrait are written; any other id goes to the defender fields.
                if (info.id == pvpInfos[index].attackerId)
                {
                    pvpInfos[index].attackerId = info.id;
                    pvpInfos[index].attackerPortrait = info.iconId;
                } else
                {
                    pvpInfos[index].defenderId = info.id;
                    pvpInfos[index].defenderPortrait = info.iconId;
                }
                index++;
                Debug.Log(string.Format("<color=green>NET: id:{0} nickname {1}  IconID:{2}" +
                    "</color>", info.id ?? "null", info.nickName ?? "null", info.iconId ?? "null"));
            }
        }

        yield return null;
    }

    /// <summary>
    /// Fetches the dobbles and powers used in the given player's last battle and only logs them;
    /// nothing is stored. StartBattle makes the same request inline and keeps the lists.
    /// </summary>
    private IEnumerator StartNetGetLastRivalLorvelinInfo(string id)
    {
        GetLastBattleLorvelinInfoParameter param = new GetLastBattleLorvelinInfoParameter();
        param.playfabId = id;
        var api = NetAPI.GetAPI<IGetLastBattleLorvelinInfo>();
        var result = api.Execute(param);
        yield return StartCoroutine(result);
        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red> get  simplified player info wrong </color>"));
            yield break;
        }

        foreach (var info in result.result.dobbles)
        {
            Debug.Log(string.Format("<color=green>Get last {0} dobbles:{1}</color>", param.playfabId,info));
        }
        foreach (var info in result.result.powers)
        {
            Debug.Log( string.Format( "<color=green>Get last {0} powers:{1}</color>", param.playfabId, info ) );
        }
    }

    /// <summary>
    /// Starts the refresh as a coroutine; completion is reported through onFinishRefreshDuelInfo.
    /// </summary>
    public void RefreshDuelInfo()
    {
        StartCoroutine(StartRefreshDuelInfo());
    }

    /// <summary>
    /// Pulls the mail list and claims the attachments of each PickReward mail. If an unpicked
    /// PVPReward mail is present, it opens the weekly duel reward dialog with the rank and duel
    /// point read from that mail's JSON content. Claiming the PVPReward mail itself is done by
    /// StartGetPVPReward.
    /// </summary>
    private IEnumerator StartRefreshReward()
    {
        {
            LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETMAIL));
            IGetMailListAPI mlApi = NetAPI.GetAPI<IGetMailListAPI>();
            GetMailListParameter mlParam = new GetMailListParameter();
            
            var miResult = mlApi.Execute(mlParam);
            yield return StartCoroutine(miResult);
            if (miResult.hasError)
            {
                Debug.Log(string.Format("<color=red>get mail list failed!</color>"));
                LoadingManager.instance.HideLoading();
                yield break;
            }
            Debug.Log(string.Format("<color=green>get mail list success!</color>"));
            var _result = miResult.result;            
            // A null mail map from the server keeps the stored mails rather than clearing them.
            UserProfile.current.gameInfo.mailInfos = _result.mails??UserProfile.current.gameInfo.mailInfos;
            UserProfileManager.instance.Save();

            // rank and duelPoint stay -1 when no PVPReward mail carries those keys. With several
            // unpicked PVPReward mails, the last one iterated sets the values and the dialog opens
            // once.
            bool isGetPVPWeeklyReward = false;
            int rank = -1;
            int duelPoint = -1;
            foreach (var mailItem in UserProfile.current.gameInfo.mailInfos)
            {
                // Each PickReward mail is claimed with its own request, and the loading screen is
                // shown and hidden around every claim.
                if (mailItem.Value.type == MailInfo.MailType.PickReward)
                {
                    LoadingManager.instance.ShowLoading();
                    LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETREWARD));
                    var gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
                    GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
                    gmaParam.mailIds = new List<string>() {mailItem.Value.uniqueKey};
                    var gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>
                    (gmaParam);
                    // Item counts from the mail's own attachment list are summed per id. Example:
                    // [gem x2, gem x3, key x1] becomes {gem:5, key:1}. This map only feeds the log
                    // line below.
                    Dictionary<string, int> rewards = new Dictionary<string, int>();
                    yield return StartCoroutine(gmaResult);

                    if (gmaResult.hasError)
                    {
                        Debug.Log(string.Format("<color=red>get reward failed!</color>"));
                    }
                    else
                    {
                        Debug.Log(string.Format("<color=green>get reward success!</color>"));
                        List<ItemInfo> rewardList = mailItem.Value.attachements;
                        for (var i = 0; i < rewardList.Count; i++)
                        {
                            ItemInfo item = rewardList[i];
                            if (rewards.ContainsKey(item.id))
                            {
                                rewards[item.id] += item.count;
                            }
                            else
                            {
                                rewards[item.id] = item.count;
                            }
                        }

                        // Marks the mail picked locally, then applies the server's returned items
                        // and inventory, then saves.
                        UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;

                        UserProfileManager.instance.UpdateItems(gmaResult.result.items);
                        UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
                        UserProfileManager.instance.Save();

                        if (rewards.Count > 0)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("<color=green> reward:");
                            foreach (var pair in rewards)
                            {
                                sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                            }

                            sb.Append("</color>");
                            Debug.Log(sb.ToString());
                        }
                    }

                    LoadingManager.instance.HideLoading();
                }
                
                if ((mailItem.Value.type == MailInfo.MailType.PVPReward)&&(mailItem.Value.picked == false))
                {
                    isGetPVPWeeklyReward = true;

                    // The content is parsed with LitJson. RankIndex and DuelPoint are read as JSON
                    // strings and converted, so "12" becomes 12.
                    JsonData data = JsonMapper.ToObject(mailItem.Value.content);
                    if(data.Keys.Contains("RankIndex"))
                    {
                        string retString = (string)data["RankIndex"];
                        rank = Convert.ToInt32(retString);
                    }
                    if (data.Keys.Contains("DuelPoint"))
                    {
                        string retString = (string)data["DuelPoint"];
                        duelPoint = Convert.ToInt32(retString);
                    }
                }
            }

            if (isGetPVPWeeklyReward == true)
            {
                // SetAsFirstSibling places the dialog first under the dialog container, so any
                // sibling after it is drawn over it.
                var go = Resources.Load<GameObject>(UI_DIALOG_DUEL_REWARD);
                var dialog = GameObject.Instantiate(go).GetComponent<UIDialogDuelReward>();
                dialog.GetComponent<RectTransform>().SetParent(GameManager.instance.dialogContainer.transform, false);
                dialog.GetComponent<RectTransform>().SetAsFirstSibling();
                dialog.gameObject.SetActive(true);

                // The reward shown is looked up from PVPDataManager by rank, which is -1 if the
                // mail had no RankIndex.
                ItemInfo item = PVPDataManager.instance.GetPVPRewardItem(rank);
                List<ItemInfo> itemList = new List<ItemInfo>();
                itemList.Add(item);

                dialog.Init(rank, duelPoint, itemList);

                // Kept so StartGetPVPReward can destroy this dialog when it opens the reward box.
                _goDialogDuelReward = dialog.gameObject;
            }
        }
    }

    /// <summary>
    /// Full duel refresh. It fetches regular data, replaces battle infos, merges records, refreshes
    /// the player's duel point and fills portraits. It then saves and starts the reward check.
    /// onFinishRefreshDuelInfo fires on both the failure and the success path.
    /// </summary>
    private IEnumerator StartRefreshDuelInfo()
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETBATTLEINFO));
        IUpdateRegularDataAPI urdApi = NetAPI.GetAPI<IUpdateRegularDataAPI>();
        UpdateRegularDataParameter urdParam = new UpdateRegularDataParameter();
        var urdResult = NetworkManager.instance.SendMessage<IUpdateRegularDataAPI, UpdateRegularDataParameter, UpdateRegularDataResult>
        (urdParam);
        yield return StartCoroutine(urdResult);
        if(urdResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get pvp battle infos failed!</color>"));
            if (onFinishRefreshDuelInfo != null) onFinishRefreshDuelInfo();
            LoadingManager.instance.HideLoading();
            yield break;
        }
        Debug.Log(string.Format("<color=green>get pvp battle infos success!</color>"));
        UpdateRegularDataResult result = urdResult.result;
        // Battle infos are replaced as a whole when the server sends them. Records are merged key
        // by key below, so stored records missing from this reply remain.
        UserProfile.current.gameInfo.pvpBattleInfos = result.battleInfos ?? UserProfile.current.gameInfo.pvpBattleInfos;
        if (result.battleRecords != null)
        {
            foreach (var pair in result.battleRecords)
            {
                // A record with a negative defender score is rewritten: score 0, the attacker as
                // winner, and, unless it is a friend battle, type ExpireReward.
                if (pair.Value.defenderScore < 0)
                {
                    pair.Value.defenderScore = 0;
                    pair.Value.winnerId = pair.Value.attackerId;
                    if(pair.Value.BattleType != PVPBattleType.FriendBattle)
                    {
                        pair.Value.BattleType = PVPBattleType.ExpireReward;
                    }
                }
                // rivalId is the side that is not the current account. Example: attacker P,
                // defender R, account P gives R.
                pair.Value.rivalId = UserProfile.current.account.id == pair.Value.attackerId ? pair.Value.defenderId : pair.Value.attackerId;
                UserProfile.current.gameInfo.pvpBattleRecords[pair.Key] = pair.Value;
            }
            
            // Hands PVPDataRecorder.ClearKeysBut the id of every record now stored, after the
            // merge.
            IEnumerable<string> ret = UserProfile.current.gameInfo.pvpBattleRecords.Select(s => s.Value.id);
            List<string> retlist = new List<string>(ret);
            PVPDataRecorder.ClearKeysBut(retlist);
        }
        // This request is not awaited, so the duel point update and the DuelPointChanged event may
        // arrive after the rest of the refresh.
        MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo((info) => {            
            UserProfile.current.gameInfo.duelpoint = info.duelPoint;
            EventDispatcher.Instance.DispatchEvent("DuelPointChanged", UserProfile.current.gameInfo.duelpoint);
        }, UserProfile.current.account.id,null);


        // Portraits are filled in before Save, so the saved infos and records include them.
        yield return StartCoroutine(StartGetDetailDuelInfo());
        
        UserProfileManager.instance.Save();
        // Started but not awaited, so onFinishRefreshDuelInfo and HideLoading below run before the
        // reward check finishes.
        StartCoroutine(StartRefreshReward());

        if (onFinishRefreshDuelInfo != null) onFinishRefreshDuelInfo();
        LoadingManager.instance.HideLoading();
    }

    /// <summary>
    /// Opens a new challenge against rivalId with the player's score. OnGameFinished calls it when
    /// the player was the attacker.
    /// </summary>
    public void StartChallenge(PVPBattleType battleType, string rivalId, int gameType, int themeId, int score, List<string> dobbles, List<string> powers)
    {
        StartCoroutine(SendStartChallenge(battleType, rivalId, gameType, themeId, score, dobbles, powers));
    }

    /// <summary>
    /// Sends the attacker's score and loadout to open a battle. On failure the battle session is
    /// closed and the duel scene and player bar come back. On success the server's battle replaces
    /// _info and the rival is notified if the server returned a notification id. Names and
    /// portraits are then fetched, the battle is stored and the result dialog is shown.
    /// </summary>
    private IEnumerator SendStartChallenge(PVPBattleType battleType, string rivalId, int gameType, int themeId, int score, List<string> dobbles, List<string> powers)
    {
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_FINISHBATTLE));
        LoadingManager.instance.ShowLoading();
        IBeginPVPBattleAPI bpbApi = NetAPI.GetAPI<IBeginPVPBattleAPI>();
        BeginPVPBattleParameter bpbParam = new BeginPVPBattleParameter();
        bpbParam.rivalId = rivalId;
        bpbParam.gameId = gameType;
        bpbParam.battleType = (int)battleType;
        bpbParam.themeId = themeId;
        bpbParam.score = score;
        bpbParam.dobbles = dobbles;
        bpbParam.powers = powers;
        var bpbResult = NetworkManager.instance.SendMessage<IBeginPVPBattleAPI, BeginPVPBattleParameter, BeginPVPBattleResult>
        (bpbParam);
        yield return StartCoroutine(bpbResult);
        if (bpbResult.hasError)
        {
            Debug.Log(string.Format("<color=red>start challenge failed!</color>"));
            GameManager.instance.battleSession.SetActive(false);
            GameManager.instance.uisceneDuel.gameObject.SetActive(true);
            GameManager.instance.uiFixedPlayerInfoVC.gameObject.SetActive(true);
            LoadingManager.instance.HideLoading();
            yield break;
        }
        Debug.Log(string.Format("<color=green>start challenge success!</color>"));
        _info = bpbResult.result.battle;
        // The server battle is given the rivalId the caller passed; PrepareBattleInfo reads it on
        // a rematch.
        _info.rivalId = rivalId;
        var rivalNotificationId = bpbResult.result.rivalNotificationId ?? string.Empty;
        // The name sent with the notification is the battle's attackerName, or empty if that is
        // null.
        var rivalName = _info.attackerName ?? string.Empty;
        Debugger.Log(string.Format("<color=red>rival notification id{0}</color>", bpbResult.result.rivalNotificationId ?? string.Empty));

        if(string.IsNullOrEmpty(rivalNotificationId) == false)
        {
            OneSignalManager.instance.PostStartChallengeNotification(rivalNotificationId, rivalName);
        }

        yield return StartCoroutine(StartNetGetPVPInfo(_info));

        // Stored under the battle id; the finish paths later remove this same key.
        UserProfile.current.gameInfo.pvpBattleInfos[_info.id] = _info;
        UserProfileManager.instance.Save();

        LorvelinInBattle.instance.uidobbleInBattle.ClearLorvelinAndSkill();        
        GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
        GameManager.instance.uiDialogDuelGameResultVC.ShowGameResultMenu(_info);
        // onClickOk is added with += and OnClickOkDuelResult removes itself when run.
        // onClickRematch is assigned, so it replaces any earlier handler.
        GameManager.instance.uiDialogDuelGameResultVC.onClickOk += OnClickOkDuelResult;
        GameManager.instance.uiDialogDuelGameResultVC.onClickRematch = OnClickRematchDuelResult;

        LoadingManager.instance.HideLoading();

    }

    /// <summary>
    /// Reports the defender's score for an existing battle. OnGameFinished calls it when the player
    /// was the defender.
    /// </summary>
    public void FinishChallenge(
        PVPBattleType battleType
        , string battleId, string themeId, int score, List<string> dobbles, List<string> powers)
    {
        StartCoroutine(SendFinishChallenge(battleType, battleId, themeId, score, dobbles, powers));
    }

    /// <summary>
    /// Ends a battle on the server and moves it from pvpBattleInfos to pvpBattleRecords. It stores
    /// the result mail, updates the duel point and notifies the rival. It then claims the mail's
    /// attachments and shows the result dialog.
    /// </summary>
    private IEnumerator SendFinishChallenge(
        PVPBattleType battleType
        , string battleId, string themeId, int score, List<string> dobbles, List<string> powers)
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_FINISHBATTLE));
        IEndPVPBattleAPI epbApi = NetAPI.GetAPI<IEndPVPBattleAPI>();
        EndPVPBattleParameter epbParam = new EndPVPBattleParameter();
        epbParam.battleId = battleId;
        epbParam.battleType = (int)battleType;
        epbParam.themeId = themeId;
        epbParam.score = score;
        epbParam.dobbles = dobbles;
        epbParam.powers = powers;
        
        var epbResult = NetworkManager.instance.SendMessage<IEndPVPBattleAPI, EndPVPBattleParameter, EndPVPBattleResult>
        (epbParam);
        yield return StartCoroutine(epbResult);

        if (epbResult.hasError)
        {
            Debug.Log(string.Format("<color=red>finish battle failed!</color>"));
            yield break;
        }

        Debug.Log(string.Format("<color=green>finish challenge success!</color>"));

        // The score passed in is the defender's; the winner and reward items come from the server
        // reply and its mail.
        _info.defenderScore = score;
        _info.winnerId = epbResult.result.winnerId;
        _info.rewardItems = epbResult.result.mail.attachements;
        // The change is worked out before the stored duel point is overwritten below. Example:
        // server 1030 and stored 1000 give +30. A null server value gives 0 and leaves the stored
        // point unchanged.
        int duelPointChange = epbResult.result.playerDuelPoint == null ? 0 : epbResult.result.playerDuelPoint.Value- UserProfile.current.gameInfo.duelpoint;
        _info.rewardDuelPoint = duelPointChange;

        // The same id moves from the open battles to the records.
        UserProfile.current.gameInfo.pvpBattleInfos.Remove(_info.id);
        UserProfile.current.gameInfo.pvpBattleRecords[_info.id] = _info;
        UserProfile.current.gameInfo.mailInfos.Add(epbResult.result.mail.uniqueKey, epbResult.result.mail);

        UserProfile.current.gameInfo.duelpoint = epbResult.result.playerDuelPoint != null
            ? epbResult.result.playerDuelPoint.Value : UserProfile.current.gameInfo.duelpoint;

        var rivalNotificationId = epbResult.result.rivalNotificationId ?? string.Empty;
        var rivalName = _info.defenderName;
        Debugger.Log(string.Format("<color=red>rival notification id{0}</color>", epbResult.result.rivalNotificationId ?? string.Empty));

        if (string.IsNullOrEmpty(rivalNotificationId) == false)
        {
            OneSignalManager.instance.PostFinishChallengeNotification(rivalNotificationId, rivalName);
        }

        UserProfileManager.instance.Save();

        // A second loading phase covers the attachment claim.
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETREWARD));
        IGetMailAttachmentsAPI gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
        GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
        gmaParam.mailIds = new List<string>() { epbResult.result.mail.uniqueKey };
        var gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>
        (gmaParam);
        // Per-id sum of the mail attachments, used for the reward log.
        Dictionary<string, int> rewards = new Dictionary<string, int>();
        yield return StartCoroutine(gmaResult);

        if(gmaResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get reward failed!</color>"));
        }else
        {
            Debug.Log(string.Format("<color=green>get reward success!</color>"));
            List<ItemInfo> rewardList = epbResult.result.mail.attachements;
            for (int i = 0; i < rewardList.Count; i++)
            {
                ItemInfo item = rewardList[i];
                if(rewards.ContainsKey(item.id))
                {
                    rewards[item.id] += item.count;
                }else
                {
                    rewards[item.id] = item.count;
                }
            }

            UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;

            int gold = 0;
            Dictionary<string, int> symbols = null;
            // Works on the merged counts and the profile's symbol infos; its symbols and gold
            // outputs are held only in these locals.
            GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards, UserProfile.current.gameInfo.symbolInfos, out symbols, out gold);
            UserProfileManager.instance.UpdateItems(gmaResult.result.items);
            UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);

            // Names and portraits are fetched again before saving, so the stored record carries
            // them.
            yield return StartCoroutine(StartNetGetPVPInfo(_info));

            UserProfileManager.instance.Save();

            if (rewards.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<color=green> reward:");
                foreach (var pair in rewards)
                {
                    sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                }

                sb.Append("</color>");
                Debug.Log(sb.ToString());
            }
        }

        // Clears the battle's lorvelin and skill display before the result dialog appears.
        LorvelinInBattle.instance.uidobbleInBattle.ClearLorvelinAndSkill();
        GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
        GameManager.instance.uiDialogDuelGameResultVC.ShowGameResultMenu(_info);
        GameManager.instance.uiDialogDuelGameResultVC.onClickOk += OnClickOkDuelResult;
        GameManager.instance.uiDialogDuelGameResultVC.onClickRematch = OnClickRematchDuelResult;
        // Cards of both controllers are re-layered with the TopCard, Symbol and VFX sorting names.
        // Destroyed entries and entries without a Card are skipped.
        if(BattleManager.Instance.cardController != null)
        {
            foreach(GameObject cardGO in BattleManager.Instance.cardController.cardList)
            {
                if(cardGO == null)
                {
                    continue;
                }
                Card card = cardGO.GetComponent<Card>();
                if(card == null)
                {
                    continue;
                }
                card.SetupSortingOrder("TopCard", "Symbol", "VFX");
            }
        }
        if (BattleManager.Instance.cardControllerClassic != null)
        {
            foreach (GameObject cardGO in BattleManager.Instance.cardControllerClassic.cardList)
            {
                if (cardGO == null)
                {
                    continue;
                }
                Card card = cardGO.GetComponent<Card>();
                if (card == null)
                {
                    continue;
                }
                card.SetupSortingOrder("TopCard", "Symbol", "VFX");
            }
        }

        LoadingManager.instance.HideLoading();
    }

    /// <summary>
    /// Marks the match type as Bot and runs the bot search; the outcome arrives through
    /// onFinishBotMatch.
    /// </summary>
    public void BotMatch()
    {
        currRivalMatchType = ERivalMatchType.Bot;
        StartCoroutine(BotMatchProcess());
    }

    public IEnumerator BotMatchProcess()
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_MATCHING));
        IPVPBotMatchAPI bmApi = NetAPI.GetAPI<IPVPBotMatchAPI>();
        
        PVPBotMatchParameter bmParam = new PVPBotMatchParameter();
        var bmResult = NetworkManager.instance.SendMessage<IPVPBotMatchAPI, PVPBotMatchParameter, PVPBotMatchResult>
        (bmParam);
        yield return StartCoroutine(bmResult);
        // A reply without a bot counts as a failure, just as a network error does.
        if(bmResult.hasError || bmResult.result.bot == null)
        {
            Debug.Log(string.Format("<color=red>bot match failed!</color>"));
            if (onFinishBotMatch != null) onFinishBotMatch(false, null);
            LoadingManager.instance.HideLoading();
            yield break;
        }
        Debug.Log(string.Format("<color=green>bot match success!</color>"));
        if (onFinishBotMatch != null) onFinishBotMatch(true, bmResult.result.bot);
        LoadingManager.instance.HideLoading();
    }

    public void WorldMatch()
    {
        StartCoroutine(WorldMatchProcess());
    }

    /// <summary>
    /// Asks the server for a world rival and reports through onFinishWorldMatch; a null or empty
    /// rivalId counts as a failure.
    /// </summary>
    public IEnumerator WorldMatchProcess()
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_MATCHING));
        var wmResult = NetworkManager.instance.SendMessage<IPVPWorldMatchAPI, PVPWorldMatchParameter, PVPWorldMatchResult>(new PVPWorldMatchParameter());
        yield return StartCoroutine(wmResult);
        var wm = wmResult.result;
        if (wmResult.hasError || string.IsNullOrEmpty(wm.rivalId))
        {
            if (onFinishWorldMatch != null) onFinishWorldMatch(false, null, null, 0, 0);
        }
        else if (onFinishWorldMatch != null) onFinishWorldMatch(true, wm.rivalId, wm.rivalNickName, wm.rivalDuelPoint, wm.rivalLevel.Value);
        LoadingManager.instance.HideLoading();
    }

    public void EndBotBattle()
    {
        StartCoroutine(EndBotBattleProcess());
    }

    /// <summary>
    /// Ends a bot battle by sending the whole _info, with both scores already set by
    /// OnGameFinished. The winner and duel point come back with a mail whose attachments are then
    /// claimed. The battle is not moved into the records, and no rematch handler is set.
    /// </summary>
    public IEnumerator EndBotBattleProcess()
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_FINISHBATTLE));

        IEndPVPBotBattleAPI bbApi = NetAPI.GetAPI<IEndPVPBotBattleAPI>();
        EndPVPBotBattleParameter bbParam = new EndPVPBotBattleParameter();
        bbParam.battle = _info;
        var bbResult = NetworkManager.instance.SendMessage<IEndPVPBotBattleAPI, EndPVPBotBattleParameter, EndPVPBotBattleResult>
        (bbParam);
        yield return StartCoroutine(bbResult);

        if (bbResult.hasError)
        {
            Debug.Log(string.Format("<color=red>finish bot battle failed!</color>"));
            yield break;
        }

        Debug.Log(string.Format("<color=green>finish bot battle success!</color>"));

        _info.winnerId = bbResult.result.winnerId;

        UserProfile.current.gameInfo.duelpoint = bbResult.result.playerDuelPoint != null ? bbResult.result.playerDuelPoint.Value : UserProfile.current.gameInfo.duelpoint;
        // Indexer assignment, so an existing mail under the same key is replaced.
        UserProfile.current.gameInfo.mailInfos[bbResult.result.mail.uniqueKey] = bbResult.result.mail;

        UserProfileManager.instance.Save();

        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETREWARD));
        IGetMailAttachmentsAPI gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
        GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
        gmaParam.mailIds = new List<string>() { bbResult.result.mail.uniqueKey };
        var gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>
        (gmaParam);
        Dictionary<string, int> rewards = new Dictionary<string, int>();
        yield return StartCoroutine(gmaResult);

        if (gmaResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get reward failed!</color>"));
        }
        else
        {
            Debug.Log(string.Format("<color=green>get reward success!</color>"));
            List<ItemInfo> rewardList = bbResult.result.mail.attachements;
            for (int i = 0; i < rewardList.Count; i++)
            {
                ItemInfo item = rewardList[i];
                if (rewards.ContainsKey(item.id))
                {
                    rewards[item.id] += item.count;
                }
                else
                {
                    rewards[item.id] = item.count;
                }
            }

            // Marks the claimed mail picked before the server's items and inventory are applied
            // and saved.
            UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;

            int gold = 0;
            Dictionary<string, int> symbols = null;
            GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards, UserProfile.current.gameInfo.symbolInfos, out symbols, out gold);
            UserProfileManager.instance.UpdateItems(gmaResult.result.items);
            UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
            UserProfileManager.instance.Save();

            if (rewards.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<color=green> reward:");
                foreach (var pair in rewards)
                {
                    sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                }

                sb.Append("</color>");
                Debug.Log(sb.ToString());
            }
        }

        // Shows the result; OnClickOkDuelResult unhooks itself when pressed.
        GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
        GameManager.instance.uiDialogDuelGameResultVC.ShowGameResultMenu(_info);
        GameManager.instance.uiDialogDuelGameResultVC.onClickOk += OnClickOkDuelResult;

        LoadingManager.instance.HideLoading();
    }

    /// <summary>
    /// True from the start of StartBattle until OnGameFinished runs. A second StartBattle while it
    /// is set does nothing, and OnGameFinished ignores a finish while it is clear.
    /// </summary>
    public bool _battleStart = false;
    /// <summary>
    /// Prepares and launches one duel. Order matters: old cards are destroyed and the finish
    /// handler hooked. Battle data and theme are set on BattleManager and names and portraits
    /// fetched. Then the rival's lorvelin is set up and analytics logged, and StartGame is called
    /// last. Pass botInfo for a bot battle so that OnGameFinished ends it through EndBotBattle.
    /// </summary>
    public IEnumerator StartBattle(PVPBattleInfo info, BotInfo botInfo = null)
    {
        if (_battleStart) yield break;

        _battleStart = true;
       
        if(BattleManager.Instance.cardController != null)
        {
            // Walks the children from last to first, destroying each card.
            for (int i = BattleManager.Instance.cardController.CardContainer.transform.childCount - 1; i >= 0; i--)
            {
                var card = BattleManager.Instance.cardController.CardContainer.transform.GetChild(i).gameObject;
                Destroy(card);
            }
        }
        if (BattleManager.Instance.cardControllerClassic != null &&
            BattleManager.Instance.cardControllerClassic.cardList != null)
        {
            for (int i = BattleManager.Instance.cardControllerClassic.cardList.Count - 1; i >= 0; i--)
            {
                var card = BattleManager.Instance.cardControllerClassic.cardList[i];
                Destroy(card);
            }
        }
        

        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_STARTBATTLE));
        
        // Subscribed on each run; OnGameFinished unsubscribes itself, which keeps one subscription
        // per battle.
        BattleManager.Instance.onGameFinished += new BattleManager.OnGameFinished(OnGameFinished);
        _info = info;
        _botInfo = botInfo;

        _data = PVPDataManager.instance.GetInfoByGameId(info.gameId);
        var themeData = PVPDataManager.instance.GetThemeInfoByID(info.themeId);
        // The theme fields come from the theme table entry for themeId and overwrite those on the
        // battle data just fetched.
        _data.symbolTheme = themeData.symbolName;
        _data.theme = themeData.inGameBG;
        _data.chapterName = themeData.chapterName;

        BattleManager.Instance.battleData = _data;

        yield return StartCoroutine(StartNetGetPVPInfo(_info));

        // A battle with a non-empty trickType uses the boss setup; otherwise the rival's dobbles
        // and powers are loaded.
        if (_data.trickType != null &&_data.trickType.Length > 0)
        {
            LorvelinInBattle.instance.SetBossInBattle(_data);
        }else
        {
            List<string> rivalDobbles = null;
            List<string> rivalPowers = null;
            // When the rival is the attacker, their loadout is already in the battle info;
            // otherwise their last battle's loadout is fetched. On a fetch error both lists stay
            // null and are passed that way.
            if (info.attackerId == info.rivalId)
            {
                rivalDobbles = info.attackerDobbles;
                rivalPowers = info.attackerPowers;
            }
            else
            {
                GetLastBattleLorvelinInfoParameter param = new GetLastBattleLorvelinInfoParameter();
                param.playfabId = info.rivalId;
                var api = NetAPI.GetAPI<IGetLastBattleLorvelinInfo>();
                var result = NetworkManager.instance.SendMessage<IGetLastBattleLorvelinInfo, GetLastBattleLorvelinInfoParameter, GetLastBattleLorvelinInfoResult>
                (param);
                yield return StartCoroutine(result);
                if (result.hasError)
                {
                    Debug.Log(string.Format("<color=red> get  simplified player info wrong </color>"));
                }
                else
                {
                    rivalDobbles = result.result.dobbles;
                    rivalPowers = result.result.powers;
                    foreach (var info1 in result.result.dobbles)
                    {
                        Debug.Log(string.Format("<color=green>Get last {0} dobbles:{1}</color>", param.playfabId, info1));
                    }
                    foreach (var info2 in result.result.powers)
                    {
                        Debug.Log( string.Format( "<color=green>Get last {0} powers:{1}</color>", param.playfabId, info2 ) );
                    }
                }
            }

            LorvelinInBattle.instance.SetDuelLorvelinInBattle(rivalDobbles, rivalPowers);
        }

        var ET = AnalyticsLogger.EScreenType.LEVEL_SCENE;
        AnalyticsLogger.instance.LogScreen(UIContextManager.instance.TopScreenType, ET, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        UIContextManager.instance.TopScreenType = ET;
        var mMode = AnalyticsLogger.instance.GetMatchModeByBattleData(BattleManager.Instance.battleData);
        
        // Fractions in battleData are logged as whole percents, and the cast truncates: 0.35
        // becomes 35 and 0.356 also becomes 35.
        AnalyticsLogger.instance.LogMatchStartEvent(
            AnalyticsLogger.instance.GetSessionId("MatchStart"),
            "mission_" + BattleManager.Instance.battleData.missionId,
            2,
            0,
            AnalyticsLogger.ELaunchMatchMethod.MATCH_MAKING,
            true,
            mMode,
            (int)(BattleManager.Instance.battleData.percentHave2Matchable * 100),
            (int)(BattleManager.Instance.battleData.percentDuplicateWhenSwitch * 100),
            
            (int)(BattleManager.Instance.battleData.percentRefillForDuplication * 100),
            BattleManager.Instance.battleData.poolSize,
            BattleManager.Instance.battleData.upCardSymbolNum,
            BattleManager.Instance.battleData.difficultAngleMin,
            BattleManager.Instance.battleData.difficultAngleMax,
            (int)(BattleManager.Instance.battleData.difficultSizeMin * 100),
            (int)(BattleManager.Instance.battleData.difficultSizeMax * 100),
            
            UserProfileManager.instance.energy,
            BattleManager.Instance.battleData.cost,
            "not_applicable",
            "not_applicable");
        // The time limit takes precedence over the step limit; when both are 0, no game is
        // started.
        if(_data.limitationTime > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.TIME_CHALLENGE, EBattleType.PVP_DUEL);
        }else if(_data.limitationStep > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.STEP_BY_STEP, EBattleType.PVP_DUEL);
        }
       
        LoadingManager.instance.HideLoading();

       // The duel scene is hidden only after the game has started and loading is hidden.
       GameManager.instance.uisceneDuel.gameObject.SetActive(false);
   }

   /// <summary>
   /// Tutorial form of StartBattle, with no network calls and no _battleStart guard. The rival
   /// loadout is the attacker's from the info, and the finish goes to OnTutorialBattleFinish
   /// instead of OnGameFinished.
   /// </summary>
   private IEnumerator StartTutorialBattleProc(PVPBattleInfo info)
    {
        if (BattleManager.Instance.cardController != null)
        {
            for (int i = BattleManager.Instance.cardController.CardContainer.transform.childCount - 1; i >= 0; i--)
            {
                var card = BattleManager.Instance.cardController.CardContainer.transform.GetChild(i).gameObject;
                Destroy(card);
            }
        }
        _info = info;
        _data = PVPDataManager.instance.GetInfoByGameId(info.gameId);

        var themeData = PVPDataManager.instance.GetThemeInfoByID(info.themeId);
        _data.symbolTheme = themeData.symbolName;
        _data.theme = themeData.inGameBG;
        _data.chapterName = themeData.chapterName;
        
        BattleManager.Instance.battleData = _data;
        BattleManager.Instance.onGameFinished += new BattleManager.OnGameFinished(OnTutorialBattleFinish);
        
        AnalyticsLogger.instance.LogScreen(UIContextManager.instance.TopScreenType, AnalyticsLogger.EScreenType.LEVEL_SCENE, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.LEVEL_SCENE;

        if (_data.trickType != null && _data.trickType.Length > 0)
        {
            LorvelinInBattle.instance.SetBossInBattle(_data);
        }
        else
        {
            LorvelinInBattle.instance.SetDuelLorvelinInBattle(info.attackerDobbles, info.attackerPowers);
        }

        if (_data.limitationTime > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.TIME_CHALLENGE, EBattleType.PVP_DUEL);
        }
        else if (_data.limitationStep > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.STEP_BY_STEP, EBattleType.PVP_DUEL);
        }

        GameManager.instance.uisceneDuel.gameObject.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Sends the profile's energy value to the server and only logs the outcome.
    /// </summary>
    private IEnumerator StartSyncEnergy()
    {

        SyncDataParameter sdParam = new SyncDataParameter();
        sdParam.energy = UserProfile.current.gameInfo.energy;


        var sdAsync = NetworkManager.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(sdParam);
        yield return StartCoroutine(sdAsync);
        if (sdAsync.hasError)
        {
            Debug.Log(string.Format("<color=red>sync energy failed!</color>"));
            yield break;
        }

        Debug.Log(string.Format("<color=green>sync energy success!</color>"));
    }

    /// <summary>
    /// Builds a fresh battle for a rematch. The current player is the attacker, with score -1 and
    /// an empty loadout. Each defender field is copied from whichever side of the record rivalId
    /// matches. Example: if the record's attacker is the rival, defenderName takes the record's
    /// attackerName. The id is set to "InitGame".
    /// </summary>
    public static PVPBattleInfo PrepareBattleInfo(PVPBattleInfo recordInfo)
    {
        var info = new PVPBattleInfo();
        info.id = "InitGame";
        info.gameId = recordInfo.gameId;
        if (recordInfo.BattleType == PVPBattleType.FriendBattle)
        {
            info.BattleType = PVPBattleType.FriendBattle;
        }else
        {
            info.BattleType = PVPBattleType.RepeatBattle;
        }
        info.themeId = recordInfo.themeId;
        info.attackerId = UserProfile.current.account.id;
        info.attackerName = UserProfile.current.userInfo.nickname;
        info.attackerLevel = UserProfile.current.gameInfo.level;
        info.attackerScore = -1;
        info.attackerDuelPoint = UserProfile.current.gameInfo.duelpoint;
        info.attackerDobbles = new List<string>();
        info.attackerPowers = new List<string>();
        info.defenderId = recordInfo.rivalId;
        info.defenderName = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderName : recordInfo.attackerName;
        info.defenderLevel = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderLevel : recordInfo.attackerLevel;
        info.defenderDuelPoint = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderDuelPoint : recordInfo.attackerDuelPoint;
        info.defenderScore = -1;
        info.defenderDobbles = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderDobbles : recordInfo.attackerDobbles;
        info.defenderPowers = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderPowers : recordInfo.attackerPowers;
        info.rivalId = recordInfo.rivalId;
        return info;
    }

    public void StartTutorialBattle(PVPBattleInfo info)
    {
        // The battle session is activated before the coroutine starts, so the battle objects exist
        // when setup runs.
        GameManager.instance.battleSession.gameObject.SetActive(true);
        PVPManager.instance.StartCoroutine(StartTutorialBattleProc(info));
    }

    public void StartPVPBattle(PVPBattleInfo info)
    {
        // Starts StartBattle without a botInfo, so the finish takes the human path in
        // OnGameFinished.
        GameManager.instance.battleSession.gameObject.SetActive(true);
        PVPManager.instance.StartCoroutine(StartBattle(info));
    }

    /// <summary>
    /// Claims every unpicked PVPReward mail, one at a time. For each success it turns a gacha_gold
    /// reward into an SC entry, records newly unlocked dobbles and powers and updates the profile.
    /// It then opens the box scene and waits until it is closed before the next mail.
    /// </summary>
    public IEnumerator StartGetPVPReward(UIControlBox.EBoxType boxType)
    {
        foreach (var mailItem in UserProfile.current.gameInfo.mailInfos)
        {
            if (mailItem.Value.type == MailInfo.MailType.PVPReward && !mailItem.Value.picked)
            {
                LoadingManager.instance.ShowLoading();
                LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETREWARD));
                var gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
                GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
                gmaParam.mailIds = new List<string>() {mailItem.Value.uniqueKey};
                var gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>
                (gmaParam);
                Dictionary<string, int> rewards = new Dictionary<string, int>();
                yield return StartCoroutine(gmaResult);

                if (gmaResult.hasError)
                {
                    Debug.Log(string.Format("<color=red>get reward failed!</color>"));
                }
                else
                {
                    LoadingManager.instance.HideLoading();
                    Debug.Log(string.Format("<color=green>get reward success!</color>"));
                    List<ItemInfo> rewardList = mailItem.Value.attachements;
                    for (var i = 0; i < rewardList.Count; i++)
                    {
                        ItemInfo item = rewardList[i];
                        if (rewards.ContainsKey(item.id))
                        {
                            rewards[item.id] += item.count;
                        }
                        else
                        {
                            rewards[item.id] = item.count;
                        }
                    }
                    // Gold gained is the server's new gold total minus the profile's gold, read
                    // before UpdateItems changes it. Example: server 1500 and profile 1200 give
                    // 300. If several gold items appear, the last one sets the value.
                    int goldnum = 0;
                    foreach (var item in gmaResult.result.items)
                    {
                        if (item.type == ItemType.Gold)
                        {
                            goldnum = (item.count - UserProfile.current.gameInfo.gold);
                        }
                    }
                    // The list copy is walked backward. Each key starting with gacha_gold, in any
                    // case, is removed from the copy, and when goldnum is positive rewards gets an
                    // SC entry of that amount.
                    List<KeyValuePair<string, int>> rewardslist = new List<KeyValuePair<string, int>>(rewards);
                    for (var i = rewardslist.Count - 1; i >= 0; i--)
                    {
                        if (rewardslist[i].Key.ToLower().StartsWith("gacha_gold"))
                        {
                            rewardslist.RemoveAt(i);
                            if (goldnum > 0)
                                rewards["SC"] = goldnum;
                        }
                    }
                    // The listeners are added just around the profile update and removed one frame
                    // later. Unlock events dispatched in that window land in UIDialogNewUnlocked's
                    // lists.
                    EventDispatcher.Instance.RegistEventListener("LorvelinUnlocked", OnLorvelinUnlocked);
					EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
					UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;
                    UserProfileManager.instance.UpdateItems(gmaResult.result.items);
                    UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
                    UserProfileManager.instance.Save();

                    yield return null;
                    EventDispatcher.Instance.RemoveEventListener("LorvelinUnlocked", OnLorvelinUnlocked);
                    EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);

                    if (rewards.Count > 0)
                    {
                        // The weekly reward dialog from StartRefreshReward is removed before the
                        // box scene opens.
                        if(_goDialogDuelReward != null)
                        {
                            Destroy(_goDialogDuelReward);
                        }
                        var go = Resources.Load<GameObject>("UISceneOpenBox");
                        var uiOpenBox = GameObject.Instantiate(go).GetComponent<UISceneOpenBox>();
                        uiOpenBox.GetComponent<RectTransform>().SetParent(GameManager.instance.dialogContainer.transform, false);
                        // SetAsLastSibling draws the box over the other dialogs.
                        uiOpenBox.GetComponent<RectTransform>().SetAsLastSibling();
                        uiOpenBox.gameObject.SetActive(true);
                        uiOpenBox.BoxType = UISceneOpenBox.EBoxType.PVPBox;
                        uiOpenBox.Init(rewards, boxType);
                        StringBuilder sb = new StringBuilder();
                        sb.Append("<color=green> reward:");
                        foreach (var pair in rewards)
                        {
                            sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                        }

                        sb.Append("</color>");
                        Debug.Log(sb.ToString());

                        // Unity's null check turns true once the box object is destroyed, so this
                        // waits until the scene is closed before the next mail.
                        while (uiOpenBox != null)
                        {
                            yield return null;
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Adds the unlocked id once; repeated events for the same id are ignored.
    /// </summary>
    private void OnLorvelinUnlocked(EventBase eb)
    {
        if(!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
            UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
    }    

    private void OnPowerUnlocked(EventBase eb)
    {
        if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
            UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
    }

	/// <summary>
	/// Detaches itself from onGameStarted the first time it runs.
	/// </summary>
	private void OnGameStarted()
    {
        BattleManager.Instance.onGameStarted -= OnGameStarted;
    }

    /// <summary>
    /// Handles the end of a StartBattle game. Without a bot, if the player attacked, their score
    /// opens a challenge against the defender; otherwise their score as defender finishes the
    /// existing battle. With a bot, the player's score is the attacker score and the bot's score
    /// for this game is the defender score. The bot battle is then ended.
    /// </summary>
    private void OnGameFinished(GameResult result)
    {
        if (!_battleStart) return;

        _battleStart = false;
        Debug.Log("<color=red>Game finished. XXX</color>");
        BattleManager.Instance.onGameFinished -= OnGameFinished;
        _result = result;

        if (_botInfo == null)
        {
            if (_info.attackerId == UserProfile.current.account.id)
            {
                _info.attackerScore = result.gameScoreResult.totalScore;
                StartChallenge(_info.BattleType, _info.defenderId,
                    _info.gameId, _info.themeId, _info.attackerScore, _info.attackerDobbles, _info.attackerPowers);
            }
            else
            {
                _info.defenderScore = result.gameScoreResult.totalScore;
                FinishChallenge(_info.BattleType, 
                    _info.id, _info.themeId.ToString(), _info.defenderScore, _info.defenderDobbles, _info.defenderPowers);
            }
        }
        else
        {
            _info.attackerScore = result.gameScoreResult.totalScore;
            var key = _info.gameId.ToString();
            int val = 0;
            // Bot scores are keyed by the game id as text, so gameId 3 looks up "3". A missing key
            // leaves val at 0.
            _botInfo.scores.TryGetValue(key, out val);
            _info.defenderScore = val;
            EndBotBattle();
        }
    }

    /// <summary>
    /// Tutorial finish. The player's score is stored as defenderScore and the player is always the
    /// winner. The battle is dropped from pvpBattleInfos, saved, and the result dialog is shown.
    /// </summary>
    private void OnTutorialBattleFinish(GameResult result)
    {
        BattleManager.Instance.onGameFinished -= OnTutorialBattleFinish;
        _result = result;
        _info.defenderScore = result.gameScoreResult.totalScore;
        _info.winnerId = UserProfile.current.account.id;
        UserProfile.current.gameInfo.pvpBattleInfos.Remove(_info.id);
        UserProfileManager.instance.Save();

        GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
        GameManager.instance.uiDialogDuelGameResultVC.ShowGameResultMenu(_info);
        GameManager.instance.uiDialogDuelGameResultVC.onClickOk += OnClickOkDuelResult;
    }

    /// <summary>
    /// Rematch from the result dialog. With energy below 1 it opens the buy-energy dialog and
    /// stops. Otherwise it spends the match cost, resets the lorvelin, closes the result dialog and
    /// starts a new battle built from the current one.
    /// </summary>
    private void OnClickRematchDuelResult()
    {
        if (UserProfileManager.instance.energy < 1)
        {
            UIContextManager.instance.Push(GameManager.instance.uiDialogBuyEnergyVC.gameObject, 
                AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY);
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);
            return;
        }

        // The cost starts at 1, and GameConfig.TryGetValue may replace it with the
        // EnergyCostPerMatch setting.
        int matchEnergy = 1;
        GameConfig.TryGetValue("EnergyCostPerMatch", ref matchEnergy);
        EnergyManager.instance.UseEnergy(matchEnergy);

        LorvelinInBattle.instance.ReTryLorvelinInBattle();
        
        GameManager.instance.uiDialogDuelGameResultVC.DestryDialog();
        GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(false);

        // PrepareBattleInfo makes the copy a repeat unless the old battle is a friend battle.
        StartPVPBattle(PrepareBattleInfo(_info));
    }
    /// <summary>
    /// Leaves the result dialog. It destroys the battle's lorvelin, logs the move back to the duel
    /// screen and closes the battle session. It then shows the duel scene and player bar, and
    /// removes itself from onClickOk so each showing of the dialog adds it once.
    /// </summary>
    private void OnClickOkDuelResult()
    {
        LorvelinInBattle.instance.DestroyLorvelinInBattle();

		UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DUEL;
		AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.LEVEL_SCENE, AnalyticsLogger.EScreenType.DUEL, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
		GameManager.instance.uiDialogDuelResultVC.gameObject.SetActive(false);
        GameManager.instance.battleSession.SetActive(false);
        GameManager.instance.uisceneDuel.gameObject.SetActive(true);
        GameManager.instance.uiFixedPlayerInfoVC.gameObject.SetActive(true);
        GameManager.instance.uiDialogDuelGameResultVC.onClickOk -= OnClickOkDuelResult;
    }
}
