/*
 * Drives one chapter row in the story chapter list. It shows the chapter number, name and
 * background, hides the lock mask once any mission in the chapter is unlocked, and sets up the
 * chapter's treasure box from the star total and reward record. Indices passed in are 0-based,
 * while the box tables are keyed by the 1-based chapter number. Clicks reach OnClick only for
 * unlocked chapters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIControlChapterItem : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Image _imgItemMask;
    [SerializeField]
    private Text _txtChapterNum;
    [SerializeField]
    private Text _txtChapterName;
    public Image _itemBg;

    [SerializeField]
    private UIControlTreasureBox treasureBox;

    public int _chapterIndex;

    public event Callback<UIControlChapterItem> OnClick;

    public bool _selected = false;

    /// <summary>
    /// Starts true and is only ever cleared, so once this row has seen the chapter unlocked it
    /// stays unlocked.
    /// </summary>
    private bool _isChapterLocked = true;

    void Start ()
    {
        treasureBox.onClickTreasureBox += OnClickTreasureBox;
    }

    void Update()
    {
        treasureBox.UpdateCooling();
    }

    public void Init(int index, string chapterName, SpriteSet chapterBgSpriteSet)
    {
        _chapterIndex = index;
        // The display number is 1-based and is also the key for the background sprite, e.g. index
        // 0 shows "1".
        var chapterNum = (index + 1).ToString();
        _txtChapterNum.text = chapterNum;
        _txtChapterName.text = LocalizationManager.Get(chapterName);
        _itemBg.sprite = chapterBgSpriteSet[chapterNum];

        UpdateTreasureBoxWithProgress(index);
    }

    public void UpdateTreasureBoxWithProgress(int chapterIndex)
    {
        CheckIfNeedCleanStar(chapterIndex + 1);

        var datas = PVEDataManager.instance.chapterList[chapterIndex];
        int starNum = 0;
        for (int i = 0; i < datas.Count; i++)
        {
            PVEProgressInfo levelInfo;
            if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(datas[i].missionId, out levelInfo))
            {
                starNum += levelInfo.star;

                if (!levelInfo.locked)
                {
                    _isChapterLocked = false;
                }
            }
        }

        if (_isChapterLocked)
        {
            _imgItemMask.gameObject.SetActive(true);
        }
        else
        {
            _imgItemMask.gameObject.SetActive(false);
        }

        // Without a box config for this chapter the treasure box is not set up, though the lock
        // mask has already been applied.
        if (!PVEDataManager.instance.chapterBoxInfos.TryGetValue(chapterIndex + 1, out treasureBox.treasureBoxConfig))
        {
            return;
        }

        treasureBox.Init(chapterIndex + 1);
        treasureBox.starNum = starNum;

        PVEChapterRewardRecordInfo boxRecord;
        if (UserProfile.current.gameInfo.pveChapterRewardRecords.TryGetValue(chapterIndex + 1, out boxRecord))
        {
            // Milliseconds until the next pick, turned into seconds, e.g. a pick time 90000 ms
            // ahead of server time gives 90.
            var startTime = boxRecord.nextPickTime - TimeManager.instance.serverStampMilliseconds;
            float cooldown = (float)(startTime / 1000.0);
            treasureBox.cooldown = cooldown;
            if (cooldown > 0)
            {
                // The box shows as cooling only while time remains and either the record's
                // cooldown flag is set or three rewards are recorded; in every other case it shows
                // as collecting.
                if (boxRecord.isCoolDownTrigger || boxRecord.boxRewardList.Count == 3)
                {
                    treasureBox.SetCooling();
                }
                else
                {
                    treasureBox.SetCollecting();
                }
            }
            else
            {
                treasureBox.SetCollecting();
            }
        }
        else
        {
            treasureBox.SetCollecting();
        }
    }

    /// <summary>
    /// Takes the 1-based chapter number. When the cooldown has run out, three rewards are recorded
    /// and the chapter has at least one star, the box progress is cleared before the box is set up.
    /// </summary>
    private void CheckIfNeedCleanStar(int chapterIndex)
    {
        var datas = PVEDataManager.instance.chapterList[chapterIndex - 1];
        int starNum = 0;
        for (int i = 0; i < datas.Count; i++)
        {
            PVEProgressInfo levelInfo;
            if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(datas[i].missionId, out levelInfo))
            {
                starNum += levelInfo.star;
            }
        }

        PVEChapterRewardRecordInfo boxRecord;
        if (UserProfile.current.gameInfo.pveChapterRewardRecords.TryGetValue(chapterIndex, out boxRecord))
        {
            var startTime = boxRecord.nextPickTime - TimeManager.instance.serverStampMilliseconds;
            float cooldown = (float)(startTime / 1000.0);

            if (cooldown < 0 && starNum > 0 && boxRecord.boxRewardList.Count == 3)
            {
                Debug.Log("CleanProgress when init chapter item");
                treasureBox.CleanProgress(chapterIndex);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick != null && !_isChapterLocked)
        {
            _selected = true;
            OnClick(this);
        }
    }

    void OnClickTreasureBox(string boxID)
    {
        MonoSingleton<GameManager>.instance.uisceneStory.GetComponent<UISceneStory>().GetTreasureBox(_chapterIndex, string.Empty, false);
    }
}
