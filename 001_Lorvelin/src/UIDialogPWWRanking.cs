/*
 * Shows a ranking list when the dialog is enabled. Each enable clears the shown entries, waits for
 * RankManager to finish loading, copies up to ten entries and binds them to row cells under
 * mainContentRect. Rows are pooled: surplus ones are deactivated but kept as children, and
 * CreateRankCell reuses a child by position before cloning a new one. The player's own row is
 * matched from the full ranking by nickname.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

public class UIDialogPWWRanking : MonoBehaviour
{
    [SerializeField]
    private UIControlDuelRankCell _ownrankCell = null;

    [SerializeField, Space(10)]
    private RectTransform mainContentRect;
    [SerializeField]
    private ScrollRect mainScrollRect;

    /// <summary>
    /// Row cells currently in use, index-aligned with the entry list passed to RefreshRankList.
    /// </summary>
    private List<UIControlDuelRankCell> _currRankingCellList = new List<UIControlDuelRankCell>();
    /// <summary>
    /// The slice of RankManager's ranking shown so far; AddRankDataByNum appends to it from where
    /// it ends.
    /// </summary>
    private List<UserMMRRankInfo> _currMMRInfoList = new List<UserMMRRankInfo>();

    #region MonoBehaviour

    /// <summary>
    /// Reloads on every enable, clearing _currMMRInfoList first so each enable shows up to 10
    /// entries.
    /// </summary>
    void OnEnable()
    {
        ClearAll();
        StartCoroutine(InitProcess());
    }

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {

    }

    #endregion

    /// <summary>
    /// Only the entry list is cleared; row cells and their GameObjects stay for reuse.
    /// </summary>
    private void ClearAll()
    {
        _currMMRInfoList.Clear();
    }

    private IEnumerator InitProcess()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress("Get Ranking data");


        //wait for get rank data
        StartCoroutine(MonoSingleton<RankManager>.instance.InitPWWRankingData());

        // Polls each frame; a failed load hides the loading screen and ends without filling the
        // list.
        while (MonoSingleton<RankManager>.instance.dataState != EDataState.READY_TO_SHOW)
        {
            if (MonoSingleton<RankManager>.instance.dataState == EDataState.FAILED)
            {
                MonoSingleton<LoadingManager>.instance.HideLoading();
                yield break;
            }
            yield return null;
        }

        // The list was just cleared, so this takes entries 0–9, or fewer if the ranking is
        // shorter.
        AddRankDataByNum(10);

        RefreshRankList(_currMMRInfoList);
        RefreshOwnInfo();
        MonoSingleton<LoadingManager>.instance.HideLoading();
        yield return 0;
    }

    /// <summary>
    /// Appends the next page. For example, with 25 ranking entries, 20 already shown and num 10,
    /// size is min(10, 5) = 5, so GetRange(20, 5) is added. Nothing happens once everything is
    /// shown.
    /// </summary>
    void AddRankDataByNum(int num)
    {
        if (MonoSingleton<RankManager>.instance.mmrRankInfo.Count > _currMMRInfoList.Count)
        {
            int size = MonoSingleton<RankManager>.instance.mmrRankInfo.Count - _currMMRInfoList.Count >= num ? num : MonoSingleton<RankManager>.instance.mmrRankInfo.Count - _currMMRInfoList.Count;
            var list = MonoSingleton<RankManager>.instance.mmrRankInfo.GetRange(_currMMRInfoList.Count, size);
            _currMMRInfoList.AddRange(list);
        }
    }

    /// <summary>
    /// Resizes the cell list to match infoList. With 10 cells and 4 entries, cells 4–9 have their
    /// info cleared, are deactivated and are dropped from the list. With too few, cells are created
    /// or reactivated. A null list counts as 0 entries.
    /// </summary>
    void RefreshRankList(List<UserMMRRankInfo> infoList)
    {
        int num = infoList == null ? 0 : infoList.Count;
        if (_currRankingCellList.Count > num)
        {
            for (int i = num; i < _currRankingCellList.Count; i++)
            {
                _currRankingCellList[i].mmrInfo = null;
                _currRankingCellList[i].gameObject.SetActive(false);
            }
            _currRankingCellList.RemoveRange(num, _currRankingCellList.Count - num);
        }
        else if (_currRankingCellList.Count < num)
        {

            for (int i = _currRankingCellList.Count; i < num; i++)
            {
                _currRankingCellList.Add(CreateRankCell());
            }
        }

        for (int i = 0; i < num; i++)
        {
            _currRankingCellList[i].mmrInfo = infoList[i];
        }
    }

    void RefreshOwnInfo()
    {
        // Takes the first entry whose nickname matches the profile's. If the player is not in the
        // ranking, info is null and that null is assigned to the own row.
        UserMMRRankInfo info = MonoSingleton<RankManager>.instance.mmrRankInfo.Find(s => s.nickName == UserProfile.current.userInfo.nickname);
        _ownrankCell.mmrInfo = info;
        _ownrankCell.SetIconAndName(UserProfile.current.userInfo.nickname, UserProfile.current.userInfo.iconId);
    }

    private UIControlDuelRankCell CreateRankCell()
    {
        GameObject obj = null;
        UIControlDuelRankCell result = null;
        // Children at or past the list's count are free pool slots. If one exists at that index it
        // is reused. Otherwise the last child is cloned, or the prefab is loaded from Resources
        // when the content is empty. InitDefault then resets any state carried over from the
        // source.
        if (mainContentRect.transform.childCount <= _currRankingCellList.Count)
        {
            GameObject origin = mainContentRect.transform.childCount > 0 ? mainContentRect.transform.GetChild(mainContentRect.transform.childCount - 1).gameObject : Resources.Load<GameObject>("UIControlRankingCell");
            obj = GameObject.Instantiate(origin) as GameObject;
            obj.name = string.Format("UIControlRankingCell {0}", _currRankingCellList.Count);
            result = obj.GetComponent<UIControlDuelRankCell>();
            // Passing false keeps the clone's local position and scale rather than its world
            // values.
            result.gameObject.transform.SetParent(mainContentRect.transform, false);
        }
        else
        {
            obj = mainContentRect.transform.GetChild(_currRankingCellList.Count).gameObject;
            result = obj.GetComponent<UIControlDuelRankCell>();
        }

        result.InitDefault();
        obj.gameObject.SetActive(true);
        return result;
    }

    public void OnScrollViewDragFinish(object obj, PointerEventData data)
    {

    }

    public void OnScrollViewDragEnd()
    {

        float offsetMax = mainScrollRect.GetComponent<RectTransform>().sizeDelta.y - mainContentRect.sizeDelta.y;
        // True once the content is scrolled to its end. For example, 1000 content height with a
        // 400 scroll rect gives a threshold of 600. It only logs.
        if (mainContentRect.anchoredPosition.y >= mainContentRect.sizeDelta.y - mainScrollRect.GetComponent<RectTransform>().sizeDelta.y)
        {
            Debug.Log("enter");
        }
    }
}
