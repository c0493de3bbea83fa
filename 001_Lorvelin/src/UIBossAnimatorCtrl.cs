/*
 * Drives the boss figure's Animator through named bool and trigger parameters; each method does
 * nothing when no Animator is assigned.
 */
using UnityEngine;

public class UIBossAnimatorCtrl : MonoBehaviour
{
	public Animator animator;

	public void StandToIdle()
	{
		if (this.animator != null)
		{
			this.animator.SetBool("stand_idle1", true);
		}
	}

	public void IdleToGrumble()
	{
		if (this.animator != null)
		{
			this.animator.SetTrigger("idle1_grumble");
		}
	}

	public void CastTrick()
	{
		if (this.animator != null)
		{
			this.animator.SetBool("release", true);
			this.animator.SetBool("releasing", true);
			this.animator.SetTrigger("release_float");
		}
	}

	public void StopTrick()
	{
		if (this.animator != null)
		{
			// Clearing both bools before the release_down trigger reverses what CastTrick set.
			this.animator.SetBool("release", false);
			this.animator.SetBool("releasing", false);
			this.animator.SetTrigger("release_down");
		}
	}
}
