using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Switches between the normal boss figure and its dark variant while a trick is cast.
/// </summary>
public class UIBossInBattle : MonoBehaviour
{
	private const float boss_down_time = 0.5f;

	private UIBossAnimatorCtrl _singgleAnimator;

	private UIBossAnimatorCtrl _darkSinggleAnimator;

	public GameObject root;

	[SerializeField]
	private GameObject singgleVFX;

	private GameObject singgleVFXObj;

	/// <summary>
	/// Assigning a figure immediately puts it into idle.
	/// </summary>
	[HideInInspector]
	public UIBossAnimatorCtrl SinggleAnimator
	{
		get
		{
			return this._singgleAnimator;
		}
		set
		{
			this._singgleAnimator = value;
			this.Idle();
		}
	}

	public UIBossAnimatorCtrl DarkSinggleAnimator
	{
		get
		{
			return this._darkSinggleAnimator;
		}
		set
		{
			this._darkSinggleAnimator = value;
		}
	}

	public void Idle()
	{
		if (this._singgleAnimator != null)
		{
			this._singgleAnimator.StandToIdle();
		}
	}

	public void Charge()
	{
		if (this._singgleAnimator != null)
		{
			this._singgleAnimator.IdleToGrumble();
		}
	}

	public void CastTrick()
	{
		if (this._singgleAnimator != null)
		{
			this._singgleAnimator.gameObject.SetActive(false);
		}
		if (this._darkSinggleAnimator != null)
		{
			this._darkSinggleAnimator.gameObject.SetActive(true);
			this._darkSinggleAnimator.CastTrick();
			// Each cast spawns a new VFX object on the dark figure and overwrites the stored
			// reference; DelayShowSinggle destroys it with the dark figure.
			this.singgleVFXObj = UnityEngine.Object.Instantiate<GameObject>(this.singgleVFX);
			this.singgleVFXObj.transform.SetParent(this._darkSinggleAnimator.gameObject.transform);
			this.singgleVFXObj.transform.localPosition = new Vector3(0f, -0.22f, 0f);
		}
	}

	public void StopTrick()
	{
		if (this._darkSinggleAnimator != null)
		{
			this._darkSinggleAnimator.StopTrick();
		}
		base.StartCoroutine(this.DelayShowSinggle());
	}

	/// <summary>
	/// Waits boss_down_time so the release_down animation plays before the figures swap back and
	/// the VFX is destroyed.
	/// </summary>
	private IEnumerator DelayShowSinggle()
	{
		yield return new WaitForSeconds(boss_down_time);
		if (this._darkSinggleAnimator != null)
		{
			UnityEngine.Object.Destroy(this.singgleVFXObj);
			this._darkSinggleAnimator.gameObject.SetActive(false);
		}
		if (this._singgleAnimator != null)
		{
			this._singgleAnimator.gameObject.SetActive(true);
			this.Idle();
		}
		yield break;
	}
}
