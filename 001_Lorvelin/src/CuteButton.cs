/*
 * Gives a UI element that also has a Button press feedback: on press it shrinks to 95% and tints
 * every child Image and Text, on release it plays a decaying scale shake and tweens the recorded
 * colors back, and on click it can flash an overlay. The handlers share the widgetColors map of
 * original colors and the isEnableClick flag, which the click holds off until the overlay has
 * faded out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CuteButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler {

	private Button button;
	[SerializeField] private CanvasGroup onClickOverlayCanvasGroup = null;

	[SerializeField] private float shakeAmplitudeFactor = 1f;
	[SerializeField] private float shakeSpeed = 1f;

	[SerializeField] private Color onClickTintColor = Color.white;

	private bool isEnableClick = true;

	private Dictionary<RectTransform, Color> widgetColors = new Dictionary<RectTransform, Color>();

	private void Start ()
	{
		// Fetched in Start, so until then button is null and the press, shake and click effects
		// are skipped.
		button = GetComponent<Button> ();
	}

	private void Update ()
	{
		
	}




	/// <summary>
	/// Each tween starts when the previous one ends; with both factors at 1 the scale goes to 1.03,
	/// 0.98, 1.01 and 1 over 0.1, 0.08, 0.06 and 0.04 s, and doubling shakeSpeed halves each step.
	/// </summary>
	public void Shake()
	{	
		// Do a small shake
		LeanTween.scale (gameObject, Vector3.one * (1f + shakeAmplitudeFactor * 0.03f), 0.1f / shakeSpeed).setOnComplete (()=>
		{
			
			LeanTween.scale (gameObject, Vector3.one * (1f - shakeAmplitudeFactor * 0.02f), 0.08f / shakeSpeed).setOnComplete (()=>
			{

				LeanTween.scale (gameObject, Vector3.one * (1f + shakeAmplitudeFactor * 0.01f), 0.06f / shakeSpeed).setOnComplete (()=>
				{

					LeanTween.scale (gameObject, Vector3.one * 1f, 0.04f / shakeSpeed);
				});
			});
		});
	}




	public void OnPointerDown (PointerEventData eventData)
	{
		if(button != null && button.interactable && isEnableClick)
		{
			// Shrink a little
			LeanTween.scale (gameObject, Vector3.one * 0.95f, 0.25f);

			// Get all image components in children

			foreach (Image image in GetComponentsInChildren <Image> ())
			{
				// Assigned by indexer, so a repeated press overwrites the entry instead of
				// throwing. The tint is a per-channel product: (1, 0.5, 0.5, 1) times (0.8, 0.8,
				// 0.8, 1) gives (0.8, 0.4, 0.4, 1), and white leaves colors unchanged.
				widgetColors [image.rectTransform] = image.color;
				LeanTween.color (image.rectTransform, image.color * onClickTintColor, 0.25f);
			}

			// Get all text components in children


			foreach (Text text in GetComponentsInChildren <Text> ())
			{
				widgetColors [text.rectTransform] = text.color;
				LeanTween.colorText (text.rectTransform, text.color * onClickTintColor, 0.25f);
			}
		}
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if(button != null && button.interactable && isEnableClick)
		{
			Shake ();

		}

		// Restoring needs only isEnableClick, not an interactable Button, and touches only the
		// widgets recorded on press.
		if (isEnableClick)
		{
			foreach (Image image in GetComponentsInChildren <Image> ())
			{
				if (widgetColors.ContainsKey (image.rectTransform))
				{
					LeanTween.color (image.rectTransform, widgetColors [image.rectTransform], 0.25f);
				}
			}

			foreach (Text text in GetComponentsInChildren <Text> ())
			{
				if (widgetColors.ContainsKey (text.rectTransform))
				{
					LeanTween.colorText (text.rectTransform, widgetColors [text.rectTransform], 0.25f);
				}
			}

			widgetColors.Clear ();
		}
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if(button != null && button.interactable && isEnableClick)
		{
			// With an overlay assigned, clicks stay locked until its fade-out completes, about
			// 0.45 s after the click.
			isEnableClick = false;

			if (onClickOverlayCanvasGroup != null)
			{
				LeanTween.alphaCanvas (onClickOverlayCanvasGroup, 1f, 0.1f).setOnComplete (() => 
				{
					LeanTween.alphaCanvas (onClickOverlayCanvasGroup, 0f, 0.25f).setDelay(0.1f).setOnComplete (() =>
						{
							isEnableClick = true;
						});
				});
			}
			else
			{
				isEnableClick = true;
			}

		}
	}


	public void SimulateClick()
	{
		OnPointerClick (null);
	}

	IEnumerator CoroutineSimulateClick()
	{
		OnPointerClick (null);
		yield return new WaitForSeconds (0.1f);

		OnPointerDown (null);
		yield return new WaitForSeconds (0.1f);

		OnPointerUp (null);
	}
}
