/*
 * A clickable level button: init shows the level's title and a zero score and unlocks it, and a
 * click raises onEntranceClick with the stored battle data, unless the entrance is locked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class LevelEntrance : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private Text levelTitle;
	[SerializeField]
	private Text levelScore;
	[SerializeField]
	private Text levelLock;
	private bool _locked;
	private int _score;
	
	/// <summary>
	/// Setting locked swaps which label is visible: the lock label while locked, and the score
	/// label otherwise.
	/// </summary>
	public bool locked{
		get { return _locked; }
		set{
			_locked = value;
			levelLock.gameObject.SetActive (_locked);
			levelScore.gameObject.SetActive (!_locked);
		}
	}
	
	public int score{
		get { return _score; }
		set{
			_score = value;
			levelScore.text = _score.ToString();
		}
	}
	
	private BattleData battleData;
	public BattleData data{
		get{return battleData;}
	}
	
	private string[] levelName = new string[8]{"Level1(time)","Leve2(step)","Level3(survival)","Level4(time+score fury)","Level5(trick)","Level6(time+eliminate fury)","Level7(time+super score fury)","Level8(time+easy score fury)"};
	
	public delegate void OnEntranceClick(BattleData battleData);
	public event OnEntranceClick onEntranceClick;
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	//初始化入口
	public void init(BattleData _battleData){
		battleData = _battleData;
		
		//设置关卡信息
		levelTitle.text = levelName[battleData.level - 1];
		
		//设置锁定
		this.locked = false;
		
		//设置分数
		this.score = 0;
	}
	
	public void OnPointerClick(PointerEventData eventData){
		if (onEntranceClick != null && !locked) {
			onEntranceClick (battleData);
		}
	}
	public void OnPointerEnter(PointerEventData eventData){
		
	}
	public void OnPointerExit(PointerEventData eventData){
		
	}
}
