/*
 * Hooks uploadButton so each click writes a debug line and asks LogManager's singleton to upload
 * the logs.
 */
using Lorvelin.Logs;
using UnityEngine;
using UnityEngine.UI;

public class UploadDemo : MonoBehaviour {
    
    public Button uploadButton;

	void Start () {
        uploadButton.onClick.AddListener(UploadContent);
	}
	
	void Update () {
	
	}

    void UploadContent()
    {
        Debug.Log("start upload logs");
        LogManager.Instance.OnUploadLogButton();
    }
}
