/*
 * Singleton that spawns text, image and combo hint prefabs as its children and positions them. It
 * starts each hint's own animation and records it in a shared list. Before a hint is added, every
 * "aside" hint already listed is tweened 150 units upward, so earlier aside hints stack above
 * newer ones. Each spawn also starts a coroutine that waits the hint's pop-up, duration and fade
 * times combined, removes it from the list, updates hasHint, and destroys it one frame later.
 */
using DoozyUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GlobalUIHint : MonoSingleton<GlobalUIHint>
{
	#region attribute
	/// <summary>
	/// Tracks whether the list holds any hint. Enqueue sets it and DelaySetQueue recomputes it
	/// after each removal; OrderTheQueue skips all work while it is false.
	/// </summary>
	public bool hasHint { get; private set; }
	#endregion

	[SerializeField] private GameObject textHintObject = null;
	[SerializeField] private GameObject imageHintObject = null;
	[SerializeField] private GameObject comboHintObject = null;

    private List<GlobalItemHint> hintQueue = new List<GlobalItemHint>();

    public enum EHintTextPos
    {
        TOP, CENTER, BOTTOM
    }

    #region external command

    // hint using text component
    public void ShowTextHint(string text, float duration = 2f, int line = 1, EHintTextPos posType = EHintTextPos.CENTER, float popupTime = 0.5f, float fadeOutTime = 1.5f, bool isAside = false)
    {
        GameObject instance = GameObject.Instantiate(textHintObject);
        instance.transform.SetParent(transform);
        // The parent is set first, so localPosition is measured from this object.
        instance.transform.localPosition = CalculateWithPosType(posType);

        GlobalTextHint hint = instance.GetComponent<GlobalTextHint>();
        if (hint != null)
        {
            hint.SetLine(line);
            hint.ShowTextHint(text, popupTime, duration, fadeOutTime);
            // isAside is set before Enqueue, yet OrderTheQueue runs before the add, so a new hint
            // is never moved on its own arrival, only when later hints come in.
            hint.isAside = isAside;
            Enqueue(hint);
        }

        // The lifetime matches the hint's animation: with the defaults, 0.5 + 2 + 1.5 = 4 seconds
        // before removal.
        DequeueByTime(instance.GetComponent<GlobalItemHint>(), popupTime + duration + fadeOutTime);
    }

    public void ShowTextHint(string text, Color textColor, float duration = 2f, int line = 1, EHintTextPos posType = EHintTextPos.CENTER, float popupTime = 0.5f, float fadeOutTime = 1.5f, bool isAside = false)
    {
        GameObject instance = GameObject.Instantiate(textHintObject);
        instance.transform.SetParent(transform);
        instance.transform.localPosition = CalculateWithPosType(posType);

        GlobalTextHint hint = instance.GetComponent<GlobalTextHint>();
        if (hint != null)
        {
            hint.SetLine(line);
            // The coloured hint is shown at the default font size of 120, since no size is passed.
            hint.ShowTextHint(text, popupTime, duration, fadeOutTime, textColor);
            hint.isAside = isAside;
            Enqueue(hint);
        }

        DequeueByTime(instance.GetComponent<GlobalItemHint>(), popupTime + duration + fadeOutTime);
    }

    // hint using picture 
    public void ShowImageHint(EComboHintType hintType, Vector3 pos, float popupTime = 0.3f, float duration = 1f, float fadeOutTime = 0.5f, bool isAside = false)
    {
        GameObject instance = GameObject.Instantiate(imageHintObject);
        instance.transform.SetParent(transform);
        // Image hints take an explicit local position instead of a TOP/CENTER/BOTTOM slot.
        instance.transform.localPosition = pos;

        GlobalImageHint hint = instance.GetComponent<GlobalImageHint>();
        if (hint != null)
        {
            hint.ShowImageHint(hintType, popupTime, duration, fadeOutTime);
            hint.isAside = isAside;
            Enqueue(hint);
        }

        // With defaults the image hint lives 0.3 + 1 + 0.5 = 1.8 seconds.
        DequeueByTime(instance.GetComponent<GlobalItemHint>(), popupTime + duration + fadeOutTime);
    }

    // hint for combo skill
    public void ShowComboHint(EComboHintType hintType, Sprite icon, EHintTextPos posType = EHintTextPos.CENTER, float popupTime = 0.3f, float duration = 1f, float fadeOutTime = 0.5f, 
        int countLeft = 5, bool isAside = false)
    {
        GameObject instance = GameObject.Instantiate(comboHintObject);
        instance.transform.SetParent(transform);
        instance.transform.localPosition = CalculateWithPosType(posType);

        GlobalComboHint hint = instance.GetComponent<GlobalComboHint>();
        if (hint != null)
        {
            hint.ShowComboHint(hintType, icon, popupTime, duration, fadeOutTime, countLeft);
            hint.isAside = isAside;
            Enqueue(hint);
        }

        DequeueByTime(instance.GetComponent<GlobalItemHint>(), popupTime + duration + fadeOutTime);
    }
    #endregion

    private Vector3 CalculateWithPosType(EHintTextPos posType)
    {
        switch (posType)
        {
            // Offsets are local to this object. The default arm only applies to values outside the
            // three named members.
            case EHintTextPos.TOP: return new Vector3(0f, 570f, 0);
            case EHintTextPos.CENTER: return new Vector3(0f, -75f, 0);
            case EHintTextPos.BOTTOM: return new Vector3(0f, -820f, 0);
            default: return new Vector3(0f, -20f, 0);
        }
    }

    private void Enqueue(GlobalItemHint newItem)
    {
        // Shifting happens before the add, so only hints already on screen move up.
        OrderTheQueue();
        hasHint = true;

        hintQueue.Add(newItem);
    }

    private void OrderTheQueue()
    {
        if (hasHint)
        {
            int count = 0;
            // count rises only for aside hints, so their start delays stagger by 0.1 s each. With
            // two aside hints at y = -75, the first starts after 0.1 s and the second after 0.2 s,
            // both ending at y = 75.
            for (int i = 0; i < hintQueue.Count; i++)
            {
                if (hintQueue[i].isAside)
                {
                    RectTransform ltransform = hintQueue[i].gameObject.GetComponent<RectTransform>();
                    if (ltransform != null)
                    {
                        count++;
                        Vector3 newPos = new Vector3(ltransform.localPosition.x, ltransform.localPosition.y + 150f, ltransform.localPosition.z);
                        LeanTween.move(ltransform, newPos, 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(count * 0.1f);
                    }
                }
            }
        }
    }

    private void DequeueByTime(GlobalItemHint hint, float time)
    {
        StartCoroutine(DelaySetQueue(hint, time));
    }

    private IEnumerator DelaySetQueue(GlobalItemHint hint, float time)
    {
        yield return new WaitForSeconds(time);
        // The list entry is removed when the full animation time has passed, and hasHint is then
        // recomputed from what remains.
        hintQueue.Remove(hint);
        if (hintQueue.Count == 0)
        {
            hasHint = false;
        }
        else
        {
            hasHint = true;
        }

        yield return null;
        // The object is destroyed one frame after it leaves the list.
        Destroy(hint.gameObject);
    }
}
