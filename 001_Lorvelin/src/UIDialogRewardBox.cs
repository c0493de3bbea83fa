/*
 * Shows a reward box's icon, title and contents for the player's current PVE stage. The stage
 * counts chapters from the start until the first one whose first mission is locked. The stage then
 * selects a ShopBoxDetail for the box, whose gold range is shown, and that detail's template gives
 * the card count. Any failed lookup returns early and leaves the gold and card fields as they
 * were.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDialogRewardBox : MonoBehaviour
{
    [SerializeField]
    private Image _imgBox = null;
    [SerializeField]
    private Button _btnClose = null;
    [SerializeField]
    private Text _txtTileName = null;

    [SerializeField]
    private RectTransform _rtfGold = null;
    [SerializeField]
    private Text _txtGoldNum = null;
    [SerializeField]
    private RectTransform _rtfCard = null;
    [SerializeField]
    private Text _txtCardNum = null;

    // Use this for initialization
    void Start()
    {
        _btnClose.onClick.AddListener(OnClickClose);
    }

    public void Init(ItemInfo boxData)
    {
        var boxId = MonoSingleton<ShopDataManager>.instance.GetBoxID(boxData.id); 

        string icon = GamePlayDataManager.instance.rewardBoxInfos[boxId].icon;
        _imgBox.sprite = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon[icon];
        _txtTileName.text = LocalizationManager.Get(boxData.name);

        var currStage = -1;

        // Chapters that are empty or have no progress record are skipped without ending the loop;
        // the first locked one ends it. With chapters 0 and 1 unlocked and 2 locked, currStage is
        // 2.
        for (int i = 0; i < PVEDataManager.instance.chapterList.Count; ++i)
        {
            var list = PVEDataManager.instance.chapterList[i];

            if (list == null || list.Count == 0)
                continue;

            var missionId = list[0].missionId;

            PVEProgressInfo progress = null;
            if (!UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(missionId, out progress))
                continue;

            if (progress.locked)
                break;

            currStage = i + 1;
        }

        // No unlocked chapter leaves currStage at -1, so only the icon and title are set.
        if (currStage <= 0)
            return;

        Dictionary<int, ShopBoxDetail> ShopBoxDetailDictionary = null;
        // ShopBoxMatch is keyed first by the box item id, then by stage number.
        if (!MonoSingleton<ShopDataManager>.instance.ShopBoxMatch.TryGetValue(boxData.id, out ShopBoxDetailDictionary))
            return;

        ShopBoxDetail ShopBoxDetail = null;
        if (!ShopBoxDetailDictionary.TryGetValue(currStage, out ShopBoxDetail))
            return;

        RewardBoxTemplateInfo rewardBoxTemplateInfo = null;
        if (!GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(ShopBoxDetail.boxId, out rewardBoxTemplateInfo))
            return;
        

        // Equal bounds print one number, so 500 gives "500". Different bounds print a range, so
        // 500 and 1500 give "500-1,500".
        if (ShopBoxDetail.minGold == ShopBoxDetail.maxGold)
            _txtGoldNum.text = string.Format("{0}", string.Format("{0:n0}", ShopBoxDetail.minGold));
        else
            _txtGoldNum.text = string.Format("{0}-{1}", string.Format("{0:n0}", ShopBoxDetail.minGold), string.Format("{0:n0}", ShopBoxDetail.maxGold));

        // The card row is hidden when the template drops no items; otherwise the count is shown.
        if (rewardBoxTemplateInfo.dropItemNum == 0)
            _rtfCard.gameObject.SetActive(false);
        else
        {
            _rtfCard.gameObject.SetActive(true);
            _txtCardNum.text = rewardBoxTemplateInfo.dropItemNum.ToString();
        }
    }

    private void OnClickClose()
    {
        Destroy(gameObject);
    }
}
