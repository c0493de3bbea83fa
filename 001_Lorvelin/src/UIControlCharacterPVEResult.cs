/*
 * Spawns the character for the PVE result screen from the first entry of the shared in-battle list
 * and plays its win or lose animation. InitPlay must run first: it clears the battle's character
 * and skill, loads one of two resource paths depending on the outcome, and caches the animator
 * controller that PlayWin and PlayLose use.
 */
using System;
using UnityEngine;

public class UIControlCharacterPVEResult : MonoBehaviour
{
	[HideInInspector]
	public UILorvelinAnimatorCtrl characterAnimCtrl;

	[HideInInspector]
	public GameObject lorvelinCharacterObj;

	private readonly Vector3 _characterPos = new Vector3(-7f, 4f, -100f);

	private readonly Vector3 _characterScale = new Vector3(140f, 140f, 1f);

	public void InitPlay(bool isWin)
	{
		UnityEngine.Object original;
		MonoSingleton<LorvelinInBattle>.instance.uidobbleInBattle.ClearLorvelinAndSkill();
		// A win loads the artAsset path and a loss the uniSklt path; both branches return early on
		// an empty list and leave the fields as they were.
		if (isWin)
		{
			if (MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleList.Count <= 0)
			{
				return;
			}
			original = Resources.Load(MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleList[0].property.artAsset);
		}
		else
		{
			if (MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleList.Count <= 0)
			{
				return;
			}
			original = Resources.Load(MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleList[0].property.uniSklt);
		}
		// If Resources.Load finds nothing, no object is spawned and characterAnimCtrl keeps its
		// earlier value.
		if (original != null)
		{
			this.lorvelinCharacterObj = (UnityEngine.Object.Instantiate(original) as GameObject);
			this.lorvelinCharacterObj.transform.parent = base.gameObject.transform;
			this.lorvelinCharacterObj.transform.localPosition = this._characterPos;
			// Keeps only the sign of the prefab's z scale, so a mirrored prefab stays mirrored: z
			// 2.5 becomes 1 and z -0.5 becomes -1.
			this.lorvelinCharacterObj.transform.localScale = new Vector3(this._characterScale.x, this._characterScale.y, Mathf.Sign(this.lorvelinCharacterObj.transform.localScale.z));
			LorvelinOutline component = this.lorvelinCharacterObj.GetComponent<LorvelinOutline>();
			if (component != null)
			{
				component.UseOutline = false;
			}
			this.characterAnimCtrl = this.lorvelinCharacterObj.GetComponent<UILorvelinAnimatorCtrl>();
		}
	}

	public void PlayWin()
	{
		if (this.characterAnimCtrl != null)
		{
			this.characterAnimCtrl.Win();
		}
	}

	public void PlayLose()
	{
		if (this.characterAnimCtrl != null)
		{
			this.characterAnimCtrl.Loose();
		}
	}

	public void StopPlay()
	{
	}

	public void DestroyPlay()
	{
	}
}
