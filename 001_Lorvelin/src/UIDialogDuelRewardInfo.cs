/*
 * Lists reward tiers as one cell per entry of a rank-keyed dictionary. When a rank is given, it
 * highlights the tier that rank falls into. InitDuelPoint later requests the gold ladder entry at
 * each key's rank and writes that entry's duel point into the matching cell. uiControlRewardDic
 * links the two steps, so Init must run before InitDuelPoint.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Lorvelin;
using Lorvelin.Net;
using System;
using UnityEngine.UI;

public class UIDialogDuelRewardInfo : MonoBehaviour
{
    private const string REWARDINFO_CELL = "UIControlRewardCell";

    [SerializeField]
    private RectTransform _rtfContent = null;
    [SerializeField]
    private Button _btnClose = null;

    /// <summary>
    /// Maps each tier's rank key to its cell; the network coroutines use it to find the cell to
    /// update.
    /// </summary>
    private Dictionary<int, UIControlRewardCell> uiControlRewardDic = new Dictionary<int, UIControlRewardCell>();

    // Use this for initialization
    void Start()
    {
        _btnClose.onClick.AddListener(OnClickClose);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(Dictionary<int, ItemInfo> infoDic, int rank = -1)
    {
        // Cells follow the dictionary's enumeration order, and the highlight test compares each
        // key with the previous one in that order.
        var list = new List<KeyValuePair<int, ItemInfo>>(infoDic);

        for (var i = 0; i < list.Count; ++i)
        {
            var resource = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(REWARDINFO_CELL);
            GameObject go = (GameObject)GameObject.Instantiate(resource);
            go.transform.SetParent(_rtfContent);
            go.GetComponent<RectTransform>().SetAsLastSibling();
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            var rewardCell = go.GetComponent<UIControlRewardCell>();
            rewardCell.Init(list[i].Key, list[i].Value, 0);
            // The indexer overwrites an existing key, so a second Init replaces map entries but
            // keeps the older cells under _rtfContent.
            uiControlRewardDic[list[i].Key] = rewardCell;

            // With keys 1, 10, 50: rank 1 highlights the first cell; rank 7 passes 7 <= 10 and 7 >
            // 1, so the 10 cell is highlighted; rank 0 highlights nothing. The default -1 skips
            // highlighting.
            if (rank != -1)
            {
                if (i == 0)
                {
                    if (rank == 1)
                        rewardCell.SetIsHightLigt(true);
                }
                else if (rank <= list[i].Key)
                {
                    if (rank > list[i - 1].Key)
                        rewardCell.SetIsHightLigt(true);
                }
            }
        }
    }

    /// <summary>
    /// Starts one request per tier at once; they run concurrently and may finish in any order.
    /// </summary>
    public void InitDuelPoint()
    {
        foreach (KeyValuePair<int, UIControlRewardCell> entry in uiControlRewardDic)
        {
            StartCoroutine(StartRefreshGoldRankListInfo(entry.Key));
        }
    }

    private IEnumerator StartRefreshGoldRankListInfo(int rank)
    {
        // Asks for a single ladder entry starting at the tier's rank key.
        GetGoldLadderParameter goldRankParam = new GetGoldLadderParameter();
        goldRankParam.startRank = rank;
        goldRankParam.count = 1;

        var getGoldRankResult = MonoSingleton<NetworkManager>.instance.SendMessage<IGetGoldLadderAPI, GetGoldLadderParameter, GetGoldLadderResult>
        (goldRankParam);

        yield return StartCoroutine(getGoldRankResult);

        // A failed request only logs, and that cell keeps whatever duel point it had.
        if (getGoldRankResult.hasError)
        {
            Debug.Log(string.Format("<color=red>Get Gold Rank fail</color>"));
        }
        else
        {
            if (getGoldRankResult.result.infos != null && getGoldRankResult.result.infos.Count > 0)
            {
                // Only the first returned entry is used; an empty result leaves the cell
                // unchanged.
                uiControlRewardDic[rank].SetDuelPoint(getGoldRankResult.result.infos[0].duelPoint);
            }
            Debug.Log(string.Format("<color=green>Get Gold Rank success!</color>" + getGoldRankResult.result.infos.Count));
        }
    }

    #region OnClick
    private void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        Destroy(gameObject);
    }
    #endregion
}
