/*
 * Shows a duel reward summary with the rank, the duel point and one spawned cell per reward item.
 * Init also records the box type of any Box reward. Pressing Collect shows the loading screen,
 * runs PVPManager's reward request with that box type, then destroys the dialog. Init therefore
 * has to run before the player collects, or the default Normal box type is sent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDialogDuelReward : MonoBehaviour
{
    [SerializeField]
    private Text _txtRank = null;
    [SerializeField]
    private Text _txtDuelPoint = null;
    [SerializeField]
    private GameObject _goRewardCell = null;
    [SerializeField]
    private RectTransform _rtfRewardPanel = null;
    [SerializeField]
    private Button _btnCollect = null;

    private MailInfo _mailinfo = null;

    /// <summary>
    /// Starts as Normal. If several Box rewards are passed to Init, the last one wins.
    /// </summary>
    private UIControlBox.EBoxType _boxType = UIControlBox.EBoxType.Normal;

    // Use this for initialization
    void Start ()
    {
        _btnCollect.onClick.AddListener(OnClickCollect);
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public void Init(int rank, int duelpoint, List<ItemInfo> rewards)
    {
        _txtRank.text = rank.ToString();
        _txtDuelPoint.text = duelpoint.ToString();

        // Each call appends cells without clearing the panel, and a null list throws here.
        foreach (var reward in rewards)
        {
            var rewardCell = GameObject.Instantiate(_goRewardCell).GetComponent<UIRewardCell>();
            rewardCell.transform.SetParent(_rtfRewardPanel);
            rewardCell.transform.localPosition = new Vector3(0, 0, 0);
            rewardCell.transform.localScale = Vector3.one;
            rewardCell.SetData(reward);
            if (reward.type == ItemType.Box)
            {
                // The box type is the last character of the box template's icon id, parsed as an
                // int and cast to EBoxType. For example, an icon ending in "3" gives (EBoxType)3.
                // A non-digit makes TryParse write 0, and an empty icon string makes Substring
                // throw.
                string rewardBoxTemplateInfoID = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(reward.id)].icon;
                int num = 1;
                int.TryParse(rewardBoxTemplateInfoID.Substring(rewardBoxTemplateInfoID.Length - 1, 1), out num);
                _boxType = (UIControlBox.EBoxType)num;
            }
        }
    }

    public void InitMailInfo (MailInfo mailinfo)
    {
        _mailinfo = mailinfo;
    }

    #region OnClick

    private void OnClickCollect()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok");
        StartCoroutine(StartCollectRewardProc());
    }

    /// <summary>
    /// The reward request is started on PVPManager, so that object owns the coroutine, while this
    /// one waits for it to finish. The loading screen is hidden before the dialog destroys itself.
    /// </summary>
    private IEnumerator StartCollectRewardProc()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARD"));
        yield return MonoSingleton<PVPManager>.instance.StartCoroutine(MonoSingleton<PVPManager>.instance.StartGetPVPReward(_boxType));
        MonoSingleton<LoadingManager>.instance.HideLoading();
        Destroy(gameObject);
        yield break;
    }

    #endregion
}
