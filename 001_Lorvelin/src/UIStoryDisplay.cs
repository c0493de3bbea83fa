/*
 * Shows a story scene as a dialog panel: a title and chapter background set up front, then one
 * line at a time with the speaker shown and an arrow pointing at them. StoryController wires it in
 * through SetStoryController and SetData, and each next click pulls a line from GetNextStoryData;
 * a null line ends playback. Character models are built on the first line of each showing and
 * destroyed when the object is disabled. EndPlay hides or destroys the display depending on
 * whether another scene may still play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIStoryDisplay : MonoBehaviour {
	public const string CHARACTER_SPRITE_SET = "CharacterSmallIcon";

	//数据体相关显示
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Image background;

	//对话框相关的显示
	[SerializeField]
	private GameObject dialog;
	[SerializeField]
	private Text words; 
	[SerializeField]
	private Image arrowLeft;
	[SerializeField]
	private Image arrowRight;

	//doobe相关显示
	[SerializeField]
	private GameObject lorvelinContainer;
	[SerializeField]
	private GameObject singgleContainer;
	[SerializeField]
	private Image lorvelinDarkImage;
	[SerializeField]
	private Image singgleDarkImage;

	//用以指向控制器
	private StoryController storyController;
	private SpriteSet _characterSpriteSet;
	private bool isSetCharacter;
	private GameObject lorvelinObj;
	private GameObject singgleObj;

	private StoryData storyData = new StoryData();

	private void Start () {
		
	}

	private void OnEnable () {
		
	}

	private void OnDisable () {
		// Clearing the flag and the models here lets the display build fresh characters the next
		// time it is shown.
		isSetCharacter = false;
		Destroy (lorvelinObj);
		Destroy (singgleObj);
	}

	private void OnDestroy () {
		// Unloads the chapter background that SetData loaded.
		Resources.UnloadAsset (background.sprite);
		background.sprite = null;
	}

	private void Update () {
		
	}

	//点击下一步触发，然后调用控制器的方法
	public void OnClickNext(){
		AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);
		PlayNext ();
	}

	public void OnSkip(){
		AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);
		// Fires the same tutorial trigger, keyed by missionId, that reaching the end of the intro
		// fires.
		MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelTutorialTrigger), BattleManager.Instance.battleData.missionId, false);
		// EndPlay runs while the scene is still playing, so it only hides the display. The
		// End*Story call below then sets the state and, for the outro, destroys the display.
		EndPlay ();
		if (storyController.IntroStoryState == StoryController.EStoryState.playing) {
			storyController.EndIntroStory ();
		}
		if (storyController.OutroStoryState == StoryController.EStoryState.playing) {
			storyController.EndOutroStory ();
		}
	}

	//剧情显示开始前，设置title和背景
	public void SetData(BattleData battleData){
		titleText.text = LocalizationManager.Get("LOC_PVE_LEVEL") + " " + battleData.level.ToString() + ", " + LocalizationManager.Get(battleData.chapterName);
		// The chapter number is appended after a 0, so chapter 3 loads the sprite whose name ends
		// in 03.
		background.sprite = Resources.Load<Sprite>(string.Format("introoutro_Popup_ storybackground_0{0}", battleData.chapter));
		SetStoryMode ();
	}

	private void SetCharacter(){
		if (_characterSpriteSet == null) {
			_characterSpriteSet = Resources.Load<SpriteSet>(CHARACTER_SPRITE_SET);
		}
		if (storyData.storyType == StoryData.EStoryType.one_lorvelin) {
			LorvelinCharacterProperty lorvelinCharacterProperty = null;
			// Uses the controller's lorvelinID for the whole scene, not the current line's
			// speaker. An unknown id leaves the lorvelin side empty.
			if(MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue (storyController.lorvelinID,out lorvelinCharacterProperty)){
				lorvelinDarkImage.sprite = _characterSpriteSet [lorvelinCharacterProperty.icon];
				GameObject lorvelinPrefab = Resources.Load (lorvelinCharacterProperty.artAsset) as GameObject;
				if (lorvelinPrefab != null) {
					lorvelinObj = Instantiate (lorvelinPrefab);
					lorvelinObj.transform.SetParent (lorvelinContainer.transform);
					lorvelinObj.transform.localPosition = Vector3.zero;
					// Only the sign of the prefab's z scale is kept, so a mirrored model stays
					// mirrored while x and y are reset to 1.
					lorvelinObj.transform.localScale = new Vector3 (1f, 1f, Mathf.Sign(lorvelinObj.transform.localScale.z));
				}
			}
		}
		if (storyData.storyType == StoryData.EStoryType.one_singgle) {
			GameObject singggleObj = Resources.Load ("SINGGLE")as GameObject;
			if (singggleObj != null) {
				this.singgleObj = Instantiate (singggleObj);
				this.singgleObj.transform.SetParent (singgleContainer.transform);
				this.singgleObj.transform.localPosition = Vector3.zero;
				this.singgleObj.transform.localScale = new Vector3 (1f, 1f, Mathf.Sign(this.singgleObj.transform.localScale.z));
			}
		}
		if (storyData.storyType == StoryData.EStoryType.lorvelin_singgle) {
			LorvelinCharacterProperty lorvelinCharacterProperty = null;
			if(MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue (storyController.lorvelinID,out lorvelinCharacterProperty)){
				lorvelinDarkImage.sprite = _characterSpriteSet [lorvelinCharacterProperty.icon];
				GameObject lorvelinPrefab = Resources.Load (lorvelinCharacterProperty.artAsset) as GameObject;
				if (lorvelinPrefab != null) {
					lorvelinObj = Instantiate (lorvelinPrefab);
					lorvelinObj.transform.SetParent (lorvelinContainer.transform);
					lorvelinObj.transform.localPosition = Vector3.zero;
					lorvelinObj.transform.localScale = new Vector3 (1f, 1f, Mathf.Sign(lorvelinObj.transform.localScale.z));
				}
			}
				
			GameObject singggleObj = Resources.Load ("SINGGLE")as GameObject;
			if (singggleObj != null) {
				this.singgleObj = Instantiate (singggleObj);
				this.singgleObj.transform.SetParent (singgleContainer.transform);
				this.singgleObj.transform.localPosition = Vector3.zero;
				this.singgleObj.transform.localScale = new Vector3 (1f, 1f, Mathf.Sign(this.singgleObj.transform.localScale.z));
			}
		}
		isSetCharacter = true;
	}

	private void SetStoryMode(){
		lorvelinDarkImage.gameObject.SetActive (false);
		singgleDarkImage.gameObject.SetActive (false);
		arrowLeft.gameObject.SetActive (false);
		arrowRight.gameObject.SetActive (false);
		lorvelinContainer.SetActive (false);
		singgleContainer.SetActive (false);
	}

	//被控制器创建时调用，传递对控制器的指向
	public void SetStoryController(StoryController storyController){
		this.storyController = storyController;
	}

	//显示剧情
	private void PlayNext(){
		storyData = storyController.GetNextStoryData ();
		// Characters are built once per showing, from the first line's storyType.
		if (!isSetCharacter) {
			SetCharacter ();
		}
		if (storyData != null) {
			StartCoroutine (ShowCharacter ());
			StartCoroutine (ShowDialog ());
			words.text = LocalizationManager.Get (storyData.words);
		} else {
			EndPlay ();
		}
	}

	//显示对话框，动画效果，可以修改
	private IEnumerator ShowDialog(){
		dialog.transform.localScale = new Vector3(0.5f,0.5f,1f);
		// Pops the dialog from half size to full size over 0.3 s with an overshooting ease each
		// time a line appears.
		LTDescr descr = LeanTween.scale (dialog, new Vector3(1f,1f,1f), 0.3f);
		descr.setEase (LeanTweenType.easeOutBack);
		yield break;
	}

	//处理人物亮暗状态
	private IEnumerator ShowCharacter(){
		if (storyData.storyType == StoryData.EStoryType.one_lorvelin) {
			SetLorvelinSpeakWithSinggle (false);
		}
		if (storyData.storyType == StoryData.EStoryType.one_singgle) {
			SetSinggleSpeakWithLorvelin (false);
		}
		if (storyData.storyType == StoryData.EStoryType.lorvelin_singgle) {
			// In a mixed scene the speaker's model and arrow are shown, and the other side appears
			// only as its dark image.
			if (storyData.lorvelinID == "Singgle") {
				SetSinggleSpeakWithLorvelin (true);
			} else {
				SetLorvelinSpeakWithSinggle (true);
			}
		}
		yield break;
	}

	/// <summary>
	/// Shows the lorvelin model with the left arrow and hides the Singgle model. isShowSinggle
	/// decides whether the Singgle's dark image stands in for it.
	/// </summary>
	private void SetLorvelinSpeakWithSinggle(bool isShowSinggle){
		singgleDarkImage.gameObject.SetActive (isShowSinggle);
		arrowRight.gameObject.SetActive (false);
		singgleContainer.SetActive (false);

		lorvelinDarkImage.gameObject.SetActive (false);
		arrowLeft.gameObject.SetActive (true);
		lorvelinContainer.SetActive (true);
	}

	private void SetSinggleSpeakWithLorvelin(bool isShowLorvelin){
		singgleDarkImage.gameObject.SetActive (false);
		arrowRight.gameObject.SetActive (true);
		singgleContainer.SetActive (true);

		lorvelinDarkImage.gameObject.SetActive (isShowLorvelin);
		arrowLeft.gameObject.SetActive (false);
		lorvelinContainer.SetActive (false);
	}

	//结束Story
	private void EndPlay(){
		// Destroys the display only when no scene is left: intro over with no outro or a finished
		// outro, or no intro with a finished outro. Otherwise it is only hidden for reuse.
		if (storyController.IntroStoryState == StoryController.EStoryState.over) {
			if (storyController.OutroStoryState == StoryController.EStoryState.no_story || storyController.OutroStoryState == StoryController.EStoryState.over) {
				Destroy (gameObject);
			} else {
				gameObject.SetActive (false);
			}
		} else if (storyController.IntroStoryState == StoryController.EStoryState.no_story) {
			if (storyController.OutroStoryState == StoryController.EStoryState.over) {
				Destroy (gameObject);
			} else {
				gameObject.SetActive (false);
			}
		}else {
			gameObject.SetActive (false);
		}
	}

	private IEnumerator DelayedEndPlay(){
		// Waits one frame at a time until the tutorial fade reports finished, then hides the
		// display.
		while(! MonoSingleton<TutorialManager>.instance.isFadeFinished){
			yield return 0;
		}
		this.gameObject.SetActive (false);
	}
}
