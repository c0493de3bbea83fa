/*
 * On enable, waits until the shared LorvelinInBattle reports its data ready, spawns one row per
 * activated character and per selectable power, marks rows that are already equipped, and then
 * scrolls to the character or power section. Clicks on rows or on the selected-slot widgets update
 * currCharacterChoice, the two-entry currPowerChoice array and the counters selectedCharacterNum
 * and selectedPowerNum, which UpdatePowerList uses to lock rows. Back plays a sound, confirms,
 * destroys the rows and pops this context. Disabling also destroys the rows and stops coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Selection screen for one character and up to two powers. Choices are written back to the shared
/// LorvelinInBattle only when the screen closes through OnConfirmChoice.
/// </summary>
public class UISceneSelectPower : UIViewControlBase
{
	/// <summary>
	/// Section to scroll to once the lists are built; SetContentPos sets it and
	/// ChangeMainContentPos reads it.
	/// </summary>
	public enum EScrollPos
	{
		CHARACTER,
		POWER
	}

	private UISceneSelectPower.EScrollPos _pos;

	[SerializeField, Header("RectTransform Control")]
	private RectTransform _rtfTop;

	[SerializeField]
	private RectTransform _rtfPower;

	[SerializeField]
	private RectTransform _rtfCenter;

	[SerializeField, Header("Top")]
	private Text _txtTitle;

	[Header("Power")]
	[SerializeField]
	private UIControlSelectedPowerEquip[] _selectedPowerList;

	[SerializeField]
	private UIControlSelectedCharacterEquip _selectedCharacter;

	[SerializeField]
	private Text _selectedLorvelinName;

	[SerializeField, Header("Center")]
	private Text _characterTitle;

	[SerializeField]
	private Text _powerTitle;

	[SerializeField]
	private RectTransform _mainContent;

	[SerializeField]
	private RectTransform _layoutDobbles;

	[SerializeField]
	private GameObject _characterContent;

	[SerializeField]
	private RectTransform _layoutPower;

	[SerializeField]
	private GameObject _powerContent;

	[SerializeField]
	private GameObject _characterItemPrefab;

	[SerializeField]
	private GameObject _powerItemPrefab;

	[SerializeField, Header("Bottom")]
	private Button _btnBack;

	[Header("Variable")]
	[SerializeField]
	private LorvelinInBattle _lorvelinInBattle;

	/// <summary>
	/// Reset in OnEnable to one character and two powers; _maxPowerChose also sizes currPowerChoice
	/// and bounds the slot loop in OnConfirmChoice.
	/// </summary>
	private int _maxCharacterChose;

	private int _maxPowerChose;

	private List<GameObject> defaultChoiceList;

	private List<GameObject> characterList;

	private List<GameObject> powerList;

	private UIControlCharacterItemEquip currCharacterChoice;

	/// <summary>
	/// Indexed by equip slot, 0 or 1; a null entry marks a free slot.
	/// </summary>
	private UIControlPowerItemEquip[] currPowerChoice;

	private List<LorvelinInBattleSet> lorvelinInBattleSet;

	[HideInInspector]
	public SpriteSet characterSpriteSet;

	[HideInInspector]
	public SpriteSet powerSpriteSet;

	/// <summary>
	/// Slot the next newly chosen power goes into. It advances as (slot + 1) % 2 after each pick
	/// and jumps back to a freed slot: with slots 0 and 1 filled and slot 0 then freed, the next
	/// pick fills slot 0.
	/// </summary>
	private int currPowerSlot;

	private int selectedCharacterNum;

	private int selectedPowerNum;

	/// <summary>
	/// Gate for ChangeMainContentPos; it is true only between list generation and DestroyPage.
	/// </summary>
	private bool isReady;

	/// <summary>
	/// Raised by OnConfirmChoice after lorvelinInBattleEquiped has been rewritten, whether or not a
	/// character is chosen.
	/// </summary>
	public event Callback onSelectDataRefresh;

	public LorvelinInBattle lorvelinInBattle
	{
		get
		{
			return this._lorvelinInBattle;
		}
	}

	/// <summary>
	/// Handlers on the fixed slot widgets are added once per instance here, while rows are rebuilt
	/// on each enable, so re-enabling the screen does not add them twice.
	/// </summary>
	private void Awake()
	{
		this._btnBack.onClick.AddListener(new UnityAction(this.OnClickBack));
		this._selectedCharacter.onSelectedCharacterClick += new UIControlSelectedCharacterEquip.OnSelectedCharacterClick(this.OnClickSelectedCharacter);
		for (int i = 0; i < this._selectedPowerList.Length; i++)
		{
			this._selectedPowerList[i].data = null;
			this._selectedPowerList[i].onSelectedPowerClick += new UIControlSelectedPowerEquip.OnSelectedPowerClick(this.OnClickSelectedPower);
		}
	}

	/// <summary>
	/// All state is recreated on each enable because OnDisable nulls these lists and the choice
	/// references.
	/// </summary>
	private void OnEnable()
	{
		this._maxCharacterChose = 1;
		this._maxPowerChose = 2;
		this.defaultChoiceList = new List<GameObject>();
		this.characterList = new List<GameObject>();
		this.powerList = new List<GameObject>();
		this.currPowerChoice = new UIControlPowerItemEquip[this._maxPowerChose];
		this.lorvelinInBattleSet = new List<LorvelinInBattleSet>();
		base.StartCoroutine(this.GenerateUIList());
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// The spawned rows are destroyed before the lists are nulled, so a disable without Back leaves
	/// no untracked rows.
	/// </summary>
	private void OnDisable()
	{
		this.DestroyPage();
		this.defaultChoiceList = null;
		this.characterList = null;
		this.powerList = null;
		this.currCharacterChoice = null;
		this.currPowerChoice = null;
		base.StopAllCoroutines();
	}

	public void SetContentPos(UISceneSelectPower.EScrollPos pos)
	{
		this._pos = pos;
	}

	/// <summary>
	/// Waits for isReady, then for two end-of-frame points so the layout can size the new rows
	/// before sizeDelta is read.
	/// </summary>
	private IEnumerator ChangeMainContentPos()
	{
		while (!this.isReady)
		{
			yield return 0;
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		float y = 0f;
		switch (this._pos)
		{
		case UISceneSelectPower.EScrollPos.CHARACTER:
			y = 0f;
			break;
		case UISceneSelectPower.EScrollPos.POWER:
			// POWER scrolls past the character block by its height plus the layout spacing: a
			// height of 420 and spacing of 20 put the content at y = 440.
			y = this._layoutDobbles.sizeDelta.y + this._mainContent.GetComponent<VerticalLayoutGroup>().spacing;
			break;
		default:
			y = 0f;
			break;
		}
		Vector3 prePosition = this._mainContent.localPosition;
		this._mainContent.localPosition = new Vector3(prePosition.x, y, prePosition.z);
		yield break;
	}

	/// <summary>
	/// Polls once per frame until IsDataReady, then resets the slot widgets, slot target and
	/// counters before building, so no values from an earlier page remain.
	/// </summary>
	private IEnumerator GenerateUIList()
	{
		while (!this._lorvelinInBattle.IsDataReady)
		{
			yield return 0;
		}
		this._selectedCharacter.data = null;
		for (int i = 0; i < this._selectedPowerList.Length; i++)
		{
			this._selectedPowerList[i].data = null;
		}
		this.currPowerSlot = 0;
		this.selectedCharacterNum = 0;
		this.selectedPowerNum = 0;
		this.isReady = false;
		// Recreates any list left null so the builders below can add to it.
		if (this.defaultChoiceList == null)
		{
			this.defaultChoiceList = new List<GameObject>();
		}
		if (this.characterList == null)
		{
			this.characterList = new List<GameObject>();
		}
		if (this.powerList == null)
		{
			this.powerList = new List<GameObject>();
		}
		this.GenerateCharacterUIList();
		this.GeneratePowerUIList();
		this.isReady = true;
		base.StartCoroutine(this.ChangeMainContentPos());
		yield break;
	}

	private void GenerateCharacterUIList()
	{
		this._selectedCharacter.characterSpriteSet = this.characterSpriteSet;
		for (int i = 0; i < this._lorvelinInBattle.lorvelinActivatedList.Count; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this._characterItemPrefab);
			gameObject.transform.SetParent(this._characterContent.transform);
			gameObject.transform.localScale = Vector3.one;
			UIControlCharacterItemEquip component = gameObject.GetComponent<UIControlCharacterItemEquip>();
			component.characterSpriteSet = this.characterSpriteSet;
			component.data = this._lorvelinInBattle.lorvelinActivatedList[i];
			component.onCharacterClick += new UIControlCharacterItemEquip.OnCharacterClick(this.OnClickCharacter);
			this.characterList.Add(gameObject);
			// An equipped row becomes the current choice; if several are equipped, the last one
			// wins the slot widget while selectedCharacterNum counts each of them.
			if (component.data.isEquiped)
			{
				this.currCharacterChoice = component;
				this._selectedCharacter.data = component.data;
				this.selectedCharacterNum++;
			}
		}
		this.UpdateCharacterList();
	}

	private void UpdateCharacterList()
	{
	}

	private void GeneratePowerUIList()
	{
		foreach (UIControlSelectedPowerEquip uIControlSelectedPowerEquip in this._selectedPowerList)
		{
			uIControlSelectedPowerEquip.powerSpriteSet = this.powerSpriteSet;
		}
		for (int i = 0; i < this._lorvelinInBattle.lorvelinSkillList.Count; i++)
		{
			// Only skills with selectable equal to 1 get a row; the others are neither shown nor
			// counted.
			if (this._lorvelinInBattle.lorvelinSkillList[i].selectable == 1)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this._powerItemPrefab);
				gameObject.transform.SetParent(this._powerContent.transform);
				gameObject.transform.localScale = Vector3.one;
				UIControlPowerItemEquip component = gameObject.GetComponent<UIControlPowerItemEquip>();
				component.powerSpriteSet = this.powerSpriteSet;
				component.data = this._lorvelinInBattle.lorvelinSkillList[i];
				component.onPowerClick += new UIControlPowerItemEquip.OnPowerClick(this.OnClickPower);
				this.powerList.Add(gameObject);
				if (component.data.isEquiped)
				{
					// equipedSlot indexes the two-entry currPowerChoice, so an equipped skill must
					// carry slot 0 or 1.
					this.currPowerChoice[component.data.equipedSlot] = component;
					this._selectedPowerList[component.data.equipedSlot].data = component.data;
					this.currPowerSlot = component.data.equipedSlot;
					// The target becomes the slot after the last equipped one: a power in slot 0
					// gives 1, and a power in slot 1 gives 0.
					this.currPowerSlot = ++this.currPowerSlot % 2;
					this.selectedPowerNum++;
				}
			}
		}
		this.UpdatePowerList();
	}

	/// <summary>
	/// With two powers chosen, only the chosen rows stay interactable, to be taken off; otherwise
	/// every row is.
	/// </summary>
	private void UpdatePowerList()
	{
		if (this.selectedPowerNum > 1)
		{
			foreach (GameObject gameObject in this.powerList)
			{
				gameObject.GetComponent<UIControlPowerItemEquip>().interactable = false;
			}
			UIControlPowerItemEquip[] array = this.currPowerChoice;
			for (int i = 0; i < array.Length; i++)
			{
				UIControlPowerItemEquip uIControlPowerItemEquip = array[i];
				if (uIControlPowerItemEquip != null)
				{
					uIControlPowerItemEquip.interactable = true;
				}
			}
		}
		else
		{
			foreach (GameObject gameObject2 in this.powerList)
			{
				gameObject2.GetComponent<UIControlPowerItemEquip>().interactable = true;
			}
		}
		// With no power chosen, the next pick starts at slot 0.
		this.currPowerSlot = ((this.selectedPowerNum != 0) ? this.currPowerSlot : 0);
	}

	/// <summary>
	/// Destroys the spawned rows and resets the widgets, counters and isReady; currCharacterChoice
	/// and currPowerChoice are left unchanged here.
	/// </summary>
	private void DestroyPage()
	{
		foreach (GameObject obj in this.defaultChoiceList)
		{
			UnityEngine.Object.Destroy(obj);
		}
		foreach (GameObject obj2 in this.characterList)
		{
			UnityEngine.Object.Destroy(obj2);
		}
		foreach (GameObject obj3 in this.powerList)
		{
			UnityEngine.Object.Destroy(obj3);
		}
		this.defaultChoiceList.Clear();
		this.characterList.Clear();
		this.powerList.Clear();
		// Cleared so the next OnConfirmChoice starts from an empty local list instead of adding to
		// earlier sets.
		this.lorvelinInBattleSet.Clear();
		this._selectedCharacter.data = null;
		for (int i = 0; i < this._selectedPowerList.Length; i++)
		{
			this._selectedPowerList[i].data = null;
		}
		this.selectedCharacterNum = 0;
		this.selectedPowerNum = 0;
		this.isReady = false;
	}

	/// <summary>
	/// Builds one set for the chosen character: its own skills map to slot -1, then each filled
	/// power slot maps its skill id to its equipedSlot. Own skills 7 and 8 plus power 12 in slot 0
	/// give {7:-1, 8:-1, 12:0}.
	/// </summary>
	public void OnConfirmChoice()
	{
		if (this.selectedCharacterNum > 0)
		{
			LorvelinInBattleSet lorvelinInBattleSet = new LorvelinInBattleSet();
			lorvelinInBattleSet.lorvelinID = this._selectedCharacter.data.id;
			for (int i = 0; i < this._selectedCharacter.data.ownSkillID.Count; i++)
			{
				lorvelinInBattleSet.skillIdSlotDic.Add(this._selectedCharacter.data.ownSkillID[i], -1);
			}
			for (int j = 0; j < this._maxPowerChose; j++)
			{
				if (this._selectedPowerList[j].data != null)
				{
					lorvelinInBattleSet.skillIdSlotDic.Add(this._selectedPowerList[j].data.id, this._selectedPowerList[j].data.equipedSlot);
				}
			}
			this.lorvelinInBattleSet.Add(lorvelinInBattleSet);
			// The shared equipped list is replaced, not merged, with the local sets.
			this.lorvelinInBattle.lorvelinInBattleEquiped.Clear();
			this.lorvelinInBattle.lorvelinInBattleEquiped.AddRange(this.lorvelinInBattleSet);
			if (this.onSelectDataRefresh != null)
			{
				this.onSelectDataRefresh();
			}
		}
		else
		{
			// Without a character, the shared equipped list is emptied, which drops any previously
			// confirmed powers as well.
			this.lorvelinInBattle.lorvelinInBattleEquiped.Clear();
			if (this.onSelectDataRefresh != null)
			{
				this.onSelectDataRefresh();
			}
		}
	}

	/// <summary>
	/// Order matters: choices are confirmed while the slot widgets still hold data, because
	/// DestroyPage clears them next.
	/// </summary>
	public void OnClickBack()
	{
		AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);
		this.OnConfirmChoice();
		this.DestroyPage();
		base.StopAllCoroutines();
		MonoSingleton<UIContextManager>.instance.Pop();
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BACK);
	}

	private void OnClickCharacter(UIControlCharacterItemEquip character)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		// Three cases: clicking the equipped row unequips it, clicking a row with nothing chosen
		// equips it, and clicking another row swaps the choice while selectedCharacterNum stays at
		// 1.
		if (character.isEquiped)
		{
			if (this.currCharacterChoice != null)
			{
				character.isEquiped = false;
				this.currCharacterChoice = null;
				this._selectedCharacter.data = null;
				this.selectedCharacterNum--;
			}
		}
		else if (this.currCharacterChoice == null)
		{
			character.isEquiped = true;
			this.currCharacterChoice = character;
			this._selectedCharacter.data = character.data;
			this.selectedCharacterNum++;
		}
		else
		{
			character.isEquiped = true;
			this.currCharacterChoice.isEquiped = false;
			this.currCharacterChoice = character;
			this._selectedCharacter.data = character.data;
		}
		this.UpdateCharacterList();
	}

	private void OnClickPower(UIControlPowerItemEquip power)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		// An equipped row frees its slot and makes that slot the next target. An unequipped row
		// fills currPowerSlot only when that slot is empty, so with both slots full the click
		// changes nothing.
		if (power.isEquiped)
		{
			if (this.currPowerChoice[power.equipedSlot] != null)
			{
				this.selectedPowerNum--;
				power.isEquiped = false;
				this.currPowerChoice[power.equipedSlot] = null;
				this._selectedPowerList[power.equipedSlot].data = null;
				this.currPowerSlot = power.equipedSlot;
				power.equipedSlot = -1;
			}
		}
		else if (this.currPowerChoice[this.currPowerSlot] == null)
		{
			this.selectedPowerNum++;
			power.isEquiped = true;
			power.equipedSlot = this.currPowerSlot;
			this.currPowerChoice[power.equipedSlot] = power;
			this._selectedPowerList[power.equipedSlot].data = power.data;
			// After slot 0 is filled the target moves to 1; after slot 1 it wraps to 0.
			this.currPowerSlot = ++this.currPowerSlot % 2;
		}
		this.currPowerSlot = ((this.selectedPowerNum != 0) ? this.currPowerSlot : 0);
		this.UpdatePowerList();
	}

	/// <summary>
	/// Clears the selected-character widget and unequips the chosen row; the counters stay as they
	/// are when no character is chosen.
	/// </summary>
	private void OnClickSelectedCharacter(UIControlSelectedCharacterEquip character)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		if (this.currCharacterChoice != null)
		{
			this.selectedCharacterNum--;
			this.currCharacterChoice.isEquiped = false;
			this.currCharacterChoice = null;
			character.data = null;
		}
		this.UpdateCharacterList();
	}

	/// <summary>
	/// Reads the slot from the widget's data before nulling it, so the freed slot becomes the next
	/// target.
	/// </summary>
	private void OnClickSelectedPower(UIControlSelectedPowerEquip power)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		if (this.currPowerChoice[power.data.equipedSlot] != null)
		{
			this.selectedPowerNum--;
			this.currPowerChoice[power.data.equipedSlot].isEquiped = false;
			this.currPowerChoice[power.data.equipedSlot].equipedSlot = -1;
			this.currPowerChoice[power.data.equipedSlot] = null;
			this.currPowerSlot = power.data.equipedSlot;
			power.data = null;
		}
		this.currPowerSlot = ((this.selectedPowerNum != 0) ? this.currPowerSlot : 0);
		this.UpdatePowerList();
	}
}
