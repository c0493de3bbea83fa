/*
 * Drives the footer of the pre-battle screen. It shows the equipped Lorvelin character and power
 * slots, a card-based level-up bar and prompt, a "new" badge, and buttons to start the battle,
 * enter or go back. Awake wires the child items and buttons, and OnEnable/OnDisable publish the
 * static instance and add or remove bag-refresh and dispatcher listeners. Init stores the
 * BattleData and either switches the Lorvelin area off or fills it through InitLorvelinAndPower
 * and UpdateLorvelinChoiceView. Clicking a slot pushes the bag screen on the matching tab. The OK
 * button checks energy, animates and spends it, waits flyingTime, then raises OnClickOK and
 * OnDeleClickOk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlFooter : MonoBehaviour
{
	/// <summary>
	/// Serves both as the flying-energy animation duration and as the wait before the OK callbacks
	/// fire, so the callbacks run as the animation ends.
	/// </summary>
	private const float flyingTime = 1.5f;

	/// <summary>
	/// A plain delegate field rather than an event, so any holder can replace it. It is invoked at
	/// once by the Enter button and again at the end of the OK flow.
	/// </summary>
	public Callback OnDeleClickOk;

	[SerializeField]
	public LorvelinInBattle _lorvelinInBattle;

	[SerializeField]
	private UIControlPrepareBattleCharacterItem _chooseCharacterItem;

	[SerializeField]
	private UIControlPrepareBattlePowerItem[] _choosePowerItem;

	[SerializeField]
	private GameObject _lorvelinLevelUpGO;

	[SerializeField]
	private UIControlLevelUpBar _lorvelinLevelUpBar;

	[SerializeField]
	private GameObject _goLorvelinLevel;

	[SerializeField]
	private Text _lorvelinLevelNum;

	[SerializeField]
	private Image _lorvelinLevelUpPrompt;

	[SerializeField]
	private Button _btnNewPrompt;

	[SerializeField]
	private Button _btnOK;

	[SerializeField]
	private Button _btnEnter;

	[SerializeField]
	private Text _txtBtn;

	[SerializeField]
	private Text _txtEnergy;

	[SerializeField]
	private Button _btnBack;

	[SerializeField]
	private GameObject _flyingEnergy;

	[SerializeField]
	private UIControlPlayerInfo _uiPlayerInfo;

	[SerializeField]
	private RectTransform _imgEnergyOnBtnOk;

	[SerializeField]
	private GameObject _maskForClick;

	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so it is null whenever the footer is inactive.
	/// </summary>
	public static UIControlFooter instance;

	/// <summary>
	/// Stored by Init. UpdateLorvelinPower hands it back to Init to rebuild the view, and
	/// DelayStartBattle reads its cost.
	/// </summary>
	private BattleData _battleData;

	private SpriteSet _powerSpriteSet;

	private LorvelinCharacterSet _lorvelinCharacterSet;

	private readonly string POWER_SPRITE_SET = "PowerIcon";

	public event Callback OnClickOK = null;
	public event Callback OnClickReturn = null;

	private void Awake()
	{
		// Init repeats this lazy load, so the sprite set is present whichever of the two runs
		// first.
		if (_powerSpriteSet == null)
		{
			_powerSpriteSet = Resources.Load<SpriteSet>(POWER_SPRITE_SET);
		}
		_chooseCharacterItem.onClickCharacter += OnClickChooseLorvelin;
		for (int i = 0; i < _choosePowerItem.Length; i++)
		{
			_choosePowerItem[i].onClickPower += OnClickChoosePower;
		}
		_btnOK.onClick.AddListener(OnClickOKBtn);
		// The Enter button is optional and is only wired when assigned in the inspector.
		if (_btnEnter != null)
		{
			_btnEnter.onClick.AddListener(OnClickEnter);
		}
		_btnBack.onClick.AddListener(OnClickBackBtn);
		_btnNewPrompt.onClick.AddListener(OnClickNewPromptBtn);
	}

	private void Start()
	{
		if (_lorvelinInBattle == null)
		{
			_lorvelinInBattle = MonoSingleton<LorvelinInBattle>.instance;
		}
		// The label uses the same config value that Init writes into battleData.cost, so the shown
		// price matches the amount deducted.
		_txtEnergy.text = GameConfig.GetValue<int>("EnergyCostPerMatch").ToString();
	}

	private void OnEnable()
	{
		instance = this;
		// Each subscription here is removed in OnDisable, so re-enabling the footer never stacks
		// duplicate handlers.
		MonoSingleton<GameManager>.instance.uiSceneBagVC.OnSelectDataRefresh += UpdateLorvelinChoiceView;
		EventDispatcher.Instance.RegistEventListener("LorvelinChanged", UpdateLorvelinPower);
		EventDispatcher.Instance.RegistEventListener("DisplayLorvelinInFooter", DisplayLorvelinInFooter);
		TutorialActions.TriggerConditionalTutorials();
	}

	private void OnDisable()
	{
		instance = null;
		MonoSingleton<GameManager>.instance.uiSceneBagVC.OnSelectDataRefresh -= UpdateLorvelinChoiceView;
		EventDispatcher.Instance.RemoveEventListener("LorvelinChanged", UpdateLorvelinPower);
		EventDispatcher.Instance.RemoveEventListener("DisplayLorvelinInFooter", DisplayLorvelinInFooter);
	}

	public void FightBtnRefresh(bool isAvailable)
	{
		_btnOK.interactable = isAvailable;
	}

	private void UpdateLorvelinPower(EventBase eb)
	{
		// Rebuilds with the previously stored data. If Init was never given data, this takes the
		// disabled branch.
		Init(_battleData);
	}

	public void Init(BattleData battleData = null)
	{
		_battleData = battleData;
		if (battleData != null)
		{
			// Overwrites any cost the caller set with the configured per-match cost.
			_battleData.cost = GameConfig.GetValue<int>("EnergyCostPerMatch");
		}
		if (_lorvelinInBattle == null)
		{
			_lorvelinInBattle = MonoSingleton<LorvelinInBattle>.instance;
		}
		_lorvelinInBattle.InitLorvelinInBattle();
		if (_powerSpriteSet == null)
		{
			_powerSpriteSet = Resources.Load<SpriteSet>(POWER_SPRITE_SET);
		}
		// A null or classic battle switches the whole Lorvelin area off. The call below also
		// clears the equipped list, and each power slot's level-up prompt is hidden separately.
		if (battleData == null || _battleData.isClassic)
		{
			SetLorvelinAndPowerActivate(false);
			_lorvelinLevelUpGO.gameObject.SetActive(false);
			UIControlPrepareBattlePowerItem[] choosePowerItem = _choosePowerItem;
			foreach (UIControlPrepareBattlePowerItem uIControlPrepareBattlePowerItem in choosePowerItem)
			{
				uIControlPrepareBattlePowerItem._powerLevelUpPrompt.gameObject.SetActive(false);
			}
		}
		else
		{
			InitLorvelinAndPower();
		}
	}

	public void InitLorvelinAndPower()
	{
		// Either flag alone is enough to hide the character, powers and level-up group.
		if (_lorvelinInBattle.isNoActivated || _lorvelinInBattle.isNoEquiped)
		{
			SetLorvelinAndPowerActivate(false);
			_lorvelinLevelUpGO.gameObject.SetActive(false);
		}
		else
		{
			SetLorvelinAndPowerActivate(true);
			_lorvelinLevelUpGO.gameObject.SetActive(true);
			UpdateLorvelinChoiceView();
			UpdateNewPrompt();
		}
	}

	private void DisplayLorvelinInFooter(EventBase eb)
	{
		// Any non-zero integer value shows the character object; 0 hides it.
		bool flag = ((int)eb.eventValue == 0) ? false : true;
		if (_chooseCharacterItem._currLorvelinCharacter != null)
		{
			_chooseCharacterItem._currLorvelinCharacter.SetActive(flag);
		}
	}

	public void UpdateLorvelinChoiceView()
	{
		// While the companion collection screen is on top, the character view must stay hidden as
		// OnClickChooseLorvelin left it, so nothing is redrawn.
		if (MonoSingleton<UIContextManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.COLLECTION_LORVELIN)
		{
			return;
		}
		if (_chooseCharacterItem._currLorvelinCharacter != null)
		{
			_chooseCharacterItem._currLorvelinCharacter.SetActive(true);
		}
		_lorvelinInBattle.RefreshLorvelinPowerList();
		// Clears every slot before refilling, so a slot with no equipped skill ends up empty
		// rather than keeping stale data.
		_chooseCharacterItem.data = null;
		_lorvelinCharacterSet = null;
		for (int i = 0; i < _choosePowerItem.Length; i++)
		{
			_choosePowerItem[i].data = null;
		}
		// If several entries are equipped, the last one wins for the character item and
		// _lorvelinCharacterSet, while power slots accumulate from all of them. A slot value of -1
		// means unequipped. Any other value indexes _choosePowerItem and is written back to
		// equipedSlot, so it must be below the array length. Example: {12:0, 15:-1, 20:1} puts
		// skill 12 in slot 0 and skill 20 in slot 1, and skips 15.
		for (int i = 0; i < _lorvelinInBattle.lorvelinInBattleEquiped.Count; i++)
		{
			_lorvelinCharacterSet = _lorvelinInBattle.FindCharacterSet(_lorvelinInBattle.lorvelinInBattleEquiped[i].lorvelinID);
			UnityEngine.Debug.Log(string.Format("******UpdateLorvelinChoiceView lorvelinID = {0}", _lorvelinCharacterSet.id));
			_chooseCharacterItem.data = _lorvelinCharacterSet;
			foreach (KeyValuePair<int, int> item in _lorvelinInBattle.lorvelinInBattleEquiped[i].skillIdSlotDic)
			{
				if (item.Value != -1)
				{
					LorvelinSkillSet lorvelinSkillSet = _lorvelinInBattle.FindSkillSet(item.Key);
					lorvelinSkillSet.equipedSlot = item.Value;
					_choosePowerItem[lorvelinSkillSet.equipedSlot].data = lorvelinSkillSet;
				}
			}
		}
		// Depends on _lorvelinCharacterSet from the loop above. When nothing is equipped it is
		// null, and the prompt is hidden.
		UpdateLevelBar();
	}

	public void SetLorvelinAndPowerActivate(bool activate)
	{
		SetLorvelinActivate(activate);
		SetPowerActivate(activate);
		// Deactivating also empties the equipped list, so later reads of it see no Lorvelin.
		if (!activate && _lorvelinInBattle != null)
		{
			_lorvelinInBattle.lorvelinInBattleEquiped.Clear();
		}
	}

	private void SetLorvelinActivate(bool activate)
	{
		_lorvelinLevelUpGO.gameObject.SetActive(activate);
		_chooseCharacterItem.isEnable = activate;
	}

	private void SetPowerActivate(bool activate)
	{
		// The two flags are indexed by slot, so _choosePowerItem may hold at most two items. A
		// slot is enabled only when activate is true and its flag is false. Example: activate
		// true, isFirstPower true, isSecondPower false leaves slot 0 disabled and slot 1 enabled.
		bool[] array = new bool[2]
		{
			UserProfile.current.gameInfo.powerEquipedInfos.isFirstPower,
			UserProfile.current.gameInfo.powerEquipedInfos.isSecondPower
		};
		for (int i = 0; i < _choosePowerItem.Length; i++)
		{
			_choosePowerItem[i].isEnable = activate && !array[i];
			_choosePowerItem[i].PowerSpriteSet = _powerSpriteSet;
		}
	}

	private void UpdateLevelBar()
	{
		if (_lorvelinCharacterSet == null)
		{
			_lorvelinLevelUpPrompt.gameObject.SetActive(false);
			return;
		}
		InventoryItem lorvelinCardInventory = GetLorvelinCardInventory(_lorvelinCharacterSet.id);
		// Reads the property for the current level, whose levelUpCard is the card count the bar is
		// filled against.
		LorvelinSkillProperty skillProperty = MonoSingleton<LorvelinDataManager>.instance.GetSkillProperty(_lorvelinCharacterSet.powerUpID, _lorvelinCharacterSet.level);
		// With no matching inventory item the owned count is 0.
		int num = (lorvelinCardInventory == null) ? 0 : lorvelinCardInventory.count;
		_lorvelinLevelUpBar.InitBar(num, skillProperty.levelUpCard);
		// Level 10 and above hides the level group and the prompt. Below it the prompt shows once
		// owned cards reach levelUpCard. Example: level 3, 5 cards, levelUpCard 4 shows the
		// prompt.
		if (_lorvelinCharacterSet.level < 10)
		{
			_goLorvelinLevel.SetActive(true);
			if (num >= skillProperty.levelUpCard)
			{
				_lorvelinLevelUpPrompt.gameObject.SetActive(true);
			}
			else
			{
				_lorvelinLevelUpPrompt.gameObject.SetActive(false);
			}
		}
		else
		{
			_goLorvelinLevel.SetActive(false);
			_lorvelinLevelUpPrompt.gameObject.SetActive(false);
		}
		_lorvelinLevelNum.text = _lorvelinCharacterSet.level.ToString();
	}

	private void UpdateNewPrompt()
	{
		if (UserProfile.current.gameInfo.hasNewLorvelin || UserProfile.current.gameInfo.hasNewPower)
		{
			_btnNewPrompt.gameObject.SetActive(true);
		}
		else
		{
			_btnNewPrompt.gameObject.SetActive(false);
		}
	}

	private InventoryItem GetLorvelinCardInventory(string lorvelinId)
	{
		InventoryItem result = null;
		// Linear scan that returns the first inventory item whose card template maps to the given
		// id. Items without a template are skipped, and null is returned when nothing matches.
		foreach (InventoryItem value in UserProfile.current.gameInfo.inventoryItems.Values)
		{
			LorvelinCardTemplateInfo value2;
			GamePlayDataManager.instance.lorvelinCardInfos.TryGetValue(value.id, out value2);
			if (value2 != null && value2.lorvelinId == lorvelinId)
			{
				result = value;
				break;
			}
		}
		return result;
	}

	private void OnClickChooseLorvelin(UIControlPrepareBattleCharacterItem character)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		// Hides the character object while the bag screen is on top; UpdateLorvelinChoiceView
		// shows it again once that screen is no longer the top one.
		if (_chooseCharacterItem._currLorvelinCharacter != null)
		{
			_chooseCharacterItem._currLorvelinCharacter.SetActive(false);
		}
		MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiSceneBagVC.gameObject, AnalyticsLogger.EScreenType.COLLECTION_LORVELIN);
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_STORY_PRE_BATTLE, AnalyticsLogger.EScreenType.COLLECTION_LORVELIN, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
		MonoSingleton<GameManager>.instance.uiSceneBagVC.isCollections = false;
		ChangeLorvelinTab(character);
	}

	private void ChangeLorvelinTab(UIControlPrepareBattleCharacterItem character)
	{
		MonoSingleton<GameManager>.instance.uiSceneBagVC._tabControl.ChangeTab(TabControlEntry.ETab.LORVELIN, false);
		MonoSingleton<GameManager>.instance.uiSceneBagVC._panelLorvelin.InitPanel();
		MonoSingleton<GameManager>.instance.uiSceneBagVC._tabControl.ResetPanelBtnPos();
		LorvelinCharacterSet data = character.data;
		// With no character the gallery moves to index 1.
		if (data == null)
		{
			MonoSingleton<GameManager>.instance.uiSceneBagVC._panelLorvelin._uiControlCardGallery.MoveToCardByIndex(1, true);
			return;
		}
		LorvelinCharacterProperty value;
		// TryGetValue leaves value null when the id is missing, and that null is what
		// MoveToLorvelinCard receives.
		MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(character.data.id, out value);
		MonoSingleton<GameManager>.instance.uiSceneBagVC.MoveToLorvelinCard(value);
	}

	private void OnClickChoosePower(UIControlPrepareBattlePowerItem power)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		if (_chooseCharacterItem._currLorvelinCharacter != null)
		{
			_chooseCharacterItem._currLorvelinCharacter.SetActive(false);
		}
		MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiSceneBagVC.gameObject, AnalyticsLogger.EScreenType.COLLECTION_POWER);
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_STORY_PRE_BATTLE, AnalyticsLogger.EScreenType.COLLECTION_POWER, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
		MonoSingleton<GameManager>.instance.uiSceneBagVC.isCollections = false;
		ChangePowerTab(power);
	}

	private void ChangePowerTab(UIControlPrepareBattlePowerItem power)
	{
		MonoSingleton<GameManager>.instance.uiSceneBagVC._tabControl.ChangeTab(TabControlEntry.ETab.POWER, false);
		MonoSingleton<GameManager>.instance.uiSceneBagVC._tabControl.ResetPanelBtnPos();
		MonoSingleton<GameManager>.instance.uiSceneBagVC._panelPower.InitPanel();
		LorvelinSkillSet data = power.data;
		if (data != null)
		{
			LorvelinSkillProperty value;
			// The key pairs id with level, so the gallery moves to the card for that exact level.
			Skill_ID_Level key = new Skill_ID_Level(data.id, data.level);
			MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(key, out value);
			MonoSingleton<GameManager>.instance.uiSceneBagVC._panelPower._uiControlCardGallery.MoveToPowerCard(value);
			// Both branches record the clicked slot index on the power panel. An empty slot stores
			// a null skill set.
			MonoSingleton<GameManager>.instance.uiSceneBagVC._panelPower._currentSlotIndex = power._slotIndex;
			MonoSingleton<GameManager>.instance.uiSceneBagVC._panelPower._currentSkillSet = data;
		}
		else
		{
			bool jumpToLeftMost = false;
			MonoSingleton<GameManager>.instance.uiSceneBagVC._panelPower._uiControlCardGallery.MoveToCardByIndex(1, jumpToLeftMost);
			MonoSingleton<GameManager>.instance.uiSceneBagVC._panelPower._currentSlotIndex = power._slotIndex;
			MonoSingleton<GameManager>.instance.uiSceneBagVC._panelPower._currentSkillSet = null;
		}
	}

	private void OnClickNewPromptBtn()
	{
		// A new Lorvelin takes precedence. Only its flag is cleared, so a pending new power is
		// handled on a later click.
		if (UserProfile.current.gameInfo.hasNewLorvelin)
		{
			UserProfile.current.gameInfo.hasNewLorvelin = false;
			MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiSceneBagVC.gameObject, AnalyticsLogger.EScreenType.COLLECTION_LORVELIN);
			MonoSingleton<GameManager>.instance.uiSceneBagVC.isCollections = false;
			ChangeLorvelinTab(new UIControlPrepareBattleCharacterItem());
		}
		else
		{
			UserProfile.current.gameInfo.hasNewPower = false;
			MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiSceneBagVC.gameObject, AnalyticsLogger.EScreenType.COLLECTION_POWER);
			MonoSingleton<GameManager>.instance.uiSceneBagVC.isCollections = false;
			ChangePowerTab(new UIControlPrepareBattlePowerItem());
		}
	}

	private void OnClickOKBtn()
	{
		AudioManager.Instance.PlaySFX("SFX_ENTER", 1f, false);
		// The mask blocks further clicks until the coroutine ends; both exit paths turn it off.
		_maskForClick.SetActive(true);
		StartCoroutine(DelayStartBattle());
	}

	private void OnClickEnter()
	{
		AudioManager.Instance.PlaySFX("SFX_ENTER", 1f, false);
		if (OnDeleClickOk != null)
		{
			OnDeleClickOk();
		}
	}

	private IEnumerator DelayStartBattle()
	{
		// Disabled for the whole flow and restored on both the early exit and the normal end.
		_btnOK.interactable = false;
		// Not enough energy opens the buy-energy dialog and stops without deducting anything.
		// Example: energy 3 against cost 5 takes this path.
		if (UserProfile.current.gameInfo.energy < _battleData.cost)
		{
			MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY);
			MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_STORY_PRE_BATTLE, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
			_btnOK.interactable = true;
			_maskForClick.SetActive(false);
			yield break;
		}
		Vector3 startPosition = _uiPlayerInfo.EnergyPanel.GetComponent<RectTransform>().position;
		Vector3 endPosition = _imgEnergyOnBtnOk.position;
		// The copy is parented under the footer and flies from the player-info energy panel to the
		// icon on the OK button, showing the cost as a negative amount.
		GameObject flyingEnergy = UnityEngine.Object.Instantiate(_flyingEnergy);
		flyingEnergy.transform.SetParent(base.gameObject.transform);
		UIFlyingEnergy uiFlyingEnergy = flyingEnergy.GetComponent<UIFlyingEnergy>();
		if (uiFlyingEnergy != null)
		{
			uiFlyingEnergy.Flying(startPosition, endPosition, -_battleData.cost, flyingTime);
		}
		// Energy is deducted before the wait, so both callbacks run after the deduction.
		MonoSingleton<EnergyManager>.instance.UseEnergy(_battleData.cost);
		yield return new WaitForSeconds(flyingTime);
		_btnOK.interactable = true;
		// OnClickOK fires first, then OnDeleClickOk, both only after the full flyingTime.
		if (this.OnClickOK != null)
		{
			this.OnClickOK();
		}
		if (OnDeleClickOk != null)
		{
			OnDeleClickOk();
		}
		_maskForClick.SetActive(false);
	}

	private void OnClickBackBtn()
	{
		if (this.OnClickReturn != null)
		{
			this.OnClickReturn();
		}
	}

	public bool IsLorvelinLevelUPAble()
	{
		// Reflects the prompt state left by the last UpdateLevelBar. It is false whenever the
		// prompt was hidden, including classic battles.
		return _lorvelinLevelUpPrompt.gameObject.activeSelf;
	}

	public bool IsPowerLevelUPAble()
	{
		// True as soon as any power slot reports it can level up.
		bool result = false;
		for (int i = 0; i < _choosePowerItem.Length; i++)
		{
			if (_choosePowerItem[i].IsPowerLevelUPAble())
			{
				result = true;
				break;
			}
		}
		return result;
	}

	public void SetBtnText(string text)
	{
		if (_txtBtn != null)
		{
			_txtBtn.text = text;
		}
	}
}
