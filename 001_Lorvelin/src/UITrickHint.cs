/*
 * Sets the trick hint's text and relays an animation-finished call to the onTrickHintAnimFinished
 * event when it has subscribers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITrickHint : MonoBehaviour
{
    public Text trickHintText;

    public delegate void OnTrickHintAnimFinished();
    public event OnTrickHintAnimFinished onTrickHintAnimFinished;

    public void SetTrickHintContent(string content)
    {
        trickHintText.text = content;
    }

    private void TrickHintAnimFinished()
    {
        if (onTrickHintAnimFinished != null)
            onTrickHintAnimFinished();
    }
}
