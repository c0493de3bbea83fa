/*
 * Runs the level-up dialog for either a character or a power. A caller fills it with
 * SetLorvelinData or SetPowerData, which reset the texts and start a one-second tween from 1 to 0
 * after a 0.5 s delay. OnUpdateSlider drains the card bar and fades the title in on each tween
 * step. When the tween reaches 0, OnLevelUpFinished fades in the parameter lines, raises the
 * level, logs it and shows the OK button. OnClose raises OnLevelUpComplete, logs the screen change
 * and destroys the dialog; whether a character property was stored decides which branch and
 * analytics types are used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogLevelUp : MonoBehaviour
{
	
	/// <summary>
	/// Separators for localized parameter strings: a newline is turned into a space, and the text
	/// is split at "&lt;color" so the plain label and the coloured value go to separate Text
	/// fields.
	/// </summary>
	const string _lineStr = "\n";
	const string _colorBeginStr = "<color";

	public CanvasGroup _levelUpTitle;
	public GameObject _lorvelinContainer;
	public Image _imgHeadIcon;
	public Slider _sliderCard;
	public Text _txtLevel;
	public Text _txtFill;
	[SerializeField] private Image _imgCardInBar;
	[SerializeField] private Sprite _spriteCardLorvelin;
	[SerializeField] private Sprite _spriteCardPower;
	public ParticleSystem _levelUpTitleEFF;
	public ParticleSystem _levelUpEFF;

	[Header("Info:")]
	public Text _txtName;
	/// <summary>
	/// Indexed in parallel with powerParameterNames, so each list needs at least as many entries as
	/// there are parameter names, or OnLevelUpFinished indexes past the end.
	/// </summary>
	[SerializeField] private List<Text> _listLevelUpDescTxt;
	[SerializeField] private List<Text> _listLevelUpUpdateTxt;


	public Button BtnOk;
	public event Callback OnLevelUpComplete;

	/// <summary>
	/// Row i starts fading in after _delayTime * i seconds and takes _fadeOutTime to finish; for
	/// example, row 3 starts at 0.6 s.
	/// </summary>
	float _fadeOutTime = 0.5f;
	float _delayTime = 0.2f;

	private GameObject _currLorvelinCharacter;

	private LorvelinCharacterProperty _currentLorvelinProperty;
	private LorvelinPowerProperty _currentPowerProperty;
	private LorvelinSkillProperty _currentSkillProperty;

	/// <summary>
	/// Stops OnUpdateSlider from acting once the tween has reached 0, so OnLevelUpFinished runs
	/// once per Set call.
	/// </summary>
	bool isAvailableUpdateSlider;

	void Awake () 
	{
		// The OK button stays hidden until OnLevelUpFinished shows it, so the dialog can't close
		// mid-animation.
		BtnOk.onClick.AddListener(OnClose);
		BtnOk.gameObject.SetActive(false);
		AudioManager.Instance.PlaySFX("SFX_LEVELUP", 1f, false);
	}


	public void SetLorvelinData(LorvelinCharacterProperty currentLorvelinProperty, LorvelinSkillProperty currentSkillProperty,Sprite lorvelinIconSprite, string artAssets = null)
	{
		_imgCardInBar.sprite = _spriteCardLorvelin;
		_currentLorvelinProperty = currentLorvelinProperty;
		_currentSkillProperty = currentSkillProperty;
		_levelUpTitle.alpha = 0;
		_imgHeadIcon.sprite = lorvelinIconSprite;
      
               _imgHeadIcon.gameObject.transform.localPosition = new Vector3(0, 537, 0);
		if(artAssets != null)
		{
			_imgHeadIcon.gameObject.SetActive(false);
			//Load Lorvelin Character
			if (_currLorvelinCharacter != null) Destroy(_currLorvelinCharacter);
			GameObject prefab = Resources.Load(artAssets) as GameObject;
			_currLorvelinCharacter = (GameObject)Instantiate(prefab);
			_currLorvelinCharacter.transform.SetParent(_lorvelinContainer.transform);
			_currLorvelinCharacter.transform.localPosition = Vector3.zero;
			// Scales x and y to 1.1 while keeping the sign of the prefab's z scale.
			_currLorvelinCharacter.transform.localScale = new Vector3(1.1f, 1.1f,
			Mathf.Sign(_currLorvelinCharacter.transform.localScale.z));
			_currLorvelinCharacter.GetComponent<UILorvelinAnimatorCtrl>().Win();
		}

		_txtLevel.text = currentSkillProperty.level.ToString();
		// The bar starts full, showing "N/N", and is drained back to 0 by the tween.
		_txtFill.text = currentSkillProperty.levelUpCard + "/" + currentSkillProperty.levelUpCard;
		_sliderCard.value = 1;
		//progress update effect
		isAvailableUpdateSlider = true;
		// Tweens from 1 to 0 over 1 s after a 0.5 s delay, calling OnUpdateSlider with each value.
		LeanTween.value(gameObject,1,0,1f).setDelay(0.5f).setOnUpdate(OnUpdateSlider);
		_txtName.text = LocalizationManager.Get(currentLorvelinProperty.name);
		foreach(Text txt in _listLevelUpDescTxt)
		{
			txt.text = string.Empty;
		}
		
		foreach(Text txt in _listLevelUpUpdateTxt)
		{
			txt.text = string.Empty;
		}
	}

	public void SetPowerData(LorvelinSkillProperty currentSkillProperty, LorvelinPowerProperty currentPowerProperty, Sprite powerIconSprite)
	{
		_imgCardInBar.sprite = _spriteCardPower;
        _currentSkillProperty = currentSkillProperty;
		_currentPowerProperty = currentPowerProperty;
		_levelUpTitle.alpha = 0;
		_imgHeadIcon.sprite = powerIconSprite;
        // Sizes the icon to its sprite's texture rect so the power art keeps its native pixel
        // size.
        _imgHeadIcon.GetComponent<RectTransform>().sizeDelta = _imgHeadIcon.sprite.textureRect.size;
		_imgHeadIcon.GetComponent<RectTransform>().anchoredPosition =new Vector2(0,280);
        _txtLevel.text = currentSkillProperty.level.ToString();
		_txtFill.text = currentSkillProperty.levelUpCard + "/" + currentSkillProperty.levelUpCard;
		_sliderCard.value = 1;
        _txtName.text = LocalizationManager.Get(currentSkillProperty.name);
		foreach(Text txt in _listLevelUpDescTxt)
		{
			txt.text = string.Empty;
		}
		
		foreach(Text txt in _listLevelUpUpdateTxt)
		{
			txt.text = string.Empty;
		}
		//progress update effect
		isAvailableUpdateSlider = true;
		LeanTween.value(gameObject,1,0,1f).setDelay(0.5f).setOnUpdate(OnUpdateSlider);
	}

	/// <summary>
	/// The count is truncated. For example, with levelUpCard 20 and a value of 0.37, the text reads
	/// "7/20". The title alpha rises as the bar empties, and the exact comparison with 0 depends on
	/// the tween delivering its end value.
	/// </summary>
	void OnUpdateSlider(float currentPercent)
	{
		if(isAvailableUpdateSlider)
		{
			_sliderCard.value = currentPercent;
            _txtFill.text = (int)(_currentSkillProperty.levelUpCard * currentPercent) + "/" + (_currentSkillProperty.levelUpCard);
			_levelUpTitle.alpha = 1 - currentPercent;
			if(currentPercent == 0)
			{
				isAvailableUpdateSlider = false;
				OnLevelUpFinished();
			}
		}
	}

	/// <summary>
	/// Call back when slider progress animation complete
	/// </summary>
	void OnLevelUpFinished()
	{ 
		Debug.Log("OnLevelUpFinished");
        _levelUpTitleEFF.gameObject.SetActive(true);
        _levelUpEFF.gameObject.SetActive(true);
		for(int i = 0; i < _currentSkillProperty.powerParameterNames.Length;i++)
		{
			string str = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
			//needed action to turn label string 
			if(str.Contains(_lineStr))
			{
              string tmp =  str.Replace(_lineStr," ");
			  // With "Damage\n<color=green>+5</color>", tmp is "Damage <color=green>+5</color>".
			  // tmps[0] becomes "Damage ", and tmps[1] gets "<color" put back in front of it.
			  string[] tmps = tmp.Split(new string[]{_colorBeginStr},System.StringSplitOptions.None);
              if(tmps.Length > 1)
				{
					_listLevelUpDescTxt[i].text = tmps[0];
					_listLevelUpUpdateTxt[i].text = _colorBeginStr + tmps[1];
					// Alpha is set to 0 at once and then faded to 1, so the text doesn't flash
					// fully visible before its delayed fade starts.
					LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform,0,0);
					LeanTween.alphaText(_listLevelUpUpdateTxt[i].rectTransform,0,0);
					LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform,1,_fadeOutTime).setDelay(_delayTime * i);
					LeanTween.alphaText(_listLevelUpUpdateTxt[i].rectTransform,1,_fadeOutTime).setDelay(_delayTime * i);
				}
				else{
					_listLevelUpDescTxt[i].text = tmps[0];
					LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform,0,0);
					LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform,1,_fadeOutTime).setDelay(_delayTime * i);
				}


			}
			else{
				_listLevelUpDescTxt[i].text = str;
				LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform,0,0);
				LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform,1,_fadeOutTime).setDelay(_delayTime * i);
			}
		}
		// A character level-up is chosen only when SetLorvelinData supplied a character property;
		// otherwise a power level-up is assumed. The next skill property is looked up for the new
		// level.
		if(_currentLorvelinProperty != null)
		{
			// The label shows level + 1, which matches the value stored by the increment on the
			// next line.
			_txtLevel.text = (_currentLorvelinProperty.level + 1).ToString();
			_currentLorvelinProperty.level++;
			
			MonoSingleton<AnalyticsLogger>.instance.LogMilestoneEvent(AnalyticsLogger.EMilestoneType.PLAYER_LEVEL, "lorvelin_level_" + _currentLorvelinProperty.level.ToString(), 0); 

			// The skill property is replaced only after the parameter texts were built, so those
			// texts describe the property passed to the Set call.
			_currentSkillProperty = MonoSingleton<LorvelinDataManager>.instance.GetSkillProperty(_currentLorvelinProperty.powerUpID,_currentLorvelinProperty.level);
		}
		else
		{
			_txtLevel.text = (_currentPowerProperty.level + 1).ToString();
			_currentPowerProperty.level++;
			
			MonoSingleton<AnalyticsLogger>.instance.LogMilestoneEvent(AnalyticsLogger.EMilestoneType.POWER_LEVEL, "power_level_" + _currentPowerProperty.level.ToString(), 0); 
			
			_currentSkillProperty = MonoSingleton<LorvelinDataManager>.instance.GetSkillProperty(_currentPowerProperty.powerUpID,_currentPowerProperty.level);

		}
		BtnOk.gameObject.SetActive(true);
	}

	void OnClose()
	{
		// Listeners run before the screen type is set and the dialog is destroyed.
		if (OnLevelUpComplete != null)
		{
			OnLevelUpComplete();
		}

		MonoSingleton<UIContextManager>.instance.TopScreenType = (_currentLorvelinProperty != null) ? AnalyticsLogger.EScreenType.COLLECTION_LORVELIN : AnalyticsLogger.EScreenType.COLLECTION_POWER;
		MonoSingleton<AnalyticsLogger>.instance.LogScreen((_currentLorvelinProperty != null) ? AnalyticsLogger.EScreenType.DIALOG_LORVELIN_UPGRADE : AnalyticsLogger.EScreenType.DIALOG_POWER_UPGRADE, MonoSingleton<UIContextManager>.instance.TopScreenType, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
		Destroy(gameObject);
	}
}
