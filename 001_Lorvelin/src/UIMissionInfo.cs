/*
 * Fills the pre-battle mission panel from a BattleData, showing the chapter, level, one-star goal
 * score, a trick marker and toggle, and the game mode name and icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMissionInfo : MonoBehaviour {

    private BattleData _battleData;

    [SerializeField]
    private Text _curChapter;
    [SerializeField]
    private Text _curLevel;
    [SerializeField]
    private Text _goalScore;
    [SerializeField]
    private Text _curGameMode;
    [SerializeField]
    private GameObject _trickGO;
    [SerializeField]
    private Toggle _isTrick;
    [SerializeField]
    private Image _gameModeIcon;

        // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void init(BattleData battledata)
    {
        _battleData = battledata;
        _curChapter.text = _battleData.chapter.ToString();
        _curLevel.text = _battleData.level.ToString();
        _curGameMode.text = GetGameModeName(battledata);
        _goalScore.text = _battleData.oneStarScore.ToString();
        // An empty trickType hides the trick marker and toggle and unticks the toggle, while any
        // entry shows and ticks them. trickType must not be null.
        if (_battleData.trickType.Length == 0)
        {
            _trickGO.SetActive(false);
            _isTrick.gameObject.SetActive(false);
            _isTrick.isOn = false;
        }
        else
        {
            _trickGO.SetActive(true);
            _isTrick.gameObject.SetActive(true);
            _isTrick.isOn = true;
        }
    }

    public string GetGameModeName(BattleData battledata)
    {
        string str = string.Empty;
        string imageName = string.Empty;
        // The checks run in order, so a classic level is Classic Mode even with a step limit, and
        // a step limit wins over survival time. Anything else is Time Attack.
        if (battledata.isClassic)
        {
            str = "Classic Mode";
            imageName = "PVE_Classicmode";
        }
        else if(battledata.limitationStep > 0)
        {
            str = "Step Challenge";
            imageName = "PVE_StepChallenge";
        }
        else if(battledata.survivalIncreaseTimePerSymbol > 0)
        {
            str = "Time Suvival";
            imageName = "PVE_Timesurvival";
        }
        else
        {
            str = "Time Attack";
            imageName = "PVE_Timeattack";
        }
        // The sprite set is loaded from Resources on every call. Getting the name also sets the
        // icon on _gameModeIcon.
        SpriteSet PVEMission = Resources.Load<SpriteSet>("PVEMission");
        _gameModeIcon.overrideSprite = PVEMission[imageName];
        return str;
    }

}
