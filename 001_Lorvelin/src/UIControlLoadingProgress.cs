/*
 * Animates a loading bar and a status message with cycling trailing dots. The bar is drawn by
 * shrinking a mask from its Awake width down to zero as progress goes from 0 to 1. Setting
 * progress jumps at once, while UpdateProgress only sets a target that Update approaches at 0.5
 * per second.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple progress bar controller.
/// </summary>
public class UIControlLoadingProgress : MonoBehaviour
{
    string _message = string.Empty;

    string message
    {
        get
        {
            return _message;
        }
        set
        {
            _message = value;

            // Width is estimated as 29 per character: Login, 5 characters, gives 145, and the text
            // is shifted left by half of that, 72.5, to centre it.
            var width = CalculateMessageWidth(_txtMessage.font, _message);
            var pos = _rtfMessage.anchoredPosition;
            pos.x = (width * -0.5f);
            _rtfMessage.anchoredPosition = pos;

            _txtMessage.text = _message;
        }
    }

    [SerializeField]
    private Text _txtMessage;

    [SerializeField]
    private RectTransform _rtfMessage;

    [SerializeField]
    private RectTransform _rtfProgressMask;

    [SerializeField]
    private RectTransform _rtfProgressBg;

    [SerializeField]
    private RectTransform _rtfProgressBar;

    private int _dotIndex;

    private string[] _messageFormats = new string[] {
        "{0}",
        "{0}.",
        "{0}..",
        "{0}..."
    };

    public int progress
    {
        get
        {
            return (int)(_progress * 100);
        }

        set
        {
            // Percent values above 100 are clamped to full; the bar jumps straight to the value,
            // and no animation follows because the target equals the progress.
            _progress = Mathf.Min(value / 100f, 1f);
            _targetValue = _progress;
            RefreshProgressBarSize(_progress);
        }
    }

    private float _lastUpdateTime;
    private float _progress;
    private float _targetValue;
    private float _progressSpeed = 0.5f;

    private float _progressMaskWidth;

    private bool messageVisible
    {
        get
        {
            return _txtMessage.gameObject.activeSelf;
        }

        set
        {
            _txtMessage.gameObject.SetActive(value);
        }
    }

    void Awake()
    {
        _progress = 0;

        _progressMaskWidth = _rtfProgressMask.sizeDelta.x;
        RefreshProgressBarSize(_progress);
    }

    private int CalculateMessageWidth(Font font, string message)
    {
        return 29 * message.Length;
    }

    void Update()
    {
        var deltaTime = Time.realtimeSinceStartup - _lastUpdateTime;
        // Every 0.4 seconds the message is redrawn with 0 to 3 dots, cycling Login, Login.,
        // Login.., Login...
        if (deltaTime > 0.4f)
        {
            _lastUpdateTime = Time.realtimeSinceStartup;

            if (!string.IsNullOrEmpty(_message))
            {
                _txtMessage.text = string.Format(_messageFormats[_dotIndex], _message);
            }
            else
            {
                _txtMessage.text = string.Empty;
            }

            _dotIndex = (_dotIndex + 1) % _messageFormats.Length;
        }

        // Progress only moves upward toward the target; a lower target leaves the bar where it is.
        if (_progress < _targetValue)
        {
            _progress = Mathf.Min(_progress + _progressSpeed * Time.deltaTime, _targetValue);
            if (_progress >= 1f)
            {
                Debug.Log("Full");
            }
            RefreshProgressBarSize(_progress);
        }
    }

    private void RefreshProgressBarSize(float t)
    {
        var size = _rtfProgressMask.sizeDelta;
        // With a mask width of 400 and t of 0.25 the mask becomes 300 wide.
        size.x = Mathf.Lerp(_progressMaskWidth, 0f, t);
        _rtfProgressMask.sizeDelta = size;
    }

    public void UpdateProgress(int percent)
    {
        _targetValue = Mathf.Min(percent / 100f, 1f);
    }

    public void UpdateMessage(string message)
    {
        this.message = message;
    }
}
