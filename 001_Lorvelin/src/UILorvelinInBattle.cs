/*
 * Builds and tears down the battle UI for Lorvelin characters, their skill buttons and the boss
 * models, and plays a gamble multiplier effect. When BattleManager raises onGameStarted,
 * StartLorvelinInBattle spawns objects from lorvelinInBattle's lists and then starts that
 * component. While its state is RUNING, Update polls every skill control each frame. Spawned
 * objects are kept in lists so ClearLorvelinAndSkill, also run from OnDisable, can destroy them.
 * SetGambleText stores a wait time and mode that the mask, text and coin animations read later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILorvelinInBattle : MonoBehaviour
{
	/// <summary>
	/// Anchored positions for passive skill buttons, used in order for each character; passive
	/// skills beyond its count get no button.
	/// </summary>
	public List<Vector3> passiveSkillPosList;
		
	[SerializeField]
	LorvelinInBattle lorvelinInBattle;

	[SerializeField]
	GameObject lorvelinSkillPrefab;

	[SerializeField]
	GameObject bossSkillPrefab;
	[SerializeField]
	public GameObject bossSkillContainer;
	[SerializeField]
	public GameObject lorvelinSkillContainer;
	[SerializeField]
	public UILorvelinCharacterInBattle lorvelinCharacterContainer;

	[SerializeField]
	GameObject rootNodeCharacter;
	[SerializeField]
	GameObject rootNodeBoss;
	public ParticleSystem lorvelinSkillFullyChargedVFX;
	public ParticleSystem lorvelinSkillBurstVFX;
	public ParticleSystem singgleSkillFullyChargedVFX;

	[HideInInspector]
	public List<GameObject>  lorvelinSkillList = new List<GameObject>();
	[HideInInspector]
	public List<UILorvelinSkillInBattle> lorvelinSkillCtrlList = new List<UILorvelinSkillInBattle>();
	/// <summary>
	/// Holds three objects per activated boss (its skill button and both boss models), so clearing
	/// removes the models too.
	/// </summary>
	List<GameObject> bossSkillGOList = new List<GameObject>();
	[HideInInspector]
	public List<GameObject> lorvelinCharacterList = new List<GameObject>();
	[HideInInspector]
	public List<UILorvelinCharacterInBattle> lorvelinCharacterCtrlList = new List<UILorvelinCharacterInBattle>();

	[SerializeField]
	private Text gambleText;
	[SerializeField]
	private Image gambleBlackMask;

	readonly string POWER_SPRITE_SET = "PowerIcon";
	SpriteSet _PowerSpriteSet;

	/// <summary>
	/// Shared gamble state, written by SetGambleText and read by the gamble coroutines and
	/// DesappearCoin.
	/// </summary>
	private float gambleWaitTime;
	private bool isAddition;
	void Awake () 
	{
		_PowerSpriteSet = Resources.Load<SpriteSet>(POWER_SPRITE_SET);
		// Generation runs on every game-start event raised while this object exists.
		BattleManager.Instance.onGameStarted += StartLorvelinInBattle; 
	}

	void Update () 
	{
		if(lorvelinInBattle.lorvelinInBattleState == LorvelinInBattle.ELorvelinInBattleState.RUNING)
		{
			foreach(var item in lorvelinSkillCtrlList)
			{
				item.UpdateState();
			}
		}
	}

	void OnDisable()
	{
		// Everything spawned is destroyed here, so after re-enabling nothing shows until
		// StartLorvelinInBattle runs again.
		ClearLorvelinAndSkill();
	}

	public void StartLorvelinInBattle()
	{
		// Buttons and models are built before the battle component is started.
		GenerateLorvelinAndSkill();
		lorvelinInBattle.StartLorvelinInBattle();
	}

	void GenerateLorvelinAndSkill()
	{
		// The container is only activated inside this loop, so it stays as it was when there are
		// no bosses. Each boss overwrites the animators handed to uiBossInBattle, so with several
		// bosses the last one's models are the ones driven.
		foreach(var item in lorvelinInBattle.bossActivatedList)
		{	
			bossSkillContainer.SetActive(true);
			var bossSkillGO = (GameObject)Instantiate(bossSkillPrefab);
			bossSkillGO.transform.SetParent(bossSkillContainer.transform);
			bossSkillGO.transform.localPosition = Vector3.zero;
			bossSkillGO.transform.localScale = Vector3.one;
			bossSkillGOList.Add(bossSkillGO);

			var prefabGO = Resources.Load("SINGGLE") as GameObject;
			var singgleGO = (GameObject)Instantiate(prefabGO);
			singgleGO.transform.SetParent(rootNodeBoss.transform);
			singgleGO.transform.localPosition = Vector3.zero;
			bossSkillGOList.Add(singgleGO);

			UIBossAnimatorCtrl singgleAnimator = singgleGO.GetComponent<UIBossAnimatorCtrl>();
			BattleManager.Instance.trickManager.uiBossInBattle.SinggleAnimator = singgleAnimator;

			var prefabGO1 = Resources.Load("Dark_SINGGLE") as GameObject;
			var DarkSinggleGO = (GameObject)Instantiate(prefabGO1);
			DarkSinggleGO.transform.SetParent(rootNodeBoss.transform);
			DarkSinggleGO.transform.localPosition = new Vector3(0, 0.56f, 0);
			bossSkillGOList.Add(DarkSinggleGO);

			UIBossAnimatorCtrl DarkSinggleAnimator = DarkSinggleGO.GetComponent<UIBossAnimatorCtrl>();
			BattleManager.Instance.trickManager.uiBossInBattle.DarkSinggleAnimator = DarkSinggleAnimator;
			// The dark model starts hidden, 0.56 above the boss root.
			DarkSinggleGO.gameObject.SetActive(false);
		}
        
		foreach(var item in lorvelinInBattle.lorvelinInBattleList)
		{
			LorvelinOutline lorvelinOutLine = null;
            
            // If no resource exists at uniSklt, no character is spawned and this character's
            // skills get a null outline.
            var lorvelinSkeleton = Resources.Load(item.property.uniSklt);
			if(lorvelinSkeleton != null)
			{
				var lorvelinSkeletonGO = Instantiate(lorvelinSkeleton) as GameObject;
				lorvelinSkeletonGO.transform.SetParent(rootNodeCharacter.transform);
				lorvelinSkeletonGO.transform.localPosition = Vector3.zero;
				// x and y become 1 while the prefab's z direction is kept, e.g. z = -2 becomes -1.
				lorvelinSkeletonGO.transform.localScale = new Vector3(1, 1, Mathf.Sign(lorvelinSkeletonGO.transform.localScale.z));
				lorvelinCharacterList.Add(lorvelinSkeletonGO);

				var animatorCtrl = lorvelinSkeletonGO.GetComponent<UILorvelinAnimatorCtrl>();
				lorvelinOutLine = lorvelinSkeletonGO.GetComponent<LorvelinOutline>();
				if(animatorCtrl != null)
				{
					// Each character with an animator controller replaces the previous one, so the
					// last such character is kept.
					lorvelinCharacterContainer.animatorCtrl = animatorCtrl;
				}
			}

			// Reset per character, so every character's passives start again at the first
			// position.
			int passiveIndex = 0;
			foreach(var skill in item.equipedSkill)
			{   
				if(skill.CurrSkillType == LorvelinSkill.ESkillType.ACTIVE)
				{
					var lorvelinSkill = Instantiate(lorvelinSkillPrefab) as GameObject; 
					lorvelinSkill.transform.SetParent(lorvelinSkillContainer.transform);
					lorvelinSkill.transform.localPosition = Vector3.zero;
					lorvelinSkill.transform.localScale = Vector3.one;
					lorvelinSkillList.Add(lorvelinSkill);

					UILorvelinSkillInBattle lorvelinSkillCtrl = lorvelinSkill.GetComponent<UILorvelinSkillInBattle>();
					lorvelinSkillCtrl.InitData(skill, this, lorvelinOutLine);
					lorvelinSkillCtrlList.Add(lorvelinSkillCtrl);
				}

				if(skill.CurrSkillType == LorvelinSkill.ESkillType.PASSIVE)
				{
					// With two positions and three passive skills, the third passive is skipped.
					if(passiveIndex < passiveSkillPosList.Count)
					{
						var lorvelinSkill = Instantiate(lorvelinSkillPrefab) as GameObject; 
						lorvelinSkill.transform.SetParent(lorvelinSkillContainer.transform);
						// Passive buttons are 110 by 110 at their slot and also get the power
						// sprite set; active buttons sit at the container origin.
						lorvelinSkill.GetComponent<RectTransform>().sizeDelta = new Vector2(110f,110f);
						lorvelinSkill.GetComponent<RectTransform>().anchoredPosition = passiveSkillPosList[passiveIndex];
						passiveIndex++;
						lorvelinSkill.transform.localScale = Vector3.one;
						lorvelinSkillList.Add(lorvelinSkill);

						UILorvelinSkillInBattle lorvelinSkillCtrl = lorvelinSkill.GetComponent<UILorvelinSkillInBattle>();
						lorvelinSkillCtrl.powerSpriteSet = _PowerSpriteSet;
						lorvelinSkillCtrl.InitData(skill, this, lorvelinOutLine);
						lorvelinSkillCtrlList.Add(lorvelinSkillCtrl);

					}

				}
			}
		}
	}

	public void ClearLorvelinAndSkill()
	{
		foreach(var item in bossSkillGOList)
		{
			Destroy(item);
		}
		bossSkillGOList.Clear();

		foreach(var item in lorvelinSkillList)
		{
			Destroy(item);
		}
		lorvelinSkillList.Clear();

		foreach(var item in lorvelinCharacterList)
		{
			Destroy(item);
		}
		lorvelinCharacterList.Clear();

		// This list is only emptied here; the character objects were destroyed in the loop above.
		lorvelinCharacterCtrlList.Clear();
		lorvelinSkillCtrlList.Clear();

        // Stops the gamble coroutines on this component; tweens they have already started are not
        // affected.
        StopAllCoroutines();
	}

	public void DisableActiveSkill(){
		if(lorvelinSkillList.Count > 0){
			// Acts on the first button created, which is the first character's first active or
			// passive skill.
			UILorvelinSkillInBattle lorvelinSkillCtrl = lorvelinSkillList [0].GetComponent<UILorvelinSkillInBattle> ();
			if (lorvelinSkillCtrl != null) {
				lorvelinSkillCtrl.DisableButtonClick ();
			}
		}
	}

	public bool CanSilenceSkill()
	{
		// Counts the button objects, not the control list; both lists grow together in
		// GenerateLorvelinAndSkill and are cleared together.
		return (lorvelinSkillList.Count > 0);
	}

	public void SilenceSkill()
	{
		// Needs CanSilenceSkill to be true first, since index 0 is read without a check.
		lorvelinSkillCtrlList[0].SilenceSkill();
	}

	public void RelieveSilenceSkill()
	{
		lorvelinSkillCtrlList[0].RelieveSilenceSkill();
	}

    //賭博視覺效果
    public void SetGambleText(string factor,float time,bool isAdd) 
    {
        gambleWaitTime = time;
        isAddition = isAdd;
        // The mask runs in both modes; the text only pops in addition mode, e.g. factor "3" shows
        // "X3!!".
        StartCoroutine(DelayShowGambleMask());
        if (isAddition)
        {
            gambleText.text = "X" + factor + "!!";
            StartCoroutine(DelayShowGambleText());
        }
        else
        {
            gambleText.text = null; 
        }
    }

    public void DeleteGambleText()
    {
        gambleText.text = null;
        gambleText.GetComponent<CanvasGroup>().alpha = 0;
    }

    IEnumerator DelayShowGambleText() //倍率飄字
    {
        // The text pops 0.5 s before the mask starts fading out, e.g. time 2 pops at 1.5 s,
        // shrinking from 2 to 1 over 0.5 s while fading in over 0.3 s.
        yield return new WaitForSeconds(gambleWaitTime - .5f);
        var tempRT = gambleText.GetComponent<RectTransform>();
        if (tempRT != null)
        {
            tempRT.localScale = new Vector3(2f, 2f, 2f);
        }
        LeanTween.alphaCanvas(gambleText.GetComponent<CanvasGroup>(), 1.0f, .3f);
        LeanTween.scale(gambleText.gameObject, Vector3.one, 0.5f);
    }

    IEnumerator DelayShowGambleMask()//黑幕
    {

        gambleBlackMask.gameObject.SetActive(true);
        // The fade-in starts one frame after the mask is activated.
        yield return null;
        LeanTween.alphaCanvas(gambleBlackMask.GetComponent<CanvasGroup>(), 1.0f, .5f);
        // The mask stays up for gambleWaitTime after the fade-in starts, then fades over 0.5 s and
        // is hidden at 0.6 s, after that fade ends.
        yield return new WaitForSeconds(gambleWaitTime);
        LeanTween.alphaCanvas(gambleBlackMask.GetComponent<CanvasGroup>(), 0f, .5f);
        yield return new WaitForSeconds(.6f);
        gambleBlackMask.gameObject.SetActive(false);
    }

    public void DesappearCoin(Transform coin) //飄出的加倍金幣
    {
        // In non-addition mode the coin waits the full gamble time before fading; in addition mode
        // it fades at once, over 0.3 s while growing to 1.5 over 0.4 s.
        if (!isAddition)
        {
            StartCoroutine(DelayDisappearCoin(coin));
        }
        else
        {
            LeanTween.alpha(coin.gameObject, 0, .3f);
            LeanTween.scale(coin.gameObject, new Vector3(1.5f, 1.5f, 1.5f), .4f);
        }
    }

    IEnumerator DelayDisappearCoin(Transform coin)
    {
        yield return new WaitForSeconds(gambleWaitTime);
        LeanTween.alpha (coin.gameObject, 0, .3f); 
        LeanTween.scale(coin.gameObject, new Vector3(1.5f, 1.5f, 1.5f), .4f);
    }

    public void DisappearGambleText() //加倍文字消失
    {
        // Reverses the pop from DelayShowGambleText, fading out while growing back to scale 2.
        LeanTween.alphaCanvas(gambleText.GetComponent<CanvasGroup>(), 0, .3f);
        LeanTween.scale(gambleText.gameObject, new Vector3(2f, 2f, 2f), .3f);
    }
}
