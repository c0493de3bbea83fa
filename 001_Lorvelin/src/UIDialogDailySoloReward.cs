/*
 * Builds the daily solo reward dialog and collects the reward. Init localizes the labels, shows
 * the rank, picks a rank icon from the template's rank brackets and adds one UIRewardCell per
 * reward, while noting any box and its type. The collect coroutine hands the mail from
 * InitMailInfo to the event controller along with the box data. Only when that coroutine finishes
 * does it hide loading, rebuild the event main UI and destroy the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogDailySoloReward : MonoBehaviour
{
	[SerializeField]
	private Text _txtTitle;

	[SerializeField]
	private Text _txtYouStood;

	[SerializeField]
	private Text _txtcollect;

	[SerializeField]
	private Text _txtRank;

	[SerializeField]
	private Text _txtEventName;

	[SerializeField]
	private GameObject _goRewardCell;

	[SerializeField]
	private RectTransform _rtfRewardPanel;

	[SerializeField]
	private Button _btnCollect;

	[SerializeField]
	private Image _imgRewardIcon;

	[SerializeField]
	private List<Sprite> _spRankList;

	private MailInfo _mailinfo;

	private bool _isBox;

	private UIControlBox.EBoxType _boxType = UIControlBox.EBoxType.Normal;

	private void Start()
	{
		_btnCollect.onClick.AddListener(OnClickCollect);
	}

	private void Update()
	{
	}

	public void Init(int rank, string eventname, List<ItemInfo> rewards)
	{
		// These labels hold localization keys as set in the scene, so their text is replaced by
		// its translation here.
		_txtTitle.text = LocalizationManager.Get(_txtTitle.text);
		_txtYouStood.text = LocalizationManager.Get(_txtYouStood.text);
		_txtcollect.text = LocalizationManager.Get(_txtcollect.text);
		_txtRank.text = rank.ToString();
		_txtEventName.text = LocalizationManager.Get(eventname);

        DailySoloRewardTemplateInfo info;
		if (EventDataManager.instance.TryGetDailySoloRewardInfo(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out info))
		{
			int num = -1;
			// num becomes i + 1 when ranks[i] < rank <= ranks[i + 1]; with ranks 0, 1, 3, 10 and
			// rank 2, i = 1 matches and num is 2, while a rank outside every bracket leaves num at
			// -1 and the icon unchanged.
			for (int i = 0; i < info.ranks.Count; i++)
			{
				if (i < info.ranks.Count - 1)
				{
					if (rank > info.ranks[i] && rank <= info.ranks[i + 1])
					{
						num = i + 1;
					}
				}
				else
				{
					break;
				}
			}
			if (num != -1 && _spRankList[num] != null)
			{
				_imgRewardIcon.sprite = _spRankList[num];
			}
		}
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("<color=green> reward:");
		_isBox = false;
		foreach (ItemInfo reward in rewards)
		{
			UIRewardCell component = Object.Instantiate(_goRewardCell).GetComponent<UIRewardCell>();
			component.transform.SetParent(_rtfRewardPanel);
			component.transform.localPosition = new Vector3(0f, 0f, 0f);
			component.transform.localScale = Vector3.one;
			component.SetData(reward);
			if (reward.type == ItemType.Box)
			{
				_isBox = true;
				string icon = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(reward.id)].icon;
				// The last character of the icon name is parsed as the box type, and TryParse sets
				// result to 0 if that character is not a digit; with several boxes, the last one
				// decides.
				int result = 1;
				int.TryParse(icon.Substring(icon.Length - 1, 1), out result);
				_boxType = (UIControlBox.EBoxType)result;
			}
			stringBuilder.AppendFormat("{0} x {1} ", reward.id, reward.count);
		}
		stringBuilder.Append("</color>");
	}

	public void InitMailInfo(MailInfo mailinfo)
	{
		// Must be called before collect is pressed, because the stored mail is what the collect
		// coroutine passes to the controller.
		_mailinfo = mailinfo;
	}

	private void OnClickCollect()
	{
		AudioManager.Instance.PlaySFX("SFX_Ok");
		StartCoroutine(StartCollectRewardProc());
	}

	private void OnClickClose()
	{
		AudioManager.Instance.PlaySFX("SFX_Back");
		Object.Destroy(base.gameObject);
	}

	private IEnumerator StartCollectRewardProc()
	{
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARD"));
		yield return StartCoroutine(MonoSingleton<DailySoloEventController>.instance.StartGetReward(_mailinfo, _isBox, _boxType));
		MonoSingleton<LoadingManager>.instance.HideLoading();
		MonoSingleton<GameManager>.instance.uisceneEventMainVC.InitUI();
		Object.Destroy(base.gameObject);
	}
}
