/*
 * Fills one reward card for the box-opening screen. SetCardInfo writes the count, then switches
 * between the gold background and icon and the card background and icon. It resolves the name and
 * sprite through chained lookups in shared data. A lorvelin card goes from card id to card
 * template to character properties. A power card goes from card id to power template to power
 * property, then to a skill property keyed by power-up id and level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlCardItem : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup _canvasGroup;

	[SerializeField]
	private GameObject _goBGCard;

	[SerializeField]
	private GameObject _goBGGold;

	[SerializeField]
	private Image _imgGoldIcon;

	[SerializeField]
	private Image _imgCardIcon;

	[SerializeField]
	private Text _txtItemNum;

	[SerializeField]
	private Text _txtItemName;

	[SerializeField]
	private GameObject _goTrailVFX;

	[SerializeField]
	private GameObject _goItemRingVFX;

	void Start()
	{
	}

	/// <summary>
	/// The switch covers only Gold, LorvelinCard and PowerCard; any other type leaves the backgrounds
	/// and name as they were and sets only the count.
	/// </summary>
	public void SetCardInfo(ItemInfo tempCardInfo)
	{
		_txtItemNum.text = tempCardInfo.count.ToString();
		switch (tempCardInfo.type)
		{
		case ItemType.Gold:
			_goBGCard.SetActive(false);
			_imgCardIcon.gameObject.SetActive(false);
			_goBGGold.SetActive(true);
			_imgGoldIcon.gameObject.SetActive(true);
			_txtItemName.text = LocalizationManager.Get("LOC_GOLD");
			break;
		case ItemType.LorvelinCard:
			_goBGCard.SetActive(true);
			_imgCardIcon.gameObject.SetActive(true);
			_goBGGold.SetActive(false);
			_imgGoldIcon.gameObject.SetActive(false);
			LorvelinCardTemplateInfo lorvelinCardInfo = null;
			GamePlayDataManager.instance.lorvelinCardInfos.TryGetValue(tempCardInfo.id, out lorvelinCardInfo);
			LorvelinCharacterProperty lorvelinCharProps;
			// Each lookup feeds the next: the template's lorvelinId keys the character dictionary,
			// and the character's icon indexes the CardIcon table that supplies the sprite.
			LorvelinDataManager.instance.lorvelinCharacterDictionary.TryGetValue(lorvelinCardInfo.lorvelinId, out lorvelinCharProps);
			_imgCardIcon.sprite = RewardItemUtil.instance.CardIcon[lorvelinCharProps.icon];
			_txtItemName.text = lorvelinCharProps.name;
			break;
		case ItemType.PowerCard:
			_goBGCard.SetActive(true);
			_imgCardIcon.gameObject.SetActive(true);
			_goBGGold.SetActive(false);
			_imgGoldIcon.gameObject.SetActive(false);
			List<LorvelinSkillSet> _lorvelinSkillSets = LorvelinDataManager.instance.GetActivatedSkillProperty();
			PowerCardTemplateInfo powerCardInfo = null;
			GamePlayDataManager.instance.powerCardInfos.TryGetValue(tempCardInfo.id, out powerCardInfo);
			LorvelinPowerProperty lorvelinPowerProperty;
			LorvelinDataManager.instance.lorvelinPowerDictionaryForCollection.TryGetValue(powerCardInfo.powerId, out lorvelinPowerProperty);
			// The power-up dictionary is keyed by the pair of power-up id and level, so one power
			// at two levels resolves to two different skill entries and icons.
			Skill_ID_Level skilltemp = new Skill_ID_Level(lorvelinPowerProperty.powerUpID, lorvelinPowerProperty.level);
			LorvelinSkillProperty lorvelinSkillProperty;
			LorvelinDataManager.instance.lorvelinPowerUpDictionary.TryGetValue(skilltemp, out lorvelinSkillProperty);
			_imgCardIcon.sprite = RewardItemUtil.instance.PowerIcon[lorvelinSkillProperty.icon];
			_txtItemName.text = lorvelinSkillProperty.name;
			break;
		}
	}
}
