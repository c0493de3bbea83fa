/*
 * Drives the story level-select page. On each enable it picks a chapter from the saved PVE
 * progress, fills in the chapter title, background and treasure box, builds or reuses one level
 * item per level, and tweens the list to a target level. The static fields carry the chosen
 * chapter and level from one enable to the next. Selecting a level grows its item from 178 to 443
 * while the previous selection shrinks, and every item is re-stacked on each tween frame. The
 * footer's fight button then starts a battle from the selected item's data, and its return button
 * goes back to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;

public class UIControlLevelPage : MonoBehaviour
{
	/// <summary>
	/// When true, the page opens at the latest reached chapter and level found by
	/// PrepareCurrentProgressInfo; when false, _currentChapterIndex and _currentLevelIndex choose
	/// them.
	/// </summary>
	public static bool _isGoToLatestLevel = true;
	/// <summary>
	/// 1-based chapter number; lookups into chapterList subtract 1.
	/// </summary>
	public static int _currentChapterIndex;
	/// <summary>
	/// 1-based level used by LevelListIn when not going to the latest level; ScrollToIndex
	/// overwrites it, and OnClickFight sets it to the level being started.
	/// </summary>
	public static int _currentLevelIndex = 1;

    [SerializeField] private Image _imgCheapterBg;
    [SerializeField, Header("Chapter Info")] private Image _imgCheapterTitleBg;
    [SerializeField] private Text _txtCheapterNum;
    [SerializeField] private Text _txtCheapterName;
	[SerializeField] private Button _btnChapter;
	[SerializeField] private UIControlTreasureBox treasureBox;

	[SerializeField, Header("Level List")] private RectTransform _levelItemContainer;
    [SerializeField] private ScrollRect _levelItemScrollRect;
    [SerializeField] private CanvasGroup _scrollRectGroup;

    [SerializeField, Header("Footer")] private UIControlFooter _footer;

	public UIControlTreasureBox TreasureBox {
		get{return treasureBox;}
	}
	
	/// <summary>
	/// Joined with the chapter number to form a Resources path, so chapter 2 loads
	/// "pve_chapter_bg_2".
	/// </summary>
	private readonly string CHAPTER_BG_PATH = "pve_chapter_bg_";
    private SpriteSet _chapterTitleBgSpriteSet;

    /// <summary>
    /// Progress entry whose chapter drives the title, box and level list; its level is the scroll
    /// target in latest mode.
    /// </summary>
    private PVEProgressInfo _currentProgressInfo;
    private List<GameObject> _levelItemList;
    private UIControlLevelItem _previousLevelItem;
    private UIControlLevelItem _currentLevelItem;
    
    private int _itemCount;
    /// <summary>
    /// Collapsed item height; the selection tweens run between this and _itemHeightMax.
    /// </summary>
    private float _itemHeight = 178f;
    private float _itemHeightMax = 443f;
    private float _paddingY;
    private float _tempIndex;
	
	private void Awake()
	{
		_chapterTitleBgSpriteSet = Resources.Load<SpriteSet>("ChapterBgSpriteSet");
	}
	
	private void Start()
	{
		// Handlers are added in Start, which runs once, so enabling the page again does not add
		// them a second time.
		_btnChapter.onClick.AddListener(OnChapterBtnClick);
        _footer.OnClickOK += OnClickFight;
        _footer.OnClickReturn += OnClickReturn;
		treasureBox.onClickTreasureBox += OnClickTreasureBox;
        treasureBox.OnResetLevelSelectPage += OnResetLevelSelectPage;
	}

	private void Update()
	{
		// Advances the box cooldown display every frame.
		treasureBox.UpdateCooling();
	}

	private void OnEnable()
    {
        // The fight button stays off until a level item finishes expanding in OnClickMissionItem.
        _footer.FightBtnRefresh (false);
		// Must run first: it sets _currentProgressInfo and _currentChapterIndex, which the
		// background, the item count check and the list all read.
		InitChapterTitle();
        InitBackground();
        // Items are built on first enable and reused while the shown chapter has as many levels;
        // a chapter with another count gets its own items, as InitLevelList indexes its data by
        // this list's length.
        if (_levelItemList == null || _levelItemList.Count != PVEDataManager.instance.chapterList[_currentProgressInfo.chapter - 1].Count)
        {
            // Old items are destroyed before CreateLevelItems replaces the list with a new set
            // sized for this chapter.
            if (_levelItemList != null) _levelItemList.ForEach(Destroy);
            CreateLevelItems();
        }
		InitLevelList();
        // Runs after InitLevelList because its tween callback reads the target item's locked
        // state.
        LevelListIn();

		// Frees assets that are no longer referenced, then forces a garbage collection.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}
	
	public void OnResume()
	{
	}

    private void InitChapterTitle()
	{
        // Scrolling stays off until ScrollToIndex's tween ends on a locked level or a selection
        // finishes expanding.
        _levelItemScrollRect.enabled = false;

        // Sets _currentProgressInfo to the latest unlocked entry, which the branch below may then
        // replace.
        PrepareCurrentProgressInfo();

        // In latest mode the chapter follows progress. Otherwise the first progress entry of the
        // chosen chapter is used; if none matches, the title number and sprite keep the latest
        // chapter, while the name below still uses _currentChapterIndex.
        if(_isGoToLatestLevel){
            _currentChapterIndex = _currentProgressInfo.chapter;
        }
        else
        {
            if (_currentChapterIndex != _currentProgressInfo.chapter)
            {
                foreach (var item in UserProfile.current.gameInfo.pveProgressInfos)
                {
                    PVEProgressInfo progressInfo = item.Value;
                    if (_currentChapterIndex == progressInfo.chapter)
                    {
                        _currentProgressInfo = progressInfo;
                        break;    
                    }
                }
            }
        }
        
        // The sprite set is keyed by the chapter number as text, so chapter 3 uses the key "3".
        _imgCheapterTitleBg.sprite = _chapterTitleBgSpriteSet[_currentProgressInfo.chapter.ToString()];
        _txtCheapterNum.text = _currentProgressInfo.chapter.ToString();
        List<List<BattleData>> infos = PVEDataManager.instance.chapterList;
		// The chapter name is taken from the first level's data in that chapter.
		_txtCheapterName.text = LocalizationManager.Get(infos[_currentChapterIndex - 1][0].chapterName);
		UpdateTreasureBox();
	}
	
    /// <summary>
    /// Walks the progress entries in dictionary order and keeps the last one before the first
    /// locked entry: with A and B unlocked and C locked, the result is B. If the first entry is
    /// locked, the field keeps its earlier value.
    /// </summary>
    private void PrepareCurrentProgressInfo()
    {
        foreach (var item in UserProfile.current.gameInfo.pveProgressInfos)
        {
            PVEProgressInfo progressInfo = item.Value;
            if (progressInfo.locked)
            {
                break;
            }
            _currentProgressInfo = progressInfo;
        }
    }

	/// <summary>
	/// Resets the chapter's box progress when its cooldown has passed, it has at least one star,
	/// and three box rewards are recorded.
	/// </summary>
	private void CheckIfNeedCleanStar(int chapterIndex)
	{
		List<BattleData> LevelDatas = PVEDataManager.instance.chapterList [chapterIndex - 1];

		int starNum = 0;

		for (int i = 0; i < LevelDatas.Count; i ++) {
			PVEProgressInfo info = null;
			if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue (LevelDatas [i].missionId, out info)) {
				starNum += info.star;
			}
		}

		PVEChapterRewardRecordInfo chapterRecord = null;
		if (UserProfile.current.gameInfo.pveChapterRewardRecords.TryGetValue (chapterIndex, out chapterRecord)) {
			float cooldown;
			// Converts milliseconds to seconds: 4500 ms left gives 4.5, and a pick time already
			// passed gives a negative value.
			var timeDiff = chapterRecord.nextPickTime - TimeManager.instance.serverStampMilliseconds;
			cooldown = (float)(timeDiff / 1000.0);
			if (cooldown < 0 && starNum > 0 && chapterRecord.boxRewardList.Count == 3) {
				Debug.Log ("CleanProgress when enter levelPage");
				treasureBox.CleanProgress (chapterIndex);
			}
		}
	}

	/// <summary>
	/// With an empty boxID, a box in cooldown shows as cooling only if cooldown was triggered or
	/// all three rewards are taken. With a boxID, three rewards show cooling during cooldown, and
	/// after it the progress is cleared and collecting starts again.
	/// </summary>
	public void UpdateTreasureBox(string boxID = "")
	{
		int chapterIndex = _currentProgressInfo.chapter;
		// Runs before the star count below, so a clean-up is reflected in the stars read
		// afterwards.
		CheckIfNeedCleanStar (chapterIndex);
		// A chapter with no box info leaves the out field at its default value.
		PVEDataManager.instance.chapterBoxInfos.TryGetValue(_currentProgressInfo.chapter,out treasureBox.treasureBoxConfig);
		treasureBox.Init(chapterIndex);
		List<BattleData> LevelDatas = PVEDataManager.instance.chapterList [chapterIndex - 1];

		int currStarNum = 0;
		int maxStarNum = 0;
		// Adds up the stars of every level in the chapter that has saved progress; levels without
		// it count as zero.
		for (int i = 0; i < LevelDatas.Count; i ++) {
			PVEProgressInfo info = null;
			if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue (LevelDatas [i].missionId, out info)) {
				currStarNum += info.star;
				maxStarNum += info.starRecord;
			}
		}
		treasureBox.starNum = currStarNum;
		PVEChapterRewardRecordInfo chapterRecord = null;

		if (UserProfile.current.gameInfo.pveChapterRewardRecords.TryGetValue (chapterIndex, out chapterRecord)) {
			float cooldown;
			var timeDiff = chapterRecord.nextPickTime - TimeManager.instance.serverStampMilliseconds;
			cooldown = (float)(timeDiff / 1000.0);
			treasureBox.cooldown = cooldown;
			if (boxID.Length == 0) {
				if (cooldown > 0) {
					if (chapterRecord.isCoolDownTrigger || chapterRecord.boxRewardList.Count == 3) {
						treasureBox.SetCooling ();
					} else {
						treasureBox.SetCollecting ();
					}
				} else {
					treasureBox.SetCollecting ();
				}
			} else {
				if (chapterRecord.boxRewardList.Count == 3) {
					if (cooldown > 0) {
						treasureBox.SetCooling ();
					} else {
						treasureBox.CleanProgress (_currentChapterIndex);
						treasureBox.SetCollecting ();
					}
				} else {
					treasureBox.SetCollecting ();
				}
			}
		} else {
			treasureBox.SetCollecting ();
		}
	}

    /// <summary>
    /// 點擊章節按紐
    /// </summary>
    private void OnChapterBtnClick()
    {
        // Slides the list out; the chapter switch happens when that tween completes.
        LevelListOut();
    }


	private void OnClickTreasureBox(string boxID)
	{
		MonoSingleton<GameManager>.instance.uisceneStory.GetComponent<UISceneStory>().GetTreasureBox(_currentChapterIndex, boxID, true);
	}
	
    private void OnResetLevelSelectPage()
    {
        InitChapterTitle();
        InitLevelList();
        // After a reset the list returns to level 1.
        ScrollToIndex(1);
    }

	#region 可卷动列表
    private void InitBackground()
	{
        Sprite chapterBg = Resources.Load<Sprite>(CHAPTER_BG_PATH + _currentChapterIndex);
        _imgCheapterBg.sprite = chapterBg;
    }

    private void CreateLevelItems()
    {
        _itemCount = PVEDataManager.instance.chapterList[_currentProgressInfo.chapter - 1].Count;
        // Container height with _paddingY at 0 and 10 items: 10*178 + 443 - 89 = 2134.
        _levelItemContainer.sizeDelta =  new Vector2(0, _itemCount * (_itemHeight + _paddingY) + _itemHeightMax - _itemHeight / 2.0f); 
        _levelItemList = new List<GameObject>();
        for(int i = 0; i < _itemCount; i++)
        {
            GameObject item = null;
            GameObject itemObject = Resources.Load<GameObject>("UIControlLevelItem");
            item = Instantiate(itemObject) as GameObject;

            UIControlLevelItem levelItem = item.GetComponent<UIControlLevelItem>();

            item.name = string.Format("Level {0}", i);
            item.transform.SetParent(_levelItemContainer);
            // Each new item becomes the first sibling, so later levels are drawn behind earlier
            // ones.
            item.transform.SetAsFirstSibling();

            // Items stack downward from 0 by each item's own background height: with 178 and no
            // padding, they sit at 0, -178, -356 and so on.
            float yScale = (i == 0) ? 0 : _levelItemList[i - 1].transform.localPosition.y - levelItem._itemBgRecTransform.sizeDelta.y - _paddingY;
            item.transform.localPosition = new Vector3(0, yScale, 0);
            item.transform.localScale = Vector3.one;

            levelItem.OnClick += OnClickMissionItem;
            _levelItemList.Add(item);
        }
    }

    private void InitLevelList()
    {
        _previousLevelItem = _currentLevelItem = null;

        var serverData = PVEDataManager.instance.chapterList;
        
        List<BattleData> currentLevelDatas = serverData[_currentProgressInfo.chapter - 1];

        // Data is bound by list index, so the list has to match this chapter's level count, which
        // OnEnable checks.
        for (int i = 0; i < _levelItemList.Count; ++i)
        {
            BattleData data = currentLevelDatas[i];
            UIControlLevelItem levelItem = _levelItemList[i].GetComponent<UIControlLevelItem>();
            levelItem._selected = false;
            levelItem.DisplayExpandContent(false);
            // Every item is reset to the collapsed height before it is positioned.
            levelItem._itemBgRecTransform.sizeDelta = new Vector2(levelItem._itemBgRecTransform.sizeDelta.x, _itemHeight);

            float yScale = (i == 0) ? 0 : _levelItemList[i - 1].transform.localPosition.y - levelItem._itemBgRecTransform.sizeDelta.y - _paddingY;
            levelItem.transform.localPosition = new Vector3(0, yScale, 0);
            levelItem.data = data;
        }

        // 抓现有存档
        GameInfo gameInfo = UserProfile.current.gameInfo;
        RefreshLevelListWithProgress(gameInfo.pveProgressInfos);
        
        // 将每次都要挪移的距离在这边处理:  左右位置 / 上下位置
        float xScale = _levelItemList[0].GetComponent<UIControlLevelItem>()._itemBgRecTransform.sizeDelta.x / 2.0f;
        // X is half an item's width. Y is the container's full height, the same position
        // LevelListOut moves to, and ScrollToIndex tweens down from there.
        _levelItemContainer.gameObject.transform.localPosition = new Vector3(xScale, _levelItemContainer.sizeDelta.y, 0);
    }
    
    /// <summary>
    /// 用存挡读取 LevelItemList 状态
    /// </summary>
    /// <param name="infos"></param>
    private void RefreshLevelListWithProgress(Dictionary<int, PVEProgressInfo> infos)
    {
        // With no saved progress, the items keep their current lock and star state.
        if (infos == null)
        {
            return;
        }

        for (int i = 0; i < _levelItemList.Count; ++i)
        {
            UIControlLevelItem levelItem = _levelItemList[i].GetComponent<UIControlLevelItem>();
            if (!levelItem.gameObject.activeSelf)
            {
                continue;
            }
            BattleData data = levelItem.data;
            if (data == null)
            {
                continue;
            }

            PVEProgressInfo info = null;
            // Levels without saved progress show as unlocked with zero stars.
            if (infos.TryGetValue(data.missionId, out info))
            {
                levelItem.locked = info.locked;
                levelItem.star = info.star;
            }
            else
            {
                levelItem.locked = false;
                levelItem.star = 0;
            }
        }
    }
    
    private void RefreshLevelAllStar()
    {
        if (_levelItemList == null)
        {
            return;
        }
        for (int i = 0; i < _levelItemList.Count; ++i)
        {
            UIControlLevelItem levelItem = _levelItemList[i].GetComponent<UIControlLevelItem>();
            levelItem.star = 3;
        }
    }

    #region  动画相关
    private void LevelListIn()
	{
        if (_isGoToLatestLevel)
        {
            ScrollToIndex(_currentProgressInfo.level);
        }
        else
        {
            ScrollToIndex(_currentLevelIndex);
        }
        AudioManager.Instance.PlaySFX("SFX_CHANGECHAPTER_DOWN");
    }

    private void LevelListOut()
    {
        // Moves the container back to its full height; only after the 0.3 s tween does it disable
        // scrolling and dispatch the chapter switch with the chapter number.
        LeanTween.moveLocalY(_levelItemContainer.gameObject, _levelItemContainer.sizeDelta.y, 0.3f).setEase(LeanTweenType.easeInBack)
        .setOnComplete(()=>{
            _levelItemScrollRect.enabled = false;
            EventDispatcher.Instance.DispatchEvent("SwitchToChapter", _currentProgressInfo.chapter);
        });
        AudioManager.Instance.PlaySFX("SFX_CHANGECHAPTER_UP");
    }

    /// <summary>
    /// Index is 1-based. Levels 1 to 3 keep the container at 0; from level 4 it moves by one
    /// collapsed step per level, so with no padding index 6 gives (6-4)*178 = 356. After a 0.2 s
    /// delay and a 0.3 s tween, an unlocked target is selected and a locked one only enables
    /// scrolling.
    /// </summary>
    private void ScrollToIndex(int index)
	{
        _currentLevelIndex = index;
        float targetY = 0f;
        if(index < 4)
        {
            targetY = 0f;
        }
        else
        {
            targetY = (index - 1 - 3) * (_itemHeight + _paddingY);
        }

        // Read before the tween, because the completion callback needs the item.
        UIControlLevelItem targetItem = _levelItemList[index - 1].GetComponent<UIControlLevelItem>();

        LeanTween.moveLocalY(_levelItemContainer.gameObject, targetY, 0.3f).setEase(LeanTweenType.easeOutBack).setDelay(0.2f)
        .setOnComplete(()=>{
            if (!targetItem.locked)
            {
                OnClickMissionItem(targetItem);
            }
            else
            {
                _levelItemScrollRect.enabled = true;
                _footer.FightBtnRefresh (false);
            }
        });
    }

    private void OnUpdateScroll(float currentValue)
	{
		_levelItemScrollRect.verticalNormalizedPosition = currentValue;
	}
    #endregion

    /// <summary>
    /// 点击 Level Item
    /// </summary>
    /// <param name="item"></param>
    public void OnClickMissionItem(UIControlLevelItem item)
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // Only the previous selection collapses; the already-selected item is only expanded again.
        _previousLevelItem = _currentLevelItem;
        _currentLevelItem = item;
        // The fields move on immediately, while the tweens below finish over 0.3 s.
        _currentLevelItem._selected = true;

        if (_previousLevelItem != null && _previousLevelItem != item)
        {
            // The collapse keeps its own item, as a later click moves _previousLevelItem on.
            UIControlLevelItem previousItem = _previousLevelItem;
            _previousLevelItem._selected = false;
            _previousLevelItem.DisplayExpandContent(false);
            // The previous item shrinks from 443 to 178, and its background is hidden once the
            // tween ends.
            LeanTween.value(_previousLevelItem.gameObject, _itemHeightMax, _itemHeight, 0.3f).setOnUpdate(height => OnUpdatePreviousItem(previousItem, height)).setOnComplete(()=>{
                previousItem._itemBgRecTransform.gameObject.SetActive(false);
            });
        }

        // The background is shown before the item grows from 178 to 443; OnUpdateLayout re-stacks
        // the list on each frame of the tween.
        _currentLevelItem._itemBgRecTransform.gameObject.SetActive(true);
        _currentLevelItem.SwitchSelectBg();
        LeanTween.value(_currentLevelItem.gameObject, _itemHeight, _itemHeightMax, 0.3f).setOnUpdate(OnUpdateLayout).setOnComplete(()=>{
            _levelItemScrollRect.enabled = true;
            _currentLevelItem.DisplayExpandContent(true);

            // The fight button is enabled only for an unlocked level, and only once the expansion
            // ends.
            _footer.FightBtnRefresh (!_currentLevelItem.locked);
            _footer.Init(_currentLevelItem.data);

            // Only when the level scene is not the top screen does selecting a level set the
            // battle data and check tutorials.
            if (MonoSingleton<UIContextManager>.instance.TopScreenType != AnalyticsLogger.EScreenType.LEVEL_SCENE)
            {
                BattleManager.Instance.battleData = _currentLevelItem.data;
                TutorialActions.TriggerConditionalTutorials();
            }
        });
    }

    private void OnUpdatePreviousItem(UIControlLevelItem previousItem, float currentHeight)
    {
        previousItem._itemBgRecTransform.sizeDelta = new Vector2(previousItem._itemBgRecTransform.sizeDelta.x, currentHeight);
    }

    private void OnUpdateLayout(float currentHeight)
    {
        _currentLevelItem._itemBgRecTransform.sizeDelta = new Vector2(_currentLevelItem._itemBgRecTransform.sizeDelta.x, currentHeight);
        // Each item is placed below the one before it by that item's current height, so the gap
        // grows as it expands. With item 1 at 300 mid-tween and no padding, item 2 sits at -178 -
        // 300 = -478.
        for (int i = 0; i < _itemCount; ++i)
        {
            float yScale = (i == 0) ? 0 : _levelItemList[i - 1].transform.localPosition.y - _levelItemList[i - 1].GetComponent<UIControlLevelItem>()._itemBgRecTransform.sizeDelta.y - _paddingY;
            _levelItemList[i].transform.localPosition = new Vector3(0, yScale, 0);
        }
    }
    
    private void OnClickFight()
    {
		BattleManager.Instance.battleData = _currentLevelItem.data;
        // LevelListIn uses this to scroll back to the started level when _isGoToLatestLevel is
        // false.
        _currentLevelIndex = _currentLevelItem.data.level;
        StartCoroutine(ClickStartProcess(_currentLevelItem.data));
    }
    
    private void OnClickReturn()
    {
		AudioManager.Instance.PlaySFX("SFX_Back");
        Debug.Log("OnClickBack");
        MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(true);
        MonoSingleton<GameManager>.instance.uisceneStory.SetActive(false);
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.STORY, AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.ENavActionType.CLICK_BACK);
    }
    
    private IEnumerator ClickStartProcess(BattleData battleData)
    {        
        // The screen switch and analytics log happen before the battle session is enabled and
        // started.
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.LEVEL_SCENE;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.STORY, AnalyticsLogger.EScreenType.LEVEL_SCENE, AnalyticsLogger.ENavActionType.CLICK_BUTTON);

        MonoSingleton<GameManager>.instance.uisceneStory.SetActive(false);
        MonoSingleton<GameManager>.instance.battleSession.SetActive(true);

        MonoSingleton<LorvelinInBattle>.instance.SetLorvelinInBattleWithChoice();
        MonoSingleton<LorvelinInBattle>.instance.SetBossInBattle(battleData);

        AnalyticsLogger.EMatchMode matchMode = MonoSingleton<AnalyticsLogger>.instance.GetMatchModeByBattleData(BattleManager.Instance.battleData);
        MonoSingleton<AnalyticsLogger>.instance.LogMatchStartEvent(
            MonoSingleton<AnalyticsLogger>.instance.GetSessionId("MatchStart"), 
            string.Format("chapter_{0}_level_{1}", BattleManager.Instance.battleData.chapter, BattleManager.Instance.battleData.level), 
            1,
            0,
            AnalyticsLogger.ELaunchMatchMethod.PVE_MAP_SELECT, 
            false, 
            matchMode,
            (int)(BattleManager.Instance.battleData.percentHave2Matchable * 100),
            (int)(BattleManager.Instance.battleData.percentDuplicateWhenSwitch * 100),
            (int)(BattleManager.Instance.battleData.percentRefillForDuplication * 100),
            BattleManager.Instance.battleData.poolSize,
            BattleManager.Instance.battleData.upCardSymbolNum,
            BattleManager.Instance.battleData.difficultAngleMin,
            BattleManager.Instance.battleData.difficultAngleMax,
            (int)(BattleManager.Instance.battleData.difficultSizeMin * 100),
            (int)(BattleManager.Instance.battleData.difficultSizeMax * 100),
            UserProfileManager.instance.energy,
            BattleManager.Instance.battleData.cost,
            "not_applicable",
            "not_applicable"
        );

        // A time limit takes precedence over a step limit; a level with neither starts no game.
        if (battleData.limitationTime > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.TIME_CHALLENGE, EBattleType.PVE_MISSION); 
        }
        else if (battleData.limitationStep > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.STEP_BY_STEP, EBattleType.PVE_MISSION); 
        }
        // All the work runs in the first frame; the coroutine ends after one yield.
        yield return 0;
    }
    
    public bool CheckEnergy()
    {
        // When energy is short, the buy-energy dialog opens and false is returned; the level cost
        // comes from the selected item.
        if (UserProfile.current.gameInfo.energy < _currentLevelItem.data.cost)
        {
            MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY);
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_STORY_PRE_BATTLE, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY, AnalyticsLogger.ENavActionType.CLICK_BUTTON);            
            return false;
        }
        return true;
    }
	#endregion
}
