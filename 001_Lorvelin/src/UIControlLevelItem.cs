/*
 * A level-select list entry that fills its Unity UI from a BattleData and reports a tap to
 * listeners. Assigning data writes the level number and then sets, in turn, the rope sprites, the
 * character drop hint, the mode name, the trick icon, the karma icon and the goal display. The
 * locked and star setters change the mask and star sprites using the player's saved mission
 * progress. Pointer down reads the vertical velocity of a VTracer three parents up so that a
 * scroll drag is not taken as a click. Pointer click then raises OnClick once. The sprite sets are
 * loaded in Awake, so data should be assigned after Awake and before star.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;

public class UIControlLevelItem : MonoBehaviour,IPointerDownHandler,IPointerClickHandler {

	[SerializeField]
	private Image _imgLeftRope;
	[SerializeField]
	private Image _imgLeftRopeL;
	[SerializeField]
	private Image _imgRightRope;
	[SerializeField]
	private Image _imgRightRopeL;

	/// <summary>
	/// Hidden each time data is assigned and shown by DisplayExpandContent(true); hiding the
	/// expanded content does not hide it again.
	/// </summary>
	public RectTransform _itemBgRecTransform;
	[SerializeField]
	private Image _imgBg;
	[SerializeField]
	private Sprite _spriteNormal;
	[SerializeField]
	private Sprite _spriteSelect;
	[SerializeField]
	private Image _imgMask;


	[SerializeField]
	private Text _txtLevelNum;
	[SerializeField]
	private Image[] _imgStars;
	[SerializeField]
	private Text _txtMode;
	[SerializeField]
	private Text _txtModeName;
	[SerializeField]
	private GameObject _ExpandContent;
	[SerializeField]
	private Image _imgTrickMode;
	[SerializeField]
	private Image _imgKarma;
	[SerializeField]
	private Text _txtKarma;
	[SerializeField]
	private Text _txtPTS;

	[SerializeField]
	private GameObject _Goal2GO;
	[SerializeField]
	private Image _imgGoalType;
	[SerializeField]
	private Text _txtGoalCount;

	[SerializeField]
	private GameObject _goLorvelinDropPrompt;
	[SerializeField]
	private Image _imgLorvelinDrop;

	/// <summary>
	/// Resource names loaded once in Awake; the rope and card icon sets are indexed later by keys
	/// built at runtime.
	/// </summary>
	private readonly string MISSION_SPRITE_SET = "UISceneStory";
	private readonly string ROPE_SPRITE_SET = "LevelRopeSpriteSet";
	private readonly string CARD_ICON = "CardIcon";

	/// <summary>
	/// The star setter uses star_light for positions below the current star value, star_lighted for
	/// earned-record positions above it, and star_grey for the rest.
	/// </summary>
	private readonly string star_light = "star";
	private readonly string star_grey = "chapterpage_star_2";
	private readonly string star_lighted = "chapterpage_star_3";
	private readonly string level_btn_normal = "LevelSelect_btn_mission";
	private readonly string level_btn_disable = "LevelSelect_btn_mission_disable";
	private readonly string level_btn_boss_disable = "LevelSelect_btn_mission_boss_disable";

	private readonly string  _scoreGoal = "LOC_GOAL1_TEXT";
	private readonly string  _itemGoal = "LOC_GOAL2_TEXT";
	private readonly string  _comboGoal = "LOC_GOAL3_TEXT";

	private static readonly Color COLOR_STAR_NORMAL = new Color(1f,1f,1f,1f);
	private static readonly Color COLOR_STAR_DIDABLE = new Color(1f,1f,1f,0.5f);

	private SpriteSet _MissionSpriteSet;
	private SpriteSet _RopeSpriteSet;
	private SpriteSet _characterIcon;
	private bool _locked;
	private int _star;

	[HideInInspector]
	public bool _selected;
	private BattleData _battleData;

	/// <summary>
	/// Adds up frame time so that Update samples the local Y position only about every 0.2 seconds
	/// rather than every frame.
	/// </summary>
	private float _checkDuration;
	private float _lastLocalPosY ; 

	public event Callback<UIControlLevelItem> OnClick;

	private bool _canClick;

	// Use this for initialization
	void Awake () {
		_MissionSpriteSet = Resources.Load<SpriteSet>(MISSION_SPRITE_SET);
		_RopeSpriteSet = Resources.Load<SpriteSet>(ROPE_SPRITE_SET);
		_characterIcon = Resources.Load<SpriteSet>(CARD_ICON);
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		_checkDuration += Time.deltaTime;
		// The check is strictly greater than 0.2, so at a steady 60 fps a sample happens about
		// every twelfth or thirteenth frame.
		if (_checkDuration > 0.2f)
		{
			_checkDuration = 0;
			_lastLocalPosY = gameObject.transform.localPosition.y;
		}
	}

	

	/// <summary>
	/// Locking shows the mask and replaces the mode name with "???". Unlocking only hides the mask,
	/// and only assigning data again rewrites the name. If data is assigned after locked is set to
	/// true, the real mode name replaces "???".
	/// </summary>
	public bool locked{
		get{return _locked;}
		set{ 
			_locked = value; 
			if(_locked) 
			{
				_imgMask.gameObject.SetActive(true);
				_txtModeName.text = "???";
			}
			else
			{
				_imgMask.gameObject.SetActive(false);
			}
	
		}

	}

	public int star{
		get{ return _star;}
		set{ 
			_star = value; 
			if(_imgStars != null)
			{
				for(int i = 0; i < _imgStars.Length;i++)
				{
					PVEProgressInfo aPveProgressInfo = null;
					// Reads _battleData.missionId, so data must already be set. When the mission
					// has no progress record, this image keeps whatever sprite it already had.
					if(UserProfile.current.gameInfo.pveProgressInfos.TryGetValue (_battleData.missionId,out aPveProgressInfo))
					{
						if(aPveProgressInfo.starRecord > 0)
						{
							// Example with three images, starRecord 3 and star 1: image 0 gets
							// star_light and images 1 and 2 get star_lighted. With starRecord 1
							// and star 0: image 0 gets star_lighted and images 1 and 2 get
							// star_grey.
							if(aPveProgressInfo.starRecord > i)
							{
								_imgStars[i].sprite = i < _star ? _MissionSpriteSet[star_light] : _MissionSpriteSet[star_lighted];
							}
							else
							{
								_imgStars[i].sprite = i < _star ? _MissionSpriteSet[star_light] : _MissionSpriteSet[star_grey];
							}
						}
						else
						{
							_imgStars[i].sprite = i < _star ? _MissionSpriteSet[star_light] : _MissionSpriteSet[star_grey];
						}
					}
				}
			}
		}
	}

	public BattleData data
	{
		get{ return _battleData; }
		// Each Init method below reads _battleData, so the field is assigned before they run.
		set{ 
			_battleData = value;

			_txtLevelNum.text = _battleData.level.ToString();

			_itemBgRecTransform.gameObject.SetActive(false);

			_battleData = value;

			InitRope();
			InitLorvelinDropPrompt();
			InitModeIcon ();
			InitTrickIcon ();
			InitKarma ();
			InitGoals ();
		}
	}

	public void SwitchSelectBg()
	{
		_imgBg.sprite = _spriteSelect;
	}

	/// <summary>
	/// Switching between normal and select sprites here keeps the background in step with the
	/// expanded state.
	/// </summary>
	public void DisplayExpandContent(bool isDisplay)
	{
		if (isDisplay)
		{
			_ExpandContent.SetActive(true);
			_imgBg.sprite = _spriteSelect;

			_itemBgRecTransform.gameObject.SetActive(true);
		}
		else
		{
			_ExpandContent.SetActive(false);
			_imgBg.sprite = _spriteNormal;
		}
	}

	/// <summary>
	/// Set in OnPointerDown and read in OnPointerClick, so each click is judged by the scroll speed
	/// at the moment of the press.
	/// </summary>
	bool isExpendClick;


	public void OnPointerDown(PointerEventData eventData){
		// Walks a fixed three levels up the hierarchy, so the item must sit at that depth under
		// the scrolling object.
		VTracer scrolllrect = transform.parent.parent.parent.GetComponent<VTracer> ();

		// A vertical speed above 2 in either direction means the list is moving, so the press
		// counts as a scroll and not as a tap.
		if (Mathf.Abs (scrolllrect.v.y) > 2f)
		{
			isExpendClick = false;
		}
		else
		{
			isExpendClick = true;
		}
	}

	public void OnPointerClick(PointerEventData eventData){
		if (!isExpendClick) {
			return;
		}

		// _selected stops OnClick from firing again. Nothing in this class sets it back to false,
		// so other code must clear this public field.
		if(OnClick!= null && !_selected && !_locked)
		{
			_selected = true;
			OnClick(this);
		}
	}

	/// <summary>
	/// Picks the disabled or normal button sprite name from the locked state.
	/// </summary>
	string MissionBtnImage()
	{
		string tMission = string.Empty;
		if(_locked)
		{
			tMission = level_btn_disable;
		}
		else
		{
			tMission = level_btn_normal;
		}
		return tMission;
	}

	void InitRope()
	{
		string tRopeLeftId = "rope-";
		string tRopeRightId = "rope-";
		string tRopeLCommomId = "rope-large-";
		string tRopeRCommomId = "rope-large-";

		// The first level of a chapter uses the large rope pair and hides the small pair. For
		// example, chapter 3 level 1 uses "rope-large-3", while level 2 uses "rope-3".
		if (_battleData.level == 1) {
			_imgLeftRopeL.sprite = _RopeSpriteSet [tRopeLCommomId + _battleData.chapter];
			_imgRightRopeL.sprite = _RopeSpriteSet [tRopeRCommomId + _battleData.chapter];
			_imgLeftRope.gameObject.SetActive (false);
			_imgRightRope.gameObject.SetActive (false);
			_imgLeftRopeL.gameObject.SetActive (true);
			_imgRightRopeL.gameObject.SetActive (true);
		} else {
			_imgLeftRope.sprite = _RopeSpriteSet [tRopeLeftId + _battleData.chapter];
			_imgRightRope.sprite = _RopeSpriteSet [tRopeRightId + _battleData.chapter];
			_imgLeftRope.gameObject.SetActive (true);
			_imgRightRope.gameObject.SetActive (true);
			_imgLeftRopeL.gameObject.SetActive (false);
			_imgRightRopeL.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Shows a drop hint only for missions with no earned stars. Among the reward keys that contain
	/// "LorvelinCard", it uses the card whose icon exists and whose character is not activated.
	/// </summary>
	void InitLorvelinDropPrompt()
	{
		// Hidden first so that a reassigned item does not keep an old hint. It stays hidden on the
		// early return for missions that already have stars.
		_goLorvelinDropPrompt.SetActive(false);

		PVEProgressInfo tProgressInfo = null;
		if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(_battleData.missionId, out tProgressInfo))
		{
			if (tProgressInfo.starRecord > 0)
			{
				return;
			}
		}

		Dictionary<string, Tuple<int, int>> missionRewards = null;
		if (PVEDataManager.instance.missionRewardInfos.TryGetValue(_battleData.missionId, out missionRewards))
		{
			foreach (KeyValuePair<string, Tuple<int, int>> reward in missionRewards)
			{
				if (reward.Key.Contains("LorvelinCard"))
				{
					// Both lookups use the indexer, so an unknown card key or lorvelin id throws
					// instead of being skipped.
					string lorvelinId = GamePlayDataManager.instance.lorvelinCardInfos[reward.Key].lorvelinId;
					LorvelinCharacterProperty tLorvelinCharacterProperty = MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary[lorvelinId];
					Sprite tSprite = _characterIcon[tLorvelinCharacterProperty.icon];
					// When more than one reward card qualifies, the last one enumerated sets the
					// shown sprite.
					if (tSprite != null && !tLorvelinCharacterProperty.isActivated)
					{
						_goLorvelinDropPrompt.SetActive(true);
						_imgLorvelinDrop.sprite = tSprite;
					}
				}
			}
		}
	}

	void InitModeIcon()
	{
		string tRuleIndex;
		string resID;
		// Priority order: classic mode wins, then survival when time is added per symbol, and time
		// attack is the fallback.
		if (_battleData.isClassic) {
			tRuleIndex = LocalizationManager.Get ("LOC_PVP_RULENAME_4");
			resID = "PVE_Classicmode";
		}
		else if(_battleData.survivalIncreaseTimePerSymbol > 0) {
			tRuleIndex = LocalizationManager.Get ("LOC_PVP_RULENAME_3");
			resID = "PVE_Timesurvival";
		} else {
			tRuleIndex = LocalizationManager.Get ("LOC_PVP_RULENAME_1");
			resID = "PVE_Timeattack";
		}

		SpriteSet spriteset = Resources.Load<SpriteSet> ("PVEMission");
		_txtModeName.text = tRuleIndex;
	}

	void InitTrickIcon()
	{
		// An empty trickType hides the icon; any non-empty value shows it, whatever its contents.
		if (_battleData.trickType.Length  == 0) {
			_imgTrickMode.gameObject.SetActive (false);
		}
		else
		{
			_imgTrickMode.gameObject.SetActive (true);
		}
	}

	void InitKarma()
	{
		_imgKarma.gameObject.SetActive (false);
	}

	void InitGoals()
	{
		// The "n0" format adds group separators without decimals, for example 12500 becomes
		// "12,500" in an English culture, followed by the localized points label.
		_txtPTS.text = string.Format("{0:n0}", _battleData.oneStarScore) + " " + LocalizationManager.Get("LOC_PTS");
		Dictionary<EExtraGoal, UnityEngine.Object> tExtraGoalDic = _battleData.extraGoalDic;

		// There is a single goal image and a single count text, so with several extra goals the
		// last entry in the loop decides what is shown.
		if (tExtraGoalDic.Count > 0) {
			_Goal2GO.SetActive (true);
		}
		else
		{
			_Goal2GO.SetActive (false);
		}

		SpriteSet image = Resources.Load<SpriteSet> ("HUD");

		foreach (KeyValuePair<EExtraGoal, UnityEngine.Object> extraGoal in tExtraGoalDic)
		{
			switch (extraGoal.Key) {
			case EExtraGoal.ITEM:
				GoalData tItemGoal = extraGoal.Value as GoalData;
				_imgGoalType.sprite = image [tItemGoal.icon];
				_txtGoalCount.text = tItemGoal.goalCount.ToString ();
				break;
			case EExtraGoal.COMBO:
				GoalData tCombGoal = extraGoal.Value as GoalData;
				_imgGoalType.sprite = image [tCombGoal.icon];
				_txtGoalCount.text = tCombGoal.goalCount.ToString ();
				break;
			default:
				Debug.Log ("No this kind of extra goal!!!");
				break;
			}
		}
	}

	/// <summary>
	/// Builds multi-line goal text: the score line first, then one line per extra goal. Item goals
	/// format the count and name, while combo goals format the count and combType.
	/// </summary>
	private string PrepareGoalString()
	{
		string value = string.Format (LocalizationManager.Get(_scoreGoal), _battleData.oneStarScore);

		foreach (KeyValuePair<EExtraGoal, UnityEngine.Object> extraGoal in _battleData.extraGoalDic)
		{
			switch (extraGoal.Key) {
			case EExtraGoal.ITEM:
				GoalData tItemGoal = extraGoal.Value as GoalData;
				string tItemString = LocalizationManager.Get (_itemGoal);
				string valueString = string.Format (tItemString,tItemGoal.goalCount,tItemGoal.name);
				value = value + "\n" + valueString;
				break;
			case EExtraGoal.COMBO:
				GoalData tCombGoal = extraGoal.Value as GoalData;
				string tCombString = LocalizationManager.Get (_comboGoal);
				string valueComb = string.Format (tCombString,tCombGoal.goalCount,tCombGoal.combType);
				value = value + "\n" + valueComb;
				break;
			default:
				Debug.Log ("No this kind of extra goal!!!");
				break;
			}
		}
		return value;
	}

}
