/*
 * Lays cards out in a horizontal strip and moves between them by drag or click, tracking a
 * one-based current index. Init must run before either Generate method: it clears the property
 * lists but keeps the pool of card objects, which each Generate call reuses in order and extends
 * when short. A move tweens the strip so the current card sits at the origin, shows the indicator,
 * keeps drag-end moves on that card for one second and raises OnUpdateLorvelin or OnUpdatePower
 * with its property. Drag moves use the lorvelin list and event whenever the lorvelin panel is
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using System.Linq;

public class UIControlCardGallery : MonoBehaviour, IEndDragHandler,IDragHandler
{
    [SerializeField] GameObject _cardListContainer;
    [SerializeField] CanvasGroup _uiSelectFlag;
    [SerializeField] UICardIndicator _uiCardIndicator;

    /// <summary>
    /// Number of cards in the last generated set; drag moves clamp the target index to the range 1
    /// through this value.
    /// </summary>
    public int _galleryCount;
    UIPanelLorvelin _panelLorvelin;
    UIPanelPower _panelPower;
    List<LorvelinCharacterProperty> _lorvelinPropertyList;
    List<LorvelinPowerProperty> _powerPropertyList;
    List<LorvelinSkillProperty> _skillPropertyList;
    List<UIControlCard> _listUIControlCard;

   string _cardPrefabPath;
    /// <summary>
    /// _moveWidth and _widthItem are both 340, so the strip moves exactly one card width per step.
    /// </summary>
    float _moveWidth = 340;
    float _moveTime = 0.3f;
    public bool _isAvailableForMove = true;
    /// <summary>
    /// One-based, so card n sits at strip offset -(n-1) * _moveWidth.
    /// </summary>
    public int _currentCardIndex = 1;
    /// <summary>
    /// Minimum horizontal drag, in pointer units, that moves to another card; Init replaces this
    /// default with the CollectionDragLength config value.
    /// </summary>
    int _dragLength = 60;   
    float _widthItem = 340;

    public event Callback<LorvelinCharacterProperty> OnUpdateLorvelin;
    public event Callback<LorvelinPowerProperty> OnUpdatePower;
    public void Init(string cardPrefabPath)
    {
        _cardPrefabPath = cardPrefabPath;
        if(_listUIControlCard == null)
            _listUIControlCard = new List<UIControlCard>();
        if(_lorvelinPropertyList == null)
            _lorvelinPropertyList = new List<LorvelinCharacterProperty>();
        _lorvelinPropertyList.Clear();
        if(_powerPropertyList==null)
            _powerPropertyList = new List<LorvelinPowerProperty>();
        _powerPropertyList.Clear();
        if(_skillPropertyList == null)
            _skillPropertyList = new List<LorvelinSkillProperty>();
        _skillPropertyList.Clear();
        _dragLength = GameConfig.GetValue<int>("CollectionDragLength");
    }

    public void GenerateLorvelinCards(Dictionary<string,LorvelinCharacterProperty> lorvelinCharacterDictionary, UIPanelLorvelin panelLorvelin)
    {
        _panelLorvelin = panelLorvelin;
        _galleryCount = lorvelinCharacterDictionary.Count;

        // Widens the container by one card width per entry, e.g. 5 characters give 1700.
        float width = lorvelinCharacterDictionary.Values.Count * _widthItem;
        _cardListContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(width, _cardListContainer.GetComponent<RectTransform>().sizeDelta.y);
        int cardIndex = 0;
        bool isGenerated = false;

        foreach(LorvelinCharacterProperty prop in lorvelinCharacterDictionary.Values)
        {
            UIControlCard card; 
            // Pooled cards are reused in order. New cards are made only once the pool runs out.
            if(cardIndex >= _listUIControlCard.Count)
            {
                GameObject cardPrefab = Resources.Load<GameObject>(_cardPrefabPath);
                card = Instantiate(cardPrefab).GetComponent<UIControlCard>();
                _listUIControlCard.Add(card);
                isGenerated = false;
            }
            else
            {
                isGenerated = true;
                card = _listUIControlCard[cardIndex];
            }
            cardIndex ++;
            card.InitLorvelinCard(prop,this);
            // Passing false keeps the card's local layout values instead of preserving its world
            // position.
            card.GetComponent<RectTransform>().SetParent(_cardListContainer.transform,false);
            _lorvelinPropertyList.Add(prop);
        }

        _uiCardIndicator.Init(lorvelinCharacterDictionary.Values.Count);
        // The first selection event is sent only on a build that made new cards. Reused cards keep
        // the current selection.
        if(!isGenerated)
            StartCoroutine(DelayUpdateLorvelin());
    }

    public void GeneratePowerCards(Dictionary<string, LorvelinPowerProperty> powerDictionary, UIPanelPower panelPower)
    {
        _panelPower = panelPower;
        _galleryCount = powerDictionary.Count;

        float width = powerDictionary.Values.Count * _widthItem;
        _cardListContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(width, _cardListContainer.GetComponent<RectTransform>().sizeDelta.y);

        int cardIndex = 0;

        foreach(LorvelinPowerProperty prop in powerDictionary.Values)
        {
            UIControlCard card;
            if(cardIndex >= _listUIControlCard.Count)
            {
                GameObject cardPrefab = Resources.Load<GameObject>(_cardPrefabPath);
                card = Instantiate(cardPrefab).GetComponent<UIControlCard>();
                _listUIControlCard.Add(card);
                
            }
            else
            {
                card = _listUIControlCard[cardIndex];
            }
            cardIndex++;
            card.InitPowerCard(prop,this);
            card.GetComponent<RectTransform>().SetParent(_cardListContainer.transform,false);

            // Skill properties are stored in step with the power list, so both lists share the
            // same index.
            Skill_ID_Level skill_ID_Level = new Skill_ID_Level(prop.powerUpID, prop.level);
            LorvelinSkillProperty skill_Property;
            MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(skill_ID_Level, out skill_Property);

            _powerPropertyList.Add(prop);
            _skillPropertyList.Add(skill_Property);
        }
        _uiCardIndicator.Init(powerDictionary.Values.Count);
            // Unlike the lorvelin path, the power event fires at once for the current index, so a
            // listener has to be attached before this call.
            OnUpdatePower(_powerPropertyList[_currentCardIndex-1]);
    }

    public void MoveToLorvelinCard(LorvelinCharacterProperty characterProperty)
    {
        // If no pooled card matches, index stays 0 and the move goes to the first card. Pool
        // position equals gallery position because cards are filled in dictionary order.
        int index = 0;
        foreach(UIControlCard card in _listUIControlCard)
        {
            if(card._lorvelinProperty.id == characterProperty.id)
            {
                index = _listUIControlCard.IndexOf(card);
                break;
            }
        }
        index += 1;
        MoveToCardByIndex(index, true);
    }

    public void MoveToCardByIndex(int cardIndex, bool isLorvelin)
    {
        _currentCardIndex = cardIndex;
        // Example: index 3 gives -(2 * 340) = -680.
        float targetX = -((_currentCardIndex -1) * _moveWidth);
        // The selection flag fades out during the slide and returns to half opacity when the slide
        // ends.
        LeanTween.alphaCanvas(_uiSelectFlag, 0, 0.2f);
        LeanTween.moveLocalX(_cardListContainer, targetX, _moveTime)
        .setOnComplete(()=>{
            LeanTween.alphaCanvas(_uiSelectFlag, 0.5f, 0.2f);
        }); 
        
        _uiCardIndicator.EaseInAndMoveIndicator(_currentCardIndex);

        // Until the one-second delayed call clears this flag, drag ends only snap back to the
        // current card; clicks go through MoveToCardByIndex without checking it.
        _isAvailableForMove =false;

        LeanTween.delayedCall(1, OnMoveComplete);

        if(isLorvelin)
        {
            // The list entry is at index minus one because the card index is one-based.
            OnUpdateLorvelin(_lorvelinPropertyList[_currentCardIndex-1]);
        }
        else
        {
            OnUpdatePower(_powerPropertyList[_currentCardIndex-1]);
        }
    }

    public void MoveToPowerCard(LorvelinSkillProperty tempProp)
    {
        int index = 0;
        foreach(UIControlCard card in _listUIControlCard)
        {
            // Power cards are matched by comparing the power property id with the skill property's
            // characterID.
            if(card._powerProperty.id == tempProp.characterID)
            {
                index = _listUIControlCard.IndexOf(card);
                break;
            }
        }
        index += 1;
        MoveToCardByIndex(index,false);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(_panelLorvelin != null)
        {
            MoveDraging(eventData.delta.x);
        }
        else
        {
            MoveDraging(eventData.delta.x);
        }
    }

    /// <summary>
    /// Called by a BaseInputModule when a drag has been found to have ended.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        // While moves are locked, the strip returns to the current card whatever the drag
        // distance.
        if(!_isAvailableForMove)
        {
            MoveGallery(0);
        }
        else
        {
            // A left drag past the threshold moves forward by the ceiling of distance over card
            // width, so 100 units gives 1 card and 400 gives 2.
            if(eventData.position.x - eventData.pressPosition.x <= - _dragLength)
            {
                int _deltaIndex = Mathf.CeilToInt((eventData.pressPosition.x - eventData.position.x) / _widthItem);
                MoveGallery(_deltaIndex);
            }
            else if (eventData.position.x - eventData.pressPosition.x >= _dragLength)
            {
                // On a right drag the distance is negative, and flooring it moves back at least
                // one card: 100 units gives -1 and 400 gives -2.
                int _deltaIndex = Mathf.FloorToInt((eventData.pressPosition.x - eventData.position.x) / _widthItem);
                MoveGallery(_deltaIndex);
            }
            else
            {
                // Short drags snap back to the current card.
                MoveGallery(0);
            }
        }
    }

    void MoveDraging(float dragX)
    {
        // Follows the pointer by adding each event's horizontal delta to the strip's local x;
        // OnEndDrag later snaps the strip to a card.
        _cardListContainer.transform.localPosition = new Vector3(_cardListContainer.transform.localPosition.x + dragX, _cardListContainer.transform.localPosition.y, _cardListContainer.transform.localPosition.z);
    }

    void OnMoveComplete()
    {
        _isAvailableForMove = true;
    }

    IEnumerator DelayUpdateLorvelin()
    {
        // Waits until a listener subscribes, because the panel may hook OnUpdateLorvelin after the
        // cards are built.
        while(OnUpdateLorvelin == null)
        {
            yield return 0;
        }
        // Sends the first lorvelin entry, which matches the default current index of 1.
        OnUpdateLorvelin(_lorvelinPropertyList[0]);
    }
    /// <summary>
    /// Moves the gallery.
    /// </summary>
    /// <param name="deltaIndex"> the distance of index move </param>
    void MoveGallery(int deltaIndex)
    {
        // A non-null lorvelin panel decides which property list and event the move uses.
        if(_panelLorvelin!=null)
        {
            // Clamps the target to 1 through _galleryCount; e.g. current card 4 plus 3 with 5
            // cards gives 5.
            int toIndex = _currentCardIndex;
            toIndex += deltaIndex;
            toIndex = toIndex<1 ? 1 : toIndex;
            toIndex = toIndex>_galleryCount ? _galleryCount : toIndex;

            MoveToCardByIndex(toIndex,true);
        }
        else
        {
            int toIndex = _currentCardIndex;
            toIndex += deltaIndex;
            toIndex = toIndex<1 ? 1 : toIndex;
            toIndex = toIndex>_galleryCount ? _galleryCount : toIndex;

            MoveToCardByIndex(toIndex,false);
        }
    }
}
