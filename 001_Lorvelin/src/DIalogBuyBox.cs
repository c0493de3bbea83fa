/*
 * Shows a shop box purchase dialog. Init copies the shop item, colours the gem cost and shows one
 * tier image. It then picks a reward table from the player's PVE chapter progress to fill in the
 * gold range and card count. Buy, when the player has enough gems, passes this dialog's completion
 * handlers to the purchase manager, starts the purchase with the copied item and closes the
 * dialog. Cancel closes it and logs the return to the shop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogBuyBox : MonoBehaviour
{
    [SerializeField]
    List<GameObject> _imgGOList;
    [SerializeField]
    Text _txtTitle;
    [SerializeField]
    Text _goldNum;
    [SerializeField]
    Text _cardNum;
    [SerializeField]
    Text _cardTypeNum;
    [SerializeField]
    Text _txtCostNum;

    [SerializeField]
    Button _btnBuy;
    [SerializeField]
    Button _btnCancel;

    /// <summary>
    /// Copy of the item given to Init; Buy sends this copy, whose id may be replaced by the reward
    /// box template id.
    /// </summary>
    ShopItem _boxData;

    private float _dialogAnimTime = 0.5f;

    /// <summary>
    /// Handlers on this event are added to the purchase manager's event when Buy is pressed, so
    /// they must be attached before the click.
    /// </summary>
    public event Callback<bool, string, ShopItem, List<ItemInfo>> OnPurchaseShopItemFinish;

    // Use this for initialization
    void Start()
    {
        _btnBuy.onClick.AddListener(OnBtnBuyClick);
        _btnCancel.onClick.AddListener(OnBtnCancelClick);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Reads the cost from _boxData, so Init must have run first; the gem balance is checked again
    /// here rather than trusting the colour set in Init.
    /// </summary>
    public void OnBtnBuyClick()
    {
        if (UserProfile.current.gameInfo.gem >= _boxData.costNum)
        {

            AudioManager.Instance.PlaySFX("SFX_Button");

            MonoSingleton<PurchaseManager>.instance.onPurchaseShopItemFinish += OnPurchaseShopItemFinish;
            MonoSingleton<PurchaseManager>.instance.PurchaseShopItem(_boxData);
            MonoSingleton<LoadingManager>.instance.ShowLoading();
            MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

            Destroy(this.gameObject);
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGEM"), 0.8f, 1,
            GlobalUIHint.EHintTextPos.CENTER);
        }
    }

    void OnBtnCancelClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");

        // Unity defers Destroy to the end of the frame, so the calls below still run.
        Destroy(this.gameObject);

        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.DIALOG_BUY_BOX, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
    }

    public void Init(ShopItem boxData)
    {
        // Fields are copied into a new item so the id change further down leaves the caller's
        // object as it was.
        _boxData = new ShopItem();
        _boxData.costIcon = boxData.costIcon;
        _boxData.costNum = boxData.costNum;
        _boxData.costType = boxData.costType;
        _boxData.icon = boxData.icon;
        _boxData.id = boxData.id;
        _boxData.itemType = boxData.itemType;
        _boxData.name = boxData.name;
        _boxData.num = boxData.num;
        _boxData.order = boxData.order;

        if (UserProfile.current.gameInfo.gem >= _boxData.costNum)
        {
            _txtCostNum.color = Color.white;
        }
        else
        {
            _txtCostNum.color = Color.red;
        }

        foreach (var go in _imgGOList)
        {
            go.SetActive(false);
        }
        // order is one-based: order 1 shows the first image, and an order outside the list throws.
        _imgGOList[boxData.order - 1].SetActive(true);

        _txtTitle.text = boxData.name;

        // Becomes the one-based index of the last chapter before the first locked one; e.g.
        // chapters one and two unlocked and three locked give 2. Empty chapters, and chapters with
        // no progress record for their first mission, are skipped without stopping the walk.
        int unLockChapter = -1;
        List<List<BattleData>> chapterList = PVEDataManager.instance.chapterList;
        for (int i = 0; i < chapterList.Count; i++)
        {
            List<BattleData> chapter = chapterList[i];
            if (chapter == null || chapter.Count == 0)
            {
                continue;
            }
            int missionId = chapter[0].missionId;

            PVEProgressInfo pveProgressInfo = null;
            if (!UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(missionId, out pveProgressInfo))
            {
                continue;
            }

            if (pveProgressInfo.locked)
            {
                break;
            }

            unLockChapter = i + 1;
        }
        // On this return or any failed lookup below, the gold, card and cost texts keep their
        // current contents.
        if (unLockChapter <= 0)
        {
            return;
        }

        Dictionary<int, ShopBoxDetail> box = null;
        if (!MonoSingleton<ShopDataManager>.instance.ShopBoxMatch.TryGetValue(boxData.id, out box))
        {
            return;
        }

        ShopBoxDetail shopBoxDetail = null;

        // When every chapter counts as unlocked, a starred final mission selects the detail stored
        // under key -1; otherwise the chapter number is the key.
        if (unLockChapter == chapterList.Count)
        {
            List<BattleData> lastChapter = chapterList[chapterList.Count - 1];
            int lastMissionId = lastChapter[lastChapter.Count - 1].missionId;
            PVEProgressInfo pveProgressInfo = null;
            if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(lastMissionId, out pveProgressInfo))
            {
                if (pveProgressInfo.starRecord > 0)
                {
                    if (!box.TryGetValue(-1, out shopBoxDetail))
                    {
                        return;
                    }
                }
                else if (!box.TryGetValue(unLockChapter, out shopBoxDetail))
                {
                    return;
                }
            }
            else
            {
                Debug.LogError("NoT get progressInfo");
                return;
            }
        }
        else if (!box.TryGetValue(unLockChapter, out shopBoxDetail))
        {
            return;
        }

        RewardBoxTemplateInfo rewardBox = null;
        if (!GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(shopBoxDetail.boxId, out rewardBox))
        {
            return;
        }

        _boxData.id = rewardBox.id;

        string twoArgsFormat = "{0}-{1}";
        // e.g. min 1000 and max 5000 show "1,000-5,000" under an English culture.
        _goldNum.text = string.Format(twoArgsFormat,
            string.Format("{0:n0}",shopBoxDetail.minGold),
            string.Format("{0:n0}",shopBoxDetail.maxGold));
        _cardNum.text = rewardBox.dropItemNum.ToString();

        string threeArgsFormat = LocalizationManager.Get("LOC_SHOP_BOXDES");
        _txtCostNum.text = string.Format("{0:n0}", boxData.costNum);
        Debug.Log("Dialog Init");
    }

}
