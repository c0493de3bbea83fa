/*
 * A switch-disabling trick: when cast it plays a frozen sound, makes the switch button
 * non-interactable and plays the ice particles. Ending or interrupting the trick restores the
 * button and stops the ice. It reads every reference it uses from the TrickManager in InitTrick,
 * so InitTrick must run before any other call.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrickDisableSwitch : Trick
{
	private GameObject switchButton;
	public ParticleSystem iceControl;
	private GameObject iceImage;

	private Color defaultColor;

	public override void InitTrick(TrickManager manager)
	{
		base.InitTrick(manager);

		isContinuous = false;

		switchButton = manager.SwitchButton;
		iceImage = manager.IceImage;
		iceControl           = manager.iceControl;
		// Particles live 0.8 s longer than the trick. For example, a 6 s trickLength gives them a
		// 6.8 s lifetime.
		iceControl.startLifetime = (trickManager.trickLength + 0.8f);
		iceControl.gameObject.SetActive (false);


		defaultColor = switchButton.GetComponent<Image> ().color;

		iceImage.SetActive(false);
	}

	public override void DestroyTrick()
	{
		base.DestroyTrick();

		switchButton.GetComponent<Button>().interactable = true;
		iceImage.SetActive(false);

		// Passing true stops the child particle systems as well.
		iceControl.Stop (true);
		iceControl.gameObject.SetActive (false);
	}

	public override void InterruptTrick()
	{
		base.InterruptTrick();

		DestroyTrick();
	}

	protected override void CastTrick()
	{
		AudioManager.Instance.PlaySFX ("SFX_FROZEN");
		base.CastTrick();
		switchButton.GetComponent<Button>().interactable = false;
		iceImage.SetActive(false);
		iceControl.gameObject.SetActive (true);
		iceControl.Play (true);
	}

}
