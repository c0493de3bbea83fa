/*
 * Runs the intro and outro story scenes of a battle. InitStory stores the scene ids and the
 * display, and ParseData builds each scene's chain of lines from StoryDataManager and sets both
 * states. Play*Story marks a scene as playing, and the display then pulls lines through
 * GetNextStoryData; currData is the one cursor shared by whichever scene is playing. End*Story and
 * DestroyStory mark scenes finished and release the lists and the display.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryController{
	public enum EStoryState{
		no_story,//剧情为空
		initing,//剧情正在加载，等待
		enable_play,//剧情加载完成，可以马上播放
		playing,//剧情的对话过程
		over,//剧情过场动画是空的，或放完了
		destroyed,//被销毁了
	}

	public EStoryState IntroStoryState;
	public EStoryState OutroStoryState;

	private StoryDataManager storyDataManager;
	private UIStoryDisplay uiStoryDisplay;
	private string introID;
	private string outroID;
	private List<StoryData> introDataList;
	private List<StoryData> outroDataList;
	private int currData;
	private string introLorvelinID;
	private string outroLorvelinID;

	/// <summary>
	/// Set from introLorvelinID or outroLorvelinID when playback starts; SetCharacter reads it to pick
	/// the lorvelin portrait.
	/// </summary>
	public string lorvelinID;//记录的是当且正在表现dobble的ID

	public void InitStory(BattleData battleData, StoryDataManager storyDataManager, UIStoryDisplay uistoryDisplay){
		Debug.Log("StoryController.cs: InitStory()--> initing story");

		IntroStoryState = EStoryState.initing;
		OutroStoryState = EStoryState.initing;
		introID = battleData.intro;
		outroID = battleData.outro;
		currData = 0;

		this.storyDataManager = storyDataManager;
		this.uiStoryDisplay = uistoryDisplay;
		// The display is assigned before ParseData runs, because an unknown intro id makes
		// ParseData call EndIntroStory, which uses it.
		uistoryDisplay.SetData(battleData);
		uistoryDisplay.SetStoryController(this);

		ParseData();
	}

	//解析当前战斗的剧情ID，调用SDM的方法，解析得到剧情数据列表
	private void ParseData(){
		// If the story data is not ready, both scenes are marked destroyed and the display is
		// removed.
		if (storyDataManager.DataState == StoryDataManager.EStoryDataState.READY_TO_SHOW) {
			if (introID != null) {
				introDataList = storyDataManager.GetStoryDataListByID (introID);
				// A null list means the intro id's chain could not be followed, so the intro is
				// ended at once instead of played.
				if (introDataList == null) {
					EndIntroStory ();
				} else {
					IntroStoryState = EStoryState.enable_play;
				}
			} else {
				IntroStoryState = EStoryState.no_story;
				Debug.Log ("StoryController.cs: ParseData()--> No intro story");
			}

			if (outroID != null) {
				outroDataList = storyDataManager.GetStoryDataListByID (outroID);
				if (outroDataList == null) {
					// A broken outro chain only marks the outro over and leaves the display alive.
					OutroStoryState = EStoryState.over;
				} else {
					OutroStoryState = EStoryState.enable_play;
				}
			} else {
				OutroStoryState = EStoryState.no_story;
				Debug.Log ("StoryController.cs: ParseData()--> No outro story");
			}
		} else {
			DestroyStory ();
		}
			
		// Takes the first line not spoken by "Singgle" as the lorvelin for the whole scene; a scene
		// of only "Singgle" lines leaves the id null.
		if (introDataList != null) {
			foreach(var item in introDataList){
				if(item.lorvelinID != "Singgle"){
					introLorvelinID = item.lorvelinID;
					break;
				}
			}
		}
		if (outroDataList != null) {
			foreach(var item in outroDataList){
				if(item.lorvelinID != "Singgle"){
					outroLorvelinID = item.lorvelinID;
					break;
				}
			}
		}
	}

	public void PlayIntroStory(){
		IntroStoryState = EStoryState.playing;
		lorvelinID = introLorvelinID;
		uiStoryDisplay.gameObject.SetActive(true);
		// Advancing the display once shows the first line straight away.
		uiStoryDisplay.OnClickNext();
		Debug.Log("StoryController.cs: PlayIntroStory()--> The intro story is playing");
	}

	public void PlayOutroStory(){
		OutroStoryState = EStoryState.playing;
		lorvelinID = outroLorvelinID;
		uiStoryDisplay.gameObject.SetActive(true);
		uiStoryDisplay.OnClickNext();
		Debug.Log("StoryController.cs: PlayOutroStory()--> The outro story is playing");
	}

	public void PauseStory(){
	
	}

	public void DestroyStory(){
		IntroStoryState = EStoryState.destroyed;
		OutroStoryState = EStoryState.destroyed;
		if(uiStoryDisplay != null){
			GameObject.Destroy (uiStoryDisplay.gameObject);
		}
		if (introDataList != null) {
			introDataList.Clear ();
			introDataList = null;
		}
		if (outroDataList != null) {
			outroDataList.Clear ();
			outroDataList = null;
		}
	}

	public void EndIntroStory(){
		IntroStoryState = EStoryState.over;
		uiStoryDisplay.gameObject.SetActive(false);
		// The display is destroyed only when there is no outro to reuse it. Otherwise it stays
		// hidden for PlayOutroStory.
		if(OutroStoryState == EStoryState.no_story && uiStoryDisplay !=null){
			GameObject.Destroy (uiStoryDisplay.gameObject);
		}
		if (introDataList != null) {
			introDataList.Clear ();
			introDataList = null;
		}
		currData = 0;
	}

	public void EndOutroStory(){
		OutroStoryState = EStoryState.over;
		if(uiStoryDisplay != null){
			GameObject.Destroy (uiStoryDisplay.gameObject);
		}
		if (outroDataList != null) {
			outroDataList.Clear ();
			outroDataList = null;
		}
		currData = 0;
		// Fires the level tutorial trigger, keyed by the battle's level, once the outro ends.
		MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelTutorialTrigger), BattleManager.Instance.battleData.level, false);
	}

	//在剧情播放时PlayNext()方法中通过此方法得到下一段的剧情数据
	public StoryData GetNextStoryData(){
		StoryData storyData = null;
		if (IntroStoryState == EStoryState.playing) {
			if ( currData == introDataList.Count) {
				IntroStoryState = EStoryState.over;
				currData = 0;
				MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelTutorialTrigger), BattleManager.Instance.battleData.missionId, false);
			}else{
				storyData = introDataList [currData];
				currData++;
			}
		}
		// This check runs after the intro block, so if both states are playing, the outro line
		// replaces the intro one.
		if (OutroStoryState == EStoryState.playing) {
			if ( currData == outroDataList.Count) {
				OutroStoryState = EStoryState.over;
				currData = 0;
			}else{
				storyData = outroDataList [currData];
				currData++;
			}
		}
		return storyData;
	}
}
