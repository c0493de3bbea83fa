/*
 * Shows one gallery card for either a lorvelin character or a power, with its name, level, icon
 * and progress toward the next level. The gallery calls one of the two Init methods and passes
 * itself, so a click can ask it to move to this card. Both Init paths scan the inventory for the
 * first item whose card template points at this character or power, and use that item's count as
 * the held number. Icons come from two sprite sets loaded once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIControlCard : MonoBehaviour, IPointerClickHandler
{
    public const string CHARACTER_SPRITE_SET = "CharacterSmallIcon";
    private const string POWER_SPRITE_SET = "PowerIcon";

    [SerializeField] Text _txtID;
    [SerializeField] Text _txtLevel;

    [SerializeField] UnityEngine.UI.Image _imgCard;
    [SerializeField] UIControlLevelUpBar _levelBar;

    [SerializeField] GameObject _goLorvelinLevel;
    [SerializeField] UnityEngine.UI.Image _LevelUpPrompt;

    [SerializeField] Image _imgCardInBar;

    [SerializeField] Sprite _spriteCardLorvelin;
    [SerializeField] Sprite _spriteCardPower;

    public LorvelinCharacterProperty _lorvelinProperty;
    public LorvelinPowerProperty _powerProperty;

    UIControlCardGallery _cardGallery;
    SpriteSet _characterSpriteSet;
    SpriteSet _powerSpriteSet;
    void Awake()
    {
        _characterSpriteSet = Resources.Load<SpriteSet>(CHARACTER_SPRITE_SET);
        _powerSpriteSet = Resources.Load<SpriteSet>(POWER_SPRITE_SET);
    }

    public void InitLorvelinCard(LorvelinCharacterProperty characterProperty, UIControlCardGallery cardGallery)
    {
        _imgCardInBar.sprite = _spriteCardLorvelin;
        _cardGallery = cardGallery;
        _lorvelinProperty = characterProperty;

        _txtID.text = characterProperty.name;
        _txtLevel.text = characterProperty.level.ToString();
        if (characterProperty.isActivated)
        {
            _imgCard.sprite = _characterSpriteSet[characterProperty.icon];
        }
        else
        {
            // Locked characters use a separate sprite, named with a _disable suffix, from the same
            // set.
            _imgCard.sprite = _characterSpriteSet[characterProperty.icon + "_disable"];
        }

        // Items with no lorvelin card template are skipped; if nothing matches, the held count is
        // zero.
        InventoryItem inventoryItem = null;
        foreach (InventoryItem item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            LorvelinCardTemplateInfo info;
            GamePlayDataManager.instance.lorvelinCardInfos.TryGetValue(item.id, out info);
            if (info != null && info.lorvelinId == characterProperty.id)
            {
                inventoryItem = item;
                break;
            }
        }
        LorvelinSkillProperty prop = MonoSingleton<LorvelinDataManager>.instance.GetSkillProperty( characterProperty.powerUpID, characterProperty.level);
        int num = inventoryItem == null ? 0 : inventoryItem.count;
        // The requirement given to the bar is the skill's levelUpCard for the current level; a
        // zero requirement makes the bar show its max-level state.
        _levelBar.InitBar(num, prop.levelUpCard);
        // Below level 10 the level group shows, and the prompt lights when held cards reach the
        // requirement, e.g. 5 held against 4 needed. At level 10 or above, both are hidden.
        if (characterProperty.level < 10)
        {
            _goLorvelinLevel.SetActive(true);
            _LevelUpPrompt.gameObject.SetActive(num >= prop.levelUpCard);
        }
        else
        {
            _goLorvelinLevel.SetActive(false);
            _LevelUpPrompt.gameObject.SetActive(false);
        }
    }

    public void InitPowerCard(LorvelinPowerProperty powerProperty, UIControlCardGallery cardGallery)
    {
        _imgCardInBar.sprite = _spriteCardPower;
        _cardGallery = cardGallery;
        _powerProperty = powerProperty;

        // Name, level, activation and icon come from the skill property keyed by power id and
        // level, not from the power property itself.
        Skill_ID_Level skill_ID_Level = new Skill_ID_Level(powerProperty.powerUpID, powerProperty.level);
        LorvelinSkillProperty skill_Property;
        MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(skill_ID_Level, out skill_Property);

        _txtID.text = skill_Property.name;
        _txtLevel.text = skill_Property.level.ToString();

        if (!skill_Property.isActivated)
        {
            _imgCard.sprite = _powerSpriteSet["common_power_icon_disable"];
        }
        else
        {
            _imgCard.sprite = _powerSpriteSet[skill_Property.icon];
        }

        // Sizes the image to the chosen sprite's texture rect and places it 60 units above centre.
        _imgCard.GetComponent<RectTransform>().sizeDelta = _imgCard.sprite.textureRect.size;
        _imgCard.gameObject.transform.localPosition = new Vector3(0, 60, 0);

        InventoryItem inventoryItem = null;
        foreach (InventoryItem item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            PowerCardTemplateInfo info;
            GamePlayDataManager.instance.powerCardInfos.TryGetValue(item.id, out info);
            // A power card template matches through the skill property's characterID.
            if (info != null && info.powerId == skill_Property.characterID)
            {
                inventoryItem = item;
                break;
            }
        }

        int chipNum = inventoryItem == null ? 0 : inventoryItem.count;
        _levelBar.InitBar(chipNum, skill_Property.levelUpCard);

        if (skill_Property.level < 10)
        {
            _goLorvelinLevel.SetActive(true);
            _LevelUpPrompt.gameObject.SetActive(chipNum >= skill_Property.levelUpCard);
        }
        else
        {
            _goLorvelinLevel.SetActive(false);
            _LevelUpPrompt.gameObject.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Each property that is set sends its own move request. The power path looks up the skill
        // property again by id and level before it asks the gallery.
        if (_lorvelinProperty != null)
        {
            _cardGallery.MoveToLorvelinCard(_lorvelinProperty);
        }

        if (_powerProperty != null)
        {
            Skill_ID_Level skill_ID_Level = new Skill_ID_Level(_powerProperty.powerUpID, _powerProperty.level);
            LorvelinSkillProperty skill_Property;
            MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(skill_ID_Level, out skill_Property);
            _cardGallery.MoveToPowerCard(skill_Property);
        }
    }
}
