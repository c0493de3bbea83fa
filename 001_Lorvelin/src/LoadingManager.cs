/*
 * Drives a loading overlay whose panel state is reported by isLoading. While the component runs,
 * Update cycles an animated dot suffix after the current message, and UpdateProgress replaces that
 * message. ErrorMessage shows the error text along with a close button, and clicking that button
 * hides both the button and the panel. OnGUI shows the status and error labels only while
 * Debugger.ShowDebug is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoadingManager : MonoSingleton<LoadingManager>
{
    [SerializeField]
    private GameObject loadingPanel = null;

    [SerializeField]
    private Text loadingProgress = null;
    [SerializeField]
    private Text errorMessage = null;
    [SerializeField]
    private Text txtLoading = null;

    [SerializeField]
    private Image imgLoading = null;

    [SerializeField]
    private Button CloseBtn = null;

    [SerializeField]
    private Text _txtLoading2 = null;

    private int index = 0;

    /// <summary>
    /// Format patterns: with message "Loading" the cycle reads "Loading", "Loading.", "Loading..",
    /// "Loading...".
    /// </summary>
    private string[] loadingTexts = new string[] { "{0}", "{0}.", "{0}..", "{0}..." };

    private float lastUpdateTime = -1;

    public bool isLoading
    {
        get
        {
            return loadingPanel.activeSelf;
        }
    }

    private string _message = LocalizationManager.Get("LOC_LOADING");

    private void Start()
    {
        CloseBtn.onClick.AddListener(OnClickCloseBtn);
        lastUpdateTime = Time.realtimeSinceStartup;
        index = 0;
    }

    public string message
    {
        get { return _message; }
        // A null value is stored as empty, so the animated label then shows only the dots.
        set { _message = value ?? string.Empty; }
    }

    private void Update()
    {
        // Real time ignores Time.timeScale, so the animation keeps moving while the game is
        // paused.
        float delta = Time.realtimeSinceStartup - lastUpdateTime;

        if (delta > 0.4f)
        {
            lastUpdateTime = Time.realtimeSinceStartup;

            txtLoading.text = loadingTexts[index];
            _txtLoading2.text = string.Format(loadingTexts[index], _message);
            // Wraps from 3 back to 0 to restart the dots.
            index = (index + 1) % loadingTexts.Length;
        }
    }

    private void OnGUI()
    {
        txtLoading.gameObject.SetActive(Debugger.ShowDebug);
        loadingProgress.gameObject.SetActive(Debugger.ShowDebug);
        errorMessage.gameObject.SetActive(Debugger.ShowDebug);
    }

    public void ShowLoading()
    {
        // Clears text left by an earlier ErrorMessage call.
        errorMessage.text = string.Empty;

        loadingPanel.SetActive(true);
    }

    public void HideLoading()
    {
        loadingPanel.SetActive(false);
    }

	public void UpdateProgress(string state)
	{
        message = state;
	}

	public void ErrorMessage(string error)
	{
		errorMessage.text = error;

        CloseBtn.gameObject.SetActive(true);
	}

    private void OnClickCloseBtn() {
        CloseBtn.gameObject.SetActive(false);

        loadingPanel.SetActive(false);
    }
}
