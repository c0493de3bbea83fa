/*
 * SetData is the single entry point: it stores the item, hides the background, activates the cell
 * and writes the count, then picks the icon by item type. Coin, experience, energy and gem use
 * sprites set in the inspector. Card and box icons are resolved through the game data managers to
 * an icon name that keys a sprite dictionary in RewardItemUtil. Only gold, card and box set the
 * icon size, and only card types show the background.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one reward icon and count, sized by the kind of reward.
/// </summary>
public class UIRewardCell : MonoBehaviour
{
	/// <summary>
	/// Edge lengths in UI units, written to the icon's sizeDelta for boxes, gold and cards.
	/// </summary>
	private const int BOX_SIZE = 120;

	private const int GOLD_SIZE = 100;

	private const int CARD_SIZE = 66;

	[SerializeField]
	private Text _txtcount;

	[SerializeField]
	private Image _imgBg;

	[SerializeField]
	private Image _imgReward;

	[SerializeField]
	private Sprite spriteCoin;

	[SerializeField]
	private Sprite spriteGem;

	[SerializeField]
	private Sprite spriteEnergy;

	[SerializeField]
	private Sprite spriteExp;

	private ItemInfo _itemInfo;

	public Image ImgReward
	{
		get
		{
			return _imgReward;
		}
	}

	public ItemInfo ItemInfo
	{
		get
		{
			return _itemInfo;
		}
	}

	public void SetData(ItemInfo info)
	{
		_itemInfo = info;
		// A null item still shows the cell, with the icon hidden and ?? as its count.
		if (info == null)
		{
			_imgBg.gameObject.SetActive(value: false);
			base.gameObject.SetActive(value: true);
			_imgReward.gameObject.SetActive(value: false);
			_txtcount.text = "??";
		}
		else
		{
			_imgBg.gameObject.SetActive(value: false);
			base.gameObject.SetActive(value: true);
			_txtcount.text = info.count.ToString();
			// Cases that set nothing keep the sprite and size from an earlier SetData on this
			// cell; experience, energy and gem keep the earlier size.
			switch (info.type)
			{
			case ItemType.Unknown:
				break;
			case ItemType.Gold:
				_imgBg.gameObject.SetActive(value: false);
				_imgReward.sprite = spriteCoin;
				_imgReward.rectTransform.sizeDelta = new Vector2(GOLD_SIZE, GOLD_SIZE);
				break;
			case ItemType.Experience:
				_imgBg.gameObject.SetActive(value: false);
				_imgReward.sprite = spriteExp;
				break;
			case ItemType.Energy:
				_imgBg.gameObject.SetActive(value: false);
				_imgReward.sprite = spriteEnergy;
				break;
			case ItemType.Gem:
				_imgReward.sprite = spriteGem;
				break;
			case ItemType.OnlineEnergy:
				break;
			case ItemType.Lorvelin:
				break;
			case ItemType.Power:
				break;
			case ItemType.LorvelinCard:
			{
				_imgBg.gameObject.SetActive(value: true);
				// The card id leads to a character id, and that character's icon name keys the
				// card sprite.
				string lorvelinId2 = GamePlayDataManager.instance.lorvelinCardInfos[info.id].lorvelinId;
				_imgReward.sprite = MonoSingleton<RewardItemUtil>.instance.CardIcon[MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary[lorvelinId2].icon];
				_imgReward.rectTransform.sizeDelta = new Vector2(CARD_SIZE, CARD_SIZE);
				break;
			}
			case ItemType.PowerCard:
			{
				_imgBg.gameObject.SetActive(value: true);
				string powerId = GamePlayDataManager.instance.powerCardInfos[info.id].powerId;
				// The power's icon is taken from level 1 of its skill entry.
				int i = MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary[powerId];
				_imgReward.sprite = MonoSingleton<RewardItemUtil>.instance.PowerIcon[MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary[new Skill_ID_Level(i, 1)].icon];
				_imgReward.rectTransform.sizeDelta = new Vector2(CARD_SIZE, CARD_SIZE);
				break;
			}
			case ItemType.Box:
			{
				// The box id goes through ShopDataManager.GetBoxID, the same lookup the reward
				// dialog uses for its box type.
				string icon = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(info.id)].icon;
				_imgReward.sprite = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon[icon];
				_imgReward.rectTransform.sizeDelta = new Vector2(BOX_SIZE, BOX_SIZE);
				break;
			}
			case ItemType.Symbol:
				break;
			case ItemType.DuelPoint:
				break;
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
