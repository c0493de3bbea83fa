/*
 * Stores a name in a Text label and reads it back from there.
 */
using UnityEngine;

public class BasicItemContent : MonoBehaviour {

    public UnityEngine.UI.Text text;

	void Awake () {}

    public void SetContent(string name)
    {
        this.text.text = name;
    }

    public string GetName()
    {
        return this.text.text;
    }
}
