/*
 * Shows the scrolling list of chapter rows and animates it in and out. OnEnable builds the rows
 * once, re-initialises them with the current chapter selected, then slides the container into
 * view. Choosing a chapter or pressing OK slides the list back out and dispatches "SwitchToLevel"
 * with that chapter's 1-based number. _currentChapterIndex is 1-based, while row indices are
 * 0-based.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlChapterPage : MonoBehaviour
{
    [Header("Chapter List")]
    [SerializeField]
    private RectTransform _chapterItemContainer;
    [SerializeField]
    private ScrollRect _chapterItemScrollRect;
    [SerializeField]
    private CanvasGroup _scrollRectGroup;

    [Header("Footer")]
    [SerializeField]
    private UIControlFooter _footer;

    public int _currentChapterIndex;

    private SpriteSet _chapterBgSpriteSet;

    private List<GameObject> _chapterItemList;
    private UIControlChapterItem _previousChapterItem;
    private UIControlChapterItem _currentChapterItem;
    private int _itemCount;

    /// <summary>
    /// Row pitch is _itemHeight plus _paddingY, and both the container size and the scroll offsets
    /// use it.
    /// </summary>
    private float _itemHeight = 230f;
    private float _paddingY;
    private float _tempIndex;

    void Awake()
    {
        _chapterBgSpriteSet = Resources.Load<SpriteSet>("ChapterBgSpriteSet");
    }

    void Start()
    {
        _footer.OnClickOK += OnClickOK;
        _footer.OnClickReturn += OnClickReturn;
    }

    void Update()
    {

    }

    void OnEnable()
    {
        // The fight button stays off until the slide-in finishes and turns it back on.
        _footer.FightBtnRefresh(false);

        if (_chapterItemList == null)
        {
            CreateChapterItems();
        }

        InitChapterList();
        LevelListIn();
    }

    private void CreateChapterItems()
    {
        _itemCount = PVEDataManager.instance.chapterList.Count;
        _chapterItemContainer.sizeDelta = new Vector2(0, _itemCount * (_itemHeight + _paddingY));

        _chapterItemList = new List<GameObject>();

        for (int i = 0; i < _itemCount; i++)
        {
            GameObject itemObj = null;
            var itemPrefab = Resources.Load<GameObject>("UIControlChapterItem");
            itemObj = Instantiate(itemPrefab);
            _chapterItemList.Add(itemObj);

            var item = itemObj.GetComponent<UIControlChapterItem>();

            itemObj.name = string.Format("Level {0}", i);
            itemObj.transform.SetParent(_chapterItemContainer);
            // Each new row goes to the front of the sibling order, so earlier chapters render on
            // top of later ones.
            itemObj.transform.SetAsFirstSibling();

            // Rows stack downward one pitch apart: with zero padding, row 0 sits at y 0, row 1 at
            // −230 and row 2 at −460.
            var posY = i == 0 ? (0) : (_chapterItemList[i - 1].transform.localPosition.y - _itemHeight - _paddingY);
            itemObj.transform.localPosition = new Vector3(0, posY, 0);

            itemObj.transform.localScale = Vector3.one;

            item.OnClick += OnClickChapterItem;
        }

        // Jumps the container at once to its full height, the hidden position ChapterListOut also
        // animates to, so the first slide-in starts from there.
        LeanTween.moveLocalY(_chapterItemContainer.gameObject, _chapterItemContainer.sizeDelta.y, 0);
    }

    private void InitChapterList()
    {
        for (int i = 0; i < _chapterItemList.Count; i++)
        {
            var item = _chapterItemList[i].GetComponent<UIControlChapterItem>();

            var chapterName = PVEDataManager.instance.chapterList[i][0].chapterName;
            item.Init(i, chapterName, _chapterBgSpriteSet);

            // Compares the 0-based row with the 1-based current chapter.
            if (i == (_currentChapterIndex - 1))
            {
                _currentChapterItem = item;
                _currentChapterItem._selected = true;
            }
            else
            {
                item._selected = false;
            }
        }
    }

    public void UpdateTreasureBox()
    {
        _currentChapterItem.UpdateTreasureBoxWithProgress(_currentChapterIndex - 1);
    }

    private void LevelListIn()
    {
        ScrollToIndex(_currentChapterIndex);
    }

    private void ChapterListOut()
    {
        LeanTween.moveLocalY(_chapterItemContainer.gameObject, _chapterItemContainer.sizeDelta.y, 0.3f)
        .setEase(LeanTweenType.easeInBack)
        .setOnComplete(() =>
        {
            _chapterItemScrollRect.enabled = false;
            EventDispatcher.Instance.DispatchEvent("SwitchToLevel", _currentChapterItem._chapterIndex + 1);
        });
    }

    /// <summary>
    /// Chapters below 5 leave the list at its top; from 5 on, the offset is (index − 5) pitches,
    /// e.g. chapter 7 with zero padding moves 460. On completion, scrolling and the fight button
    /// come back on, and the footer is filled from battle data when there is some.
    /// </summary>
    private void ScrollToIndex(float index)
    {
        float moveY;
        if (index < 5)
        {
            moveY = 0;
        }
        else
        {
            moveY = (index - 1 - 4) * (_itemHeight + _paddingY);
        }

        LeanTween.moveLocalY(_chapterItemContainer.gameObject, moveY, 0.3f)
        .setEase(LeanTweenType.easeOutBack)
        .setDelay(0.2f)
        .setOnComplete(() =>
        {
            _chapterItemScrollRect.enabled = true;
            _footer.FightBtnRefresh(true);
            if (BattleManager.Instance.battleData != null)
            {
                _footer.Init(BattleManager.Instance.battleData);
            }
        });
    }

    public void OnClickChapterItem(UIControlChapterItem item)
    {
        Debug.Log("OnClickChapterItem");
        // The clicked row becomes current and the old one is deselected; the row set its own
        // selected flag before raising the event.
        _previousChapterItem = _currentChapterItem;
        _currentChapterItem = item;

        if (_previousChapterItem != null)
        {
            _previousChapterItem._selected = false;
        }

        ChapterListOut();
    }

    void OnBackToList(UIControlLevelItem item)
    {
        LeanTween.alphaCanvas(_scrollRectGroup, 1f, 0.3f);

        // Slides the level row to the chapter row's height, then destroys it and shows the chapter
        // row again.
        LeanTween.moveY(item.gameObject, _currentChapterItem.gameObject.transform.position.y, 0.3f).setOnComplete(() =>
        {
            Destroy(item.gameObject);
            _currentChapterItem.gameObject.SetActive(true);
        });
    }

    private void OnClickOK()
    {
        ChapterListOut();
    }

    private void OnClickReturn()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        Debug.Log("OnClickBack");

        // Returns to the main menu screen and logs the move from story to main menu.
        GameManager.instance.uisceneMainMenu.SetActive(true);
        GameManager.instance.uisceneStory.SetActive(false);
        UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.STORY
            , AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.ENavActionType.CLICK_BACK);
    }
}
