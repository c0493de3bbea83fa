/*
 * Shows a message in a popup: Open and PopUpMessage activate the popup object when needed and set
 * its text, and Close deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupController : MonoBehaviour {

    public GameObject obj;

    public Text text;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void Open(string message)
    {
        if( this.obj.activeInHierarchy == false)
            this.obj.SetActive(true);

       this.text.text = message;
    }

    public void PopUpMessage(string message)
    {
        this.Open(message);
    }

    public void Close()
    {
        this.obj.SetActive(false);
    }
}
