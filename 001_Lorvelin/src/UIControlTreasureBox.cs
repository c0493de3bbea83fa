/*
 * Shows a chapter's star-progress bar with its reward boxes and switches it between collecting and
 * cooling. Init places one UIControlBoxBtn per star threshold along the bar and subscribes to its
 * clicks. starNum fills the bar, and SetCollecting then sets each box's state from that count and
 * the saved reward record. SetCooling marks every box opened, and UpdateCooling counts the
 * cooldown down on each call. At zero, CleanProgress clears the chapter's stars and reward record,
 * saves, syncs with the server and asks the level page to reset.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Lorvelin.Net;
using System.Collections.Generic;
using System;

public class UIControlTreasureBox : MonoBehaviour {

    public delegate void OnClickTreasureBox(string boxID);
    /// <summary>
    /// Raised with the box ID when a clickable box is pressed, after the button sound plays.
    /// </summary>
    public event OnClickTreasureBox onClickTreasureBox;

    [SerializeField]
    private GameObject _normalStateGO;
    [SerializeField]
    private GameObject _cooldownStateGO;

    [SerializeField]
    private Slider _sliderProgress;
    [SerializeField]
    private Image _imgFill;
    [SerializeField]
    private Image _imgBackground;

    [SerializeField]
    private Text _TxtCooldown;
    [SerializeField]
    private List<Button> _btnBoxList;

    [SerializeField]
    private Text _TxtProgressNum;
    [SerializeField]
    private Text _TxtProgressMax;

    public enum ETreasureState
    {
        DISABLE,
        COOLING,
        COLLECTING,
    }

    private ETreasureState _treasureState;
    public ETreasureState state
    {
        get { return _treasureState; }
        set {
            _treasureState = value;
        }
    }

    /// <summary>
    /// Must be set before Init, starNum or the state methods. The last entry of starNumList is used
    /// as the bar's maximum, and itemIdList gives the box IDs in the same order.
    /// </summary>
    public PVEChapterTreasureBoxConfig treasureBoxConfig;

    private int _chapterId;

	
    
    public int _currStarNum;
    public int starNum
    {
        get { return _currStarNum; }
        set {
            // The last threshold is the maximum, so the list needs at least one entry. With
            // thresholds 10, 20 and 30, a count of 30 fills the bar and turns the count the max
            // colour, while 25 shows "25 / 30" in white.
            _currStarNum = value;
            _sliderProgress.value = _currStarNum;
            _sliderProgress.maxValue = treasureBoxConfig.starNumList[treasureBoxConfig.starNumList.Count - 1];
            _TxtProgressNum.text = _currStarNum.ToString();
            _TxtProgressMax.text = " / " + treasureBoxConfig.starNumList[treasureBoxConfig.starNumList.Count - 1].ToString();
            if(_currStarNum >= treasureBoxConfig.starNumList[treasureBoxConfig.starNumList.Count - 1])
            {        
                _TxtProgressNum.color = _colorMaxProgress;
            }
            else
            {                
                _TxtProgressNum.color = Color.white;
            }
            _TxtProgressMax.color = _colorMaxProgress;
        }
    }

    private float _cooldown;
    public float cooldown
    {
        get { return _cooldown; }
        set { _cooldown = value; }
    }

    /// <summary>
    /// Yellow used for the maximum text, and for the current count once it reaches the maximum.
    /// </summary>
    private Color _colorMaxProgress =new Color(0.94f, 0.87f, 0.2f);

    public void Init(int chapterId)
    {
        _chapterId = chapterId;
        List<int> starList = treasureBoxConfig.starNumList;
        int length = starList.Count;
        for (int i = 0; i < length; ++i)
        {
            // Each box is placed in proportion to its threshold on a 410-unit track, so thresholds
            // 10, 20 and 30 give x of about 136.7, 273.3 and 410.
            float posX = (float)starList[i] / (float)starList[length - 1] * 410;
            
            // _btnBoxList and itemIdList need at least as many entries as starNumList.
            UIControlBoxBtn boxBtn = _btnBoxList[i].gameObject.GetComponent<UIControlBoxBtn>();
            boxBtn.StarCount = starList[i];

            // The button's parent is moved, not the button itself.
            boxBtn.transform.parent.localPosition =new Vector3(posX, 0.0f, 0.0f);

            // Removing the handler before adding it keeps repeated Init calls from subscribing it
            // twice.
            boxBtn.OnClickBox -= OnClickBox;
            boxBtn.OnClickBox += OnClickBox;
            boxBtn.state = UIControlBoxBtn.EBoxState.DISABLE;
            boxBtn._boxID = treasureBoxConfig.itemIdList[i];
        }
    }

    public event Callback OnResetLevelSelectPage;

    public void SetCollecting()
    {
        state = ETreasureState.COLLECTING;
        _normalStateGO.SetActive(true);
        _cooldownStateGO.SetActive(false);
        _imgBackground.color = Color.white;
        _imgFill.gameObject.SetActive(true);
        _TxtCooldown.gameObject.SetActive(false);

        List<int> starList = treasureBoxConfig.starNumList;
        int length = starList.Count;
        for (int i = 0; i < length; ++i)
        {
            UIControlBoxBtn boxBtn = _btnBoxList[i].gameObject.GetComponent<UIControlBoxBtn>();
            boxBtn.state = UIControlBoxBtn.EBoxState.DISABLE;
            // Uses the stored _currStarNum, so starNum should be set before this call.
            if (_currStarNum >= treasureBoxConfig.starNumList[i])
            {
                PVEChapterRewardRecordInfo peRecord = null;
                // If the chapter has a reward record, a reached box is CAN_OPEN unless the record
                // lists its ID, which is built as "Bx_PVE_3_01" for chapter 3 and the first box.
                // If there is no record, every reached box is CAN_OPEN.
                if(UserProfile.current.gameInfo.pveChapterRewardRecords.TryGetValue(treasureBoxConfig.chapterId,out peRecord))
                {
                    boxBtn.state = UIControlBoxBtn.EBoxState.CAN_OPEN;
                    foreach (BoxRewardInfo BRI in peRecord.boxRewardList)
                    {
                        
                        string boxId = "Bx_PVE_"+ treasureBoxConfig.chapterId +"_0" +(i+1);
                        if (BRI.boxId == boxId)
                        {
                            boxBtn.state = UIControlBoxBtn.EBoxState.OPENED;
                        }
                    }
                }
                else
                {
                    boxBtn.state = UIControlBoxBtn.EBoxState.CAN_OPEN;
                }
            }
            else
            {
                boxBtn.state = UIControlBoxBtn.EBoxState.DISABLE;
            }
        }
    }

    public void SetCooling()
    {
        state = ETreasureState.COOLING;
        _normalStateGO.SetActive(false);
        _cooldownStateGO.SetActive(true);
        _imgBackground.color = Color.gray;
        _imgFill.gameObject.SetActive(false);
        _TxtCooldown.gameObject.SetActive(true);

        List<int> starList = treasureBoxConfig.starNumList;
        int length = starList.Count;
        for (int i = 0; i < length; ++i)
        {
            UIControlBoxBtn boxBtn = _btnBoxList[i].gameObject.GetComponent<UIControlBoxBtn>();
            boxBtn.state = UIControlBoxBtn.EBoxState.OPENED;
        }
        // Calling UpdateCooling right away fills the countdown text without waiting for the next
        // call.
        UpdateCooling();
    }

    public void UpdateCooling()
    {
        // Each call subtracts Time.deltaTime, so the countdown follows real time only when this is
        // called once per frame. Outside COOLING the call does nothing.
        if (_treasureState == ETreasureState.COOLING)
        {
            _cooldown -= Time.deltaTime;
            // The remaining time is cut to whole seconds for display.
            _TxtCooldown.text = CooldownNumFormatToTime((int)_cooldown);
            if (_cooldown <= 0.0f)
            {
                CleanProgress(_chapterId); 
            }
        }
    }

    public void CleanProgress(int chapterID) {
        // Zeroes the star count of every progress entry of this chapter and then drops its reward
        // record, so every box starts locked again.
        foreach(KeyValuePair<int,PVEProgressInfo> KP in UserProfile.current.gameInfo.pveProgressInfos)
        {
            PVEProgressInfo PPI = KP.Value;
            if(chapterID == PPI.chapter)
            {
                PPI.star = 0;
            }
        }
        PVEChapterRewardRecordInfo peRecord = null;
        if(UserProfile.current.gameInfo.pveChapterRewardRecords.TryGetValue(chapterID,out peRecord))
        {
            UserProfile.current.gameInfo.pveChapterRewardRecords.Remove(chapterID);
        }
        // The profile is saved locally before the server sync starts. The sync runs as a
        // coroutine, and this method does not wait for it.
        UserProfileManager.instance.Save();

        StartCoroutine(SyncdataAfterCleanStar());

        // The switch back to COLLECTING happens only when a reset listener is subscribed, and it
        // comes before the event is raised.
        if (OnResetLevelSelectPage != null)
        {
            _treasureState = ETreasureState.COLLECTING;
            OnResetLevelSelectPage();
        }
    }

    IEnumerator SyncdataAfterCleanStar()
    {
        ISyncDataAPI sdApi = NetAPI.GetAPI<ISyncDataAPI>();
        SyncDataParameter sdParam = new SyncDataParameter();
        // Sends the whole current profile snapshot, not just the cleared chapter.
        sdParam.progresses = UserProfile.current.gameInfo.pveProgressInfos;
        sdParam.experience = UserProfile.current.gameInfo.experience;
        sdParam.level = UserProfile.current.gameInfo.level;
        sdParam.gold = UserProfile.current.gameInfo.gold;
        sdParam.energy = UserProfile.current.gameInfo.energy;
        sdParam.dobbles = UserProfile.current.gameInfo.lorvelinInfos;
        sdParam.powers = UserProfile.current.gameInfo.powerInfos;
        sdParam.symbols = UserProfile.current.gameInfo.symbolInfos;
        var sdResult = NetworkManager.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(sdParam);
        yield return StartCoroutine(sdResult);

        // A failed sync is only logged, because the local reset and save have already happened.
        if (sdResult.hasError)
        {
            Debug.Log(string.Format("<color=red>sync data failed!</color>"));
            yield break;
        }
        Debug.Log(string.Format("<color=green>sync data success!</color>"));

    }



    public bool CanOpenBox(int index)
    {
        // The index is checked against starNumList, so _btnBoxList needs an entry for each
        // threshold.
        if (index < 0 || index >= treasureBoxConfig.starNumList.Count)
            return false;

        UIControlBoxBtn boxBtn = _btnBoxList[index].GetComponent<UIControlBoxBtn>();

        return boxBtn.state == UIControlBoxBtn.EBoxState.CAN_OPEN;
    }

    private void OnClickBox(string boxID)
    {
        if(onClickTreasureBox!=null)
        {
            AudioManager.Instance.PlaySFX("SFX_Button");
            onClickTreasureBox(boxID);          
        }
    }

    private string CooldownNumFormatToTime(int cooldownTime)
    {
        string str = null;        
        
        string strH= "h ";
        string strM = "m ";
        string strS = "s";
        int h = 60 * 60;
        int m = 60;

        // Splits the seconds into parts: 3725 gives 1, 2 and 5 and returns "1h 2m 5s". Zero hours
        // or minutes are dropped, so 3600 gives "1h 0s", while seconds always appear, as in "0s"
        // for 0.
        int hNum = cooldownTime/h ;
        int mNum = (cooldownTime - (hNum*h)) / m;
        int sNum = cooldownTime - (hNum * h) - (mNum * m);
        if(hNum>0)
        {
            str += hNum.ToString() + strH;
        }
        if(mNum>0)
        {
            str += mNum.ToString() + strM;
        }
        if(sNum>=0)
        {
            str += sNum.ToString() + strS;
        }
        
        return str;
    }

    

}
