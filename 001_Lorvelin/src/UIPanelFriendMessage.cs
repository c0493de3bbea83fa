/*
 * Lists pending friend requests and removes each one once it is answered. Init subscribes to
 * FriendManager's request, agree and refuse events and starts the request mail fetch.
 * OnFinishGetRequest rebuilds the cells from player info looked up for the sender ids.
 * OnFinishRequest then removes a handled request's mail on the server and its cell here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lorvelin.Net;
using Lorvelin.Net.Channel;

/// <summary>
/// Requests tab: one agree/refuse cell for each player whose friend request mail is waiting.
/// </summary>
public class UIPanelFriendMessage : MonoBehaviour {
    private const string FRIEND_CELL = "UIControlFriendCell";

    [SerializeField]
    private RectTransform _rtfContent;

    List<UIControlFriendCell> _cells = new List<UIControlFriendCell>();

    public void Init() {
        var fm = MonoSingleton<FriendManager>.instance;
        fm.onFinishGetRequest += OnFinishGetRequest;
        fm.onFinishAgree += OnFinishRequest;
        fm.onFinishRefuse += OnFinishRequest;
        fm.StartCoroutine(fm.RunGetRequestMail());
    }

    void OnDestroy() {
        var fm = MonoSingleton<FriendManager>.instance;
        fm.onFinishGetRequest -= OnFinishGetRequest;
        fm.onFinishAgree -= OnFinishRequest;
        fm.onFinishRefuse -= OnFinishRequest;
    }

    void OnFinishGetRequest(List<string> ids) {
        foreach (var cell in _cells) Destroy(cell.gameObject);
        _cells.Clear();
        // With no requests the list stays empty and no player info is requested.
        if (ids == null || ids.Count == 0) return;
        MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo((List<SimplifiedPlayerInfo> infos) => {
            foreach (SimplifiedPlayerInfo info in infos) {
                Friend friend = new Friend();
                friend.internalId = info.id;
                // The sender id fills both id fields, so OnFinishRequest can match the cell by
                // internalId.
                friend.userid = info.id;
                friend.name = info.nickName;
                friend.duelPoint = info.duelPoint;
                friend.icon = info.iconId;
                GameObject obj = Instantiate(MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(FRIEND_CELL, true, true)) as GameObject;
                obj.transform.SetParent(_rtfContent, false);
                UIControlFriendCell cell = obj.GetComponent<UIControlFriendCell>();
                cell.Init(friend, UIControlFriendCell.ECellLayoutType.Notify);
                _cells.Add(cell);
            }
        }, ids.Distinct().ToArray());
    }

    // A handled request leaves the list, and its mail (kept under the sender's id) the inbox.
    void OnFinishRequest(ErrorCode errorCode, string id) {
        if (errorCode != ErrorCode.Success) return;
        var remove = new RemoveMailParameter();
        remove.mailIds.Add(id);
        // Sent without a callback, so the cell below is removed whatever the mail removal returns.
        MonoSingleton<NetworkManager>.instance.SendMessage<IRemoveMailAPI, RemoveMailParameter, RemoveMailResult>(remove);
        // ToList lets the loop remove cells from _cells while going through the matches.
        foreach (var cell in _cells.Where(s => s.friendInfo.internalId == id).ToList()) {
            _cells.Remove(cell);
            Destroy(cell.gameObject);
        }
    }
}
