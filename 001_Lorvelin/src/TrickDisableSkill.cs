using UnityEngine;

/// <summary>
/// Trick that silences the active power of the character in battle until the trick ends.
/// </summary>
public class TrickDisableSkill : Trick
{
	private bool isSilenced;

	public override void InitTrick(TrickManager manager)
	{
		base.InitTrick(manager);
		isContinuous = false;
	}

	protected override void CastTrick()
	{
		base.CastTrick();
		AudioManager.Instance.PlaySFX("SFX_FROZEN");
		isSilenced = trickManager.uiLorvelinInBattle.CanSilenceSkill();
		if (isSilenced)
		{
			trickManager.uiLorvelinInBattle.SilenceSkill();
		}
	}

	public override void DestroyTrick()
	{
		base.DestroyTrick();
		if (isSilenced)
		{
			trickManager.uiLorvelinInBattle.RelieveSilenceSkill();
			isSilenced = false;
		}
	}

	public override void InterruptTrick()
	{
		base.InterruptTrick();
		DestroyTrick();
	}
}
