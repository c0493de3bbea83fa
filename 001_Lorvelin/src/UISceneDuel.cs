/*
 * Drives the duel hub screen: it switches between the main, match and friend-challenge pages,
 * starts bot or world matches through PVPManager, opens the duel leaderboard and shows the world
 * match gold cost. Awake wires the four match and leaderboard buttons, and OnEnable resets to the
 * main page each time the screen appears. The friend button runs a coroutine that fetches the
 * friend list over the network before choosing between a login prompt and the friend page. Several
 * handlers also set UIContextManager's top screen and log the move with AnalyticsLogger.
 */
using Lorvelin;
using Lorvelin.Net;
using Lorvelin.WelviNor;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISceneDuel : MonoBehaviour
{
    public UIControlMatchBattlePage uiControlMatchBattlePage;
    public UIControlDuelMainPage uiControlduelMainPage;
    public UIControlChallengeFriendPage uiControlChallengeFriendPage;

    [Space(10)]
    [SerializeField] private RectTransform _rtfBackground;
    [SerializeField] private RectTransform _imgBackground;

    [Space(10)]
    [SerializeField] private RectTransform _rtfTop;

    [Space(10)]
    [SerializeField] private Button _btnWorldMatch;
    [SerializeField] private Button _btnBotMatch;
    [SerializeField] private Button _btnFriendMatch;
    [SerializeField] private Button _btnDuelRankBoard;
    [SerializeField] private Text _txtEnterWorldMatchCost;

    #region DEBUG
    [SerializeField] private ScrollRect _srInfo;

    private static bool _init = true;
    #endregion DEBUG

    private const string PREFAB_LOGIN_PROMPT = "UIDialogLoginPrompt";
    private const string PREFAB_CHALLENGE_FRIEND = "UIDialogChallengeFriends";

    void Awake()
    {
        _btnBotMatch.onClick.AddListener(OnClickBotMatch);
        _btnWorldMatch.onClick.AddListener(OnClickWorldMatch);
        _btnFriendMatch.onClick.AddListener(OnClickFriendMatch);
        _btnDuelRankBoard.onClick.AddListener(OnClickRankBoard);
    }

    void Start()
    {
        // Starts from PVPDataManager.REFRESH_GOLD_COST and is overwritten only when GameConfig has
        // the key; if the key is absent, the label is not set and no colour check runs here.
        int costMatch = PVPDataManager.REFRESH_GOLD_COST;
        if (GameConfig.TryGetValue("DuelMatchRefreshGoldCost", ref costMatch))
        {
            _txtEnterWorldMatchCost.text = costMatch.ToString();
            // Checked once at Start, so the red colour reflects gold at that moment and this class
            // never reverts it.
            if (UserProfile.current.gameInfo.gold < costMatch)
            {
                _txtEnterWorldMatchCost.GetComponent<Text>().color = Color.red;
            }
        }
    }

    /// <summary>
    /// Runs each time the screen is enabled, so coming back from a match or the friend page lands
    /// on the main page.
    /// </summary>
    private void OnEnable()
    {
        uiControlChallengeFriendPage.gameObject.SetActive(false);
        uiControlMatchBattlePage.gameObject.SetActive(false);
        uiControlduelMainPage.gameObject.SetActive(true);
    }

    IEnumerator StartEnterFriendChallenge()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        var param = new GetFriendListParameter();
        // The request is an enumerator; yielding on StartCoroutine below waits until it finishes
        // before result is read.
        var result = MonoSingleton<NetworkManager>.instance.SendMessage<IGetFriendListAPI, GetFriendListParameter, GetFriendListResult>(param, null, null, true, 0, false, e =>
        {

            return false;
        });
        yield return StartCoroutine(result);

        // The code carries on after an error; the next check reads result.result.friends only
        // when there was no error.
        if (result.hasError)
        {
            Debug.Log(result.error.code);
            Debug.Log($"<color=red>Get Playfab FriendList failed with error: {result.error.message}</color>");
        }
        // Loading is hidden on both success and error, before either screen is chosen.
        MonoSingleton<LoadingManager>.instance.HideLoading();
        // The login prompt shows only when the list is empty or could not be fetched and the
        // player is logged in to neither service; otherwise the friend page opens, even with no friends.
        if ((result.hasError || result.result.friends.Count == 0) && !WelviNorSDK.instance.isLogedIn && !FB.IsLoggedIn)
        {
            GameObject dialogPrefab = Resources.Load<GameObject>(PREFAB_LOGIN_PROMPT);
            var uiDialog = Instantiate(dialogPrefab).GetComponent<UIDialogLoginPrompt>();
            // With worldPositionStays false, the prefab keeps its layout under the new parent;
            // SetAsFirstSibling draws it before the container's other children, and so beneath
            // them.
            uiDialog.GetComponent<RectTransform>().SetParent(GameManager.instance.dialogContainer.transform, false);
            uiDialog.GetComponent<RectTransform>().SetAsFirstSibling();
            uiDialog.gameObject.SetActive(true);
        }
        else
        {
            uiControlChallengeFriendPage.gameObject.SetActive(true);
            uiControlduelMainPage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the button sound and logs; no gold is added here, and the gem and energy handlers
    /// below behave the same way.
    /// </summary>
    void OnClickAddGold()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        Debug.Log("OnClickAddGold");
    }

    void OnClickAddGem()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        Debug.Log("OnClickAddGem");
    }

    void OnClickAddEnergy()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        Debug.Log("OnClickAddEnergy");
    }

    public void OnClickBotMatch()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        Debug.Log("OnClickBotMatch");
        // The match page is shown before BotMatch is called, so it is active when matching begins.
        uiControlMatchBattlePage.gameObject.SetActive(true);
        uiControlduelMainPage.gameObject.SetActive(false);
        MonoSingleton<PVPManager>.instance.BotMatch();
    }

    /// <summary>
    /// Checks gold, opens the match page and starts a world match (PVPManager.WorldMatch); no gold is taken here.
    /// </summary>
    public void OnClickWorldMatch()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        
        // Same lookup as Start: the default cost is used when the key is missing, and the label is
        // refreshed only when the key is found. Example: with 40 gold and a cost of 50, the
        // not-enough-gold hint shows and the method returns before any analytics or page change.
        int costMatch = PVPDataManager.REFRESH_GOLD_COST;
        if (GameConfig.TryGetValue("DuelMatchRefreshGoldCost", ref costMatch))
        {
            _txtEnterWorldMatchCost.text = costMatch.ToString();
        }

        if (UserProfile.current.gameInfo.gold < costMatch)
        {
            GlobalUIHint.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGOLD"), 2.0f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f, false);
            return;
        }


        // The top screen is set before logging, and both happen only after the gold check passes.
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DUEL_START_CHALLENGE;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DUEL, AnalyticsLogger.EScreenType.DIALOG_DUEL_START_CHALLENGE, AnalyticsLogger.ENavActionType.CLICK_BUTTON);

        uiControlMatchBattlePage.gameObject.SetActive(true);
        uiControlduelMainPage.gameObject.SetActive(false);
        MonoSingleton<PVPManager>.instance.WorldMatch();
    }

    void OnClickFriendMatch()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // The coroutine runs on this object, so deactivating the screen stops it partway.
        StartCoroutine(StartEnterFriendChallenge());
    }

    private void OnClickRankBoard()
    {
        // Opens the leaderboard dialog held by GameManager without deactivating this screen.
        GameManager.instance.uiDialogDuelRankingVC.gameObject.SetActive(true);
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DUEL_LEADERBOARD;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DUEL, AnalyticsLogger.EScreenType.DUEL_LEADERBOARD, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    void OnClickBack()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        Debug.Log("OnClickBack");
        // Hides this screen and shows the main menu, then records the back navigation from duel to
        // main menu.
        this.gameObject.SetActive(false);
        GameManager.instance.uisceneMainMenu.SetActive(true);

        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DUEL, AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.ENavActionType.CLICK_BACK);
    }


}
