/*
 * Stages the character's entrance in battle and forwards power and fury events to its animator
 * controller. JumpIn hides the root and both skill effects, then starts two independent
 * coroutines: one shows the root after 2 seconds in a random idle, the other shows the effects
 * after 3 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class UILorvelinCharacterInBattle : MonoBehaviour
{
	private const float delay_jump_time = 2f;

	[HideInInspector]
	public UILorvelinAnimatorCtrl animatorCtrl;

	public GameObject root;

	public GameObject skillVFX;

	public GameObject skillBurstVFX;

	public void JumpIn()
	{
		this.skillVFX.SetActive(false);
		this.skillBurstVFX.SetActive(false);
		this.root.gameObject.SetActive(false);
		base.StartCoroutine(this.DelayJumpIn());
		base.StartCoroutine(this.DelayShowSkillVFX());
	}

	private IEnumerator DelayJumpIn()
	{
		yield return new WaitForSeconds(delay_jump_time);
		this.root.gameObject.SetActive(true);
		if (this.animatorCtrl != null)
		{
			// Values above 0.5 pick idle1, so 0.5 itself goes to idle2: 0.73 gives idle1 and 0.5
			// gives idle2.
			float num = UnityEngine.Random.Range(0f, 1f);
			if (num > 0.5f)
			{
				this.animatorCtrl.JumpToIdle(UILorvelinAnimatorCtrl.EIdle.idle1);
			}
			else
			{
				this.animatorCtrl.JumpToIdle(UILorvelinAnimatorCtrl.EIdle.idle2);
			}
		}
		yield break;
	}

	private IEnumerator DelayShowSkillVFX()
	{
		yield return new WaitForSeconds(3f);
		this.skillVFX.SetActive(true);
		this.skillBurstVFX.SetActive(true);
		yield break;
	}

	public void ReleasePower()
	{
		if (this.animatorCtrl != null)
		{
			// The starting pose follows the fury state, since PlayFuryModeAnim moves the character
			// into happy, which HappyToReleasePower starts from.
			if (BattleManager.Instance.furyModeController.FuryState == EFuryState.FURY_FURYING)
			{
				this.animatorCtrl.HappyToReleasePower();
			}
			else
			{
				this.animatorCtrl.IdleToReleasePower();
			}
		}
	}

	public void PlayFuryModeAnim()
	{
		if (this.animatorCtrl != null)
		{
			this.animatorCtrl.IdleToHappy();
		}
	}

	public void StopFuryModeAnim()
	{
		if (this.animatorCtrl != null)
		{
			this.animatorCtrl.HappyToIdle();
		}
	}
}
