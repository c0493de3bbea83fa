/*
 * Turns character state changes into Animator parameters and remembers which of two idle poses the
 * character entered, so later transitions can pick pose-specific parameters. JumpToIdle stores
 * idleType, and IdleToLoose and IdleToDisappointed branch on it. Every method leaves the Animator
 * untouched when none is assigned.
 */
using UnityEngine;

public class UILorvelinAnimatorCtrl : MonoBehaviour
{
	public enum EIdle
	{
		idle1,
		idle2
	}

	public Animator animator;

	/// <summary>
	/// Last idle passed to JumpToIdle; it holds idle1, the first enum value, unless JumpToIdle or
	/// the Inspector sets it.
	/// </summary>
	public UILorvelinAnimatorCtrl.EIdle idleType;

	public void JumpToIdle(UILorvelinAnimatorCtrl.EIdle idle)
	{
		this.idleType = idle;
		// One parameter picks the idle: true for idle1, false for idle2, which the later
		// branch-specific transitions start from.
		switch (idle)
		{
		case UILorvelinAnimatorCtrl.EIdle.idle1:
			if (this.animator != null)
			{
				this.animator.SetBool("idle1_or_idle2", true);
			}
			break;
		case UILorvelinAnimatorCtrl.EIdle.idle2:
			if (this.animator != null)
			{
				this.animator.SetBool("idle1_or_idle2", false);
			}
			break;
		}
	}

	public void IdleToHappy()
	{
		switch (this.idleType)
		{
		case UILorvelinAnimatorCtrl.EIdle.idle1:
			if (this.animator != null)
			{
				this.animator.SetBool("idle1_happy", true);
			}
			break;
		case UILorvelinAnimatorCtrl.EIdle.idle2:
			if (this.animator != null)
			{
				this.animator.SetBool("idle1_happy", true);
			}
			break;
		}
	}

	public void HappyToIdle()
	{
		switch (this.idleType)
		{
		case UILorvelinAnimatorCtrl.EIdle.idle1:
			if (this.animator != null)
			{
				this.animator.SetBool("idle1_happy", false);
			}
			break;
		case UILorvelinAnimatorCtrl.EIdle.idle2:
			if (this.animator != null)
			{
				this.animator.SetBool("idle1_happy", false);
			}
			break;
		}
	}

	/// <summary>
	/// Sets the loose parameter that matches the remembered idle, so the Animator leaves from the
	/// pose the character is actually in.
	/// </summary>
	public void IdleToLoose()
	{
		switch (this.idleType)
		{
		case UILorvelinAnimatorCtrl.EIdle.idle1:
			if (this.animator != null)
			{
				this.animator.SetBool("idle1_loose", true);
			}
			break;
		case UILorvelinAnimatorCtrl.EIdle.idle2:
			if (this.animator != null)
			{
				this.animator.SetBool("idle2_loose", true);
			}
			break;
		}
	}

	public void IdleToDisappointed()
	{
		switch (this.idleType)
		{
		case UILorvelinAnimatorCtrl.EIdle.idle1:
			if (this.animator != null)
			{
				this.animator.SetBool("idle1_disappointed", true);
			}
			break;
		case UILorvelinAnimatorCtrl.EIdle.idle2:
			if (this.animator != null)
			{
				this.animator.SetBool("idle2_disappointed", true);
			}
			break;
		}
	}

	/// <summary>
	/// Fires a trigger and sets two bools together: releasepower_idle1 on and releasepower_happy
	/// off mark a release from idle, the mirror of HappyToReleasePower.
	/// </summary>
	public void IdleToReleasePower()
	{
		switch (this.idleType)
		{
		case UILorvelinAnimatorCtrl.EIdle.idle1:
			if (this.animator != null)
			{
				this.animator.SetTrigger("idle1_releasepower");
				this.animator.SetBool("releasepower_idle1", true);
				this.animator.SetBool("releasepower_happy", false);
			}
			break;
		case UILorvelinAnimatorCtrl.EIdle.idle2:
			if (this.animator != null)
			{
				this.animator.SetTrigger("idle1_releasepower");
				this.animator.SetBool("releasepower_idle1", true);
				this.animator.SetBool("releasepower_happy", false);
			}
			break;
		}
	}

	/// <summary>
	/// Called during fury; it marks the happy origin and clears the idle one, so only one return
	/// path is set at a time.
	/// </summary>
	public void HappyToReleasePower()
	{
		if (this.animator != null)
		{
			this.animator.SetTrigger("happy_releasepower");
			this.animator.SetBool("releasepower_happy", true);
			this.animator.SetBool("releasepower_idle1", false);
		}
	}

	/// <summary>
	/// Happy, Loose and Win only ever set their bools to true; no method in this class resets them.
	/// </summary>
	public void Happy()
	{
		if (this.animator != null)
		{
			this.animator.SetBool("blank_happy", true);
		}
	}

	public void Loose()
	{
		if (this.animator != null)
		{
			this.animator.SetBool("loose", true);
		}
	}

	public void Win()
	{
		if (this.animator != null)
		{
			this.animator.SetBool("Win", true);
		}
	}
}
