using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ViewGameMode : MonoBehaviour
{
	public LorvelinGameMode lorvelinGameMode;
	protected UIGamePlayControl uiGamePlayControl;

	void Awake ()
	{
		// Must run before the subclass InitView, which reads lorvelinGameMode to choose its mode.
		lorvelinGameMode = gameObject.GetComponent<LorvelinGameMode> ();
		uiGamePlayControl = UIManagerForBattle.Instance.uiGamePlayControl;
		uiGamePlayControl.DeactiveGameplayElements ();
	}

	/// <summary>
	/// Inits the view.
	/// </summary>
	public virtual void InitView ()
	{
		
	}

	/// <summary>
	/// Sets the intro story display.
	/// </summary>
	/// <param name="isStory">If set to <c>true</c> is story.</param>
	public virtual void SetIntroStoryDisplay (bool isStory)
	{
		uiGamePlayControl.CardContainer.SetActive (!isStory);
		uiGamePlayControl.commonPanel.SetActive (!isStory);
		uiGamePlayControl.ForeGroundPanel.SetActive (!isStory);
		uiGamePlayControl.storyModePannel.SetActive (!isStory);
		uiGamePlayControl.lorvelinCharacterContainer.gameObject.SetActive (!isStory); 
		uiGamePlayControl.bossCharacterContainer.gameObject.SetActive (!isStory);

		if (!isStory) {
			// if isStory is false, the elements are showed at last 
			uiGamePlayControl.lorvelinCharacterContainer.JumpIn ();
		}

		// The skill container and fury bar are switched on only after the character's JumpIn, and
		// the fury bar also stays hidden while fury is in the FURY_DESTROYED state.
		uiGamePlayControl.lorvelinSkillContainer.SetActive (!isStory);
		bool furySystemUnlocked = BattleManager.Instance.furyModeController.FuryState != EFuryState.FURY_DESTROYED;
		uiGamePlayControl.furyModeBar.SetActive (!isStory && furySystemUnlocked);
	}
}
