/*
 * Renders one battle skill button. Each UpdateState call reads the LorvelinSkill's type, cast type
 * and state, then sets the charge bar, cast bar, ready label, count text, outline progress,
 * outline blink, two particle effects and whether the button can be clicked. Passive skills get
 * only a static icon, and active skills in SILENCE or CHAOS state are left as the last update drew
 * them. The cast-type handlers share the isBlinking and isAudioPlayed latches, so the cue sound
 * and blink start once per ready period, and the first CASTING update starts a coroutine that
 * shrinks the cast bar before bringing the charge bar back. Clicks go to the character container
 * and then the skill, and the silence calls save and restore the button's clickable state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives one skill button from its LorvelinSkill each time UpdateState is called; InitData must run
/// first, since every update path reads lorvelinSkill and the cached cooldown values.
/// </summary>
public class UILorvelinSkillInBattle : MonoBehaviour
{
	/// <summary>
	/// Full width of the charge and cast bars.
	/// </summary>
	private const float maxWidth = 127f;

	[SerializeField]
	private Image imgIconBg;

	[SerializeField]
	private Image imgIcon;

	[SerializeField]
	private Button skillButton;

	[SerializeField]
	private Text skillReady;

	[SerializeField]
	private GameObject cooldownBar;

	[SerializeField]
	private Image fillChargeImage;

	[SerializeField]
	private Image fillCastImage;

	[SerializeField]
	private Image outline;

	[SerializeField]
	public GameObject skillCountGO;

	[SerializeField]
	public Text skillCountText;

	[HideInInspector]
	public SpriteSet powerSpriteSet;

	[Header("Debug")]
	public GameObject DebugInfo;

	public Text debugTxtState;

	public Text debugTxtcooldown;

	public Text debugTxtBlock;

	public Text debugTxtCastDuration;

	public Text debugTxtCastCooldown;

	public Text debugTxtCastNumber;

	public Text debugTxtCastEnergy;

	[SerializeField]
	private bool isDebug;

	private UILorvelinCharacterInBattle characterInBattle;

	private LorvelinOutline lorvelinOutline;

	private ParticleSystem lorvelinSkillFullyChargedVFX;

	private ParticleSystem lorvelinSkillBurstFX;

	private LorvelinSkill lorvelinSkill;

	private Sprite skillIcon;

	/// <summary>
	/// Copied from SkillProperty in InitData and used as divisors for the bar fractions.
	/// </summary>
	private float cooldown;

	private float castDuration;

	private float castCooldown;

	/// <summary>
	/// Last computed charge bar width; the energy handler compares it with maxWidth to decide when
	/// to play the cue sound.
	/// </summary>
	private float width;

	/// <summary>
	/// Bar height, read once from fillChargeImage in InitData and reused for every resize so that
	/// only the width changes.
	/// </summary>
	private float height;

	/// <summary>
	/// Id of the looping outline tween, kept so that StopOutlineBlink and OnDestroy can cancel it.
	/// </summary>
	private int uniqueId;

	/// <summary>
	/// True while the ping-pong tween runs. It stops a second tween from starting and tells the
	/// CASTING branches to start the shrink coroutine.
	/// </summary>
	private bool isBlinking;

	/// <summary>
	/// Latch that limits the cue sound to one play until a branch clears it.
	/// </summary>
	private bool isAudioPlayed;

	/// <summary>
	/// Clickable state saved by SilenceSkill and put back by RelieveSilenceSkill.
	/// </summary>
	private bool preButtonState;

	public LorvelinSkill TheLorvelinSkill => lorvelinSkill;

	private void Start()
	{
		// Start overwrites the inspector value, so the debug panel stays hidden unless isDebug is
		// set after Start.
		isDebug = false;
	}

	private void Update()
	{
		// Runs every frame, apart from UpdateState. With isDebug on, the panel reads
		// lorvelinSkill, so InitData must run before that frame.
		DebugInfo.SetActive(isDebug);
		if (isDebug)
		{
			debugTxtState.text = "State: " + lorvelinSkill.CurrSkillState;
			debugTxtcooldown.text = "Cooldown: " + lorvelinSkill.CooldownCounter;
			debugTxtBlock.text = "Block: " + lorvelinSkill.BlockCounter;
			debugTxtCastDuration.text = "Duration: " + lorvelinSkill.CastDurationCounter;
			debugTxtCastCooldown.text = "Cast Cooldown: " + lorvelinSkill.CastCooldownCounter;
			debugTxtCastNumber.text = "Number: " + lorvelinSkill.CastNumberCounter;
			debugTxtCastEnergy.text = "Energy: " + lorvelinSkill.CastEnergyCounter;
		}
	}

	private void OnDestroy()
	{
		// Stops the shrink coroutine and cancels the blink tween by its stored id, so neither
		// keeps touching the images after destruction.
		StopAllCoroutines();
		LeanTween.cancel(uniqueId);
	}

	public void UpdateState()
	{
		if (lorvelinSkill.CurrSkillType == LorvelinSkill.ESkillType.PASSIVE)
		{
			UpdatePassivePower();
		}
		else
		{
			// Skill types other than PASSIVE and ACTIVE are ignored. SILENCE and CHAOS return
			// before any visual changes, so the button keeps the state SilenceSkill gave it.
			if (lorvelinSkill.CurrSkillType != LorvelinSkill.ESkillType.ACTIVE || lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.SILENCE || lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.CHAOS)
			{
				return;
			}
			UpdateActivePower();
		}
	}

	private void UpdatePassivePower()
	{
	}

	private void UpdateActivePower()
	{
		// The button is disabled on every update and re-enabled only by a WAITING branch, so it is
		// clickable only in frames where the skill is WAITING. Energy skills also need a charge
		// above zero, and the one-time-use-once handler never re-enables it.
		skillButton.interactable = false;
		// A cast type not listed here leaves the button disabled and changes nothing else.
		switch (lorvelinSkill.SkillCastType)
		{
		case LorvelinSkill.ESkillCastType.NORMAL:
			UpdateActiveNormalPower();
			break;
		case LorvelinSkill.ESkillCastType.ENERGY_CHARGE:
			UpdateActiveEnergyPower();
			break;
		case LorvelinSkill.ESkillCastType.ONE_TIME_USE_ONCE:
			UpdateActiveOneTimeUseOncePower();
			break;
		case LorvelinSkill.ESkillCastType.MANY_TIME_USE_ONCE:
			UpdateActiveManyTimeUseOncePower();
			break;
		case LorvelinSkill.ESkillCastType.CAST_TIME_USE:
			UpdateActiveCastTimeUsePower();
			break;
		case LorvelinSkill.ESkillCastType.CAST_ONE_TIME_USE:
			UpdateActiveCastOneTimeUsePower();
			break;
		}
	}

	private void UpdateActiveNormalPower()
	{
		// The bar appears only once the game mode is PLAYING, and this check repeats on each
		// update until then.
		if (!cooldownBar.gameObject.activeSelf && BattleManager.Instance.currentGameModeEntity.gameModeState == LorvelinGameMode.EGameModeState.PLAYING)
		{
			cooldownBar.gameObject.SetActive(value: true);
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.COOLING)
		{
			// The fill grows as CooldownCounter falls: with cooldown 10 and CooldownCounter 4,
			// width = (1 - 4 / 10) * 127 = 76.2.
			width = (1f - lorvelinSkill.CooldownCounter / cooldown) * maxWidth;
			fillChargeImage.rectTransform.sizeDelta = new Vector2(width, height);
			if (skillReady.gameObject.activeSelf)
			{
				skillReady.gameObject.SetActive(value: false);
			}
			if (lorvelinOutline != null)
			{
				if (!lorvelinOutline.UseOutline)
				{
					lorvelinOutline.UseOutline = true;
				}
				lorvelinOutline.Progress = 1f - lorvelinSkill.CooldownCounter / cooldown;
			}
		}
		else if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.WAITING)
		{
			if (!skillButton.interactable)
			{
				skillButton.interactable = true;
			}
			if (!skillReady.gameObject.activeSelf)
			{
				skillReady.gameObject.SetActive(value: true);
			}
			// Both calls are latched, so calling them on every WAITING update plays the sound and
			// starts the tween only once.
			PlaySkillCueAudio();
			StartOutlineBlink();
			if (fillChargeImage.gameObject.activeSelf)
			{
				fillChargeImage.gameObject.SetActive(value: false);
			}
			if (!fillCastImage.gameObject.activeSelf)
			{
				fillCastImage.gameObject.SetActive(value: true);
			}
			if (lorvelinSkillFullyChargedVFX != null && !lorvelinSkillFullyChargedVFX.isPlaying)
			{
				lorvelinSkillFullyChargedVFX.Play(withChildren: true);
			}
			if (lorvelinSkillBurstFX != null && !lorvelinSkillBurstFX.isPlaying)
			{
				lorvelinSkillBurstFX.Play(withChildren: true);
			}
		}
		else
		{
			// BLOCKING keeps whatever the previous state drew.
			if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.BLOCKING)
			{
				return;
			}
			if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.CASTING)
			{
				if (isAudioPlayed)
				{
					// Clearing the latch lets the cue sound play again the next time the skill
					// reaches WAITING.
					isAudioPlayed = false;
				}
				// StopOutlineBlink below clears isBlinking, so only the first CASTING update after
				// WAITING starts the coroutine. The check must come before that call.
				if (isBlinking)
				{
					StartCoroutine(CoroutineMinusFillCastImage());
				}
				StopOutlineBlink();
				if (lorvelinSkillFullyChargedVFX != null && lorvelinSkillFullyChargedVFX.isPlaying)
				{
					lorvelinSkillFullyChargedVFX.Stop(withChildren: true);
				}
				if (lorvelinSkillBurstFX != null && lorvelinSkillBurstFX.isPlaying)
				{
					lorvelinSkillBurstFX.Stop(withChildren: true);
				}
			}
		}
	}

	private void UpdateActiveEnergyPower()
	{
		if (!cooldownBar.gameObject.activeSelf && BattleManager.Instance.currentGameModeEntity.gameModeState == LorvelinGameMode.EGameModeState.PLAYING)
		{
			cooldownBar.gameObject.SetActive(value: true);
		}
		// The charge bar tracks CastCooldownCounter against castCooldown on every update, whatever
		// the state, while skillCountText shows the stored charges.
		width = (1f - lorvelinSkill.CastCooldownCounter / castCooldown) * maxWidth;
		fillChargeImage.rectTransform.sizeDelta = new Vector2(width, height);
		// Anything within 2 units of full width counts as full. With castCooldown 5 and
		// CastCooldownCounter 0.05, the width is 0.99 * 127 = 125.73, so the cue plays once. Once
		// the width moves further from full, the latch clears for the next fill.
		if (Mathf.Abs(maxWidth - width) <= 2f)
		{
			PlaySkillCueAudio();
		}
		else if (isAudioPlayed)
		{
			isAudioPlayed = false;
		}
		if (lorvelinOutline != null)
		{
			if (!lorvelinOutline.UseOutline)
			{
				lorvelinOutline.UseOutline = true;
			}
			// Outline progress follows the refill only while no charge is stored; while charges
			// remain it keeps its last value.
			if (lorvelinSkill.CastEnergyCounter == 0)
			{
				lorvelinOutline.Progress = 1f - lorvelinSkill.CastCooldownCounter / castCooldown;
			}
		}
		if (!skillCountGO.activeSelf && BattleManager.Instance.currentGameModeEntity.gameModeState == LorvelinGameMode.EGameModeState.PLAYING)
		{
			skillCountGO.SetActive(value: true);
		}
		skillCountText.text = lorvelinSkill.CastEnergyCounter.ToString();
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.COOLING)
		{
			return;
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.WAITING)
		{
			// With all castNumber charges stored, the charge bar is hidden.
			if (lorvelinSkill.CastEnergyCounter == lorvelinSkill.SkillProperty.castNumber)
			{
				fillChargeImage.gameObject.SetActive(value: false);
			}
			if (lorvelinSkill.CastEnergyCounter > 0)
			{
				if (!skillButton.interactable)
				{
					skillButton.interactable = true;
				}
				if (!skillReady.gameObject.activeSelf)
				{
					skillReady.gameObject.SetActive(value: true);
				}
				StartOutlineBlink();
				if (!fillCastImage.gameObject.activeSelf)
				{
					fillCastImage.gameObject.SetActive(value: true);
				}
				if (lorvelinSkillFullyChargedVFX != null && !lorvelinSkillFullyChargedVFX.isPlaying)
				{
					lorvelinSkillFullyChargedVFX.Play(withChildren: true);
				}
				if (lorvelinSkillBurstFX != null && !lorvelinSkillBurstFX.isPlaying)
				{
					lorvelinSkillBurstFX.Play(withChildren: true);
				}
			}
			return;
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.BLOCKING)
		{
			return;
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.CASTING)
		{
			// Spending a charge from a full store brings the charge bar back. The ready visuals
			// stop only when the last charge is spent.
			if (lorvelinSkill.CastEnergyCounter < lorvelinSkill.SkillProperty.castNumber)
			{
				fillChargeImage.gameObject.SetActive(value: true);
			}
			if (lorvelinSkill.CastEnergyCounter == 0)
			{
				if (isBlinking)
				{
					StartCoroutine(CoroutineMinusFillCastImage());
				}
				StopOutlineBlink();
				if (lorvelinSkillFullyChargedVFX != null && lorvelinSkillFullyChargedVFX.isPlaying)
				{
					lorvelinSkillFullyChargedVFX.Stop(withChildren: true);
				}
				if (lorvelinSkillBurstFX != null && lorvelinSkillBurstFX.isPlaying)
				{
					lorvelinSkillBurstFX.Stop(withChildren: true);
				}
				if (skillReady.gameObject.activeSelf)
				{
					skillReady.gameObject.SetActive(value: false);
				}
			}
		}
	}

	private void UpdateActiveOneTimeUseOncePower()
	{
		// This cast type shows no cooldown bar, and nothing here re-enables the button.
		if (cooldownBar.gameObject.activeSelf)
		{
			cooldownBar.gameObject.SetActive(value: false);
		}
	}

	private void UpdateActiveManyTimeUseOncePower()
	{
		if (cooldownBar.gameObject.activeSelf)
		{
			cooldownBar.gameObject.SetActive(value: false);
		}
		if (lorvelinSkill.CastNumberCounter > 0)
		{
			// The count badge, ready label and cue appear only on the first PLAYING update with
			// uses left. After that skillCountGO is active, so only the count text refreshes.
			if (!skillCountGO.activeSelf && BattleManager.Instance.currentGameModeEntity.gameModeState == LorvelinGameMode.EGameModeState.PLAYING)
			{
				if (!skillCountGO.activeSelf)
				{
					skillCountGO.SetActive(value: true);
				}
				if (!skillReady.gameObject.activeSelf)
				{
					skillReady.gameObject.SetActive(value: true);
				}
				PlaySkillCueAudio(2.7f);
			}
			skillCountText.text = lorvelinSkill.CastNumberCounter.ToString();
		}
		else if (skillCountGO.activeSelf)
		{
			skillCountGO.SetActive(value: false);
		}
		if (lorvelinOutline != null)
		{
			if (!lorvelinOutline.UseOutline)
			{
				lorvelinOutline.UseOutline = true;
			}
			// The outline stays full while uses remain and empties at zero.
			if (lorvelinSkill.CastNumberCounter == 0)
			{
				lorvelinOutline.Progress = 0f;
			}
			else
			{
				lorvelinOutline.Progress = 1f;
			}
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.COOLING)
		{
			return;
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.WAITING)
		{
			// WAITING enables the button even when CastNumberCounter is zero; only the effects
			// depend on uses left.
			if (!skillButton.interactable)
			{
				skillButton.interactable = true;
			}
			if (lorvelinSkill.CastNumberCounter > 0)
			{
				if (lorvelinSkillFullyChargedVFX != null && !lorvelinSkillFullyChargedVFX.isPlaying)
				{
					lorvelinSkillFullyChargedVFX.Play(withChildren: true);
				}
				if (lorvelinSkillBurstFX != null && !lorvelinSkillBurstFX.isPlaying)
				{
					lorvelinSkillBurstFX.Play(withChildren: true);
				}
			}
			return;
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.BLOCKING)
		{
			return;
		}
		// The ready visuals end only on a cast that uses up the last use.
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.CASTING && lorvelinSkill.CastNumberCounter == 0)
		{
			if (lorvelinSkillFullyChargedVFX != null && lorvelinSkillFullyChargedVFX.isPlaying)
			{
				lorvelinSkillFullyChargedVFX.Stop(withChildren: true);
			}
			if (lorvelinSkillBurstFX != null && lorvelinSkillBurstFX.isPlaying)
			{
				lorvelinSkillBurstFX.Stop(withChildren: true);
			}
			if (skillReady.gameObject.activeSelf)
			{
				skillReady.gameObject.SetActive(value: false);
			}
		}
	}

	private void UpdateActiveCastTimeUsePower()
	{
		if (!cooldownBar.gameObject.activeSelf && BattleManager.Instance.currentGameModeEntity.gameModeState == LorvelinGameMode.EGameModeState.PLAYING)
		{
			cooldownBar.gameObject.SetActive(value: true);
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.COOLING)
		{
			// The count badge is hidden while cooling and shown again in BLOCKING with the uses
			// remaining.
			if (skillCountGO.activeSelf)
			{
				skillCountGO.SetActive(value: false);
			}
			width = (1f - lorvelinSkill.CooldownCounter / cooldown) * maxWidth;
			fillChargeImage.rectTransform.sizeDelta = new Vector2(width, height);
			if (lorvelinOutline != null)
			{
				if (!lorvelinOutline.UseOutline)
				{
					lorvelinOutline.UseOutline = true;
				}
				lorvelinOutline.Progress = 1f - lorvelinSkill.CooldownCounter / cooldown;
			}
		}
		else if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.WAITING)
		{
			if (!skillButton.interactable)
			{
				skillButton.interactable = true;
			}
			if (!skillReady.gameObject.activeSelf)
			{
				skillReady.gameObject.SetActive(value: true);
			}
			PlaySkillCueAudio();
			StartOutlineBlink();
			if (fillChargeImage.gameObject.activeSelf)
			{
				fillChargeImage.gameObject.SetActive(value: false);
			}
			if (!fillCastImage.gameObject.activeSelf)
			{
				fillCastImage.gameObject.SetActive(value: true);
			}
			if (lorvelinSkillFullyChargedVFX != null && !lorvelinSkillFullyChargedVFX.isPlaying)
			{
				lorvelinSkillFullyChargedVFX.Play(withChildren: true);
			}
			if (lorvelinSkillBurstFX != null && !lorvelinSkillBurstFX.isPlaying)
			{
				lorvelinSkillBurstFX.Play(withChildren: true);
			}
		}
		else
		{
			if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.BLOCKING)
			{
				if (!skillCountGO.activeSelf)
				{
					skillCountGO.SetActive(value: true);
				}
				if (skillReady.gameObject.activeSelf)
				{
					skillReady.gameObject.SetActive(value: false);
				}
				skillCountText.text = lorvelinSkill.CastNumberCounter.ToString();
				return;
			}
			if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.CASTING)
			{
				skillCountText.text = lorvelinSkill.CastNumberCounter.ToString();
				if (skillReady.gameObject.activeSelf)
				{
					skillReady.gameObject.SetActive(value: false);
				}
				// The ready visuals, blink and effects end only when CastNumberCounter reaches
				// zero, so several casts can follow one WAITING period.
				if (lorvelinSkill.CastNumberCounter == 0)
				{
					if (skillCountGO.activeSelf)
					{
						skillCountGO.SetActive(value: false);
					}
					// The latch is cleared here without a check, so the cue can play on the next
					// WAITING.
					isAudioPlayed = false;
					if (isBlinking)
					{
						StartCoroutine(CoroutineMinusFillCastImage());
					}
					StopOutlineBlink();
					if (lorvelinSkillFullyChargedVFX != null && lorvelinSkillFullyChargedVFX.isPlaying)
					{
						lorvelinSkillFullyChargedVFX.Stop(withChildren: true);
					}
					if (lorvelinSkillBurstFX != null && lorvelinSkillBurstFX.isPlaying)
					{
						lorvelinSkillBurstFX.Stop(withChildren: true);
					}
				}
			}
		}
	}

	private void UpdateActiveCastOneTimeUsePower()
	{
		if (!cooldownBar.gameObject.activeSelf && BattleManager.Instance.currentGameModeEntity.gameModeState == LorvelinGameMode.EGameModeState.PLAYING)
		{
			cooldownBar.gameObject.SetActive(value: true);
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.COOLING)
		{
			if (skillCountGO.activeSelf)
			{
				skillCountGO.SetActive(value: false);
			}
			width = (1f - lorvelinSkill.CooldownCounter / cooldown) * maxWidth;
			fillChargeImage.rectTransform.sizeDelta = new Vector2(width, height);
			if (lorvelinOutline != null)
			{
				if (!lorvelinOutline.UseOutline)
				{
					lorvelinOutline.UseOutline = true;
				}
				lorvelinOutline.Progress = 1f - lorvelinSkill.CooldownCounter / cooldown;
			}
			return;
		}
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.WAITING)
		{
			if (!skillButton.interactable)
			{
				skillButton.interactable = true;
			}
			if (!skillReady.gameObject.activeSelf)
			{
				skillReady.gameObject.SetActive(value: true);
			}
			PlaySkillCueAudio();
			StartOutlineBlink();
			if (fillChargeImage.gameObject.activeSelf)
			{
				fillChargeImage.gameObject.SetActive(value: false);
			}
			if (!fillCastImage.gameObject.activeSelf)
			{
				fillCastImage.gameObject.SetActive(value: true);
			}
			if (lorvelinSkillFullyChargedVFX != null && !lorvelinSkillFullyChargedVFX.isPlaying)
			{
				lorvelinSkillFullyChargedVFX.Play(withChildren: true);
			}
			if (lorvelinSkillBurstFX != null && !lorvelinSkillBurstFX.isPlaying)
			{
				lorvelinSkillBurstFX.Play(withChildren: true);
			}
			return;
		}
		// Unlike the other handlers, BLOCKING here also hides the ready label.
		if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.BLOCKING)
		{
			if (skillReady.gameObject.activeSelf)
			{
				skillReady.gameObject.SetActive(value: false);
			}
		}
		else if (lorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.CASTING)
		{
			if (isAudioPlayed)
			{
				isAudioPlayed = false;
			}
			if (isBlinking)
			{
				StartCoroutine(CoroutineMinusFillCastImage());
			}
			StopOutlineBlink();
			if (lorvelinSkillFullyChargedVFX != null && lorvelinSkillFullyChargedVFX.isPlaying)
			{
				lorvelinSkillFullyChargedVFX.Stop(withChildren: true);
			}
			if (lorvelinSkillBurstFX != null && lorvelinSkillBurstFX.isPlaying)
			{
				lorvelinSkillBurstFX.Stop(withChildren: true);
			}
		}
	}

	private void StartOutlineBlink()
	{
		if (!isBlinking)
		{
			// Ping-pongs the outline's CanvasGroup alpha toward 1 every 0.5 s with easing until
			// cancelled. The outline object needs a CanvasGroup component.
			uniqueId = LeanTween.alphaCanvas(outline.GetComponent<CanvasGroup>(), 1f, 0.5f).setLoopPingPong().setEase(LeanTweenType.easeInOutQuad).uniqueId;
			isBlinking = true;
		}
	}

	private void StopOutlineBlink()
	{
		if (isBlinking)
		{
			LeanTween.cancel(uniqueId);
			// After the loop is cancelled, a one-second tween fades alpha to 0 from wherever the
			// pulse stopped.
			LeanTween.alphaCanvas(outline.GetComponent<CanvasGroup>(), 0f, 1f);
			isBlinking = false;
		}
	}

	private IEnumerator CoroutineMinusFillCastImage()
	{
		// With no cast duration, the bar shrinks with elapsed time: at 0.2 s the width is (1 - 0.2
		// / 0.4) * 127 = 63.5, reaching 0 at 0.4 s. The loop runs until more than 0.5 s has
		// passed.
		if (castDuration == 0f)
		{
			float timeCount = 0f;
			while (timeCount <= 0.5f)
			{
				float castImageWidth = (1f - timeCount / 0.4f) * maxWidth;
				fillCastImage.rectTransform.sizeDelta = new Vector2(castImageWidth, height);
				timeCount += Time.deltaTime;
				yield return 0;
			}
		}
		else
		{
			float durationCount = 0f;
			// With a duration, both bars follow CastDurationCounter / castDuration each frame
			// until the skill's counter reaches zero.
			while (lorvelinSkill.CastDurationCounter > 0f)
			{
				durationCount = lorvelinSkill.CastDurationCounter / castDuration * maxWidth;
				fillCastImage.rectTransform.sizeDelta = new Vector2(durationCount, height);
				fillChargeImage.rectTransform.sizeDelta = new Vector2(durationCount, height);
				yield return 0;
			}
		}
		// The charge bar comes back first. The hidden cast bar is reset to full width one frame
		// later, ready for the next cast.
		fillCastImage.gameObject.SetActive(value: false);
		fillChargeImage.gameObject.SetActive(value: true);
		yield return 0;
		fillCastImage.rectTransform.sizeDelta = new Vector2(maxWidth, height);
	}

	private void PlaySkillCueAudio(float delayTime = 0f)
	{
		// Plays at most once until a handler clears isAudioPlayed.
		if (!isAudioPlayed)
		{
			AudioManager.Instance.PlaySFX("SFX_SKILL_TIP");
			isAudioPlayed = true;
		}
	}

	private IEnumerator DelayPlaySkillCueAudio(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		if (!isAudioPlayed)
		{
			AudioManager.Instance.PlaySFX("SFX_SKILL_TIP");
			isAudioPlayed = true;
		}
	}

	/// <summary>
	/// Must run before UpdateState, and for passive skills powerSpriteSet must already be set,
	/// since the icon comes from it by the skill's icon key. The skill's three durations and the
	/// bar height are cached here, so later changes to SkillProperty are not picked up.
	/// </summary>
	public void InitData(LorvelinSkill lorvelinSkill, UILorvelinInBattle uidobbleInBattle, LorvelinOutline lorvelinOutline)
	{
		this.lorvelinSkill = lorvelinSkill;
		characterInBattle = uidobbleInBattle.lorvelinCharacterContainer;
		this.lorvelinOutline = lorvelinOutline;
		lorvelinSkillFullyChargedVFX = uidobbleInBattle.lorvelinSkillFullyChargedVFX;
		lorvelinSkillBurstFX = uidobbleInBattle.lorvelinSkillBurstVFX;
		skillButton.interactable = false;
		if (this.lorvelinSkill.CurrSkillType == LorvelinSkill.ESkillType.ACTIVE)
		{
			if (isDebug)
			{
				DebugInfo.SetActive(value: true);
			}
		}
		else
		{
			DebugInfo.SetActive(value: false);
		}
		skillCountGO.SetActive(value: false);
		if (this.lorvelinSkill.CurrSkillType == LorvelinSkill.ESkillType.PASSIVE)
		{
			imgIconBg.gameObject.SetActive(value: true);
			imgIcon.gameObject.SetActive(value: true);
			skillButton.gameObject.SetActive(value: false);
			// Passive skills show only the icon, and the clickable button is hidden.
			imgIcon.sprite = powerSpriteSet[this.lorvelinSkill.SkillProperty.icon];
		}
		if (this.lorvelinSkill.CurrSkillType == LorvelinSkill.ESkillType.ACTIVE)
		{
			imgIcon.gameObject.SetActive(value: false);
			imgIconBg.gameObject.SetActive(value: false);
		}
		cooldown = this.lorvelinSkill.SkillProperty.cooldown;
		castDuration = this.lorvelinSkill.SkillProperty.castDuration;
		castCooldown = this.lorvelinSkill.SkillProperty.castCooldown;
		height = fillChargeImage.rectTransform.sizeDelta.y;
	}

	public void onClickSkill()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		// The click sound plays first, then the character container's ReleasePower runs, then the
		// skill's OnCastSkill.
		characterInBattle.ReleasePower();
		lorvelinSkill.OnCastSkill();
	}

	public void DisableButtonClick()
	{
		skillButton.interactable = false;
	}

	public bool CanSilenceSkill()
	{
		return lorvelinSkill.CanSilenceSkill();
	}

	public void SilenceSkill()
	{
		// Calls must pair one to one with RelieveSilenceSkill, since a second call would save the
		// already-disabled state.
		preButtonState = skillButton.interactable;
		skillButton.interactable = false;
		lorvelinSkill.SilenceSkill();
	}

	public void RelieveSilenceSkill()
	{
		// Puts back the saved clickable state; the next ACTIVE update disables the button again
		// unless the skill is WAITING.
		skillButton.interactable = preButtonState;
		lorvelinSkill.RelieveSilenceSkill();
	}

	private void OnDisable()
	{
		// Stop and Clear also remove particles already emitted, so no effect is left on screen
		// while the button is disabled.
		if (lorvelinSkill != null && lorvelinSkill.SkillProperty.skillType == LorvelinSkill.ESkillType.ACTIVE)
		{
			if (lorvelinSkillFullyChargedVFX != null)
			{
				lorvelinSkillFullyChargedVFX.Stop(withChildren: true);
				lorvelinSkillFullyChargedVFX.Clear();
			}
			if (lorvelinSkillBurstFX != null)
			{
				lorvelinSkillBurstFX.Stop(withChildren: true);
				lorvelinSkillBurstFX.Clear();
			}
		}
	}
}
