/*
 * Runs a per-frame state machine for one battle skill. UpdateSkill refills energy for
 * ENERGY_CHARGE skills, then moves the skill through WAITING, BLOCKING, CASTING and COOLING, or
 * into CHAOS, where updates stop. The cast type is derived once from the cooldown, block and
 * cast-count settings, and it decides where CASTING leads for non-passive skills. A cast happens
 * when a block countdown ends or when a subclass's BlockConditionTest calls
 * OnBlockConditionReached. TransferData and SetLorvelinSkillBuff must run before InitSkill, and
 * subclasses add their effects by overriding CastSkill and the silence and destroy hooks.
 */
using UnityEngine;

public class LorvelinSkill
{
	//Data parameters
	protected LorvelinInBattle lorvelinInBattle;
	public LorvelinSkillProperty SkillProperty;
	protected LorvelinSkillBuff lorvelinSkillBuff;
	
	//Real-time parameters
	protected float cooldownCounter;
	public float CooldownCounter{get{return cooldownCounter;}}
	/// <summary>
	/// Seconds left in BLOCKING; -1 means no countdown, so the skill waits for BlockConditionTest
	/// instead.
	/// </summary>
	protected float blockCounter;
	public float BlockCounter{get{return blockCounter;}}
	protected float castDurationCounter;
	public float CastDurationCounter{get{return castDurationCounter;}}
	/// <summary>
	/// Used by ENERGY_CHARGE only: seconds to the next energy point, parked at -0.1 while energy is
	/// full.
	/// </summary>
	protected float castCooldownCounter;
	public float CastCooldownCounter{get{return castCooldownCounter;}}
	/// <summary>
	/// Casts left for CAST_TIME_USE and MANY_TIME_USE_ONCE, lowered by CastSkill; for ENERGY_CHARGE
	/// it is the energy cap.
	/// </summary>
	protected int  castNumberCounter;
	public int CastNumberCounter{get{return castNumberCounter;}}
	protected int  castEnergyCounter;
	public int CastEnergyCounter{get{return castEnergyCounter;}}
	/// <summary>
	/// StateCastingToCooling casts only while this is set, and CastSkill clears it, so one CASTING
	/// round casts at most once from there.
	/// </summary>
	protected bool isFirstCast;
	public ESkillState CurrSkillState;
	protected ESkillState PreSkillState;
	public ESkillType CurrSkillType;
	public ESkillCastType SkillCastType;
	protected bool canSilenceNow;
	/// <summary>
	/// Checked before most exits from CASTING; InitSkill and every cast set it true.
	/// </summary>
	protected bool ableToNextCast;
	/// <summary>
	/// Set when silence is lifted; non-passive CASTING branches then skip the rest of the duration,
	/// and BLOCKING or COOLING updates clear it.
	/// </summary>
	protected bool isJustSilenced;
	protected bool isEnergyPower;
	public bool IsEnergyPower{get{return isEnergyPower;}}
	protected bool isFinalPower;
	public bool IsFinalPower{get{return isFinalPower;}}
	protected bool skillEffectProcess;
	public bool IsSkillEffectProcess{get{return skillEffectProcess;}}

	/// <summary>
	/// UpdateState has no case for SILENCE or CHAOS, so a skill in either state keeps its counters
	/// frozen.
	/// </summary>
	public enum ESkillState 
	{
		//销毁
		CHAOS, 
		//冷却中
		COOLING, 
		//等待发动
		WAITING,
		//等待施法
		BLOCKING,
		//施法中
		CASTING,
		//静默
		SILENCE,
	};

	public enum ESkillType
	{
		NULL_TYPE,
		ACTIVE,
		PASSIVE,
	};

	/// <summary>
	/// Where CASTING leads for non-passive skills: NORMAL and CAST_ONE_TIME_USE go to COOLING,
	/// ENERGY_CHARGE to WAITING, CAST_TIME_USE back to BLOCKING until casts run out and then
	/// COOLING, ONE_TIME_USE_ONCE to CHAOS, MANY_TIME_USE_ONCE to WAITING until casts run out and
	/// then CHAOS.
	/// </summary>
	public enum ESkillCastType
	{
		NORMAL,
		ENERGY_CHARGE,
		CAST_TIME_USE,
		CAST_ONE_TIME_USE,
		ONE_TIME_USE_ONCE,
		MANY_TIME_USE_ONCE
	};

	/// <summary>
	/// Call TransferData and SetLorvelinSkillBuff first; this reads SkillProperty and initialises the
	/// buff.
	/// </summary>
	public virtual void InitSkill(LorvelinInBattle lorvelinInBattle)
	{
		this.lorvelinInBattle = lorvelinInBattle;
		ParseSkillCastType();

		cooldownCounter = SkillProperty.cooldown;
		blockCounter = SkillProperty.block;
		castDurationCounter = SkillProperty.castDuration;
		castNumberCounter = SkillProperty.castNumber;
		isEnergyPower = SkillProperty.castCooldown>0;

		castCooldownCounter = SkillProperty.castCooldown;
		castEnergyCounter = 0;
		
		CurrSkillState = SkillProperty.initialSkillState;
		CurrSkillType = SkillProperty.skillType;
		
		isFirstCast = true;
		canSilenceNow = false;
		ableToNextCast = true;
		isJustSilenced = false;

		lorvelinSkillBuff.InitLorvelinSkillBuff(this.lorvelinInBattle,this);
	}

	private void ParseSkillCastType()
	{
		// Rules are tried in order and the first match wins; settings that match none, such as
		// cooldown 0 with block -1, stay NORMAL. Example: cooldown 5, block 0, castNumber 3,
		// castCooldown 2 fails NORMAL because castNumber is not -1, so it becomes ENERGY_CHARGE.
		SkillCastType = ESkillCastType.NORMAL;
		//如果CD > 0, block >= 0, 施放次数 == -1, 那么就是NORMAL
		//普通cooldown技能，每次cooldown后都能无限制施法
		if(SkillProperty.cooldown > 0f && SkillProperty.block >= 0f && SkillProperty.castNumber == -1)
		{
			SkillCastType = ESkillCastType.NORMAL;
			return;
		}

		//能量施放技能，基本和普通cooldown技能相似
		//除了需要的时间会变化
		if(SkillProperty.cooldown > 0f && SkillProperty.block >= 0f 
		   && SkillProperty.castNumber > 0 && SkillProperty.castCooldown >= 0f)
		{
			cooldownCounter = SkillProperty.castCooldown;
			SkillCastType = ESkillCastType.ENERGY_CHARGE;
			return;
		}

		//如果CD > 0, block == -1, 施放次数 > 0, 则为CAST_TIME_USE, 就是满了X次之后cooldown，然后直接下一次
		if(SkillProperty.cooldown > 0f && SkillProperty.block == -1f 
		   && SkillProperty.castNumber > 0)
		{
			SkillCastType = ESkillCastType.CAST_TIME_USE;
			return;
		}
		
		//如果CD > 0, block == -1, 施放次数 == -1 则为 CAST_ONE_TIME_USE
		if(SkillProperty.cooldown > 0f && SkillProperty.block == -1f && SkillProperty.castNumber == -1)
		{
			SkillCastType = ESkillCastType.CAST_ONE_TIME_USE;
			return;
		}
		
		//如果CD == 0, block >= 0, 施放次数 == -1, 则为 ONE_TIME_USE_ONCE, cooldown后变成chaos
		if(SkillProperty.cooldown == 0 && SkillProperty.block >= 0 && SkillProperty.castNumber == -1)
		{
			SkillCastType = ESkillCastType.ONE_TIME_USE_ONCE;
			return;
		}
		
		//如果CD == 0, block >= 0, 施放次数 > 0, 则为 MANY_TIME_USE_ONCE, 就是使用X次之后cooldown到chaos
		if(SkillProperty.cooldown == 0 && SkillProperty.block >= 0 && SkillProperty.castNumber > 0)
		{
			SkillCastType = ESkillCastType.MANY_TIME_USE_ONCE;
			return;
		}
	}

	public virtual void DestroySkill()
	{
		// The CHAOS check means repeated calls run DestroyBuffEffect only once.
		if(CurrSkillState != ESkillState.CHAOS)
		{
			CurrSkillState = ESkillState.CHAOS;
			lorvelinSkillBuff.DestroyBuffEffect();
		}
	}

	public virtual void ResetSkill()
	{
		cooldownCounter = SkillProperty.cooldown;
		blockCounter = SkillProperty.block;
		castDurationCounter = SkillProperty.castDuration;
		castNumberCounter = SkillProperty.castNumber;
		isEnergyPower = SkillProperty.castCooldown>0;
		castEnergyCounter = 0;
		castCooldownCounter = SkillProperty.cooldown;
	}

	public void UpdateSkill()
	{
		if(SkillCastType == ESkillCastType.ENERGY_CHARGE)
		{
			UpdateEnergy();
		}

		UpdateState();
	}

	public void UpdateEnergy()
	{
		// Example: castNumber 3 and castCooldown 2 add a point about every 2 seconds; the third
		// point parks the timer at -0.1, and charging resumes only after a cast lowers the energy.
		if(castEnergyCounter < castNumberCounter)
		{
			if(castCooldownCounter > 0)
			{
				castCooldownCounter -= Time.deltaTime;
			}
			else
			{
				castEnergyCounter++;
				if(castEnergyCounter == castNumberCounter)
				{
					castCooldownCounter = -0.1f;
				}
				else
				{
					castCooldownCounter = SkillProperty.castCooldown;
				}
			}
		}
	}

	private void UpdateState()
	{
		if(CurrSkillState == ESkillState.CHAOS){
		}
		else if( CurrSkillState == ESkillState.WAITING )
		{
			StateWaitingToBlocking();
		}
		else if ( CurrSkillState == ESkillState.BLOCKING )
		{
			StateBlockingToCasting();
		}
		else if( CurrSkillState == ESkillState.CASTING )
		{
			StateCastingToCooling();
		}
		else if( CurrSkillState == ESkillState.COOLING )
		{
			StateCoolingToWaiting();
		}
	}

	public void TransferData(LorvelinSkillProperty SkillProperty)
	{
		this.SkillProperty = SkillProperty;
	}
	
	public void SetLorvelinSkillBuff(LorvelinSkillBuff concreteLorvelinSkillBuff)
	{
		lorvelinSkillBuff = concreteLorvelinSkillBuff;
	}
	
	public void PRIMITIVE_ENTER_EFFECT()
	{
		skillEffectProcess = true;
	}
	
	public void PRIMITIVE_QUIT_EFFECT()
	{
		skillEffectProcess = false;
	}

	public virtual bool CanSilenceSkill()
	{
		// The base never allows silence; overriding classes can return their own answer.
		canSilenceNow = false;
		return canSilenceNow;
	}

	public virtual void SilenceSkill()
	{
		PreSkillState = CurrSkillState;
		CurrSkillState = ESkillState.SILENCE;
		lorvelinSkillBuff.SilenceBuff();
	}

	public virtual void RelieveSilenceSkill()
	{
		// Only a silenced skill is restored, and isJustSilenced then makes a restored CASTING
		// skill leave CASTING on its next update.
		if(CurrSkillState == ESkillState.SILENCE){
			CurrSkillState = PreSkillState;
			isJustSilenced = true;
		}
	}

	private void StateWaitingToBlocking()
	{
		// Only passive skills advance on their own; active skills leave WAITING through
		// OnCastSkill.
		if(CurrSkillType == ESkillType.NULL_TYPE)
		{
			Debug.LogError("LorvelinSkill.cs: StateWaitingToBlocking()--> skill's type is unclear");
			return;
		}

		//被动技能立即发动
		if(this.CurrSkillType == ESkillType.PASSIVE)
		{
			CurrSkillState = ESkillState.BLOCKING;
		}
	}

	private void StateBlockingToCasting()
	{
		if(CurrSkillType == ESkillType.NULL_TYPE)
		{
			Debug.LogError("LorvelinSkill.cs: StateWaitingToBlocking()--> skill's type is unclear");
			return;
		}

		//just silenced
		if(isJustSilenced)
		{
			isJustSilenced = false;
		}

		// Active skills hold in BLOCKING, without counting down, while global input is disabled;
		// passive skills carry on.
		bool onPauseStateFlag = MonoSingleton<GlobleStateController>.instance.currentState==GlobleStateController.GameStates.DISABLE_INPUT;
		if(this.SkillProperty.skillType == ESkillType.ACTIVE && onPauseStateFlag)
		{
			return;
		}

		//无限制立即施法的
		if(blockCounter == -1)
		{
			// Subclasses test their own condition here and cast through OnBlockConditionReached;
			// with the empty base hook the skill stays in BLOCKING.
			BlockConditionTest();
		}else{
			// A block of 0 reaches CASTING on the first update, and a positive block counts down
			// by frame time and is refilled on the way out. No cast happens here:
			// StateCastingToCooling casts on the next update if isFirstCast is set.
			if(blockCounter <= 0 && blockCounter > -1)
			{
				CurrSkillState = ESkillState.CASTING;
				blockCounter = this.SkillProperty.block;
			}
			else
			{
				blockCounter -= Time.deltaTime;
			}
		}
	}

	private void StateCastingToCooling()
	{
		if(CurrSkillType == ESkillType.NULL_TYPE)
		{
			Debug.LogError("LorvelinSkill.cs: StateWaitingToBlocking()--> skill's type is unclear");
			return;
		}

		// Passive skills cast only in their first round, since OnCastSkill resets isFirstCast only
		// for active skills; their duration also ignores isJustSilenced.
		if(CurrSkillType == ESkillType.PASSIVE)
		{
			//只有第一次施法
			if(isFirstCast)
			{
				CastSkill();
			}

			//施法持续时间
			if(castDurationCounter >= 0)
			{
				castDurationCounter -=  Time.deltaTime;
			}
			else
			{
				if(ableToNextCast)
				{
					CurrSkillState = ESkillState.COOLING;
					castDurationCounter = SkillProperty.castDuration;
				}
			}
		}
		else if(SkillCastType == ESkillCastType.NORMAL)
		{
			//第一次施法
			if(isFirstCast)
			{
				CastSkill();
			}

			//施法持续时间
			if(castDurationCounter >= 0 && !isJustSilenced)
			{
				castDurationCounter -=  Time.deltaTime;
			}
			else
			{
				//另一个所需的条件是战斗还在继续
				if(ableToNextCast)
				{
					CurrSkillState = ESkillState.COOLING;
					castDurationCounter = SkillProperty.castDuration;
					isJustSilenced = false;
				}
			}
		}
		//新加入的满CD后能量攒满才能使用的技能，如果能量攒满的状态切换到CASTING状态就能发动了。
		else if(SkillCastType == ESkillCastType.ENERGY_CHARGE)
		{
			if(isFirstCast)
			{
				CastSkill();
			}
			
			//施法持续时间
			if(castDurationCounter >= 0 && !isJustSilenced)
			{
				castDurationCounter -=  Time.deltaTime;
			}
			else
			{
				//另一个所需的条件是战斗还在继续
				if(ableToNextCast)
				{
					CurrSkillState = ESkillState.WAITING;
					castDurationCounter = SkillProperty.castDuration;
					isJustSilenced = false;
				}
			}
		}
		else if(SkillCastType == ESkillCastType.CAST_TIME_USE)
		{
			if(isFirstCast)
			{
				CastSkill();
			}
			
			//施法持续时间
			if(castDurationCounter >= 0 && !isJustSilenced)
			{
				castDurationCounter -=  Time.deltaTime;
			}
			else
			{
				//另一个所需的条件是战斗还在继续
				if(ableToNextCast && castNumberCounter!=0)
				{
					CurrSkillState = ESkillState.BLOCKING;
					castDurationCounter = SkillProperty.castDuration;
					isJustSilenced = false;
				}
				else if(castNumberCounter==0)
				{
					CurrSkillState = ESkillState.COOLING;
					castDurationCounter = SkillProperty.castDuration;
					castNumberCounter = SkillProperty.castNumber;
					isJustSilenced = false;
				}
			}
		}
		else if(SkillCastType == ESkillCastType.CAST_ONE_TIME_USE)
		{
			if(isFirstCast)
			{
				CastSkill();
			}
			if(castDurationCounter >= 0 && !isJustSilenced)
			{
				castDurationCounter -=  Time.deltaTime;
			}
			else
			{
				if(ableToNextCast && castNumberCounter!=0)
				{
					CurrSkillState = ESkillState.COOLING;
					castDurationCounter = SkillProperty.castDuration;
					isJustSilenced = false;
				}
			}
		}
		else if(SkillCastType == ESkillCastType.ONE_TIME_USE_ONCE)
		{
			if(isFirstCast)
			{
				CastSkill();
			}
			
			//施法持续时间
			if(castDurationCounter >= 0 && !isJustSilenced)
			{
				castDurationCounter -=  Time.deltaTime;
			}
			else
			{
				//另一个所需的条件是战斗还在继续
				if(ableToNextCast)
				{
					CurrSkillState = ESkillState.CHAOS;
					castDurationCounter = SkillProperty.castDuration;
					isJustSilenced = false;
				}
			}
		}
		else if(SkillCastType == ESkillCastType.MANY_TIME_USE_ONCE)
		{
			if(isFirstCast)
			{
				CastSkill();
			}
			
			//施法持续时间
			if(castDurationCounter >= 0 && !isJustSilenced)
			{
				castDurationCounter -=  Time.deltaTime;
			}
			else
			{
				//另一个所需的条件是战斗还在继续
				if(ableToNextCast && castNumberCounter!=0)
				{
					CurrSkillState = ESkillState.WAITING;
					castDurationCounter = SkillProperty.castDuration;
					isJustSilenced = false;
				}
				else if(castNumberCounter==0)
				{
					CurrSkillState = ESkillState.CHAOS;
					castDurationCounter = SkillProperty.castDuration;
					isJustSilenced = false;
				}
			}
		}
	}

	private void StateCoolingToWaiting()
	{
		if(CurrSkillType == ESkillType.NULL_TYPE)
		{
			Debug.LogError("LorvelinSkill.cs: StateWaitingToBlocking()--> skill's type is unclear");
			return;
		}

		if(isJustSilenced)
		{
			isJustSilenced = false;
		}
		
		//冷却倒数到0切换到WAITING状态
		if(cooldownCounter == -1)
		{
			//cooldown-->chaos
		}
		else if( cooldownCounter>0 )
		{
			// For ENERGY_CHARGE the cooling time follows the current energy timer rather than a
			// fixed cooldown.
			if(SkillCastType==ESkillCastType.ENERGY_CHARGE )
			{
				cooldownCounter = castCooldownCounter;
			}
			cooldownCounter -= Time.deltaTime;
		}
		else
		{
			CurrSkillState = ESkillState.WAITING;
			cooldownCounter = this.SkillProperty.cooldown;
		}
	}

	protected virtual void CastSkill()
	{
		if(SkillCastType == ESkillCastType.ENERGY_CHARGE)
		{
			//加入了最大储能后，点击使用了技能就要赋值到攻击间隔。
			if(castEnergyCounter == castNumberCounter)
			{
				// With full energy the timer sits at -0.1; without this reset UpdateEnergy would
				// restore the spent point on the very next frame.
				castCooldownCounter = SkillProperty.castCooldown;
			}
			castEnergyCounter--;
		}
		else if(SkillCastType == ESkillCastType.CAST_TIME_USE || SkillCastType == ESkillCastType.MANY_TIME_USE_ONCE)
		{
			castNumberCounter--;
		}

		//修改bool
		isFirstCast = false;
		ableToNextCast = true;
		
		AudioManager.Instance.PlaySFX("SFX_SkillRelease", 1, false);
		BattleManager.Instance.scoreManager.lorvelinActivationCount++;
	}

	public virtual void OnCastSkill()
	{
		// Ignored unless the skill is WAITING, and only active skills respond; setting isFirstCast
		// lets the coming CASTING round cast.
		if(CurrSkillState != ESkillState.WAITING)
			return;

		if(CurrSkillType == ESkillType.NULL_TYPE)
		{
			Debug.LogError("LorvelinSkill.cs: StateWaitingToBlocking()--> skill's type is unclear");
			return;
		}

		//主动技能才能主动发动
		if(this.CurrSkillType == ESkillType.ACTIVE)
		{
			CurrSkillState = ESkillState.BLOCKING;
			isFirstCast = true;
		}
	}

	public virtual void OnBlockConditionReached()
	{
		// Calls outside BLOCKING are ignored. Casting here clears isFirstCast, so
		// StateCastingToCooling does not cast a second time.
		if(CurrSkillState != ESkillState.BLOCKING)
			return;

		CurrSkillState = ESkillState.CASTING;
		CastSkill();
	}

	protected virtual void BlockConditionTest()
	{
	}

	public override string ToString()
	{
		return this.SkillProperty.ToString();
	}
}
