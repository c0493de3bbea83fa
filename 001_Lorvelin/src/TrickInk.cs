/*
 * An ink-splash trick: when cast it spawns a top and a bottom ink prefab under the manager, and
 * each one plays for trickLength through its TrickInkVFXCtrl. trickObjs keeps every spawned object
 * so that DestroyTrick can remove the ink before it finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrickInk : Trick
{
	private const float trickLenghtAdjust = 0.5f;

	private List<GameObject> trickObjs = new List<GameObject> ();

	public override void InitTrick(TrickManager manager)
	{
		base.InitTrick(manager);

		isContinuous = false;
	}

	public override void DestroyTrick()
	{
		base.DestroyTrick();

		// Destroys the ink objects from the end of the list, then empties it so the next cast
		// starts from zero.
		for (int i = trickObjs.Count - 1; i >= 0; i--) 
		{
			UnityEngine.Object.Destroy(trickObjs[i]);
		}

		trickObjs.Clear ();
	}



	public override void InterruptTrick()
	{
		base.InterruptTrick();

		DestroyTrick();
	}

	protected override void CastTrick()
	{
		AudioManager.Instance.PlaySFX("SFX_Trick_Splash");
		base.CastTrick();
		GameObject ink;
		// The top and bottom prefabs are handled the same way; both are tracked in trickObjs.
		ink = GameObject.Instantiate(trickManager.inkTopPrefab);
		ink.transform.SetParent(trickManager.transform);
		if (ink != null) 
		{
			TrickInkVFXCtrl script = ink.GetComponent<TrickInkVFXCtrl>();
			script.Play (trickManager.trickLength);
		}
		trickObjs.Add (ink);


		ink = GameObject.Instantiate(trickManager.inkBottomPrefab);
		ink.transform.SetParent(trickManager.transform);
		if (ink != null) 
		{
			TrickInkVFXCtrl script = ink.GetComponent<TrickInkVFXCtrl>();
			script.Play (trickManager.trickLength);
		}
		trickObjs.Add (ink);
	}
}
