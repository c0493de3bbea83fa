/*
 * Fires its buff on cast. While blocking in the time challenge mode, it casts once the countdown
 * shows under one second left; in other modes its own check never casts.
 */
using UnityEngine;

public class LorvelinSkillTimeExten : LorvelinSkill {

	protected override void CastSkill ()
	{
		base.CastSkill ();
		lorvelinSkillBuff.CastBuff();
	}

	protected override void BlockConditionTest ()
	{


		//打断时间刷新，到时间了发动时间补偿
		if(BattleManager.Instance.currentGameMode == EGameMode.TIME_CHALLENGE)
		{
			LorvelinGameModeTimeChallenge gameModeTime = BattleManager.Instance.currentGameModeEntity as LorvelinGameModeTimeChallenge;
			if(gameModeTime.timeCountDowner.LeftTime < 1)
			{
				OnBlockConditionReached();
			}
		}
	}
}
