/*
 * Runs a coin-flip gamble while the skill blocks. On the first poll it enters gamble mode, rolls
 * addition or decrease against additionProbability, applies the matching score factor and card
 * effect, and spawns the light set, coin and looping sound. Elimination events drive the rest:
 * TryDoEliminate updates the visuals, and DoEliminate casts and then ends the gamble. QuitGamble
 * undoes the setup and also runs on destroy and silence.
 */
using UnityEngine;

public class LorvelinSkillGamble : LorvelinSkill {

	/// <summary>
	/// These are defaults only; InitSkill replaces the first three with powerParameters 0, 1 and 2.
	/// </summary>
	private float additionFactor = 1;
	private float decreaseFactor = 1;
	private float additionProbability = 1;
	private float gambleAnimationTime = 3;

	private bool isEventAdd = false;
	/// <summary>
	/// True from the first BLOCKING poll until QuitGamble; it stops BlockConditionTest from
	/// starting a new gamble every frame.
	/// </summary>
	private bool isInGamble = false;
	private bool isAddition = false;
	private GameObject gambleLightSet;
	/// <summary>
	/// Kept so TryDoEliminate can animate the lights and QuitGamble can remove them; null when no
	/// gamble is running.
	/// </summary>
	private LorvelinSkillGambleLightCtrl gambleLightCtrl;

	private GameObject coin;
	private Animator coinAnimator;
	
	private AudioSource audio;

	public override void InitSkill (LorvelinInBattle lorvelinInBattle)
	{
		base.InitSkill (lorvelinInBattle);

		//前三个重要参数
		additionFactor = System.Convert.ToSingle(SkillProperty.powerParameters[0]);
		decreaseFactor = System.Convert.ToSingle(SkillProperty.powerParameters[1]);
		additionProbability = System.Convert.ToSingle(SkillProperty.powerParameters[2]);
		gambleLightSet = lorvelinInBattle.gamebleLightSet;
	}
	
	protected override void CastSkill ()
	{
		base.CastSkill ();
		lorvelinSkillBuff.CastBuff();
	}

	public override void DestroySkill ()
	{
		base.DestroySkill ();

		QuitGamble ();
	}

	public override void SilenceSkill ()
	{
		base.SilenceSkill ();

		QuitGamble ();
	}

	protected override void BlockConditionTest ()
	{
		base.BlockConditionTest ();


		//赌一次
		if(!isInGamble)
		{
			PRIMITIVE_ENTER_EFFECT();
			lorvelinSkillBuff.SkillBlockBuffExpression();
			
			BattleManager.Instance.EnterGamble();
			isInGamble = true;
			
			//消除到颜色的时候就要去除效果了
			if(!isEventAdd)
			{
				BattleManager.Instance.cardController.onTryToEliminateSymbol += TryDoEliminate;
				BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
				isEventAdd = true;
			}
			
			//预制片
			GameObject instanceLightSet = GameObject.Instantiate(gambleLightSet) as GameObject;
			instanceLightSet.transform.SetParent(this.lorvelinInBattle.transform);

			gambleLightCtrl = instanceLightSet.GetComponent<LorvelinSkillGambleLightCtrl>();
			if(gambleLightCtrl != null)
				gambleLightCtrl.GenerateLight();
			
			// Example: with additionProbability 0.3, a roll of 0.25 starts an addition gamble
			// using additionFactor, and a roll of 0.7 starts a decrease gamble using
			// decreaseFactor.
			float rnd = Random.Range(0f, 1f);
			if(rnd <= additionProbability)
			{
				//开始赌加成
				isAddition = true;
				BattleManager.Instance.scoreManager.EnableSkillGamble(additionFactor);
				BattleManager.Instance.cardController.EnableSkillGamble(ComboVFXLevel.GAMBLE_ADDITION);

				//UI效果
				this.lorvelinInBattle.uidobbleInBattle.SetGambleText(additionFactor.ToString(), gambleAnimationTime, isAddition);
			}
			else
			{
				//开始赌减分
				isAddition = false;
				BattleManager.Instance.scoreManager.EnableSkillGamble(decreaseFactor);
				BattleManager.Instance.cardController.EnableSkillGamble(ComboVFXLevel.GAMBLE_DECREASE);
				
				//UI效果
				this.lorvelinInBattle.uidobbleInBattle.SetGambleText(null, gambleAnimationTime, isAddition);
			}

			// The coin's animator receives the outcome through its isAddition parameter.
			coin = GameObject.Instantiate(this.lorvelinInBattle.gamebleCoin) as GameObject;
			coin.transform.SetParent(this.lorvelinInBattle.transform);
			coinAnimator = coin.GetComponent<Animator>();

			if(coinAnimator != null)
				coinAnimator.SetBool("isAddition", isAddition);
			//减分下没有金币
			if(!isAddition)
				this.lorvelinInBattle.uidobbleInBattle.DesappearCoin(coin.transform.FindChild("coin"));

			//打断时间刷新，无视UI滑动时间
			if(BattleManager.Instance.currentGameMode == EGameMode.TIME_CHALLENGE)
			{
				// Sets the challenge countdown's custom speed to 0 for the gamble; QuitGamble sets
				// it back to 1.
				LorvelinGameModeTimeChallenge gameModeTime = BattleManager.Instance.currentGameModeEntity as LorvelinGameModeTimeChallenge;
				if(gameModeTime != null)
					gameModeTime.timeCountDowner.SetCustomSpeed(0);
			}

			//赌博镜头
			audio = AudioManager.Instance.PlaySFX("SFX_POWER_02_01", 1, true); 
		}
	}

	private void DoEliminate()
	{
		// A finished elimination casts the skill if it is BLOCKING, then ends the gamble if one is
		// running.
		OnBlockConditionReached();
		
		if(isInGamble)
		{
			QuitGamble();
		}
	}

	private void TryDoEliminate(bool isEliminated)
	{
		// Reacts only to successful eliminations during a gamble: an addition gamble blinks its
		// lights and hides the text and coin, and a decrease gamble makes its lights vanish.
		if(isEliminated && isInGamble && gambleLightCtrl != null)
		{
			if(isAddition)
			{
				gambleLightCtrl.Blink();

				this.lorvelinInBattle.uidobbleInBattle.DisappearGambleText();
				this.lorvelinInBattle.uidobbleInBattle.DesappearCoin(coin.transform.FindChild("coin"));
			}
			else
			{
				gambleLightCtrl.Vanish();
			}
		}
	}

	private void QuitGamble()
	{
		// Runs from DoEliminate, DestroySkill and SilenceSkill. The light, coin and audio checks
		// skip pieces that were never created or are already removed, while the manager and
		// controller calls run every time.
		BattleManager.Instance.QuitGamble();
		BattleManager.Instance.scoreManager.DisableSkillGamble();
		BattleManager.Instance.cardController.DisableSkillGamble();
		isInGamble = false;

		BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
		BattleManager.Instance.cardController.onTryToEliminateSymbol -= TryDoEliminate;
		isEventAdd = false;

		//无论什么缘故停止赌，画面效果立即恢复
		if(gambleLightCtrl!=null)
		{
			gambleLightCtrl.DestroyLight();
			gambleLightCtrl = null;
		}
		
		if(coin != null)
		{
			GameObject.Destroy(coin);
			coin = null;
		}
		this.lorvelinInBattle.uidobbleInBattle.DeleteGambleText();

		//打断时间刷新，停止赌博
		if(BattleManager.Instance.currentGameMode == EGameMode.TIME_CHALLENGE)
		{
			LorvelinGameModeTimeChallenge gameModeTime = BattleManager.Instance.currentGameModeEntity as LorvelinGameModeTimeChallenge;
			if(gameModeTime != null)
				gameModeTime.timeCountDowner.SetCustomSpeed(1);
		}

		//停止赌镜头
		if(audio!=null)
		{
			AudioManager.Instance.StopSFX(audio);
			audio = null;
		}

		this.PRIMITIVE_QUIT_EFFECT();
	}
}
