using UnityEngine;

/// <summary>
/// A boss trick run by TrickManager: InitTrick when it is picked, CastTrick when the manager casts
/// (onCastTrick), DestroyTrick when its length is over, InterruptTrick when a power stops it.
/// </summary>
public abstract class Trick : MonoBehaviour
{
	protected TrickManager trickManager;
	protected bool isContinuous;

	public virtual void InitTrick(TrickManager manager)
	{
		trickManager = manager;
		trickManager.onCastTrick -= CastTrick;
		trickManager.onCastTrick += CastTrick;
	}

	protected virtual void CastTrick()
	{
	}

	public virtual void UpdateTrick()
	{
	}

	public virtual void InterruptTrick()
	{
	}

	public virtual void DestroyTrick()
	{
		trickManager.onCastTrick -= CastTrick;
		StopAllCoroutines();
	}
}
