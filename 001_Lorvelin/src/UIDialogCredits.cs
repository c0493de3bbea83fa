/*
 * Plays a credits roll: fades the panel in over 2 seconds, waits 1 second, then scrolls it over
 * 100 seconds to a local Y of its height plus 800 and closes; the close button ends it early.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogCredits : MonoBehaviour
{
	[SerializeField]private CanvasGroup cgPanel;
	[SerializeField]private RectTransform tfPanel;

	[SerializeField]private Button btnClose;

	void Start()
	{
		LeanTween.alphaCanvas(cgPanel, 1.0f, 2.0f).setOnComplete
		(
			()=>
			{
				// Both tweens ignore time scale, so they keep running while Time.timeScale is
				// zero.
				LeanTween.moveLocalY(tfPanel.gameObject, tfPanel.sizeDelta.y + 800f, 100).setDelay(1f).setIgnoreTimeScale(true).setOnComplete
				(
					()=>
					{
						CloseUI();
					}	
				);
			}
		).setIgnoreTimeScale(true);

		btnClose.onClick.AddListener(OnClickClose);
	}

	void Update()
	{
		
	}

	private void OnClickClose()
	{
		CloseUI();
	}

	private void CloseUI()
	{
		// Cancelling first stops the scroll tween's callback from calling CloseUI again.
		LeanTween.cancel(tfPanel.gameObject);
		Destroy(gameObject);
		MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.CREDITS, AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
	}
}
