/*
 * Dialog with close and OK buttons; each button plays its own sound effect and destroys the
 * dialog, with no other result.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogDailySoloPrompt : MonoBehaviour
{
	[SerializeField]
	private Button _btnClose;

	[SerializeField]
	private Button _btnOk;

	private void Start()
	{
		_btnClose.onClick.AddListener(OnClickClose);
		_btnOk.onClick.AddListener(OnClickOK);
	}

	private void Update()
	{
	}

	private void OnClickClose()
	{
		AudioManager.Instance.PlaySFX("SFX_Back");
		Object.Destroy(base.gameObject);
	}

	private void OnClickOK()
	{
		AudioManager.Instance.PlaySFX("SFX_Ok");
		Object.Destroy(base.gameObject);
	}
}
