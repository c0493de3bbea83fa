/*
 * A per-battle timer state machine that rolls random tricks, charges them and keeps them active
 * for a set time. InitTrickSystem (allowed only from FREE) turns battle data into Trick components
 * added to this object and moves to INITIALIZING. StartTrickSystem then begins a BLOCKING wait.
 * Something else must call UpdateTrickSystem every frame: it counts runingTime down and moves
 * BLOCKING to CHARGING (a trick is rolled), CHARGING to RUNING (onCastTrick fires) and RUNING back
 * to BLOCKING when the trick ends. trickState, runingTime and currentTrick are shared by all these
 * methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrickManager : MonoBehaviour
{
	/// <summary>
	/// Raised by CastTrick when the charge timer runs out; subscribers perform the actual cast.
	/// </summary>
	public event Callback onCastTrick;
	public enum ETrickSystemState { INITIALIZING, RUNING, BLOCKING, CHARGING, FREE, STOPPED };

	[HideInInspector]
	public ETrickSystemState trickState;
	/// <summary>
	/// The trick rolled in ChargeToCastTrick; it is null while waiting and after the trick stops.
	/// </summary>
	private Trick currentTrick;


	/// <summary>
	/// Holds seconds: the wait time in BLOCKING, trickAniTime in CHARGING and trickLength in
	/// RUNING.
	/// </summary>
	public float runingTime = 0; 										//计时器（根据不同的状态决定目前计时器表示的意义
	public UIBossInBattle uiBossInBattle;
	//trickManager设定
	[SerializeField]
	private List<Trick> candidateTrickList;				//Trick的候选列表
	public float trickStart;						//特技系统开始时的冷却时间，表示战斗开始后多长的时间可以进行第一次特技的施放；
	public float trickRandom;						//施放特技特效后，系统会起动计时器
															//计时器超过trickStart+Random（trickRandom）后才允许进行下一个特技
	private float[] trickChance;						//每个特技施放的概率，0--trickchanceA【0】--...--）trickChanceA【last】-1
	public float trickAniTime;					//特技施放之前，系统进行冷却的时间，可能主要是用来让玩家知道特技即将到来
	public float trickLength;						//特技进行的时间（其实是进行变化的时间，也就是说trickTime秒后特技影响就消失了）

	[Header("Basic")]
	[SerializeField]
	public GameObject backgroundCover;


	[SerializeField]
	[Header("Ink")]
	public GameObject inkTopPrefab;


	public GameObject inkBottomPrefab;

	[SerializeField,Header("Color Filter"), Range(0f, 1f), Tooltip("the probability of a symbol")]
	private float symbolFilteredProbability;
	[SerializeField, Tooltip("the filtered color of a symbol")]
	private Color symbolFilteredColor;

	[SerializeField, Range(0f, 1f), Tooltip("the probability of a symbol"), Header("Scaled")]
	private float symbolScaledProbability;

	[Header("Disable Switch Button")]
	[SerializeField]
	private GameObject switchButton;
	[SerializeField]
	private GameObject iceImage;
	public ParticleSystem iceControl;

	[SerializeField,Header("Disable Lorvelin's skill")]
	private UILorvelinInBattle _uiLorvelinInBattle;
	[SerializeField]
	private UILorvelinCharacterInBattle _uiLorvelinCharacterInBattle;
	public GameObject lorvelinIceVFX;
	/// <summary>
	/// Scales every BLOCKING wait in WaitToCharge; ParseTrickData resets it to 1.
	/// </summary>
	public float TrickIntervalMul = 1;
	#region Delegate Attribute
	public float SymbolFilteredProbability { get { return symbolFilteredProbability; } }
	public Color SymbolFilteredColor { get { return symbolFilteredColor; } }
	public float SymbolScaledProbability { get { return symbolScaledProbability; } }


	public GameObject SwitchButton { get { return switchButton; } }
	public GameObject IceImage { get { return iceImage; } }

	public UILorvelinInBattle uiLorvelinInBattle{get{ return _uiLorvelinInBattle;}}
	public UILorvelinCharacterInBattle uiLorvelinCharacterInBattle{get{ return _uiLorvelinCharacterInBattle;}}
	#endregion

	#region Monobehaviour Callbacks
	private void Start()
	{
		// Destroys any Trick components set in the inspector and starts the system in FREE.
		CleanTrickSystem();
	}
	#endregion

	#region API of Trick System
	//init the trick system
	public void InitTrickSystem()
	{
		// A system in INITIALIZING, BLOCKING, CHARGING, RUNING or STOPPED cannot be initialised
		// again until DestroyTrickSystem or ForceQuitGame returns it to FREE.
		if (trickState != ETrickSystemState.FREE)
		{
			Debug.LogError("TrickManager.cs:InitTrickSystem()-->can not initial Trick System");
			return;
		}

		//clean the data of last round
		CleanTrickSystem();


		trickState = ETrickSystemState.INITIALIZING;
		// A new list replaces the one CleanTrickSystem just emptied, and ParseTrickData fills it.
		candidateTrickList = new List<Trick>();

		//get trick type list from parser
		if (!ParseTrickData())
		{
			//set the status the free and return
			trickState = ETrickSystemState.FREE;
			Debug.Log("TrickManager.cs:InitTrickSystem()-->do not has Trick");
			return;
		}
		Debug.Log("TrickManager.cs:InitTrickSystem()-->watch out Trick!");
	}

	//parser the trick data from battle data
	private bool ParseTrickData()
	{
		int[] typeList = BattleManager.Instance.battleData.trickType;
		// If the battle data has no trick types, there are no tricks and the caller puts the
		// system back to FREE.
		if (typeList == null || typeList.Length == 0)
		{
			return false;
		}

		//paser the trick type
		for (int i = 0; i < typeList.Length; i++)
		{
			// SwitchTrickType logs unknown type numbers, and they are skipped here.
			Trick newTrick = SwitchTrickType(typeList[i]);
			if (newTrick != null)
			{
				candidateTrickList.Add(newTrick);
			}
		}

		//get trick summary data
		trickStart = BattleManager.Instance.battleData.trickStart;
		trickLength = BattleManager.Instance.battleData.trickLength;

		trickRandom = BattleConfigs.GetValue<float>("TrickRandom");
		trickAniTime = BattleConfigs.GetValue<float>("TrickAniTime");

		TrickIntervalMul = 1;
		float noGetTrickChance = BattleManager.Instance.battleData.noTrickChange;

		//compute the trick chance
		float[] getTrickChance = BattleManager.Instance.battleData.trickChance;
		// trickChance is built as running totals. For example, weights [2,3] with a no-trick
		// weight of 5 give sum 10 and trickChance [0, 0.2, 0.5].
		trickChance = new float[getTrickChance.Length + 1];
		trickChance[0] = 0;
		float sum = 0;
		foreach (var each in getTrickChance)
			sum += each;
		// Because the no-trick weight is part of the total, the last slot ends below 1, and a roll
		// above it means no trick.
		sum += noGetTrickChance;
		for (int i = 1; i < trickChance.Length; i++)
		{
			trickChance[i] = getTrickChance[i - 1] / sum;
			trickChance[i] = trickChance[i - 1] + trickChance[i];
		}

		return true;
	}

	private Trick SwitchTrickType(int index)
	{
		Trick newTrick = null;
		// Each valid type number adds a new Trick component to this GameObject; CleanTrickSystem
		// destroys these components later.
		switch (index)
		{

		case 1:
			newTrick = gameObject.AddComponent<TrickInk>();
			break;
		case 2:
			newTrick = gameObject.AddComponent<TrickColorFilter>();
			break;
		case 3:
			newTrick = gameObject.AddComponent<TrickScale>();
			break;
		case 4:
			newTrick = gameObject.AddComponent<TrickDisableSwitch>();
			break;
		case 5:
			newTrick = gameObject.AddComponent<TrickDisableSkill>();
			break;
		default:
			Debug.LogError("TrickManager.cs:ParseTrickType()-->index of trickType is illegal");
			newTrick = null;
			break;
		}

		return newTrick;
	}

	public void StartTrickSystem()
	{
		//首先须确保此时trick system已经初始化完毕并且进入到的是一个暂时的静态闲置状态而不是后台运行状态，其实举例来看就是当前状态是init阶段完成的那个阶段，它进入的介个不会运行的阶段等待开始
		if (trickState != ETrickSystemState.INITIALIZING)
		{
			Debug.Log("TrickManager.cs:StartTrickSystem()-->can not start Trick System");
			return;
		}
		//没问题则转入trick阶段，重新计时等待发动下一个trick
		WaitToCharge();
	}

	//每一轮战斗前，对Trick System 进行清理，重新初始化其为init的状态或者需要的状态
	private void CleanTrickSystem()
	{
		trickState = ETrickSystemState.FREE;
		currentTrick = null;
		runingTime = 0;
		// Destroy removes the components at the end of the frame; the list is cleared right away.
		foreach (var each in candidateTrickList)
			Destroy(each);
		candidateTrickList.Clear();
	}

	public void InterruptTrickSystem()
	{
		if (trickState == ETrickSystemState.FREE)
		{
			Debug.Log("TrickManager.cs:InterruptTrickSystem()-->Trick is free");
			return;
		}


		// The trick undoes its effects before its reference is dropped.
		if (currentTrick != null)
		{
			currentTrick.InterruptTrick();
			currentTrick = null;
		}
		if (uiLorvelinInBattle.singgleSkillFullyChargedVFX != null)
			uiLorvelinInBattle.singgleSkillFullyChargedVFX.Stop(true);
		if (uiBossInBattle != null)
			uiBossInBattle.StopTrick();
		// UpdateTrickSystem has no branch for STOPPED, so the timeline stays frozen until
		// RestartTrickTimeLine is called.
		trickState = ETrickSystemState.STOPPED;
		Debug.Log("TrickManager.cs:InterruptTrick()-->The Trick Is Interrupted");
	}
	public void UpdateTrickSystem()
	{

		if (trickState == ETrickSystemState.RUNING)
		{
			// Comparing against deltaTime ends the trick in the frame where the remaining time
			// would reach zero. While input is not enabled, the trick stays active and runingTime
			// goes negative.
			if (runingTime <= Time.deltaTime &&
				MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
			{
				StopTrick();
			}
			if (currentTrick != null)
			{
				//update trick even the time is over
				currentTrick.UpdateTrick();
			}

			// This also runs in the frame StopTrick fires, taking one frame off the new wait. The
			// state is then BLOCKING, so the block below also runs in that same frame.
			runingTime -= Time.deltaTime;
		}

		if (trickState == ETrickSystemState.BLOCKING)
		{
			// The return skips the CHARGING check, so a newly rolled trick never casts in the
			// frame it was rolled.
			if (runingTime <= Time.deltaTime)
				ChargeToCastTrick();
			else
				runingTime -= Time.deltaTime;
			return;
		}

		if (trickState == ETrickSystemState.CHARGING)
		{
			if (runingTime <= Time.deltaTime)
			{
				// A colour-filter trick stays in CHARGING until input is enabled, and runingTime
				// keeps falling while it waits. Other tricks cast as soon as the timer runs out.
				if (currentTrick is TrickColorFilter)
				{
					if (MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
					{
						CastTrick();
					}
				}
				else
				{
					CastTrick();
				}
			}
			runingTime -= Time.deltaTime;
			return;
		}
	}


	public void PauseTrickSystem()
	{
		// This method only logs; the timers keep running for as long as UpdateTrickSystem is
		// called.
		if (trickState == ETrickSystemState.FREE)
		{
			Debug.Log("TrickManager.cs:PauseTrickSystem()-->Trick is free");
			return;
		}
		Debug.Log("TrickManager.cs:PauseTrickSystem()-->The Trick is pause");
	}
	public void ForceQuitGame()
	{
		//try interrupt first
		if (currentTrick != null)
		{
			// The trick is interrupted first. DestroyTrickSystem then calls DestroyTrick on the
			// same trick, cleans up, and the state ends in FREE.
			currentTrick.InterruptTrick();
		}
		DestroyTrickSystem();
		trickState = ETrickSystemState.FREE;
	}

	public void ResumeTrickSystem()
	{

	}

	//restar the timeline of Trick System
	public void RestartTrickTimeLine()
	{

		if (trickState == ETrickSystemState.FREE)
		{
			Debug.Log("TrickManager.cs:RestartTrickTimeLine()-->Trick is free");
			return;
		}
		// Any state other than FREE, including STOPPED, gets a fresh BLOCKING wait.
		WaitToCharge();
		Debug.Log("TrickManager.cs:RestartTrickTimeLine()-->The Trick timeline is Restart");
	}

	//destroy the trick sytem
	public void DestroyTrickSystem()
	{
		if (currentTrick != null)
		{
			currentTrick.DestroyTrick();
		}

		if (uiLorvelinInBattle.singgleSkillFullyChargedVFX != null)
			uiLorvelinInBattle.singgleSkillFullyChargedVFX.Stop(true);
		uiBossInBattle.StopTrick();
		CleanTrickSystem();
	}

	public void ChangeTrickLength(float mul)
	{
		// This stays in effect until the next ParseTrickData reloads trickLength from battle data.
		trickLength *= mul;
	}
	#endregion


	#region Inner Api
	//等待施放trick，此时TrickSystem处于BLOCKING状态中
	private void WaitToCharge()
	{
		// Example: trickStart 10, trickRandom 2 and TrickIntervalMul 1 give a wait between 8 and
		// 12 s.
		runingTime = (trickStart + UnityEngine.Random.Range(-trickRandom, trickRandom)) * TrickIntervalMul;
		trickState = ETrickSystemState.BLOCKING;
	}

	//蓄力施放一个Trick，此时trickSystem处于 charging状态
	private void ChargeToCastTrick()
	{
		float rand = UnityEngine.Random.Range(0f, 1f);
		// Slot i covers trickChance[i] to trickChance[i+1] and maps to candidateTrickList[i]. With
		// [0, 0.2, 0.5], a roll of 0.3 picks the second trick.
		for (int i = 0; i < trickChance.Length - 1; i++)
		{
			// Both ends are inclusive, so a roll exactly on a boundary such as 0.2 goes to the
			// earlier slot.
			if (rand >= trickChance[i] && rand <= trickChance[i + 1])
			{
				//更换trick系统的状态并让当前的trick指向获得的那个tirck
				currentTrick = candidateTrickList[i];
				//执行trick的初始化
				currentTrick.InitTrick(this);

				runingTime = trickAniTime;
				//切换trick状态,trickAnitime to 0
				trickState = ETrickSystemState.CHARGING;

				if (uiLorvelinInBattle.singgleSkillFullyChargedVFX != null)
					uiLorvelinInBattle.singgleSkillFullyChargedVFX.Play(true);

				if(uiBossInBattle != null)
					uiBossInBattle.Charge();
				return;
			}
		}
		//如果没有施法trick，继续进入等待阶段
		WaitToCharge();
		currentTrick = null;
	}

	//当计时结束之后，施放一次trick效果
	private void CastTrick()
	{
		//转入特技效果开启阶段，计时也变成trick持续的时间
		trickState = ETrickSystemState.RUNING;
		runingTime = trickLength;
		if (onCastTrick != null)
		{
			onCastTrick();
		}
		if (uiLorvelinInBattle.singgleSkillFullyChargedVFX != null)
			uiLorvelinInBattle.singgleSkillFullyChargedVFX.Stop(true);
		if(uiBossInBattle != null)
			uiBossInBattle.CastTrick();
	}

	//trick的效果时间到了，停止施放trick的效果
	void StopTrick()
	{
		//防止重复退出
		if (currentTrick != null)
		{
			//destory trick
			currentTrick.DestroyTrick();
			//进入等待阶段
			WaitToCharge();

			//将当前的trick置空
			currentTrick = null;

			if(uiBossInBattle != null)
				uiBossInBattle.StopTrick();
		}
	}

	#endregion

}
