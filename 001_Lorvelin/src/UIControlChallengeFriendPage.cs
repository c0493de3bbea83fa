/*
 * Lists the player's friends as selectable cells and starts a friend battle against the first
 * checked one. The list is rebuilt each time the page is shown.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's friend page: lists the friends; the challenge button fights the one checked as a friend battle.
/// </summary>
public class UIControlChallengeFriendPage : MonoBehaviour
{
    private const string PREFAB_FRIEND_CELL = "UIControlFriendCell";

    [SerializeField] private RectTransform _rtfContent;
    [SerializeField] private Button _btnChallenge;
    [SerializeField] private Button _btnBack;

    void Awake()
    {
        _btnChallenge.onClick.AddListener(OnClickChallenge);
        _btnBack.onClick.AddListener(OnClickBack);
    }

    void OnEnable()
    {
        // Old cells are destroyed before the asynchronous friend request, so stale rows are never
        // kept.
        for (int i = _rtfContent.childCount - 1; i >= 0; i--) Destroy(_rtfContent.GetChild(i).gameObject);
        MonoSingleton<FriendManager>.instance.GetFriends(friends =>
        {
            foreach (var friend in friends)
            {
                var cell = Instantiate(Resources.Load<GameObject>(PREFAB_FRIEND_CELL)).GetComponent<UIControlFriendCell>();
                cell.name = friend.name;
                cell.transform.SetParent(_rtfContent, false);
                // The SelectCheck layout gives each cell the IsSelect flag that OnClickChallenge
                // reads.
                cell.Init(friend, UIControlFriendCell.ECellLayoutType.SelectCheck);
            }
        }, null);
    }

    private void OnClickChallenge()
    {
        // Only the first checked cell, in child order, is fought. With nothing checked the click
        // does nothing.
        foreach (var cell in _rtfContent.GetComponentsInChildren<UIControlFriendCell>())
        {
            if (!cell.IsSelect) continue;
            var friend = cell.friendInfo;
            // No bot is passed and the level is fixed at 1. Fight handles the energy check and the
            // battle start.
            UIControlMatchBattlePage.Fight(UIControlMatchBattlePage.NewBattle(PVPBattleType.FriendBattle, friend.internalId, friend.name, friend.duelPoint, 1), null);
            return;
        }
    }

    private void OnClickBack()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        gameObject.SetActive(false);
        MonoSingleton<GameManager>.instance.uisceneDuel.uiControlduelMainPage.gameObject.SetActive(true);
    }
}
